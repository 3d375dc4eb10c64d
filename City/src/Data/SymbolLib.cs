/*
 * SymbolLib wraps a pointer to a symbol library and forwards every operation to a Module1 routine
 * with that pointer, turning a nonzero result into true. Whether the wrapper owns the pointer is
 * kept in _needFree: AttachHandle, Dispose and the finalizer destroy the object only when it is
 * set, and DetachHandle hands it back to the caller. The constructor leaves _needFree false, so a
 * wrapper does not own its pointer until a caller sets the field. SymbolCollection pairs a library
 * with a symbol type and hands out SymbolCollectionEnumerator, which walks symbols by index and
 * fills a fresh Symbol at each step.
 */
using System;
using System.Collections.Generic;

namespace City.Data
{
    public partial class SymbolLib : IHandleWrapper, IDisposable
    {
        /// <summary>
        /// Static, so it needs no library instance and touches no wrapper state.
        /// </summary>
        unsafe public static void Tool_SymbolManager()
        {
            Module1._SYMLibManage();

        }


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="pCGarnebexSymbolLib"></param>
        public SymbolLib(IntPtr pCGarnebexSymbolLib)
        {
            // Goes through AttachHandle; on a new object _needFree is false, so nothing is
            // destroyed first and the pointer is not owned.
            AttachHandle(pCGarnebexSymbolLib);
        }

        /// <summary>
        /// 释放符号库资源
        /// </summary>
        private void ReleaseManaged()
        {
            this.FreeCGarnebexSymbolLib();
        }
        
        /// <summary>
        /// 释放底层符号库对象
        /// </summary>
        private unsafe void FreeCGarnebexSymbolLib()
        {
            // Destroys only an owned, non-null object; nulling the pointer afterwards turns a
            // second call into a no-op even though _needFree stays true.
            if (_needFree && _pCGarnebexSymbolLib != null)
            {
                Module1.CGarnebexSymbolLib__scalar_deleting_destructor_(_pCGarnebexSymbolLib, 1u);
                _pCGarnebexSymbolLib = null;
            }
        }

        #region 内部成员
        /// <summary>
        /// Public, so callers can replace the pointer without going through AttachHandle and its
        /// destroy step.
        /// </summary>
        public unsafe CGarnebexSymbolLib* _pCGarnebexSymbolLib;
        /// <summary>
        /// True means the wrapper destroys the library when disposed or when a new handle is
        /// attached.
        /// </summary>
        public Boolean _needFree;


        //关闭
        unsafe public Boolean Close()
        {
            // The pointer is passed as it is, with no null check; the same holds for every method
            // below.
            if (Module1.CGarnebexSymbolLib_Close(_pCGarnebexSymbolLib) != 0)
                return true;
            else
                return false;
        }

        //保存
        unsafe public Boolean Save()
        {
            if (Module1.CGarnebexSymbolLib_Save(_pCGarnebexSymbolLib) != 0)
                return true;
            else
                return false;
        }

        //获取类数
        public Int32 ClassNum
        {
            get
            {
                unsafe
                {
                    // Read from the library on each access, not cached.
                    return Module1.CGarnebexSymbolLib_ClassNum(_pCGarnebexSymbolLib);
                }
            }
        }
        unsafe public Int32 GetClass(int index)
        {
            // The index is narrowed to short; in the default unchecked context 40000 becomes
            // -25536.
            return Module1.CGarnebexSymbolLib_GetClass(_pCGarnebexSymbolLib, (short)index);
        }
        unsafe public bool DelClass(int classCode)
        {
            // classCode is narrowed to short in the same way as GetClass's index.
            if (
                Module1.CGarnebexSymbolLib_DelClass(
                _pCGarnebexSymbolLib,
                (short)classCode
                ) != 0
             )
                return true;
            else
                return false;
        }

        //获取符号数
        public int SymbolNum
        {
            get
            {
                unsafe
                {
                    return Module1.CGarnebexSymbolLib_SymbolNum(_pCGarnebexSymbolLib);
                }
            }
        }

        //获取基本符号数
        unsafe public int GetBaseNum(SymbolType type)
        {
            // The SymbolType value is cast to the native enum as a number, with no mapping in
            // between.
            return Module1.CGarnebexSymbolLib_GetBaseNum(_pCGarnebexSymbolLib, (enum_SymbolType)type);
        }

