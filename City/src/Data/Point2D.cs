/*
 * Wraps a pair of X and Y doubles held in native memory behind a D_DOT pointer, either a block the
 * wrapper allocates and owns or one it borrows, such as a record inside a Point2DCollection line.
 * The _needFree flag records which case holds: AttachHandle switches to borrowing, DetachHandle
 * hands the current block out and starts a fresh owned one, and Dispose deletes only an owned
 * block. X and Y read and write through the pointer, so changes to a borrowed point land in the
 * memory it points at.
 */
using System;
using City.Data;

namespace City.Data
{
    public unsafe class Point2D : IHandleWrapper, IPoint2D, IDisposable
    {
        internal D_DOT* _dot;
        /// <summary>
        /// True when this wrapper allocated _dot and must delete it; false for a borrowed block.
        /// </summary>
        internal bool _needFree;

        /// <summary>
        /// Copies the coordinates into a new owned block, so later changes to either point do not
        /// affect the other.
        /// </summary>
        public Point2D(Point2D point)
        {
            _dot = (D_DOT*)Module1.@new((uint)sizeof(D_DOT));
            _needFree = true;
            _dot->dX = point.X;
            _dot->dY = point.Y;
        }

        public Point2D(double x, double y)
        {
            _dot = (D_DOT*)Module1.@new((uint)sizeof(D_DOT));
            _needFree = true;
            _dot->dX = x;
            _dot->dY = y;
        }

        /// <summary>
        /// Borrows the given block; _needFree starts false, so AttachHandle deletes nothing first.
        /// </summary>
        public Point2D(IntPtr pD_DOT)
        {
            AttachHandle(pD_DOT);
        }

        public Point2D()
        {
            _dot = (D_DOT*)Module1.@new((uint)sizeof(D_DOT));
            _needFree = true;
            // Zeroing makes a new point read as (0, 0).
            Module1.memset(_dot, 0, (uint)sizeof(D_DOT));
        }

        public virtual void AttachHandle(IntPtr pD_DOT)
        {
            // An owned block is deleted before the pointer is replaced, because nothing else would
            // free it afterwards.
            if (_needFree && _dot != null)
                Module1.delete(_dot);
            _dot = (D_DOT*)pD_DOT.ToPointer();
            _needFree = false;
        }

        public virtual IntPtr DetachHandle()
        {
            D_DOT* pdot = _dot;
            // The wrapper keeps working with a fresh zeroed block it owns; if the old block was
            // owned, deleting it is now up to whoever took the returned pointer.
            _dot = (D_DOT*)Module1.@new((uint)sizeof(D_DOT));
            _needFree = true;
            Module1.memset(_dot, 0, (uint)sizeof(D_DOT));
            return new IntPtr(pdot);
        }

        public virtual IntPtr Handle
        {
            get
            {
                // Exposes the current block without giving up ownership; DetachHandle is the call
                // that hands it over.
                return new IntPtr(_dot);
            }
        }

        public static bool operator ==(Point2D a, Point2D b)
        {
            // The tolerance is the smallest positive double, so this is exact equality of X and Y.
            // A null operand equals only another null.
            if ((object)a == null || (object)b == null)
                return (object)a == (object)b;
            return Math.Abs(a.X - b.X) < double.Epsilon && Math.Abs(a.Y - b.Y) < double.Epsilon;
        }

        public static bool operator !=(Point2D a, Point2D b)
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
            // Borrowed memory is never deleted here. There is no finalizer, so an owned block is
            // freed only by Dispose, and only once.
            if (_needFree)
            {
                Module1.delete(_dot);
                _dot = null;
                _needFree = false;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
