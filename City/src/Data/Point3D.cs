/*
 * Wraps X, Y and Z doubles held in native memory behind a D_3DOT pointer, either a block it
 * allocates and owns or one it borrows, such as a record in a Point3DCollection line. _needFree
 * marks ownership: AttachHandle deletes an owned block and starts borrowing, DetachHandle hands
 * the block out and takes a fresh zeroed one, and Dispose or the finalizer deletes only an owned
 * block. The coordinate properties go straight through the pointer, and the explicit conversion
 * copies X and Y into a new owned Point2D.
 */
using System;
using City.Data;

namespace City.Data
{
    public unsafe class Point3D : IHandleWrapper, IPoint3D, IDisposable
    {
        internal D_3DOT* _dot;
        /// <summary>
        /// True while _dot was allocated here and must be deleted by this wrapper.
        /// </summary>
        internal bool _needFree;

        public Point3D(double x, double y, double z)
        {
            _dot = (D_3DOT*)Module1.@new((uint)sizeof(D_3DOT));
            _needFree = true;
            _dot->dX = x;
            _dot->dY = y;
            _dot->dZ = z;
        }

        public Point3D(IntPtr pD_3DOT)
        {
            // Borrows the caller's memory, as Point2D(IntPtr) does; the memory must outlive the
            // wrapper.
            AttachHandle(pD_3DOT);
        }

        public Point3D()
        {
            _dot = (D_3DOT*)Module1.@new((uint)sizeof(D_3DOT));
            _needFree = true;
            // Zeroing makes a new point read as (0, 0, 0).
            Module1.memset(_dot, 0, (uint)sizeof(D_3DOT));
        }

        public virtual void AttachHandle(IntPtr pD_3DOT)
        {
            // An owned block is deleted before borrowing. Point3DCollection depends on this: its
            // indexer and enumerator build a point with the parameterless constructor, whose fresh
            // block is freed here at once.
            if (_needFree)
                Module1.delete(_dot);
            _dot = (D_3DOT*)((void*)pD_3DOT);
            _needFree = false;
        }

        public virtual IntPtr DetachHandle()
        {
            D_3DOT* pdot = _dot;
            // The wrapper stays usable with a zeroed block; if the old block was owned, whoever
            // took the returned pointer must now delete it.
            _dot = (D_3DOT*)Module1.@new((uint)sizeof(D_3DOT));
            _needFree = true;
            Module1.memset(_dot, 0, (uint)sizeof(D_3DOT));
            return new IntPtr(pdot);
        }

        public virtual IntPtr Handle
        {
            get
            {
                return new IntPtr(_dot);
            }
        }

        public static explicit operator Point2D(Point3D p3)
        {
            Point2D result = null;
            // Z is dropped; the result owns a new block and shares nothing with p3, and since
            // Point2D has no finalizer only its Dispose frees that block.
            result = new Point2D();
            result.X = p3.X;
            result.Y = p3.Y;
            return result;
        }

        public static bool operator ==(Point3D a, Point3D b)
        {
            // This is exact equality on all three coordinates, because the tolerance is the
            // smallest positive double. A null operand equals only another null.
            if ((object)a == null || (object)b == null)
                return (object)a == (object)b;
            return Math.Abs(a.X - b.X) < double.Epsilon && Math.Abs(a.Y - b.Y) < double.Epsilon && Math.Abs(a.Z - b.Z) < double.Epsilon;
        }

        public static bool operator !=(Point3D a, Point3D b)
        {
            return (a == b) == false;
        }

        public virtual double X
        {
            get
            {
                return _dot->dX;
            }

            set
            {
                _dot->dX = value;
            }
        }

        public virtual double Y
        {
            get
            {
                return _dot->dY;
            }

            set
            {
                _dot->dY = value;
            }
        }

        public virtual double Z
        {
            get
            {
                return _dot->dZ;
            }

            set
            {
                _dot->dZ = value;
            }
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Dispose_disposing();
            }
            else
            {
                Dispose_not_disposing();
            }
        }

        private void Dispose_disposing()
        {
            Dispose_not_disposing();
        }

        private void Dispose_not_disposing()
        {
            // Only memory this wrapper allocated is deleted, and only once.
            if (_needFree)
            {
                Module1.delete(_dot);
                _dot = null;
                _needFree = false;
            }
        }

        /// <summary>
        /// Frees an owned block when Dispose was never called; a borrowed block is left alone
        /// either way.
        /// </summary>
        ~Point3D()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
