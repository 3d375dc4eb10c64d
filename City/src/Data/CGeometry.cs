/*
 * Interfaces for geometry objects. IGeometry gives every shape its dimension, kind and emptiness;
 * ICurve adds end points, closure, reversal and conversion to a VarLine polyline, and envelopes
 * and multipoints offer that conversion too. Points, envelopes, multipoints and VarLines also
 * extend IHandleWrapper so they can carry a native handle, while IPoint2D and IPoint3D wrap
 * handles without being geometries. Paths and rings are collections of ISegment, polygons expose
 * rings and polylines expose paths.
 */
#pragma warning disable 1591

namespace City.Data {
    
    
    /// <summary>
    /// Control points are read and written by index through GetCoord and SetCoord.
    /// </summary>
    public interface IBezierCurve : ISegment, ICurve, IGeometry {
        
        void SetCoord(int index, Point2D point);
        Point2D GetCoord(int index);
    }
    
    public interface ICircularArc : ISegment, IGeometry, ICurve {
        Point2D Center { get; set; }
        double Radius { get; set; }
        double FromAngle { get; set; }
        double ToAngle { get; set; }
        /// <summary>
        /// This overload takes a step angle, next to the parameterless ToVarLine inherited from
        /// ICurve.
        /// </summary>
        VarLine ToVarLine(double stepAngle);
    }

    public interface ICurve : IGeometry
    {
        Point2D FromPoint { get; }
        Point2D ToPoint { get; }
        bool IsClosed { get; }

        void ReverseOrientation();
        VarLine ToVarLine();
    }

    public interface IEllipticArc : ISegment, IGeometry, ICurve {
        Point2D Center { get; set; }
        double MajorRadius { get; set; }
        double MinorRadius { get; set; }
        double ObliqueAngle { get; set; }
        double FromAngle { get; set; }
        double EndAngle { get; set; }
        /// <summary>
        /// Redeclares IsClosed and hides the ICurve member; a single public IsClosed property on an
        /// implementing class satisfies both.
        /// </summary>
        bool IsClosed { get; }
        VarLine ToVarLine(double stepAngle);
    }
    
    /// <summary>
    /// Width and Height are settable alongside the min and max bounds, so an implementation must
    /// keep all of them consistent.
    /// </summary>
    public interface IEnvelope : IGeometry, IHandleWrapper {
        double XMin { get; set; }
        double YMin { get; set; }
        double XMax { get; set; }
        double YMax { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        Point2D Center { get; }

        void Expand(double dx, double dy, bool asRatio);
        void Intersect(IEnvelope inEnvelope);
        void Union(IEnvelope inEnvelope);
        void Offset(double X, double Y);
        VarLine ToVarLine();
    }
    
    public interface IGeometry {
        Dimension Dimension { get; }
        GeometryType GeometryType { get; }
        bool IsEmpty { get; }

        void SetEmpty();
    }

    public interface IMultipoint : IHandleWrapper, IGeometry
    {
        int Count { get; }
        VarLine ToVarLine();
    }
    
    /// <summary>
    /// A path is both a curve and a mutable collection of ISegment, so segments can be added,
    /// removed and enumerated directly.
    /// </summary>
    public interface IPath : ICurve, IGeometry, System.Collections.Generic.ICollection<ISegment>,
        System.Collections.Generic.IEnumerable<ISegment>
    {
        void Generalize(double maxAllowableOffset);
        void Smooth(double maxAllowableOffset);
    }
    
    public interface IPoint : IGeometry, IHandleWrapper {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
    }

    public interface IPoint2D : IHandleWrapper
    {
        double X { get; set; }
        double Y { get; set; }
    }

    public interface IPoint3D : IHandleWrapper
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
    }

    public interface IPolygon : IGeometry
    {
        /// <summary>
        /// FindExteriorRing and FindInteriorRings map between the two ring kinds that these counts
        /// report.
        /// </summary>
        RingCollection Rings { get; }

        int ExteriorRingCount { get; }

        int InteriorRingCount { get; }

        Ring FindExteriorRing(IRing interiorRing);

        Ring[] FindInteriorRings(IRing exteriorRing);
    }

    public interface IPolyline : IGeometry
    {
        PathCollection Paths { get; }
    }
    
    public interface IRing : IPath, ICurve, IGeometry, System.Collections.Generic.ICollection<ISegment>,
                             System.Collections.Generic.IEnumerable<ISegment>
    {
        /// <summary>
        /// Close is the only member a ring adds to IPath.
        /// </summary>
        void Close();
    }
    
    public interface IVarLine : IHandleWrapper, IGeometry, ICurve
    {
        Point2DCollection Vertices { get; }
    }
}