        //获取符号 linAss-LinkedClassCode
        unsafe public Symbol GetSymbol(int nId, SymbolType type, int linAss)
        {
            // A new Symbol receives the result through its pointer; when the call returns zero,
            // null is returned instead.
            Symbol symbol = null;

            symbol = new Symbol();

            if (Module1.CGarnebexSymbolLib_GetSymbol(
                _pCGarnebexSymbolLib,
                nId,
                (enum_SymbolType)type,
                symbol._pCGarnebexSymbol,
                linAss,
                0 //相关对象
                ) != 0
                )
                return symbol;
            else
                return null;


        }
        /// <summary>
        /// Same as the three-argument overload with linAss set to 0.
        /// </summary>
        unsafe public Symbol GetSymbol(int nId, SymbolType type)
        {
            Symbol symbol = null;

            symbol = new Symbol();

            if (
                Module1.CGarnebexSymbolLib_GetSymbol(
                _pCGarnebexSymbolLib,
                nId,
                (enum_SymbolType)type,
                symbol._pCGarnebexSymbol,
                0,
                0 //相关对象
                ) != 0
            )
                return symbol;
            else
                return null;
        }

        //符号集
        public SymbolCollection Symbols
        {
            get
            {
                // Each access builds a new collection over this library with type Unknown; the
                // library itself is shared, not copied.
                return new SymbolCollection(this);
            }
        }
        //子集
        public SymbolCollection GetSymbols(SymbolType type)
        {
            // The collection keeps type and passes it to every lookup, so enumeration yields only
            // that kind of symbol.
            return new SymbolCollection(this, type);
        }


        //删除符号 linAss-LinkedClassCode
        unsafe public Boolean DeleteSymbol(int nId, SymbolType type, int linAss)
        {
            if (Module1.CGarnebexSymbolLib_DeleteSymbol(
                _pCGarnebexSymbolLib,
                nId,
                (enum_SymbolType)type,
                linAss
                ) != 0
            )
                return true;
            else
                return false;
        }
        /// <summary>
        /// Same as the three-argument overload with linAss set to 0.
        /// </summary>
        unsafe public Boolean DeleteSymbol(int nId, SymbolType type)
        {
            if (Module1.CGarnebexSymbolLib_DeleteSymbol(
                _pCGarnebexSymbolLib,
                nId,
                (enum_SymbolType)type,
                0
                ) != 0
            )
                return true;
            else
                return false;
        }
        //设置为缺省符号 linAss-LinkedClassCode
        unsafe public Boolean SetDefaultSymbol(int nId, SymbolType type, int linAss)
        {
            if (Module1.CGarnebexSymbolLib_SetDefaultSymbol(
                _pCGarnebexSymbolLib,
                nId,
                (enum_SymbolType)type,
                linAss
                ) != 0
            )
                return true;
            else
                return false;
        }
        /// <summary>
        /// Same as the three-argument overload with linAss set to 0.
        /// </summary>
        unsafe public Boolean SetDefaultSymbol(int nId, SymbolType type)
        {
            if (Module1.CGarnebexSymbolLib_SetDefaultSymbol(
                _pCGarnebexSymbolLib,
                nId,
                (enum_SymbolType)type,
                0
                ) != 0
            )
                return true;
            else
                return false;
        }

        //取消缺省符号
        unsafe public Boolean CancelDefaultSymbol(SymbolType type)
        {
            if (Module1.CGarnebexSymbolLib_CancelDefaultSymbol(
                _pCGarnebexSymbolLib,
                (enum_SymbolType)type
                ) != 0
            )
                return true;
            else
                return false;
        }

        //回收符号 linAss-LinkedClassCode
        unsafe public Boolean ReUseSymbol(int nId, SymbolType type, int linAss)
        {
            if (Module1.CGarnebexSymbolLib_ReUseSymbol(
                _pCGarnebexSymbolLib,
                nId,
                (enum_SymbolType)type,
                linAss
                ) != 0
            )
                return true;
            else
                return false;
        }
        /// <summary>
        /// Same as the three-argument overload with linAss set to 0.
        /// </summary>
        unsafe public Boolean ReUseSymbol(int nId, SymbolType type)
        {
            if (Module1.CGarnebexSymbolLib_ReUseSymbol(
                _pCGarnebexSymbolLib,
                nId,
                (enum_SymbolType)type,
                0
                ) != 0
            )
                return true;
            else
                return false;
        }

