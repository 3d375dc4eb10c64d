using System;

namespace City.Data
{
    /// <summary>
    /// A geodatabase the engine holds classes in.
    /// </summary>
    public unsafe class GDataBase : IDisposable
    {
        internal CGDataBase* _pCGDataBase;

        public GDataBase(IntPtr pCGDataBase)
        {
            _pCGDataBase = (CGDataBase*)pCGDataBase.ToPointer();
        }

        public virtual IntPtr Handle
        {
            get { return new IntPtr(_pCGDataBase); }
        }

        /// <summary>
        /// The data server the database lives on; null when the engine names none.
        /// </summary>
        public virtual GDBServer GDBServer
        {
            get
            {
                CGDBServer* server = Module1.CGDataBase_GetServer(_pCGDataBase);
                return server == null ? null : new GDBServer(new IntPtr(server));
            }
        }

        public void Dispose()
        {
            _pCGDataBase = null;
        }
    }
}
