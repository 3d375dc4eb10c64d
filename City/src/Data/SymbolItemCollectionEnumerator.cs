/*
 * Walks a Symbol's items by index, starting before the first item at -1. MoveNext reads ItemNum on
 * each call, so deleting items during the walk shortens it. Current asks the Symbol for a new
 * SymbolItem on each read and does not check the index.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace City.Data
{
    unsafe public class SymbolItemCollectionEnumerator : IEnumerator<SymbolItem>
    {
        public SymbolItemCollectionEnumerator(SymbolItemCollection symbolItemCol)
        {
            currentIndex = -1;
            pSymbol = symbolItemCol.pSymbol;
        }
        public int currentIndex;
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

        #region IEnumerator<SymbolItem> Members

        public virtual SymbolItem Current
        {
            get
            {
                return pSymbol.GetItem(currentIndex);
            }
        }

        #endregion

        #region IEnumerator Members

        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        public virtual bool MoveNext()
        {
            bool ret = false;
            // With 3 items the index goes -1, 0, 1, 2 and then stops, because 2 < 3 - 1 fails.
            // With no items, -1 < -1 fails at once.
            if (currentIndex > -2 && currentIndex < pSymbol.ItemNum - 1)
            {
                currentIndex++;
                ret = true;
            }
            else
            {
                ret = false;
            }
            return ret;
        }

        public virtual void Reset()
        {
            // Returns to -1 so the next MoveNext starts at the first item.
            currentIndex = -1;
        }

        #endregion
    }
}
