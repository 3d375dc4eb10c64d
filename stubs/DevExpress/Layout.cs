// Stand-in for the DevExpress WinForms control suite (not served on any registry here):
// a layout control that places each item's caption and control where the designer put them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout.Utils
{
    public enum LayoutVisibility { Always, Never }

    public struct Padding
    {
        public Padding(int left, int right, int top, int bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }

        internal int Left { get; }
        internal int Right { get; }
        internal int Top { get; }
        internal int Bottom { get; }
    }
}

namespace DevExpress.XtraLayout
{
    public enum SizeConstraintsType { Default, Custom }

    public enum TextAlignModeItem { UseParentOptions, AutoSize }

    public class OptionsCustomizationForm
    {
        public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
    }

    public abstract class BaseLayoutItem : ISupportInitialize
    {
        internal LayoutControl Owner;
        string text;
        bool textVisible = true;

        public string Name { get; set; }
        public string CustomizationFormText { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public string Text { get => text; set { text = value; Owner?.Invalidate(); } }
        public bool TextVisible { get => textVisible; set { textVisible = value; Owner?.Arrange(); } }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() => Owner?.Arrange();
    }

    // Location and Size are in the root group's client area, as the designer wrote them; the item
    // keeps a 2-pixel margin around its caption (TextSize wide) and control.
    public class LayoutControlItem : BaseLayoutItem
    {
        LayoutVisibility visibility;

        public LayoutControlItem() { AppearanceItemCaption.Changed = () => Owner?.Invalidate(); }

        public Control Control { get; set; }
        public Size TextSize { get; set; }
        public int TextToControlDistance { get; set; } = 4;
        public Size MinSize { get; set; }
        public Size MaxSize { get; set; }
        public SizeConstraintsType SizeConstraintsType { get; set; }
        public TextAlignModeItem TextAlignMode { get; set; }
        public int ImageIndex { get; set; } = -1;
        public AppearanceObject AppearanceItemCaption { get; } = new AppearanceObject();
        public LayoutVisibility Visibility { get => visibility; set { visibility = value; Owner?.Arrange(); } }
    }

    public class EmptySpaceItem : LayoutControlItem
    {
    }

    public class LayoutControlGroup : BaseLayoutItem
    {
        public List<BaseLayoutItem> Items { get; } = new List<BaseLayoutItem>();
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        public bool GroupBordersVisible { get; set; } = true;
        public Utils.Padding Padding { get; set; } = new Utils.Padding(10, 10, 10, 10);
    }

    public class LayoutControl : Control, ISupportInitialize
    {
        readonly Dictionary<LayoutControlItem, Rectangle> bounds = new Dictionary<LayoutControlItem, Rectangle>();
        LayoutControlGroup root;

        public LayoutControl()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }

        public LayoutControlGroup Root { get => root; set { root = value; Arrange(); } }
        public ImageCollection Images { get; set; }
        public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();

        IEnumerable<LayoutControlItem> Items => root == null ? Enumerable.Empty<LayoutControlItem>() : root.Items.OfType<LayoutControlItem>();

        static int Fit(int value, int min, int max) => Math.Max(min, max > 0 ? Math.Min(value, max) : value);

        // Called directly (not through PerformLayout), so that it also runs while the designer code
        // has layout suspended.
        internal void Arrange()
        {
            if (root == null)
                return;
            var pad = root.EnableIndentsWithoutBorders == DefaultBoolean.False ? new Utils.Padding(0, 0, 0, 0) : root.Padding;
            int designW = root.Size.Width - pad.Left - pad.Right, designH = root.Size.Height - pad.Top - pad.Bottom;
            int dx = ClientSize.Width - root.Size.Width, dy = ClientSize.Height - root.Size.Height;
            bounds.Clear();
            // Items on the right or bottom edge take up any change of the control's size.
            foreach (LayoutControlItem it in Items)
            {
                it.Owner = this;
                var r = new Rectangle(it.Location, it.Size);
                if (r.Right == designW) r.Width = Fit(r.Width + dx, it.MinSize.Width, it.MaxSize.Width);
                if (r.Bottom == designH) r.Height = Fit(r.Height + dy, it.MinSize.Height, it.MaxSize.Height);
                r.Offset(pad.Left, pad.Top);
                bounds[it] = r;
            }
            // A hidden item's room goes to the visible item left of it in the same row.
            foreach (LayoutControlItem h in Items.Where(i => i.Visibility == LayoutVisibility.Never))
                foreach (LayoutControlItem v in Items.Where(i => i.Visibility != LayoutVisibility.Never))
                {
                    Rectangle hr = bounds[h], vr = bounds[v];
                    if (vr.Right == hr.Left && vr.Top == hr.Top && vr.Height == hr.Height)
                        bounds[v] = new Rectangle(vr.X, vr.Y, vr.Width + hr.Width, vr.Height);
                }
            foreach (LayoutControlItem it in Items)
            {
                if (it.Control == null)
                    continue;
                Rectangle r = Rectangle.Inflate(bounds[it], -2, -2);
                int text = it.TextVisible ? it.TextSize.Width + it.TextToControlDistance : 0;
                var c = new Rectangle(r.X + text, r.Y, Math.Max(0, r.Width - text), Math.Max(0, r.Height));
                // Labels, links and check boxes keep their natural height at the top of the item.
                if (it.Control is Label || it.Control is CheckBox)
                    c.Height = Math.Min(c.Height, it.Control.GetPreferredSize(Size.Empty).Height);
                it.Control.Bounds = c;
                it.Control.Visible = it.Visibility != LayoutVisibility.Never;
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (LayoutControlItem it in Items)
            {
                if (it.Control == null || !it.TextVisible || it.Visibility == LayoutVisibility.Never || !bounds.ContainsKey(it))
                    continue;
                Rectangle c = it.Control.Bounds;
                var t = new Rectangle(bounds[it].X + 2, c.Y, it.TextSize.Width, c.Height);
                Image image = Images?.Images[it.ImageIndex];
                if (image != null)
                {
                    e.Graphics.DrawImage(image, t.X, t.Y + (t.Height - image.Height) / 2, image.Width, image.Height);
                    t.X += image.Width + 2;
                    t.Width -= image.Width + 2;
                }
                Color fore = it.AppearanceItemCaption.Options.UseForeColor ? it.AppearanceItemCaption.ForeColor : ForeColor;
                TextRenderer.DrawText(e.Graphics, it.Text, Font, t, fore,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Arrange();
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() => Arrange();
    }
}
