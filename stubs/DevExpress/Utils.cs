// Stand-in for the DevExpress WinForms control suite (not served on any registry here):
// appearance settings and the image collection used by the layout control.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True, False }

    // Setting a colour also switches its Use flag on; any change is reported to the owner control.
    public class AppearanceObject
    {
        internal Action Changed;
        Font font;
        Color foreColor, backColor;

        public AppearanceObject() { Options = new AppearanceOptions(this); }

        public AppearanceOptions Options { get; }
        public Font Font { get => font; set { font = value; Raise(); } }
        public Color ForeColor { get => foreColor; set { foreColor = value; Options.UseForeColor = true; Raise(); } }
        public Color BackColor { get => backColor; set { backColor = value; Options.UseBackColor = true; Raise(); } }

        internal void Raise() => Changed?.Invoke();

        internal void ApplyTo(System.Windows.Forms.Control c)
        {
            if (font != null) c.Font = font; else c.ResetFont();
            if (Options.UseForeColor) c.ForeColor = foreColor; else c.ResetForeColor();
            if (Options.UseBackColor) c.BackColor = backColor; else c.ResetBackColor();
        }
    }

    public class AppearanceOptions
    {
        readonly AppearanceObject owner;
        bool useForeColor, useBackColor;

        internal AppearanceOptions(AppearanceObject owner) { this.owner = owner; }

        public bool UseForeColor { get => useForeColor; set { useForeColor = value; owner.Raise(); } }
        public bool UseBackColor { get => useBackColor; set { useBackColor = value; owner.Raise(); } }
    }

    public class ImageCollection : Component, ISupportInitialize
    {
        public ImageCollection(IContainer container) { container?.Add(this); }

        public ImageCollectionImages Images { get; } = new ImageCollectionImages();

        // A null stream (no serialized images in the resources) leaves the collection empty.
        ImageCollectionStreamer stream;
        public ImageCollectionStreamer ImageStream
        {
            get => stream;
            set { stream = value; Images.List.Clear(); if (value != null) Images.List.AddRange(value.Images); }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class ImageCollectionImages
    {
        internal readonly List<Image> List = new List<Image>();
        readonly Dictionary<int, string> keys = new Dictionary<int, string>();

        // Names may be given to slots whose image did not load.
        public void SetKeyName(int index, string name) { keys[index] = name; }

        internal Image this[int index] => index >= 0 && index < List.Count ? List[index] : null;
    }

    [Serializable]
    public sealed class ImageCollectionStreamer
    {
        internal readonly List<Image> Images = new List<Image>();
    }
}
