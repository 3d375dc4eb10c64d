/*
 * Presents a native CVarLine as an IList of Point2D, reading records as D_DOT structures through
 * the pointer Module1.cxb returns and taking the count from Module1.cxa. The collection owns a
 * line it made and only borrows one passed to the constructor or AttachHandle; _needFree tracks
 * this for Dispose. Points handed out by the indexer and enumerator borrow record memory directly,
 * so writing their X or Y edits the line. Insert and RemoveAt build a resized copy in a temporary
 * buffer and write it back with Module1.cwz, while Add and AddRange pass each point's handle to
 * Module1.ctr.
 */
using System;
using System.Collections.Generic;
using City.Data;

namespace City.Data
{
    public unsafe partial class Point2DCollection : IList<Point2D>, IHandleWrapper, IDisposable
    {
        /// <summary>
        /// True only while the line was created here, by the parameterless constructor or
        /// DetachHandle.
        /// </summary>
        protected bool _needFree;
        protected CVarLine* _pCVarLine;

        /// <summary>
        /// Borrows the caller's line; Dispose will leave it alone.
        /// </summary>
        public Point2DCollection(IntPtr pCVarLine)
        {
            AttachHandle(pCVarLine);
        }

        public Point2DCollection()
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
                // Not cached: each read goes back to the native line, so it follows Add, Insert
                // and RemoveAt at once.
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
            Module1.cwz(_pCVarLine, null, 0, 2, 0);
        }

        public virtual void Add(Point2D item)
        {
            // The item's handle is passed, so an owned or a borrowed point is accepted alike; a
            // null item throws NullReferenceException when Handle is read.
            Module1.ctr(_pCVarLine, item.Handle.ToPointer(), 1, 2, 0);
        }

        public virtual bool Contains(Point2D item)
        {
            // Matches only exact coordinates, as the Point2D == operator does; the loop bound is
            // read again from Module1.cxa on each pass.
            D_DOT* dotPtr = (D_DOT*)Module1.cxb(_pCVarLine);
            int i;
            for (i = 0; i < Module1.cxa(_pCVarLine); i++)
                if (Math.Abs(dotPtr[i].dX - item.X) < double.Epsilon && Math.Abs(dotPtr[i].dY - item.Y) < double.Epsilon)
                    return true;
            return false;
        }

        public virtual void CopyTo(Point2D[] arr, int arrayIndex)
        {
            // Every point goes to arr from arrayIndex on, as the enumerator hands it out.
            for (int i = 0; i < Count; i++)
            {
                // this[i] returns a point that borrows the record, so the array entries view the
                // line rather than hold copies; arr needs Count free slots from arrayIndex on.
                arr[arrayIndex + i] = this[i];
            }
        }

