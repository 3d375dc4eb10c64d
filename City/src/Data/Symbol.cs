/*
 * Wraps a native CGarnebexSymbol pointer and exposes its attributes and items through Module1
 * calls. A flag records whether this wrapper owns the pointer. The parameterless constructor and
 * DetachHandle create an owned symbol, the IntPtr constructor wraps one it does not own, and
 * Dispose frees only owned ones. Item reads fill new SymbolItem objects. SymbolItemCollection
 * offers a list view that forwards every call back to these methods.
 */
using System;

namespace City.Data
{
    unsafe public class Symbol : IHandleWrapper, IDisposable
    {
        public Symbol(IntPtr pCGarnebexSymbol)
        {
            AttachHandle(pCGarnebexSymbol);
        }

        /// <summary>
        /// Owns a new empty symbol for the library to fill (SymbolLib.GetSymbol); Dispose frees it.
        /// </summary>
        public Symbol()
        {
            _pCGarnebexSymbol = Module1.CGarnebexSymbol_New();
            _needFree = true;
        }
        /// <summary>
        /// The native symbol that every member reads; it is null after an owned symbol is disposed.
        /// </summary>
        public CGarnebexSymbol* _pCGarnebexSymbol;
        /// <summary>
        /// True when Dispose must free _pCGarnebexSymbol; false for a pointer given to the IntPtr
        /// constructor.
        /// </summary>
        public bool _needFree;

        private void DisposeUserResources()
        {
            DisposeNativeResources();
        }

        /// <summary>
        /// Frees through Module1.coa only when owned, then nulls the pointer so a second Dispose
        /// does nothing.
        /// </summary>
        private void DisposeNativeResources()
        {
            if (_needFree && _pCGarnebexSymbol != null)
            {
                CGarnebexSymbol *symbol = _pCGarnebexSymbol;
                if (symbol != null)
                {
                    Module1.coa(symbol, 1);
                }
                _pCGarnebexSymbol = null;
            }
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

        #region IHandleWrapper Members
        /// <summary>
        /// When the current symbol is owned, it is freed before the new pointer takes its place, so
        /// it is not left behind.
        /// </summary>
        public virtual void AttachHandle(IntPtr pCGarnebexSymbol)
        {
            if (_needFree && _pCGarnebexSymbol != null) {
                CGarnebexSymbol *symbol = _pCGarnebexSymbol;
                if (symbol != null)
                {
                    Module1.coa(symbol, 1);
                }
            }
            _pCGarnebexSymbol = (CGarnebexSymbol*)pCGarnebexSymbol.ToPointer();
        }

        /// <summary>
        /// Hands the symbol to the caller, who then owns it. A new empty owned symbol takes its
        /// place.
        /// </summary>
        public virtual IntPtr DetachHandle()
        {
            // Once the new owned symbol replaces it, this wrapper no longer frees the old pointer.
            CGarnebexSymbol* symbol = _pCGarnebexSymbol;
            _pCGarnebexSymbol = Module1.CGarnebexSymbol_New();
            _needFree = true;
            return new IntPtr(symbol);
        }

        /// <summary>
        /// Returns IntPtr.Zero after an owned symbol has been disposed.
        /// </summary>
        public virtual IntPtr Handle
        {
            get
            {
                return new IntPtr(_pCGarnebexSymbol);
            }
        }

        #endregion

        //ID
        public Int32 ID
        {
            get
            {
                return Module1.dez(_pCGarnebexSymbol);
            }
        }

        //符号类型
        public SymbolType Type
        {
            get
            {
                return (SymbolType)Module1.dey(_pCGarnebexSymbol);
            }
        }

        //是否已被删除
        public bool IsErased
        {
            get { return Module1.dex(_pCGarnebexSymbol) != 0; }
        }

        //辅助线ID
        public Int32 AssitLinId
        {
            get { Int32 assitLinID = Module1.dew(_pCGarnebexSymbol); return assitLinID; }
        }

        //边框
        public Envelope Envelope
        {
            // Each read makes a new Envelope and has the native call fill its rectangle.
            get
            {
                Envelope rc = null;
                rc = new Envelope();
                Module1.deu(_pCGarnebexSymbol, rc._rc);
                return rc;
            }
        }

        //符号图形集
        public SymbolItemCollection items
        {
            // Returns a new collection on each read; the collection holds this symbol and stores
            // no items of its own.
            get { SymbolItemCollection symbolItemCol = new SymbolItemCollection(this); return symbolItemCol; }
        }

        //符号图形数量
        public Int32 ItemNum
        {
            get { Int32 itemNum = Module1.det(_pCGarnebexSymbol); return itemNum; }
        }

        //读取符号图形
        public SymbolItem GetItem(Int32 index)
        {
            // Each call makes a new owned SymbolItem for the native call to fill, and disposing it
            // frees that item. The index is narrowed to Int16, so 40000 becomes -25536.
            SymbolItem item = null;
            item = new SymbolItem();
            Module1.des(_pCGarnebexSymbol, (Int16)index, item._pCGarnebexSymbolItem);
            return item;
        }

        //追加符号图形
        public bool AppendItem(SymbolItem item)
        {
            // A nonzero result from the native call counts as success; the same holds for
            // UpdateItem and DeleteItem.
            return Module1.der(_pCGarnebexSymbol, item._pCGarnebexSymbolItem) != 0;
        }

        //更新符号图形
        public bool UpdateItem(Int32 index, SymbolItem item)
        {
            return Module1.deq(_pCGarnebexSymbol, (Int16)index, item._pCGarnebexSymbolItem) != 0;
        }

        //删除符号图形
        public bool DeleteItem(Int32 index)
        {
            return Module1.dep(_pCGarnebexSymbol, (Int16)index) != 0;
        }

        /// <summary>
        /// Matches items by the int at offset 244 of the native item, not by object identity, and
        /// returns the first matching index or -1. ItemNum and GetItem run on every pass, so each
        /// step makes a new item.
        /// </summary>
        public Int32 IndexOf(SymbolItem item)
        {
            Int32 i = 0;
            SymbolItem itm = null;
            for (i = 0; (i < this.ItemNum); i++)
            {
                itm = this.GetItem(i);
                if (*(int*)((byte*)itm._pCGarnebexSymbolItem + 244) == *(int*)((byte*)item._pCGarnebexSymbolItem + 244))
                    return i;
            }
            return -1;
        }

        //清除所有符号图形
        public void Clear()
        {
            Module1.deo(_pCGarnebexSymbol);
        }
    }
}
