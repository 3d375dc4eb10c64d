using System;
using System.Collections.Generic;

namespace City.Data
{
    public unsafe partial class Point3DCollection : IList<Point3D>, IHandleWrapper, IDisposable
    {
        /// <summary>
        /// A live view over a native CVarLine of 24-byte D_3DOT records. Reads and writes go
        /// directly to native memory.
        /// </summary>
        protected bool _needFree;
        protected CVarLine* _pCVarLine;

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
                IntPtr result;
                result = new IntPtr(_pCVarLine);
                return result;
            }
        }

        public virtual int Count
        {
            get
            {
                int result = Module1.cxa(_pCVarLine);
                return result;
            }
        }

        public virtual bool IsReadOnly
        {
            get
            {
                bool result = false;
                return result;
            }
        }

        public virtual void Clear()
        {
            // Empties the line in place, so a borrowed line is emptied for its owner too.
            Module1.cwz(_pCVarLine, null, 0, 3, 0);
        }

        public virtual void Add(Point3D item)
        {
            // The 1 is the point count and the 3 the dimension. The call is given the item's own
            // memory.
            Module1.ctr(_pCVarLine, item.Handle.ToPointer(), 1, 3, 0);
        }

        public virtual bool Contains(Point3D item)
        {
            D_3DOT* pdot = (D_3DOT*)Module1.cxb(_pCVarLine);
            int i;
            for (i = 0; i < Module1.cxa(_pCVarLine); i++)
            {
                // The tolerance is the smallest positive double, so this is exact equality on X, Y
                // and Z.
                if (Math.Abs(pdot[i].dX - item.X) < 4.94065645841247E-324 && Math.Abs(pdot[i].dY - item.Y) < 4.94065645841247E-324 && Math.Abs(pdot[i].dZ - item.Z) < 4.94065645841247E-324)
                    return true;
            }
            return false;
        }

        public virtual void CopyTo(Point3D[] arr, int arrayIndex)
        {
            // Every point goes to arr from arrayIndex on, as the enumerator hands it out.
            for (int i = 0; i < Count; i++)
            {
                arr[arrayIndex + i] = this[i];
            }
        }

        public virtual bool Remove(Point3D item)
        {
            bool result6;
            int index = IndexOf(item);
            if (index < 0)
                result6 = false;
            else
            {
                RemoveAt(index);
                result6 = true;
            }
            return result6;
        }

        public virtual IEnumerator<Point3D> GetEnumerator()
        {
            IEnumerator<Point3D> result8 = new Point3DCollectionEnumerator(Handle);
            return result8;
        }

        public virtual System.Collections.IEnumerator GetObjectEnumerator()
        {
            System.Collections.IEnumerator result9 = GetEnumerator();
            return result9;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetObjectEnumerator();
        }

        public virtual Point3D this[int index]
        {
            get
            {
                if (index < 0 || index > Count - 1)
                    throw (new Exception("out of array"));
                Point3D result12;
                D_3DOT* pdot = (D_3DOT*)Module1.cxb(_pCVarLine);
                Point3D result13;
                // This first allocates an owned zeroed block. AttachHandle frees that block and
                // then borrows the line's record.
                result13 = new Point3D();
                result13.AttachHandle(new IntPtr(pdot + index));
                result12 = result13;
                return result12;
            }

            set
            {
                if (index < 0 || index > Count - 1)
                    throw (new Exception("out of array"));
                D_3DOT* pdot = (D_3DOT*)Module1.cxb(_pCVarLine);
                pdot[index].dX = value.X;
                pdot[index].dY = value.Y;
                pdot[index].dZ = value.Z;
            }
        }

        public virtual int IndexOf(Point3D item)
        {
            int result;
            int i;
            D_3DOT* pdot = (D_3DOT*)Module1.cxb(_pCVarLine);
            for (i = 0; i < Module1.cxa(_pCVarLine); i++)
            {
                if (Math.Abs(pdot[i].dX - item.X) < 4.94065645841247E-324 && Math.Abs(pdot[i].dY - item.Y) < 4.94065645841247E-324 && Math.Abs(pdot[i].dZ - item.Z) < 4.94065645841247E-324)
                {
                    result = i;
                    return result;
                }
            }
            result = -1;
            return result;
        }

        public virtual void Insert(int index, Point3D item)
        {
            int i;
            D_3DOT* pTemp;
            int j = 0;
            int iCount = Module1.cxa(_pCVarLine);
            uint uCount = (uint)(iCount + 1);
            // 178956970 is the largest count whose product with 24 still fits in a uint. A larger
            // count requests uint.MaxValue so the size does not wrap.
            pTemp = (D_3DOT*)Module1.csz(uCount <= 178956970u ? uCount * 24u : uint.MaxValue);
            D_3DOT* pdot = (D_3DOT*)Module1.cxb(_pCVarLine);

            // Inserts item ahead of the record at index. Example: 2 points with index 0 give item,
            // p0, p1.
            for (i = 0; i < iCount; i++)
            {
                if (i == index)
                {
                    Module1.memcpy(pTemp + j, item._dot, 24U);
                    j++;
                }
                Module1.memcpy(pTemp + j, pdot + i, 24U);
                j++;
            }
            // An index equal to the count, or out of range, appends item at the end.
            if (j == iCount)
                Module1.memcpy(pTemp + j, item._dot, 24U);
            Module1.cwz(_pCVarLine, pTemp, iCount + 1, 3, 0);
            Module1.crm(pTemp);
        }

        public virtual void RemoveAt(int index)
        {
            int i;
            D_3DOT* pTemp;
            int j = 0;
            int iCount = Module1.cxa(_pCVarLine);
            if (index < 0 || index > iCount - 1)
                throw (new Exception("out of array"));
            uint uCount = (uint)(iCount - 1);
            pTemp = (D_3DOT*)Module1.csz(uCount <= 178956970u ? uCount * 24u : uint.MaxValue);
            D_3DOT* pdot = (D_3DOT*)Module1.cxb(_pCVarLine);

            // Copies every record except the one at index; iCount - 1 are written back.
            for (i = 0; i < iCount; i++)
            {
                if (i == index)
                    continue;
                else
                    Module1.memcpy(pTemp + j, pdot + i, 24U);
                j++;
            }
            Module1.cwz(_pCVarLine, pTemp, iCount - 1, 3, 0);
            Module1.crm(pTemp);
        }

        public virtual void AddRange(Point3D[] points)
        {
            Point3D[] componentArray = points;
            for (int i = 0; i < componentArray.Length; i++)
            {
                Point3D dP = componentArray[i];
                Module1.ctr(_pCVarLine, dP.Handle.ToPointer(), 1, 3, 0);
            }
        }

        public virtual void AddRange(System.Collections.Generic.IEnumerable<Point3D> points)
        {
            // The finally block always disposes the enumerator, even when a native add throws.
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
                IDisposable disposable = enumerator;
                if (disposable != null)
                    disposable.Dispose();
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
            _pCVarLine = null;
            _needFree = false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Reads the count again on each MoveNext, so it reflects edits made to the line while it
        /// runs.
        /// </summary>
        public class Point3DCollectionEnumerator : IEnumerator<Point3D>
        {
            protected CVarLine* _pCVarLine;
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
                    Object result = Current;
                    return result;
                }
            }

            public virtual Point3D Current
            {
                get
                {
                    Point3D result4;
                    D_3DOT* pdot = (D_3DOT*)Module1.cxb(_pCVarLine);
                    Point3D result5;
                    result5 = new Point3D();
                    // The owned block from the constructor is freed here. The returned point then
                    // borrows the record at _index.
                    result5.AttachHandle(new IntPtr(pdot + _index));
                    result4 = result5;
                    return result4;
                }
            }

            public virtual bool MoveNext()
            {
                bool result1;
                if (_index < Module1.cxa(_pCVarLine) - 1)
                {
                    _index = _index + 1;
                    result1 = true;
                }
                else
                    result1 = false;
                return result1;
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
