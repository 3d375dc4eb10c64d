/*
 * Presents a native CVarLine as an IList of Point3D, viewing its records as D_3DOT structures
 * through the pointer Module1.cxb returns, with the count taken from Module1.cxa. It follows
 * Point2DCollection but passes 3 where that class passes 2 to Module1.ctr and Module1.cwz. The
 * line is owned when created here and borrowed when attached, which _needFree records for Dispose.
 * Points from the indexer and enumerator borrow record memory, so writes through them edit the
 * line, while Insert and RemoveAt rebuild the records in a temporary buffer and write them back in
 * one call.
 */
using System;
using System.Collections.Generic;

namespace City.Data
{
    public unsafe partial class Point3DCollection : IList<Point3D>, IHandleWrapper, IDisposable
    {
        /// <summary>
        /// True only while the line was made here, by the parameterless constructor or
        /// DetachHandle.
        /// </summary>
        protected bool _needFree;
        protected CVarLine* _pCVarLine;

        /// <summary>
        /// Borrows the caller's line; Dispose leaves it to the caller.
        /// </summary>
        public Point3DCollection(IntPtr pCVarLine)
        {
            AttachHandle(pCVarLine);
        }

        public Point3DCollection()
        {
            // Owns a new empty line, which Dispose frees.
            _pCVarLine = Module1.CVarLine_New();
            _needFree = true;
        }

        public virtual void AttachHandle(IntPtr pCVarLine)
        {
            // Frees the old line only if this collection owns it, then borrows the given one.
            if (_needFree && _pCVarLine != null)
                Module1.CVarLine_Delete(_pCVarLine);
            _pCVarLine = (CVarLine*)pCVarLine.ToPointer();
            _needFree = false;
        }

        /// <summary>
        /// Hands the line to the caller, who then owns it. A new empty owned line takes its place.
        /// </summary>
        public virtual IntPtr DetachHandle()
        {
            CVarLine* line = _pCVarLine;
            _pCVarLine = Module1.CVarLine_New();
            _needFree = true;
            return new IntPtr(line);
        }

        public virtual IntPtr Handle
        {
            get
            {
                return new IntPtr(_pCVarLine);
            }
        }

        public virtual int Count
        {
            get
            {
                // Read fresh from the native line each time rather than cached.
                return Module1.cxa(_pCVarLine);
            }
        }

        public virtual bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public virtual void Clear()
        {
            // Empties the line in place, so a borrowed line is emptied for its owner too.
            Module1.cwz(_pCVarLine, null, 0, 3, 0);
        }

        public virtual void Add(Point3D item)
        {
            // The item's handle is passed as is; a null item throws NullReferenceException when
            // Handle is read.
            Module1.ctr(_pCVarLine, item.Handle.ToPointer(), 1, 3, 0);
        }

        public virtual bool Contains(Point3D item)
        {
            // Exact match on all three coordinates, like the Point3D == operator; the loop reads
            // the count again on each pass.
            D_3DOT* pdot = (D_3DOT*)Module1.cxb(_pCVarLine);
            int i;
            for (i = 0; i < Module1.cxa(_pCVarLine); i++)
            {
                if (Math.Abs(pdot[i].dX - item.X) < double.Epsilon && Math.Abs(pdot[i].dY - item.Y) < double.Epsilon && Math.Abs(pdot[i].dZ - item.Z) < double.Epsilon)
                    return true;
            }
            return false;
        }

        public virtual void CopyTo(Point3D[] arr, int arrayIndex)
        {
            // Every point goes to arr from arrayIndex on, as the enumerator hands it out.
            for (int i = 0; i < Count; i++)
            {
                // Each entry is a borrowing view of a record, not a copy, and arr needs Count free
                // slots from arrayIndex on.
                arr[arrayIndex + i] = this[i];
            }
        }

        public virtual bool Remove(Point3D item)
        {
            bool result;
            // Only the first exact match is removed.
            int index = IndexOf(item);
            if (index < 0)
                result = false;
            else
            {
                RemoveAt(index);
                result = true;
            }
            return result;
        }

        public virtual IEnumerator<Point3D> GetEnumerator()
        {
            // The enumerator keeps the raw line pointer without owning it.
            return new Point3DCollectionEnumerator(Handle);
        }

        public virtual System.Collections.IEnumerator GetObjectEnumerator()
        {
            return GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetObjectEnumerator();
        }

        public virtual Point3D this[int index]
        {
            get
            {
                // With no records Count - 1 is -1, so any index throws.
                if (index < 0 || index > Count - 1)
                    throw (new Exception("out of array"));
                D_3DOT* pdot = (D_3DOT*)Module1.cxb(_pCVarLine);
                Point3D result;
                // The parameterless constructor allocates a zeroed block that AttachHandle deletes
                // straight away; the result then borrows the record, so its Dispose and finalizer
                // free nothing and its setters edit the line.
                result = new Point3D();
                result.AttachHandle(new IntPtr(pdot + index));
                return result;
            }

            set
            {
                if (index < 0 || index > Count - 1)
                    throw (new Exception("out of array"));
                D_3DOT* pdot = (D_3DOT*)Module1.cxb(_pCVarLine);
                // Copies values only; value keeps its own block.
                pdot[index].dX = value.X;
                pdot[index].dY = value.Y;
                pdot[index].dZ = value.Z;
            }
        }

        public virtual int IndexOf(Point3D item)
        {
            int i;
            D_3DOT* pdot = (D_3DOT*)Module1.cxb(_pCVarLine);
            for (i = 0; i < Module1.cxa(_pCVarLine); i++)
            {
                if (Math.Abs(pdot[i].dX - item.X) < double.Epsilon && Math.Abs(pdot[i].dY - item.Y) < double.Epsilon && Math.Abs(pdot[i].dZ - item.Z) < double.Epsilon)
                {
                    return i;
                }
            }
            return -1;
        }

