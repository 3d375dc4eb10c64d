/*
 * Wraps a native buffer of 3D points (CPoints) and uses _needFree to track whether this wrapper
 * owns it. A buffer passed to the constructor or to AttachHandle is borrowed and is never freed
 * here. DetachHandle gives the current buffer away and replaces it with a newly allocated owned
 * one, which dhl frees on Dispose or finalization. The indexer and both enumerators return Point3D
 * objects built on addresses inside the buffer's storage.
 */
namespace City.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public partial class Multipoint : IHandleWrapper, IEnumerable<Point3D>, IGeometry, IMultipoint, IDisposable
    {
        public Multipoint(IntPtr pCPoints)
        {
            this.AttachHandle(pCPoints);
        }

        /// <summary>
        /// Frees the buffer only when this wrapper owns it; a borrowed buffer is left to its owner.
        /// </summary>
        private unsafe void dhl()
        {
            // Both the Dispose(true) and finalizer paths end here. Nulling the pointer and
            // clearing the flag afterwards make a second call do nothing.
            if (this._needFree && (this._points != null))
            {
                Module1.CPoints_Delete(this._points);
            }
            this._points = null;
            this._needFree = false;
        }

        public virtual unsafe void AttachHandle(IntPtr pCPoints)
        {
            // An owned buffer is freed before it is replaced. The new one is borrowed, so whoever
            // passed it stays responsible for freeing it.
            if (this._needFree && (this._points != null))
            {
                Module1.CPoints_Delete(this._points);
            }
            this._points = (CPoints*) pCPoints.ToPointer();
            this._needFree = false;
        }

        /// <summary>
        /// Hands the buffer to the caller, who then owns it. A new empty owned buffer takes its
        /// place.
        /// </summary>
        public virtual unsafe IntPtr DetachHandle()
        {
            CPoints* points = this._points;
            // A new owned buffer takes the old one's place, so the wrapper can still be used after
            // detaching and dhl frees only this replacement.
            this._points = (CPoints*) Module1.@new((uint) sizeof(CPoints));
            this._needFree = true;
            return new IntPtr(points);
        }

        /// <summary>
        /// Removes every point in place, so a borrowed buffer is emptied for its owner too.
        /// </summary>
        public virtual unsafe void SetEmpty()
        {
            CPoints empty = new CPoints();
            CModule.cyx(this._points, &empty);
        }

        private void ReleaseManaged()
        {
            this.dhl();
        }

        public unsafe void Add(Point3D point)
        {
            // The point is passed by its handle, read as a D_3DOT, and czb takes it into the
            // buffer; points are added in call order.
            CModule.czb(this._points, (D_3DOT*) point.Handle.ToPointer());
        }

        public void AddRange(Point3D[] points)
        {
            // A null array throws at the foreach; otherwise the points are added in array order.
            foreach (Point3D point in points)
            {
                this.Add(point);
            }
        }

        public virtual unsafe VarLine ToVarLine()
        {
            VarLine line = new VarLine();
            // ctu fills the new line's native buffer from the whole point buffer, the same call
            // InitializeAnyLine makes for a line record.
            CModule.ctu(line._varLine, this._points);
            return line;
        }

        public virtual unsafe IEnumerator<Point3D> GetEnumerator()
        {
            int i;
            // The list is presized to the count. Element i is built on the address cza start +
            // i·sizeof(D_3DOT), so i = 2 points two D_3DOT sizes past the start.
            List<Point3D> list = new List<Point3D>(CModule.cyz(this._points));
            for (i = 0; i < CModule.cyz(this._points); i++)
            {
                list.Add(new Point3D(new IntPtr((byte*) CModule.cza(this._points) + (i * sizeof(D_3DOT)))));
            }
            return list.GetEnumerator();
        }

        public virtual unsafe IEnumerator GetObjectEnumerator()
        {
            int i;
            // The non-generic enumerator builds the same address-based wrappers, but into an
            // array.
            Point3D[] pointArray = new Point3D[CModule.cyz(this._points)];
            for (i = 0; i < CModule.cyz(this._points); i++)
            {
                pointArray[i] = new Point3D(new IntPtr((byte*) CModule.cza(this._points) + (i * sizeof(D_3DOT))));
            }
            return pointArray.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetObjectEnumerator();
        }

        public static unsafe explicit operator Point(Multipoint points)
        {
            Point point = null;
            point = new Point();
            // The result is a new owned Point, and cyx sets its buffer from the multipoint's
            // (SetEmpty uses the same call with an empty buffer). The Point's X, Y and Z then read
            // only the first element.
            CModule.cyx(point._points, points._points);
            return point;
        }

        ~Multipoint()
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
                this.dhl();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual unsafe int Count
        {
            get
            {
                return CModule.cyz(this._points);
            }
        }

        public virtual unsafe IntPtr Handle
        {
            get
            {
                return new IntPtr(this._points);
            }
        }

        public virtual unsafe Point3D this[int i]
        {
            get
            {
                // The indexer does no bounds check of its own, so i must lie in [0, Count).
                return new Point3D(new IntPtr((byte*) CModule.cza(this._points) + (i * sizeof(D_3DOT))));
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
                return GeometryType.Multipoint;
            }
        }

        public virtual unsafe bool IsEmpty
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // A null buffer, as left by Dispose, counts as empty instead of throwing.
                if ((this._points != null) && (CModule.cyz(this._points) >= 1))
                {
                    return false;
                }
                return true;
            }
        }

        public unsafe CPoints* _points;
        /// <summary>
        /// True only for a buffer this wrapper allocated itself, in DetachHandle; attached buffers
        /// keep it false.
        /// </summary>
        public bool _needFree;
    }
}