        //清除回收箱的对象
        unsafe public Boolean ClearRecycle()
        {
            if (Module1.CGarnebexSymbolLib_ClearRecycle(_pCGarnebexSymbolLib) != 0)
                return true;
            else
                return false;
        }

        //重建符号库类索引
        unsafe public Boolean ReCreateIndex()
        {
            if (Module1.CGarnebexSymbolLib_ReCreateIndex(_pCGarnebexSymbolLib) != 0)
                return true;
            else
                return false;
        }

        #endregion

        #region IHandleWrapper 成员
        public virtual unsafe IntPtr Handle
        {
            get
            {
                // Gives IntPtr.Zero once the pointer has been detached or freed.
                return new IntPtr(_pCGarnebexSymbolLib);
            }
        }

        public virtual unsafe void AttachHandle(System.IntPtr pCGarnebexSymbolLib)
        {
            // An owned library is destroyed before it is replaced, but _needFree itself is left as
            // it is, so the new pointer inherits the old ownership: if the flag was true, the
            // attached pointer is destroyed later too.
            if (_needFree && _pCGarnebexSymbolLib != null)
            {
                Module1.CGarnebexSymbolLib__scalar_deleting_destructor_(_pCGarnebexSymbolLib, 1u);
            }
            _pCGarnebexSymbolLib = (CGarnebexSymbolLib*)pCGarnebexSymbolLib.ToPointer();
        }

        /// <summary>
        /// Hands the library to the caller, who then owns it. An opened library has no empty
        /// counterpart, so the wrapper is left holding none and owning nothing.
        /// </summary>
        public virtual unsafe IntPtr DetachHandle()
        {
            IntPtr p = new IntPtr(_pCGarnebexSymbolLib);
            _pCGarnebexSymbolLib = null;
            _needFree = false;
            return p;
        }

        #endregion