        public virtual void Insert(int index, Point3D item)
        {
            int i;
            D_3DOT* pTemp;
            int j = 0;
            int iCount = Module1.cxa(_pCVarLine);
            uint uCount = (uint)(iCount + 1);
            // Room for iCount + 1 records of 24 bytes. 178956970 is the largest count whose size
            // fits a uint (178956970 * 24 = 4294967280); larger counts ask for uint.MaxValue
            // rather than a wrapped size.
            pTemp = (D_3DOT*)Module1.csz(uCount <= 178956970u ? uCount * 24u : uint.MaxValue);
            D_3DOT* pdot = (D_3DOT*)Module1.cxb(_pCVarLine);

            // Example with 2 records and index 0: pTemp gets item, pdot[0], pdot[1], and j reaches
            // 3. With index 2 or a negative index, i never equals it, j ends at 2, and item is
            // appended after the loop.
            for (i = 0; i < iCount; i++)
            {
                if (i == index)
                {
                    // The item's bytes are copied into the buffer, so the line is handed its
                    // values, not its block.
                    Module1.memcpy(pTemp + j, item._dot, (uint)sizeof(D_3DOT));
                    j++;
                }
                Module1.memcpy(pTemp + j, pdot + i, (uint)sizeof(D_3DOT));
                j++;
            }
            if (j == iCount)
                Module1.memcpy(pTemp + j, item._dot, (uint)sizeof(D_3DOT));
            // All iCount + 1 records are written back before the temporary buffer is released.
            Module1.cwz(_pCVarLine, pTemp, iCount + 1, 3, 0);
            Module1.crm(pTemp);
        }

        public virtual void RemoveAt(int index)
        {
            int i;
            D_3DOT* pTemp;
            int j = 0;
            int iCount = Module1.cxa(_pCVarLine);
            // An invalid index throws before anything is allocated or written.
            if (index < 0 || index > iCount - 1)
                throw (new Exception("out of array"));
            uint uCount = (uint)(iCount - 1);
            // Same cap as Insert, sized for iCount - 1 records; removing the last remaining record
            // asks for zero bytes.
            pTemp = (D_3DOT*)Module1.csz(uCount <= 178956970u ? uCount * 24u : uint.MaxValue);
            D_3DOT* pdot = (D_3DOT*)Module1.cxb(_pCVarLine);

            // Copies every record except the one at index; iCount - 1 are written back.
            for (i = 0; i < iCount; i++)
            {
                if (i == index)
                    continue;
                else
                    Module1.memcpy(pTemp + j, pdot + i, (uint)sizeof(D_3DOT));
                j++;
            }
            // Write-back comes before the buffer is released, the same order Insert uses.
            Module1.cwz(_pCVarLine, pTemp, iCount - 1, 3, 0);
            Module1.crm(pTemp);
        }

        public virtual void AddRange(Point3D[] points)
        {
            // Each point is added as by Add; a null entry throws after the earlier points were
            // already added.
            for (int i = 0; i < points.Length; i++)
            {
                Point3D point = points[i];
                Module1.ctr(_pCVarLine, point.Handle.ToPointer(), 1, 3, 0);
            }
        }

        public virtual void AddRange(System.Collections.Generic.IEnumerable<Point3D> points)
        {
            IEnumerator<Point3D> enumerator = points.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    Point3D current = enumerator.Current;
                    Module1.ctr(_pCVarLine, current.Handle.ToPointer(), 1, 3, 0);
                }
            }
            finally
            {
                // Runs even when adding throws, as a foreach loop would.
                if (enumerator != null)
                    enumerator.Dispose();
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
            // A borrowed line is left to its owner.
            if (_needFree && _pCVarLine != null)
                Module1.CVarLine_Delete(_pCVarLine);
            // Cleared for borrowed lines too, so nothing here refers to the line after Dispose.
            _pCVarLine = null;
            _needFree = false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public class Point3DCollectionEnumerator : IEnumerator<Point3D>
        {
            /// <summary>
            /// Borrowed from the collection; the enumerator never frees it.
            /// </summary>
            protected CVarLine* _pCVarLine;
            /// <summary>
            /// -1 before the first MoveNext and after Reset.
            /// </summary>
            protected int _index;

            public Point3DCollectionEnumerator(IntPtr pCVarLine)
            {
                _index = -1;
                _pCVarLine = (CVarLine*)pCVarLine.ToPointer();
            }

            System.Object System.Collections.IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            public virtual Point3D Current
            {
                get
                {
                    D_3DOT* pdot = (D_3DOT*)Module1.cxb(_pCVarLine);
                    Point3D result;
                    // Like the indexer, each read makes a new point whose own fresh block
                    // AttachHandle deletes, leaving it borrowing the record at _index.
                    result = new Point3D();
                    result.AttachHandle(new IntPtr(pdot + _index));
                    return result;
                }
            }

            public virtual bool MoveNext()
            {
                bool result;
                // The count is read again on each call, so records added during a walk are
                // reached. With 3 records _index steps -1, 0, 1, 2, and the fourth call returns
                // false.
                if (_index < Module1.cxa(_pCVarLine) - 1)
                {
                    _index = _index + 1;
                    result = true;
                }
                else
                    result = false;
                return result;
            }

            public virtual void Reset()
            {
                _index = -1;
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

            /// <summary>
            /// The line is not owned here, so there is nothing to free.
            /// </summary>
            private void Dispose_not_disposing()
            {
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
