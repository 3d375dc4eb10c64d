/*
 * Wraps a rectangle allocated with Module1.@new, and every property reads and writes its four
 * coordinates through _rc, so Union, Intersect, Expand and Offset change that memory in place.
 * _needFree records whether this object allocated the memory and must free it. AttachHandle
 * borrows an outside rectangle. DetachHandle hands the current one to the caller and allocates a
 * fresh empty one. Dispose frees only what is owned, and after it _rc is null, so the object must
 * not be used again.
 */
using System;

namespace City.Data
{
    /// <summary>
    /// Wraps one native rectangle. A new envelope is empty (minimum above maximum), so the first
    /// Union takes the other box as it is.
    /// </summary>
    public unsafe class Envelope : IEnvelope, IHandleWrapper, IDisposable
    {
        /// <summary>
        /// Every property dereferences this pointer; it is non-null from construction until
        /// Dispose.
        /// </summary>
        internal RectEnvelope* _rc;
        internal bool _needFree;

        public Envelope()
        {
            _rc = (RectEnvelope*)Module1.@new((uint)sizeof(RectEnvelope));
            _needFree = true;
            SetEmpty();
        }

        /// <summary>
        /// Coordinates are stored as given; a minimum above its maximum makes the envelope count as
        /// empty.
        /// </summary>
        public Envelope(double xmin, double ymin, double xmax, double ymax)
        {
            _rc = (RectEnvelope*)Module1.@new((uint)sizeof(RectEnvelope));
            _needFree = true;
            _rc->MinX = xmin;
            _rc->MinY = ymin;
            _rc->MaxX = xmax;
            _rc->MaxY = ymax;
        }

        /// <summary>
        /// An owned rectangle is freed before the new one is borrowed, and the caller must keep
        /// pRect alive for as long as this object uses it.
        /// </summary>
        public virtual void AttachHandle(IntPtr pRect)
        {
            if (_needFree && _rc != null)
                Module1.delete(_rc);
            _rc = (RectEnvelope*)pRect.ToPointer();
            _needFree = false;
        }

        /// <summary>
        /// The caller takes over freeing the returned rectangle, while this object goes on working
        /// with a new empty one.
        /// </summary>
        public virtual IntPtr DetachHandle()
        {
            RectEnvelope* rc = _rc;
            _rc = (RectEnvelope*)Module1.@new((uint)sizeof(RectEnvelope));
            _needFree = true;
            SetEmpty();
            return new IntPtr(rc);
        }

        public virtual IntPtr Handle
        {
            get { return new IntPtr(_rc); }
        }

        public virtual double XMin { get { return _rc->MinX; } set { _rc->MinX = value; } }
        public virtual double YMin { get { return _rc->MinY; } set { _rc->MinY = value; } }
        public virtual double XMax { get { return _rc->MaxX; } set { _rc->MaxX = value; } }
        public virtual double YMax { get { return _rc->MaxY; } set { _rc->MaxY = value; } }

        /// <summary>
        /// Setting the width or height keeps the minimum corner.
        /// </summary>
        public virtual double Width { get { return XMax - XMin; } set { XMax = XMin + value; } }
        public virtual double Height { get { return YMax - YMin; } set { YMax = YMin + value; } }

        public virtual Point2D Center
        {
            get { return new Point2D((XMin + XMax) / 2, (YMin + YMax) / 2); }
        }

        public virtual Dimension Dimension { get { return Dimension.M2Dimension; } }
        public virtual GeometryType GeometryType { get { return GeometryType.Envelope; } }
        public virtual bool IsEmpty { get { return XMin > XMax || YMin > YMax; } }

        public virtual void SetEmpty()
        {
            // These values make the box empty and let the first Union adopt the other box, because
            // Math.Min against double.MaxValue and Math.Max against -double.MaxValue pick the
            // other value.
            XMin = YMin = double.MaxValue;
            XMax = YMax = -double.MaxValue;
        }

        /// <summary>
        /// With asRatio the box is scaled about its centre by dx and dy; otherwise each side
        /// moves out by dx or dy.
        /// </summary>
        public virtual void Expand(double dx, double dy, bool asRatio)
        {
            if (asRatio)
            {
                // The ratio becomes a distance per side: width 10 with dx 1.5 gives 10 × 0.5 / 2 =
                // 2.5 per side, so the width grows to 15 about the same centre.
                dx = Width * (dx - 1) / 2;
                dy = Height * (dy - 1) / 2;
            }
            XMin -= dx;
            XMax += dx;
            YMin -= dy;
            YMax += dy;
        }

        public virtual void Intersect(IEnvelope inEnvelope)
        {
            // Disjoint boxes leave the minimum above the maximum, so IsEmpty becomes true:
            // x-ranges [0, 2] and [5, 7] give XMin 5 and XMax 2.
            XMin = Math.Max(XMin, inEnvelope.XMin);
            YMin = Math.Max(YMin, inEnvelope.YMin);
            XMax = Math.Min(XMax, inEnvelope.XMax);
            YMax = Math.Min(YMax, inEnvelope.YMax);
        }

        public virtual void Union(IEnvelope inEnvelope)
        {
            XMin = Math.Min(XMin, inEnvelope.XMin);
            YMin = Math.Min(YMin, inEnvelope.YMin);
            XMax = Math.Max(XMax, inEnvelope.XMax);
            YMax = Math.Max(YMax, inEnvelope.YMax);
        }

        public virtual void Offset(double X, double Y)
        {
            XMin += X;
            XMax += X;
            YMin += Y;
            YMax += Y;
        }

        /// <summary>
        /// The closed outline, counter-clockwise from the minimum corner: five vertices.
        /// </summary>
        public virtual VarLine ToVarLine()
        {
            VarLine varline = new VarLine();
            varline.Vertices.Add(new Point2D(XMin, YMin));
            varline.Vertices.Add(new Point2D(XMax, YMin));
            varline.Vertices.Add(new Point2D(XMax, YMax));
            varline.Vertices.Add(new Point2D(XMin, YMax));
            // The first corner is repeated to close the outline.
            varline.Vertices.Add(new Point2D(XMin, YMin));
            return varline;
        }

        public void Dispose()
        {
            if (_needFree && _rc != null)
                Module1.delete(_rc);
            _rc = null;
            _needFree = false;
            GC.SuppressFinalize(this);
        }
    }
}
