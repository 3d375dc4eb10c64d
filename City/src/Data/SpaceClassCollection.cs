/*
 * Presents the classes of a GeometryNetClass as an IList<SpaceClass> without caching anything:
 * counts, reads, additions and removals all go to the network on each call. Each read by index
 * builds a new SpaceClass wrapper, so classes are matched by Url in IndexOf, by Id when removed,
 * and by Name in the string indexer. Insert and the index setter throw, and the nested enumerator
 * walks the indices through the int indexer.
 */
using System;
using System.Collections.Generic;
using System.Collections;
namespace City.Data
{
    public class SpaceClassCollection : IList<SpaceClass>, IDisposable
    {
        public SpaceClassCollection(GeometryNetClass geomNetCls)
        {
            // Keeps the network by reference without owning it; Dispose here leaves the network
            // untouched.
            _pGeomNet = geomNetCls;
        }
        public virtual SpaceClass this[string name]
        {
            get
            {
                IEnumerator<SpaceClass> enumerator = null;
                SpaceClass cur = null;
                enumerator = this.GetEnumerator();
                try
                {
                    // Walks the classes in order; Name.Equals is exact and case-sensitive, the
                    // first match is returned and null means none.
                    while (enumerator.MoveNext())
                    {
                        cur = enumerator.Current;
                        if (cur.Name.Equals(name))
                         return cur; 
                    }
                }
                finally
                {
                    enumerator.Dispose();
                }
                return null;
            }
        }
       
        #region IList<SpaceClass> 成员

        public virtual SpaceClass this[int i]
        {
            get { return _pGeomNet.GetSpaceClass(i); }
            set { throw new Exception("no implement"); }
        }

        public virtual void Add(SpaceClass value)
        {
            // Adds by value's Id; the native result is dropped.
            _pGeomNet.AddSpaceClass(value.Id);
        }

        public virtual void Clear()
        {
            _pGeomNet.ClearSpaceClass();
        }

        public virtual bool Contains(SpaceClass value)
        {
            return this.IndexOf(value) > -1;
        }

        /// <summary>
        /// arr needs Count free slots from index on, or the array write throws.
        /// </summary>
        public virtual void CopyTo(SpaceClass[] arr, int index)
        {
           int i;
           if (arr == null)
               arr = new SpaceClass[this.Count-index];
            

           // Every class goes to arr from index on.
           for (i = 0; i < this.Count; i++)
           {
               arr[index + i] = _pGeomNet.GetSpaceClass(i);
           }
        }

        public virtual int Count
        {
            // Read from the network each time, so it follows changes made elsewhere.
            get { return _pGeomNet.ClassCount; }
        }

        public virtual bool IsReadOnly
        {
            // Reports false: Add, Remove and Clear reach the network, while Insert and the index
            // setter throw.
            get { return false; }
        }

        public virtual bool Remove(SpaceClass value)
        {
            return _pGeomNet.RemoveSpaceClass(value.Id);
        }

        #endregion

        #region IEnumerable<SpaceClass> 成员

        public virtual  IEnumerator<SpaceClass> GetEnumerator()
        {
            return new SpaceClassCollectionEnumerator(this);
        }
        public virtual IEnumerator GetEnumerator2()
        {
            return GetEnumerator();
        }

        #endregion

        #region IEnumerable 成员

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator2();
        }

        #endregion

        #region IDisposable 成员

        protected virtual void Dispose(bool disposing)
        {
        }
        public void Dispose()
        {
            Dispose(true);
            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region IList<SpaceClass> 成员


        public virtual int IndexOf(SpaceClass value)
        {
            int i = 0;
            for (i = 0; i < _pGeomNet.ClassCount; i++)
            {
                // value must be non-null. For example, if the class at index 2 has the same Url, 2
                // is returned; -1 is returned when none matches.
                if (value.Url.Equals(_pGeomNet.GetSpaceClass(i).Url))
                    return i;
            }
            return -1;
        }

        public virtual void Insert(int index, SpaceClass value)
        {
            throw new Exception("no implement");
        }

        public virtual void RemoveAt(int index)
        {
            // Reads the class at index only to get its Id, then removes by that Id.
            _pGeomNet.RemoveSpaceClass(_pGeomNet.GetSpaceClass(index).Id);
        }

        #endregion

        #region SpaceClassCollectionEnumerator
        public class SpaceClassCollectionEnumerator : IEnumerator<SpaceClass>
        {
            public SpaceClassCollectionEnumerator(SpaceClassCollection clsCol)
            {
                // -1 means before the first class, so MoveNext must run before Current is read.
                currentIndex = -1;
                _pClsCol = clsCol;
            }
            #region IEnumerator<SpaceClass> 成员

            public virtual SpaceClass Current
            {
                // Each read builds a new wrapper through the collection's int indexer.
                get { return _pClsCol[currentIndex]; }
            }

            #endregion

            #region IDisposable 成员

            protected virtual void Dispose(bool disposing)
            {
            }

            public void Dispose()
            {
                Dispose(true);
                // Take yourself off the Finalization queue 
                // to prevent finalization code for this object
                // from executing a second time.
                GC.SuppressFinalize(this);
            }
            #endregion

            #region IEnumerator 成员

            object System.Collections.IEnumerator.Current
            {
                get { return this.Current; }
            }
            #endregion

            #region IEnumerator 成员

            public virtual bool MoveNext()
            {
                // Count is re-read at each step. For example, with 3 classes the index goes -1, 0,
                // 1, 2 with true returned each time; then 2 < 2 fails and false is returned. With
                // no classes, the first call returns false.
                if (currentIndex > -2 && currentIndex < (_pClsCol.Count - 1))
                {
                    currentIndex++;
                    return true;
                }
                else
                    return false;
            }

            public virtual void Reset()
            {
                currentIndex = -1;
            }

            #endregion
            /// <summary>
            /// Both fields are public, so callers can move the position or replace the collection
            /// directly.
            /// </summary>
            public int currentIndex;
            public SpaceClassCollection _pClsCol;
        }
        #endregion

       public GeometryNetClass _pGeomNet;
    }

}
