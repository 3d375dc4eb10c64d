/*
 * Wraps one annotation feature of a feature class: a point position, an attribute record, a text
 * annotation and the id of a linked feature. These come either from the native engine, looked up
 * by class and object id, or from the feature a cursor currently stands on. The properties hand
 * back the stored objects as they are. Delete goes through the owning class by object id, so it
 * needs a feature that was read from a class.
 */
namespace City.Data
{
    using System;
    using System.Runtime.InteropServices;

    public partial class AnnotationFeature : IFeature, IAnnotationFeature, IDisposable
    {
        /// <summary>
        /// Takes the annotation the cursor stands on.
        /// </summary>
        protected void Initialize(IFeatureCursor cursor)
        {
            // The cursor's current item must be an AnnotationFeature, or the cast throws an
            // InvalidCastException. The shape and class fields are interface references, so this
            // feature shares those objects with the cursor's feature.
            AnnotationFeature feature = (AnnotationFeature) cursor.Current;
            this._clsptr = feature._clsptr;
            this._oid = feature._oid;
            this._linkedFeatureID = feature._linkedFeatureID;
            this._featureType = feature._featureType;
            this._geometryptr = feature._geometryptr;
            this._rcdptr = feature._rcdptr;
            this._annptr = feature._annptr;
            this._envelopeptr = feature._envelopeptr;
        }

        /// <summary>
        /// Reads position, attributes and text of one annotation; the wrappers borrow the records
        /// the engine hands out.
        /// </summary>
        protected unsafe void Initialize(IFeatureClass cls, long oid)
        {
            // The class must be a SpaceClass, because the engine calls below take its native
            // _clsptr handle; any other IFeatureClass makes the cast throw.
            SpaceClass spaceClass = (SpaceClass) cls;
            void* info = null;
            this._clsptr = cls;
            this._oid = oid;
            this._featureType = FeatureType.Annotation;
            // A new Record is created first so that its _rcd buffer can be handed to daz, together
            // with the class handle and oid.
            this._rcdptr = new Record();
            NativeMethods.daz(spaceClass._clsptr, oid, this._rcdptr._rcd, 0);
            // GetGeometry returns the geometry pointer and also writes a second pointer into info;
            // here that second pointer is wrapped as the text annotation.
            CGeomBase* geom = NativeMethods.CGarnebexDataCls_GetGeometry(spaceClass._clsptr, oid, &info);
            // Point(IntPtr) attaches with _needFree false, so this wrapper borrows the engine's
            // buffer and disposing it never frees that buffer.
            this._geometryptr = new Point(new IntPtr(geom));
            this._annptr = new TextAnnotation(new IntPtr(info));
            // The linked id is asked for separately by class handle and oid; the LinkedFeatureID
            // property returns this value.
            this._linkedFeatureID = NativeMethods.CGarnebexDataCls_GetLinkedId(spaceClass._clsptr, oid);
        }

        private void ReleaseManaged()
        {
        }

        private void ReleaseUnmanaged()
        {
        }

        public AnnotationFeature(IGeometry shape, Record rcd, TextAnnotation ann)
        {
            this._geometryptr = shape;
            this._rcdptr = rcd;
            this._annptr = ann;
        }

        public AnnotationFeature(IFeatureCursor cursor)
        {
            this.Initialize(cursor);
        }

        public AnnotationFeature(IFeatureClass cls, long oid)
        {
            this.Initialize(cls, oid);
        }

        public AnnotationFeature()
        {
        }

        ~AnnotationFeature()
        {
            this.Dispose(false);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // An explicit Dispose runs the managed branch and then suppresses the finalizer. The
            // finalizer's unmanaged branch therefore runs only for objects that were never
            // disposed.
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
            // Without this call the finalizer would later run Dispose(false) on an object that was
            // already disposed.
            GC.SuppressFinalize(this);
        }

        public virtual TextAnnotation Annotation
        {
            get
            {
                return this._annptr;
            }
        }

        public virtual Envelope Extent
        {
            get
            {
                return this._envelopeptr;
            }
        }

        public virtual FeatureType FeatureType
        {
            get
            {
                // Returns the constant instead of _featureType, so objects built with the
                // parameterless or shape-record-annotation constructors also report Annotation.
                return FeatureType.Annotation;
            }
        }

        public virtual IFeatureClass FeatureClass
        {
            get
            {
                return this._clsptr;
            }
        }

        public virtual long LinkedFeatureID
        {
            get
            {
                return this._linkedFeatureID;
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

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Delete()
        {
            // The shape-record-annotation constructor and the parameterless one set no class, so
            // such a feature reports false instead of deleting anything.
            if (this._clsptr == null)
            {
                return false;
            }
            return this._clsptr.DeleteFeature(this._oid);
        }

        protected long _oid;
        protected long _linkedFeatureID;
        protected FeatureType _featureType;
        protected IGeometry _geometryptr;
        protected IFeatureClass _clsptr;
        protected Record _rcdptr;
        protected TextAnnotation _annptr;
        protected Envelope _envelopeptr;
    }
}
