namespace City.Data
{
    using System;
    using System.Runtime.InteropServices;

    public partial class AnnotationFeature : IFeature, IAnnotationFeature, IDisposable
    {
        private void ReleaseManaged()
        {
        }

        private void ReleaseUnmanaged()
        {
        }

        /// <summary>
        /// Stores the given references as they are, with no copies made. The extent, linked feature
        /// ID and feature class stay unset.
        /// </summary>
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

        /// <summary>
        /// Exactly one release path runs, chosen by disposing; the finalizer always takes the
        /// unmanaged one.
        /// </summary>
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
            GC.SuppressFinalize(this);
        }

        public virtual TextAnnotation Annotation
        {
            get
            {
                return this._annptr;
            }
        }

        /// <summary>
        /// Returns the stored envelope, which is not computed from Shape, so it can be null even
        /// when a shape is present.
        /// </summary>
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

        /// <summary>
        /// This holds the OID of the feature the annotation is linked to, and it is zero unless an
        /// initializer sets it.
        /// </summary>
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

        /// <summary>
        /// Returns false when the feature is not tied to a feature class; otherwise deletion by OID
        /// goes to that class.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Delete()
        {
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