        public virtual bool Remove(Point2D item)
        {
            bool result;
            // Only the first matching record is removed; later duplicates stay.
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

        public virtual IEnumerator<Point2D> GetEnumerator()
        {
            // The enumerator keeps only the raw line pointer and does not free it on Dispose.
            return new Point2DCollectionEnumerator(Handle);
        }

        public virtual System.Collections.IEnumerator GetObjectEnumerator()
        {
            return GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetObjectEnumerator();
        }

        public virtual Point2D this[int index]
        {
            get
            {
                // On an empty line Count - 1 is -1, so every index throws.
                if (index < 0 || index > Count - 1)
                    throw (new Exception("out of array"));
                D_DOT* dotPtr = (D_DOT*)Module1.cxb(_pCVarLine);
                // The returned point borrows the record itself: its Dispose frees nothing, and
                // edits through it change the line.
                return new Point2D(new IntPtr(dotPtr + index));
            }

            set
            {
                if (index < 0 || index > Count - 1)
                    throw (new Exception("out of array"));
                D_DOT* dotPtr = (D_DOT*)Module1.cxb(_pCVarLine);
                // Only the values are copied in; value keeps its own block.
                dotPtr[index].dX = value.X;
                dotPtr[index].dY = value.Y;
            }
        }

        public virtual int IndexOf(Point2D item)
        {
            int i;
            D_DOT* dotPtr = (D_DOT*)Module1.cxb(_pCVarLine);
            for (i = 0; i < Module1.cxa(_pCVarLine); i++)
                if (Math.Abs(dotPtr[i].dX - item.X) < double.Epsilon && Math.Abs(dotPtr[i].dY - item.Y) < double.Epsilon)
                {
                    return i;
                }
            return -1;
        }

        public virtual void Insert(int index, Point2D item)
        {
            int i;
            D_DOT* pTemp;
            int j = 0;
            int iCount = Module1.cxa(_pCVarLine);
            uint uCount = (uint)(iCount + 1);
            // Room for iCount + 1 records at 16 bytes each. 268435455 is the largest count whose
            // byte size fits a uint (268435455 * 16 = 4294967280); beyond it the request becomes
            // uint.MaxValue instead of a wrapped size.
            pTemp = (D_DOT*)Module1.csz(uCount <= 268435455u ? uCount * 16u : uint.MaxValue);
            D_DOT* pdot = (D_DOT*)Module1.cxb(_pCVarLine);

            // Example with 3 records and index 1: pTemp gets pdot[0], item, pdot[1], pdot[2], and
            // j ends at 4. With index 3, or any index past the end or negative, i never equals it,
            // so j stays 3 and the check after the loop appends item.
            for (i = 0; i < iCount; i++)
            {
                if (i == index)
                {
                    // The item's coordinates are copied into the buffer, not referenced.
                    Module1.memcpy(pTemp + j, item._dot, (uint)sizeof(D_DOT));
                    j++;
                }
                Module1.memcpy(pTemp + j, pdot + i, (uint)sizeof(D_DOT));
                j++;
            }
            if (j == iCount)
                Module1.memcpy(pTemp + j, item._dot, (uint)sizeof(D_DOT));
            // The rebuilt records are written to the line before the buffer is released with
            // Module1.crm, the same order RemoveAt uses.
            Module1.cwz(_pCVarLine, pTemp, iCount + 1, 2, 0);
            Module1.crm(pTemp);
        }

        public virtual void RemoveAt(int index)
        {
            int i;
            D_DOT* pTemp;
            int j = 0;
            int iCount = Module1.cxa(_pCVarLine);
            // Checked before allocating, so an invalid index leaves the line untouched.
            if (index < 0 || index > iCount - 1)
                throw (new Exception("out of array"));
            uint uCount = (uint)(iCount - 1);
            // Same size cap as in Insert, for iCount - 1 records; removing the only record asks
            // for zero bytes.
            pTemp = (D_DOT*)Module1.csz(uCount <= 268435455u ? uCount * 16u : uint.MaxValue);
            D_DOT* pdot = (D_DOT*)Module1.cxb(_pCVarLine);

            // Skips the record at index; iCount - 1 records are written back.
            for (i = 0; i < iCount; i++)
            {
                if (i == index)
                    continue;
                else
                    Module1.memcpy(pTemp + j, pdot + i, (uint)sizeof(D_DOT));
                j++;
            }
            Module1.cwz(_pCVarLine, pTemp, iCount - 1, 2, 0);
            Module1.crm(pTemp);
        }

        public virtual void AddRange(Point2D[] points)
        {
            // Each point is passed as in Add; a null entry throws partway, and the points before
            // it stay added.
            for (int i = 0; i < points.Length; i++)
            {
                Point2D pt = points[i];
                Module1.ctr(_pCVarLine, pt.Handle.ToPointer(), 1, 2, 0);
            }
        }

        public virtual void AddRange(System.Collections.Generic.IEnumerable<Point2D> points)
        {
            IEnumerator<Point2D> enumerator = points.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    Point2D current = enumerator.Current;
                    Module1.ctr(_pCVarLine, current.Handle.ToPointer(), 1, 2, 0);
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
            // Cleared whether or not the line was owned, so the collection no longer refers to it
            // after Dispose.
            _pCVarLine = null;
            _needFree = false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public class Point2DCollectionEnumerator : IEnumerator<Point2D>
        {
            /// <summary>
            /// Borrowed pointer to the line; the enumerator never frees it.
            /// </summary>
            protected CVarLine* _pCVarLine;
            /// <summary>
            /// -1 before the first MoveNext; Reset returns it here.
            /// </summary>
            protected int _index;
            public Point2DCollectionEnumerator(IntPtr pCVarLine)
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

            public virtual Point2D Current
            {
                get
                {
                    D_DOT* dotPtr = (D_DOT*)Module1.cxb(_pCVarLine);
                    // Each read builds a new Point2D that borrows the record at _index.
                    return new Point2D(new IntPtr(dotPtr + _index));
                }
            }

            public virtual bool MoveNext()
            {
                bool result;
                // The count is read again on every call, so records added during a walk are
                // reached. With 2 records _index goes -1, 0, 1, and the third call returns false.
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
            /// Nothing to free: the line belongs to the collection or its owner.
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
