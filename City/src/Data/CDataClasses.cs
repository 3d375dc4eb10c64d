/*
 * Named integer codes for feature roles, label shapes, geometry kinds, set operations, connection
 * and dataset types, field types, spatial filter relations, line and polygon drawing modes, index
 * kinds and symbol settings. Members are declared out of numeric order, so only their values carry
 * meaning. Several enums have no member for 0, and 0 is what an unset field or default() of that
 * type holds.
 */
#pragma warning disable 1591

namespace City.Data
{
    using System;
    
    
    /// <summary>
    /// Each value is a single bit, but some names share a bit: DealFactory and Booster are both 64,
    /// Pump and Hydrant both 32, DrainUser and Monitor both 128.
    /// </summary>
    public enum Character
    {
        
        DrainValve = 2048,
        
        CheckWell = 1024,
        
        RainValve = 512,
        
        OverflowValve = 256,
        
        DrainUser = 128,
        
        DealFactory = 64,
        
        Pump = 32,
        
        /// <summary>
        /// Booster equals DealFactory, so the two compare equal and converting 64 to text may give
        /// either name.
        /// </summary>
        Booster = 64,
        
        /// <summary>
        /// Hydrant has the same value as Pump, so code cannot tell the two apart.
        /// </summary>
        Hydrant = 32,
        
        ResourceStop = 16,
        
        ResourceCenter = 4,
        
        SwithcEffect = 2,
        
        Switch = 1,
        
        /// <summary>
        /// Monitor has the same value as DrainUser, so code cannot tell the two apart.
        /// </summary>
        Monitor = 128,
        
        Attach = 8,
        
        Null = 0,
    }
    
    public enum CharacterShape
    {
        
        RightRotate = 4,
        
        LeftRotate = 3,
        
        RightOblique = 2,
        
        LeftOblique = 1,
        
        Normal = 0,
    }
    
    public enum ClassGeomType
    {
        
        Polygon = 3,
        
        Unknown = 0,
        
        Point = 1,
        
        Line = 2,
    }
    
    public enum CombiineOption
    {
        
        SymDifference = 3,
        
        Difference = 2,
        
        Intersection = 1,
        
        Union = 0,
    }
    
    /// <summary>
    /// Custom is -1, and no member uses the values 10 to 13.
    /// </summary>
    public enum ConnectType
    {
        
        KBX = 14,
        
        Custom = -1,
        
        DMX = 4,
        
        MySQL = 8,
        
        Informix = 7,
        
        Sybase = 6,
        
        DB2 = 5,
        
        SQLServer = 3,
        
        Oracle = 2,
        
        WebService = 9,
        
        Service = 1,
        
        Local = 0,
        
        Access = 15,
    }
    
    public enum DatasetType
    {
        
        SFeatureSet = 31,
        
        AnnotationSet = 11,
        
        ObjectSet = 10,
        
        FeatureSet = 9,
        
        Unknown = 0,
    }
    
    /// <summary>
    /// No member is 0, so default(Dimension) matches no name; Unkown is -1.
    /// </summary>
    public enum Dimension
    {
        
        M3Dimension = 3,
        
        M2Dimension = 2,
        
        Unkown = -1,
    }
    
    /// <summary>
    /// No member is 0, so an unset FeatureCursorType matches no name.
    /// </summary>
    public enum FeatureCursorType
    {
        
        QuickAttribute = 65,
        
        QuickSpace = 17,
        
        Default = 593,
    }
    
    public enum FeatureType
    {
        
        Geometry = 0,
        
        Annotation = 1,
    }
    
    public enum FieldCodeType
    {

        Expression = 2,
        
        Device = 1,
        
        Unknown = 0,
    }
    
    /// <summary>
    /// Unknown is -1 and String is 0, so an unset FieldType reads as String, not Unknown.
    /// </summary>
    public enum FieldType
    {
        
        Table = 19,
        
        Map = 16,
        
        Blob = 13,
        
        Date = 9,
        
        Picture = 15,
        
        Binary = 12,
        
        IpAddress = 21,
        
        Extend = 20,
        
        Video = 18,
        
