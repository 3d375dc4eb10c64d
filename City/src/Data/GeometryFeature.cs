/*
 * Wraps one feature of a point, line or polygon class: its shape, its attribute record and its
 * drawing symbol. These are read from the native engine by class and object id, or copied from the
 * feature a cursor stands on. The class's geometry type picks both the shape wrapper and the
 * symbol type. Line records are decoded by InitializeAnyLine from a tagged native structure into a
 * polyline, a circular arc or an elliptic arc. Extent asks the stored shape for its Envelope at
 * run time, and Delete removes the feature through its class by object id.
 */
namespace City.Data
{
    using System;
    using System.Runtime.InteropServices;

    public partial class GeometryFeature : IFeature, IGeometryFeature, IDisposable
    {
        protected unsafe void InitializeAnyLine(CAnyLine* pCAnyLine)
        {
            byte* anyLine = (byte*) pCAnyLine;
            VarLine shape = null;
            EllipticArc ellipticArc = null;
            Point2D center = null;
            CircularArc circularArc = null;
            Point2D ellipseCenter = null;
            Point2D location = null;
            // The signed byte at offset 4 picks the kind of line. A tag that no case names leaves
            // _geometryptr as it was.
            switch (*((sbyte*) (anyLine + 4)))
            {
                case 0:
                    shape = new VarLine();
                    // Tag 0 builds a VarLine whose native line ctu fills from the structure at
                    // offset 8.
                    CModule.ctu(shape._varLine, (CVarLine*) (anyLine + 8));
                    this._geometryptr = shape;
                    break;
                case 1:
                    location = new Point2D(*((double*) (anyLine + 48)), *((double*) (anyLine + 56)));
                    // Tag 1 uses only center and radius. The two-argument constructor leaves both
                    // angles at 0, which CircularArc treats as a whole circle.
                    circularArc = new CircularArc(location, *((double*) (anyLine + 64)));
                    this._geometryptr = circularArc;
                    break;
                case 3:
                    ellipseCenter = new Point2D(*((double*) (anyLine + 48)), *((double*) (anyLine + 56)));
                    // Tag 3 passes the center, the two radii and the oblique angle but no
                    // parameter angles, so the result is a whole ellipse.
                    ellipticArc = new EllipticArc(ellipseCenter, *((double*) (anyLine + 64)), *((double*) (anyLine + 72)), *((double*) (anyLine + 80)));
                    this._geometryptr = ellipticArc;
                    break;
                case 4:
                    center = new Point2D(*((double*) (anyLine + 48)), *((double*) (anyLine + 56)));
                    // Tag 4 also reads the doubles at offsets 72 and 80 as start and end angle,
                    // which the constructor reduces modulo a full turn.
                    circularArc = new CircularArc(center, *((double*) (anyLine + 64)), *((double*) (anyLine + 72)), *((double*) (anyLine + 80)));
                    this._geometryptr = circularArc;
                    break;
            }
        }

        /// <summary>
        /// Takes the feature the cursor stands on.
        /// </summary>
        protected void Initialize(IFeatureCursor cursor)
        {
            // The cursor's current item must be a GeometryFeature, or the cast throws; the shape
            // and symbol objects are then shared with that feature.
            GeometryFeature feature = (GeometryFeature) cursor.Current;
            this._clsptr = feature._clsptr;
            this._oid = feature._oid;
            this._featureType = feature._featureType;
            this._geometryptr = feature._geometryptr;
            this._rcdptr = feature._rcdptr;
            this._symbol = feature._symbol;
        }

        /// <summary>
        /// Reads shape, attributes and symbol of one feature; the engine hands out the shape and
        /// symbol records of the class's geometry type, which the wrappers borrow.
        /// </summary>
        protected unsafe void Initialize(IFeatureClass cls, long oid)
        {
            // Requires a SpaceClass, because both its native handle and its GeomType are used
            // below.
            SpaceClass spaceClass = (SpaceClass) cls;
            void* info = null;
            this._clsptr = cls;
            this._oid = oid;
            this._featureType = FeatureType.Geometry;
            // A new Record is created so that its _rcd buffer can be passed to daz with the class
            // handle and oid.
            this._rcdptr = new Record();
            NativeMethods.daz(spaceClass._clsptr, oid, this._rcdptr._rcd, 0);
            // info receives a second pointer, which each branch below wraps as the symbol matching
            // the shape.
            CGeomBase* geom = NativeMethods.CGarnebexDataCls_GetGeometry(spaceClass._clsptr, oid, &info);
            // A geometry type not listed here leaves both the shape and the symbol unset.
            switch (spaceClass.GeomType)
            {
                case ClassGeomType.Point:
                    // Point(IntPtr) borrows the buffer (_needFree false), so disposing the wrapper
                    // leaves it to the engine.
                    this._geometryptr = new Point(new IntPtr(geom));
                    this._symbol = new PointSymbol(new IntPtr(info));
                    break;
                case ClassGeomType.Line:
                    // The line structure is read in place through the pointer GetGeometry
                    // returned.
                    this.InitializeAnyLine((CAnyLine*) geom);
                    this._symbol = new LineSymbol(new IntPtr(info));
                    break;
                case ClassGeomType.Polygon:
                    // FromPolygonK9 builds managed rings from new Point2D values, so the Polygon
                    // keeps its own coordinates rather than pointing into the engine record.
                    this._geometryptr = Polygon.FromPolygonK9(new PolygonK9(new IntPtr(geom)));
                    this._symbol = new PolygonSymbol(new IntPtr(info));
                    break;
            }
        }

        private void ReleaseManaged()
        {
        }

        private void ReleaseUnmanaged()
        {
        }

        public GeometryFeature(IGeometry shape, Record rcd, IGeometrySymbol symbol)
        {
            this._geometryptr = shape;
            this._rcdptr = rcd;
            this._symbol = symbol;
        }

        public GeometryFeature(IFeatureCursor cursor)
        {
            this.Initialize(cursor);
        }

        public GeometryFeature(IFeatureClass cls, long oid)
        {
            this.Initialize(cls, oid);
        }

        public GeometryFeature()
        {
        }

        ~GeometryFeature()
        {
            this.Dispose(false);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseManaged();
            }
            else
            {
                this.ReleaseUnmanaged();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Keeps the finalizer from running Dispose(false) after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        public virtual Envelope Extent
        {
            get
            {
                if (this._geometryptr == null)
                {
                    return null;
                }
                // dynamic dispatch finds an Envelope member on whatever shape is stored. A shape
                // type without one throws a RuntimeBinderException at run time.
                return ((dynamic)this._geometryptr).Envelope;
            }
        }

        public virtual FeatureType FeatureType
        {
            get
            {
                return FeatureType.Geometry;
            }
        }

        public virtual IFeatureClass FeatureClass
        {
            get
            {
                return this._clsptr;
            }
        }

        public virtual long OID
        {
            get
            {
                return this._oid;
            }
        }

        public virtual Record Record
        {
            get
            {
                return this._rcdptr;
            }
        }

        public virtual IGeometry Shape
        {
            get
            {
                return this._geometryptr;
            }
        }

        public virtual IGeometrySymbol Symbol
        {
            get
            {
                return this._symbol;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Delete()
        {
            // Features built from a shape, record and symbol have no class, so they report false.
            if (this._clsptr == null)
            {
                return false;
            }
            return this._clsptr.DeleteFeature(this._oid);
        }

        protected long _oid;
        protected FeatureType _featureType;
        protected IGeometry _geometryptr;
        protected IFeatureClass _clsptr;
        protected Record _rcdptr;
        protected IGeometrySymbol _symbol;
    }
}
