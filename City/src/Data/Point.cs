/*
 * Wraps a native point buffer (CPoints) and treats its first element as the point, reading X, Y
 * and Z as the doubles at offsets 0, 8 and 16 of the buffer's storage. Ownership works as in
 * Multipoint: a handle given to the constructor or to AttachHandle is borrowed. The parameterless
 * constructor and DetachHandle allocate an owned one-point buffer, which dhj frees. Every
 * coordinate access first checks that a buffer exists and holds at least one point.
 */
namespace City.Data
{
    using System;
    using System.Runtime.InteropServices;

    public partial class Point : IHandleWrapper, IGeometry, IPoint, IDisposable
    {
        public Point(IntPtr pCPoints)
        {
            this.AttachHandle(pCPoints);
        }

        /// <summary>
        /// Owns a new buffer that holds one point at the origin, so X, Y and Z can be set at once.
        /// </summary>
        public unsafe Point()
        {
            this._points = NewPoints();
            this._needFree = true;
        }

        private static unsafe CPoints* NewPoints()
        {
            // The raw buffer gets one zeroed D_3DOT, so a new Point reads (0, 0, 0) instead of
            // failing SafeValidate.
            CPoints* points = (CPoints*) Module1.@new((uint) sizeof(CPoints));
            D_3DOT origin = new D_3DOT();
            CModule.czb(points, &origin);
            return points;
        }

        /// <summary>
        /// Frees the buffer only when this wrapper owns it; a borrowed buffer is left to its owner.
        /// </summary>
        private unsafe void dhj()
        {
            // Disposing and finalizing both end here; resetting the fields makes later calls do
            // nothing.
            if (this._needFree && (this._points != null))
            {
                Module1.CPoints_Delete(this._points);
            }
            this._points = null;
            this._needFree = false;
        }

        public virtual unsafe void AttachHandle(IntPtr pCPoints)
        {
            // An owned buffer is freed before a borrowed one replaces it; a borrowed one is just
            // dropped.
            if (this._needFree && (this._points != null))
            {
                Module1.CPoints_Delete(this._points);
            }
            this._points = (CPoints*) pCPoints.ToPointer();
            this._needFree = false;
        }

        /// <summary>
        /// Hands the buffer to the caller, who then owns it. A new owned one-point buffer takes its
        /// place, as in the constructor.
        /// </summary>
        public virtual unsafe IntPtr DetachHandle()
        {
            CPoints* points = this._points;
            // Uses the same one-point allocation as the constructor, so coordinate access keeps
            // working after a detach.
            this._points = NewPoints();
            this._needFree = true;
            return new IntPtr(points);
        }

        /// <summary>
        /// Removes the point, so IsEmpty turns true and the coordinates throw until a point is
        /// attached again.
        /// </summary>
        public virtual unsafe void SetEmpty()
        {
            CPoints empty = new CPoints();
            CModule.cyx(this._points, &empty);
        }

        private void ReleaseManaged()
        {
            this.dhj();
        }

        ~Point()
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
                // The finalizer path frees only an owned buffer, exactly like the disposing path.
                this.dhj();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected unsafe void SafeValidate()
        {
            // This holds after Dispose, which sets _points to null.
            if (this._points == null)
            {
                throw new Exception("_point is null");
            }
            // This holds after SetEmpty, or on an attached buffer that has no points.
            if (CModule.cyz(this._points) < 1)
            {
                throw new Exception("count num of _point is 0");
            }
        }

        public virtual unsafe IntPtr Handle
        {
            get
            {
                return new IntPtr(this._points);
            }
        }

        public virtual Dimension Dimension
        {
            get
            {
                return Dimension.M3Dimension;
            }
        }

        public virtual GeometryType GeometryType
        {
            get
            {
                return GeometryType.Point;
            }
        }

        public virtual unsafe bool IsEmpty
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                if ((this._points != null) && (CModule.cyz(this._points) >= 1))
                {
                    return false;
                }
                return true;
            }
        }

        public virtual unsafe double X
        {
            get
            {
                this.SafeValidate();
                // Only the first point is read; any further points in an attached buffer are
                // ignored by X, Y and Z.
                return *((double*) CModule.cza(this._points));
            }
            set
            {
                // The value is written straight into the buffer, so a borrowed buffer's owner sees
                // the change.
                this.SafeValidate();
                *((double*) CModule.cza(this._points)) = value;
            }
        }

        public virtual unsafe double Y
        {
            get
            {
                this.SafeValidate();
                return *((double*) ((byte*) CModule.cza(this._points) + 8));
            }
            set
            {
                // Y is the second double of the first point, 8 bytes in.
                this.SafeValidate();
                *((double*) ((byte*) CModule.cza(this._points) + 8)) = value;
            }
        }

        public virtual unsafe double Z
        {
            get
            {
                this.SafeValidate();
                return *((double*) ((byte*) CModule.cza(this._points) + 0x10));
            }
            set
            {
                // Z is the third double, 16 (0x10) bytes in.
                this.SafeValidate();
                *((double*) ((byte*) CModule.cza(this._points) + 0x10)) = value;
            }
        }

        public unsafe CPoints* _points;
        /// <summary>
        /// Set only by the parameterless constructor and DetachHandle; AttachHandle clears it.
        /// </summary>
        public bool _needFree;
    }
}