        Sound = 17,
        
        Text = 14,
        
        DateTime = 11,
        
        Time = 10,
        
        Numeric = 8,
        
        Double = 7,
        
        Float = 6,
        
        Int64 = 5,
        
        Int32 = 4,
        
        Int16 = 3,
        
        Bool = 2,
        
        Byte = 1,
        
        String = 0,
        
        Unknown = -1,
    }
    
    /// <summary>
    /// Contains is 0, so an unset relation reads as Contains; Unknown is -1.
    /// </summary>
    public enum FilterSpatialRel
    {
        
        EnvelopeCrosses = 3,
        
        Without = 2,
        
        Crosses = 1,
        
        Unknown = -1,
        
        Contains = 0,
    }
    
    public enum GeometryType
    {
        
        PolygonK9 = 13,
        
        BezierCurve = 10,
        
        Polygon = 9,
        
        Polyline = 8,
        
        Spline = 7,
        
        EllipticArc = 6,
        
        CircularArc = 5,
        
        VarLine = 4,
        
        Envelope = 3,
        
        Multipoint = 2,
        
        Null = 0,
        
        Point = 1,
        
        Path = 12,
        
        Line = 11,
    }
    
    public enum LineCornerMode
    {
        
        Sharp = 2,
        
        Flat = 1,
        
        Round = 0,
    }
    
    public enum LineEndsMode
    {
        
        Sharp = 2,
        
        Flat = 1,
        
        Round = 0,
    }
    
    public enum LineMakeMethod
    {
        
        ControlPoint = 1,
        
        Rule = 0,
    }
    
    /// <summary>
    /// The values are 0 and 2, with no member for 1.
    /// </summary>
    public enum LineMode
    {
        
        Curve = 2,
        
        BlokenLine = 0,
    }
    
    public enum LineViewMode
    {
        
        BothFlag = 3,
        
        EndFlag = 2,
        
        BeginFlag = 1,
        
        Normal = 0,
    }
    
    /// <summary>
    /// Pattern is 0 and is therefore the default; SingleColor is -1.
    /// </summary>
    public enum PolygonFillMode
    {
        
        Spherical = 3,
        
        Linear = 1,
        
        Pattern = 0,
        
        SingleColor = -1,
        
        Rectangle = 2,
    }
    
    /// <summary>
    /// Null is -2 and Default is -1, so an unset SpaceIndexType is 0, which matches neither.
    /// </summary>
    public enum SpaceIndexType
    {
        
        RTree = 8,
        
        Null = -2,
        
        Frame = 17,
        
        UnionRect = 11,
        
        Default = -1,
    }
    
    public enum SpaceType
    {
        
        RasterCls = 25,
        
        GeometryNetCls = 22,
        
        SFeatureCls = 30,
        
        AnnotationCls = 5,
        
        ObjectCls = 4,
        
        FeatureCls = 3,
        
        Unknown = 0,
    }
    
    public enum SymbolItemColorMode
    {
        
        Color3 = 3,
        
        Intrinsic = 0,
        
        Color2 = 2,
        
        Color1 = 1,
    }
    
    public enum SymbolItemPenWidthMode
    {
        
        PenWidth3 = 3,
        
        Intrinsic = 0,
        
        PenWidth2 = 2,
        
        PenWidth1 = 1,
    }
    
    /// <summary>
    /// No member is 0 or 2, so default(SymbolItemType) has no name.
    /// </summary>
    public enum SymbolItemType
    {
        
        Arc = 7,
        
        SolidCir = 5,
        
        Polygon = 3,
        
        Polylin = 1,
        
        Circle = 6,
        
        Font = 4,
    }
    
    public enum SymbolOverlayMode
    {
        
        Transparent = 1,
        
        Blanket = 0,
    }
    
    /// <summary>
    /// SymbolLib casts these values straight to its native symbol type, so each value must match
    /// that numbering; SymbolCollection uses Unknown (-1) when it is built without a type.
    /// </summary>
    public enum SymbolType
    {
        
        LineStyle = 1025,
        
        Pattern = 513,
        
        Unknown = -1,
        
        Point = 257,
    }
}
