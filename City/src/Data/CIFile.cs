/*
 * Interfaces for handle-backed objects, attribute records, query and spatial filters, selection
 * sets, text annotations and symbols. IHandleWrapper is the shared contract: an object can take a
 * handle with AttachHandle, expose it through Handle and give it up with DetachHandle. Records,
 * filters, selection sets and annotations all build on that contract.
 */
#pragma warning disable 1591, 1573

namespace City.Data
{
    using System;
    using System.Drawing;

    /// <summary>
    /// AttachHandle replaces the held handle; DetachHandle returns it and leaves the object without
    /// it.
    /// </summary>
    public interface IHandleWrapper {
        void AttachHandle(IntPtr handle);
        IntPtr DetachHandle();
        IntPtr Handle { get; }
    }

    public interface IRecord : IHandleWrapper
    {
        /// <summary>
        /// Redeclares Handle and hides the IHandleWrapper member; one public Handle property on an
        /// implementing class serves both.
        /// </summary>
        IntPtr Handle { get; }

        int FieldCount { get; } //字段个数

        object this[string name] { get; } //索引器

        object this[int i] { get; }

        string GetName(int i); //i 字段名

        int GetOrdinal(string name); //按名字搜索

        string GetDataTypeName(int i); //数据类型名

        Type GetFieldType(int i); //字段类型

        int GetValues(object[] values); //值集

        object GetValue(int i); //值
    }

    public interface IQueryFilter : IHandleWrapper
    {
        string WhereClause { get; set; }
    }

    public interface ISelectionSet : IHandleWrapper
    {
        IFeatureClass FeatureClass { get; }

        long[] IDs { get; }

        long Count { get; }

        /// <summary>
        /// Merges another set into this one according to option, which is Union when left at its
        /// default of 0.
        /// </summary>
        void Combine(SelectionSet set, CombiineOption option);

        FeatureCursor Search(IQueryFilter filter);

        SelectionSet Select(IQueryFilter filter);
    }

    /// <summary>
    /// Adds a geometry and a spatial relation to the where clause of the base filter.
    /// </summary>
    public interface ISpatialFilter : IQueryFilter
    {
        IGeometry Geometry { get; set;}

        FilterSpatialRel SpatialRel { get; set; }
    }
    
    public interface ITextAnnotation : IHandleWrapper {
        string Text { get; set; }
        double Height { get; set; }
        double Width { get; set; }
        double Space { get; set; }
        double CharacterAngle { get; set; }
        double Angle { get; set; }
        int CHFont { get; set; }
        int ENFont { get; set; }
        CharacterShape CharacterShape { get; set; }
        Orientation Orientation { get; set; }
        int Color { get; set; }
        SymbolOverlayMode OverlayMode { get; set; }
        bool FillBackground { get; set; }
        /// <summary>
        /// Marked obsolete, so code that still uses BackExpand is warned when built.
        /// </summary>
        [Obsolete("Unused)")]
        double BackExpand { get; set; }
        int BackColor { get; set; }
        double OffsetX { get; set; }
        double OffsetY { get; set; }
    }

    public interface IGeometrySymbol
    {
        SymbolType Type { get; }

        /// <summary>
        /// One overload creates a bitmap of the given size; the other draws into a bitmap the
        /// caller already owns.
        /// </summary>
        Bitmap ToBitmap(Size size);

        void ToBitmap(Bitmap bitMap);
    }
}