        /// <summary>
        /// Both branches end in FreeCGarnebexSymbolLib, so the native object is released whether Dispose
        /// or the finalizer runs.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseManaged();
                // get rid of managed resources
            }
            else
            {
                FreeCGarnebexSymbolLib();
                // get rid of unmanaged resources
            }
        }

        /// <summary>
        /// Runs only when Dispose was never called, because Dispose suppresses finalization.
        /// </summary>
        ~SymbolLib()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressed after the release so that the finalizer cannot free the library a second
            // time.
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// 符号集
    /// </summary>
    public class SymbolCollection : System.Collections.Generic.IEnumerable<Symbol>, IDisposable
    {
        public SymbolCollection(SymbolLib lib, SymbolType symbolType)
        {
            _lib = lib;
            _symbolType = symbolType;
        }

        /// <summary>
        /// Unknown (-1) is passed to the index lookup in place of a real type.
        /// </summary>
        public SymbolCollection(SymbolLib lib)
        {
            _lib = lib;
            _symbolType = SymbolType.Unknown;
        }

        #region 内部成员
        /// <summary>
        /// The collection neither owns nor disposes the library, so disposing the library leaves
        /// this field holding a wrapper whose pointer is null.
        /// </summary>
        public SymbolLib _lib;
        public SymbolType _symbolType;

        #endregion

        /// <summary>
        /// 析构资源
        /// </summary>
        private void ReleaseManaged()
        {
            // Both release methods are empty, so disposing a collection frees nothing.
            ReleaseUnmanaged();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        private void ReleaseUnmanaged()
        {
        }


        #region IEnumerator<Symbol> 成员

        public virtual System.Collections.Generic.IEnumerator<Symbol> GetEnumerator()
        {
            System.Collections.Generic.IEnumerator<Symbol> r;

            // Every call returns a new enumerator positioned before the first symbol, so separate
            // enumerations do not affect each other.
            r = new SymbolCollectionEnumerator(this);
            return r;
        }

        public virtual System.Collections.IEnumerator GetEnumerator2()
        {
            System.Collections.IEnumerator r;

            r = this.GetEnumerator();
            return r;
        }

        #endregion

        #region IEnumerator 成员

        /// <summary>
        /// Routes the non-generic interface to the same enumerator that the generic GetEnumerator
        /// returns.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator2();
        }

        #endregion

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseManaged();
                // get rid of managed resources
            }
            else
            {
                ReleaseUnmanaged();
                // get rid of unmanaged resources
            }
        }

        ~SymbolCollection()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// 符号枚举器
    /// </summary>
    public partial class SymbolCollectionEnumerator : System.Collections.Generic.IEnumerator<Symbol>
    {
        public SymbolCollectionEnumerator(SymbolCollection symbolCol)
        {
            _symbolCol = symbolCol;
            // _bFirst makes the first MoveNext jump to index 0 rather than step from _index.
            _bFirst = true;
        }

        #region 内部成员
        protected bool _bFirst;
        public SymbolCollection _symbolCol;
        /// <summary>
        /// Null before the first move and after a failed one.
        /// </summary>
        public Symbol _currentSymbol;
        /// <summary>
        /// Meaningful only after a successful Move; a failed move leaves it at the last symbol
        /// found.
        /// </summary>
        protected int _index;

        #endregion

        /// <summary>
        /// 析构资源
        /// </summary>
        private void ReleaseManaged()
        {
            ReleaseUnmanaged();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        private void ReleaseUnmanaged()
        {
        }

        #region IEnumerator<Symbol> 成员
        public virtual Symbol Current
        {
            get
            {
                Symbol r;

                // Returns the stored symbol without checking position, so it gives null before
                // MoveNext or past the end and never throws.
                r = this._currentSymbol;
                return r;
            }
        }
        #endregion
        #region IEnumerator 成员
        object System.Collections.IEnumerator.Current
        {
            get
            {
                object r;

                r = this.Current;
                return r;
            }
        }

        public virtual Boolean MoveNext()
        {
            Boolean r;

            // Steps go 0, 1, 2 and so on. If index 3 does not exist, _index stays 2, so a further
            // MoveNext tries 3 again.
            if (_bFirst)
            {
                _bFirst = false;
                r = this.Move(0);
            }
            else
            {
                r = this.Move(1);
            }

            return r;
        }

        /// <summary>
        /// 游标重置
        /// </summary>
        public virtual void Reset()
        {
            // Only the flag is reset; _index and _currentSymbol keep their values until the next
            // MoveNext starts again at 0.
            this._bFirst = true;
        }

        #endregion

        /// <summary>
        /// Moves offset symbols on from the current one; 0 goes to the first symbol of the
        /// collection's type (Unknown: of any type). When there is no such symbol, _currentSymbol
        /// becomes null and false is returned.
        /// </summary>
        protected virtual unsafe Boolean Move(int offset)
        {
            // An offset of 0 ignores the stored position. With _index at 4, an offset of 1 gives 5
            // and an offset of -1 gives 3.
            int index = (offset == 0) ? 0 : (this._index + offset);
            Symbol symbol = new Symbol();
            // A negative index short-circuits to failure before the lookup is called.
            if (index >= 0 &&
                Module1.CGarnebexSymbolLib_GetSymbolAt(
                _symbolCol._lib._pCGarnebexSymbolLib,
                (enum_SymbolType)_symbolCol._symbolType,
                index,
                symbol._pCGarnebexSymbol
                ) != 0
            )
            {
                this._index = index;
                // The previous symbol is replaced, not disposed, so symbols handed out earlier
                // stay with the caller.
                this._currentSymbol = symbol;
                return true;
            }
            // Only the unused new Symbol is disposed; the symbol from the last successful step is
            // dropped without disposal.
            symbol.Dispose();
            this._currentSymbol = null;
            return false;
        }





        /// <summary>
        /// Both release methods are empty, so disposing the enumerator, as foreach does, leaves
        /// _currentSymbol untouched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseManaged();
                // get rid of managed resources
            }
            else
            {
                ReleaseUnmanaged();
                // get rid of unmanaged resources
            }
        }

        ~SymbolCollectionEnumerator()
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
