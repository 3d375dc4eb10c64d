/*
 * Presents a Symbol's items as an IList<SymbolItem> with no storage of its own. Every member
 * forwards to the Symbol, so changes show at once and each read returns a new SymbolItem. Insert
 * always throws, and the indexer setter, Add and RemoveAt drop the boolean results of the native
 * calls. Dispose has nothing to release.
 */
using System;
using System.Collections.Generic;

namespace City.Data
{
    public class SymbolItemCollection : IList<SymbolItem>, IDisposable
    {
        public SymbolItemCollection(Symbol symbol)
        {
            pSymbol = symbol;
        }
        /// <summary>
        /// Every member calls through this symbol, so it must not be disposed while the collection
        /// is in use.
        /// </summary>
        public Symbol pSymbol;

        private void DisposeUserResources()
        {
        }

        private void DisposeNativeResources()
        {
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeUserResources();
            }
            else
            {
                DisposeNativeResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion


        #region IList<SymbolItem> Members

        /// <summary>
        /// Each get makes a new item. Set calls UpdateItem and ignores whether it succeeded.
        /// </summary>
        public virtual SymbolItem this[int i]
        {
            get
            {
                return pSymbol.GetItem(i);
            }
            set
            {
                pSymbol.UpdateItem(i, value);
            }
        }

        public virtual int IndexOf(SymbolItem value)
        {
            return pSymbol.IndexOf(value);
        }

        public virtual void Insert(int index, SymbolItem value)
        {
            // Always throws, so new items can only be appended with Add.
            throw new Exception("can not Insert");
        }

        public virtual void RemoveAt(int index)
        {
            pSymbol.DeleteItem(index);
        }

        #endregion

        #region ICollection<SymbolItem> Members

        public virtual int Count
        {
            get
            {
                return pSymbol.ItemNum;
            }
        }

        public virtual bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public virtual void Add(SymbolItem value)
        {
            pSymbol.AppendItem(value);
        }

        public virtual void Clear()
        {
            pSymbol.Clear();
        }

        public virtual bool Contains(SymbolItem value)
        {
            // Uses the same offset-244 field match as Symbol.IndexOf.
            return IndexOf(value) >= 0;
        }

        /// <summary>
        /// Copies every item into the array from index on, as far as the array reaches. With 5
        /// items and index 2, items 0 to 4 go into slots 2 to 6.
        /// </summary>
        public virtual void CopyTo(SymbolItem [] arr, int index)
        {
            // A null array returns quietly instead of throwing.
            if (arr == null) return;
            int i = 0;
            int endIndex = Count;
            // A negative index throws IndexOutOfRangeException on the first write, since the loop
            // checks only the upper end of the array.
            for( i = 0; i < endIndex && index + i < arr.Length; i++)
            {
                arr[index + i]=pSymbol.GetItem(i);
            }
        }

        public virtual bool Remove(SymbolItem value)
        {
            // Removes only the first match and returns true even when the native delete fails.
            int i = IndexOf(value);
            if (i < 0)
            {
                return false;
            }
            RemoveAt(i);
            return true;
        }

        #endregion

        #region IEnumerable<SymbolItem> Members

        public virtual IEnumerator<SymbolItem> GetEnumerator()
        {
            return new SymbolItemCollectionEnumerator(this);
        }
        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Both non-generic routes end in GetEnumerator, which makes a new enumerator starting at
        /// -1 on each call.
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumerator2()
        {
            return GetEnumerator();

        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator2();
        }
        #endregion
    }
}
