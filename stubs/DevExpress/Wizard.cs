// Stand-in for the DevExpress WinForms control suite (not served on any registry here):
// a wizard showing one page at a time with Back, Next/Finish and Cancel buttons.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraWizard
{
    public enum WizardStyle { Wizard97, WizardAero }

    public enum Direction { Forward, Backward }

    public class WizardPageValidatingEventArgs : EventArgs
    {
        internal WizardPageValidatingEventArgs(Direction direction) { Direction = direction; }

        public Direction Direction { get; }
        public bool Valid { get; set; } = true;
    }

    public delegate void WizardPageValidatingEventHandler(object sender, WizardPageValidatingEventArgs e);

    public class CustomizeCommandButtonsEventArgs : EventArgs
    {
        internal CustomizeCommandButtonsEventArgs(Button finishButton) { FinishButton = finishButton; }

        public Button FinishButton { get; }
    }

    public class BaseWizardPage : Control
    {
        bool allowBack = true, allowNext = true;

        public bool AllowBack { get => allowBack; set { allowBack = value; (Parent as WizardControl)?.UpdateView(); } }
        public bool AllowNext { get => allowNext; set { allowNext = value; (Parent as WizardControl)?.UpdateView(); } }

        public event WizardPageValidatingEventHandler PageValidating;
        public event EventHandler PageCommit;
        public event EventHandler PageRollback;

        internal bool RaiseValidating(Direction direction)
        {
            var e = new WizardPageValidatingEventArgs(direction);
            PageValidating?.Invoke(this, e);
            return e.Valid;
        }

        internal void RaiseCommit() => PageCommit?.Invoke(this, EventArgs.Empty);
        internal void RaiseRollback() => PageRollback?.Invoke(this, EventArgs.Empty);

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Parent?.Invalidate();
        }
    }

    public class WizardPage : BaseWizardPage
    {
    }

    // Title area (wizard Text, then the page Text) on top, the page below it, the buttons at the bottom.
    public class WizardControl : Control, ISupportInitialize
    {
        const int Header = 100, Footer = 57, Side = 30;
        readonly Button back = new Button(), next = new Button(), cancel = new Button();
        string nextText = "Next >", finishText = "Finish";
        int index;

        public WizardControl()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            BackColor = SystemColors.Window;
            back.Text = "< Back";
            cancel.Text = "Cancel";
            foreach (Button b in new[] { back, next, cancel })
            {
                b.BackColor = SystemColors.Control;
                Controls.Add(b);
            }
            back.Click += (s, e) => Go(-1, false);
            next.Click += (s, e) =>
            {
                if (index == Pages.Count - 1)
                    FinishClick?.Invoke(this, new CancelEventArgs());
                else
                    Go(1, false);
            };
            cancel.Click += (s, e) => CancelClick?.Invoke(this, new CancelEventArgs());
            Appearance.Page.Changed = () =>
                BackColor = Appearance.Page.Options.UseBackColor ? Appearance.Page.BackColor : SystemColors.Window;
        }

        public List<BaseWizardPage> Pages { get; } = new List<BaseWizardPage>();
        public WizardAppearanceCollection Appearance { get; } = new WizardAppearanceCollection();
        /// <summary>
        /// WizardStyle and AnimationInterval are only stored and never read in this stub, so every
        /// wizard is drawn in the same layout and pages change at once, unlike DevExpress, where
        /// the style picks the Wizard97 or Aero look and the interval sets how long a page change
        /// is animated.
        /// </summary>
        public WizardStyle WizardStyle { get; set; }
        public int AnimationInterval { get; set; }
        public string HelpText { get; set; }
        public string PreviousText { get => back.Text; set { back.Text = value; Arrange(); } }
        public string CancelText { get => cancel.Text; set { cancel.Text = value; Arrange(); } }
        public string NextText { get => nextText; set { nextText = value; UpdateView(); } }
        public string FinishText { get => finishText; set { finishText = value; UpdateView(); } }

        public event CancelEventHandler FinishClick;
        public event CancelEventHandler CancelClick;

        BaseWizardPage Current => index < Pages.Count ? Pages[index] : null;

        // Goes back without looking at AllowBack, raising the same events as the Back button.
        public void SetPreviousPage() => Go(-1, true);

        // Validating is raised on the page being left; only a valid page is left, and then it gets
        // PageCommit (forward) or PageRollback (backward).
        void Go(int step, bool force)
        {
            BaseWizardPage page = Current;
            int target = index + step;
            if (page == null || target < 0 || target >= Pages.Count || (step < 0 && !force && !page.AllowBack))
                return;
            if (!page.RaiseValidating(step > 0 ? Direction.Forward : Direction.Backward))
                return;
            index = target;
            UpdateView();
            if (step > 0)
                page.RaiseCommit();
            else
                page.RaiseRollback();
        }

        internal void UpdateView()
        {
            BaseWizardPage page = Current;
            foreach (BaseWizardPage p in Pages)
                p.Visible = p == page;
            bool last = index == Pages.Count - 1;
            next.Text = last ? finishText : nextText;
            next.Enabled = page != null && (last || page.AllowNext);
            back.Enabled = page != null && index > 0 && page.AllowBack;
            Arrange();
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Arrange();
        }

        // Called directly (not through PerformLayout), so that it also runs while layout is suspended.
        void Arrange()
        {
            foreach (BaseWizardPage p in Pages)
                p.Bounds = new Rectangle(Side, Header, Math.Max(0, Width - 2 * Side), Math.Max(0, Height - Header - Footer));
            int x = Width - 12;
            foreach (Button b in new[] { cancel, next, back })
            {
                b.Size = new Size(Math.Max(75, TextRenderer.MeasureText(b.Text, b.Font).Width + 20), 23);
                x -= b.Width;
                b.Location = new Point(x, Height - Footer + (Footer - b.Height) / 2);
                x -= b == cancel ? 12 : 6;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, Text, Font, new Point(12, 10), ForeColor);
            using (var title = new Font(Font.FontFamily, Font.Size * 1.5f))
                TextRenderer.DrawText(e.Graphics, Current?.Text, title, new Rectangle(Side, 40, Width - 2 * Side, Header - 44),
                    Color.FromArgb(0, 51, 153), TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            var bar = new Rectangle(0, Height - Footer, Width, Footer);
            e.Graphics.FillRectangle(SystemBrushes.Control, bar);
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, bar.Top, Width, bar.Top);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() => UpdateView();
    }

    public class WizardAppearanceCollection
    {
        public AppearanceObject Page { get; } = new AppearanceObject();
    }
}
