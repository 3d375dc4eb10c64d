/*
 * Wraps a native geometry network object and uses _needFree to track whether this wrapper owns it.
 * Create allocates the object, adds the classes, builds the network in the database and owns the
 * result. The constructor and AttachHandle only borrow a pointer, DetachHandle hands the pointer
 * out without freeing it, and Dispose frees only an owned object. The other members forward to
 * Module1 calls on the held pointer, and the bool members turn a nonzero native result into true.
 */
using System;


namespace City.Data
{
    public partial class GeometryNetClass : IHandleWrapper, IDisposable
    {

        #region Manage对象构造，我有什么用？
        public static GeometryNetClass Create(GDataBase database, string name, int dsId, SpaceClass[] arrCls)
        {
            // Same as the full overload, with the tolerance fixed at 0.0015.
            return GeometryNetClass.Create(database, name, dsId, arrCls, 0.0015);
        }
        /// <summary>
        /// Creates the network in the database from the given classes; null when the engine
        /// refuses it.
        /// </summary>
        public static unsafe GeometryNetClass Create(GDataBase database, string name, int dsId, SpaceClass[] arrCls, double tolerance)
        {
            GeometryNetClass pGeomNet = new GeometryNetClass(new IntPtr(Module1.CGeomNetCls_New()));
            // The constructor marks the pointer as borrowed, so ownership of the newly allocated
            // object is claimed here.
            pGeomNet._needFree = true;
            foreach (SpaceClass cls in arrCls)
            {
                Module1.CGeomNetCls_AddClass(pGeomNet._pCGeomNetCls, (CObjectSpace*)cls.ObjectClsHandle.ToPointer());
            }
            // A zero result counts as failure; Dispose then deletes the owned object before null
            // is returned.
            if (Module1.CGeomNetCls_Create(pGeomNet._pCGeomNetCls, database._pCGDataBase, name, dsId, tolerance) == 0)
            {
                pGeomNet.Dispose();
                return null;
            }
            return pGeomNet;
        }
        #endregion

        public unsafe CGeomNetCls* _pCGeomNetCls;
        public bool _needFree;
        
        #region IHandleWrapper 成员
        public virtual unsafe IntPtr Handle
        {
            get
            {
                return new IntPtr(_pCGeomNetCls);
            }
        }

        #endregion
        #region 构造函数，大约有什么操作符重载？
        public GeometryNetClass(IntPtr pCGeomNetCls)
        {
            AttachHandle(pCGeomNetCls);
        }
        #endregion

        public virtual unsafe void AttachHandle(IntPtr pCGeomNetCls)
        {
            // Any object owned so far is deleted first; the new pointer is only borrowed, so
            // Dispose will not free it.
            ReleaseUnmanaged();
            _pCGeomNetCls = (CGeomNetCls*)pCGeomNetCls.ToPointer();
            _needFree = false;
        }

        public virtual unsafe IntPtr DetachHandle()
        {
            // The caller takes the pointer over; afterwards Dispose frees nothing.
            IntPtr result = new IntPtr(_pCGeomNetCls);
            _pCGeomNetCls = null;
            _needFree = false;
            return result;
        }

        private unsafe void ReleaseUnmanaged()
        {
            if (_needFree && _pCGeomNetCls != null)
                Module1.CGeomNetCls_Delete(_pCGeomNetCls);
            // Clearing both fields makes repeated calls no-ops.
            _pCGeomNetCls = null;
            _needFree = false;
        }

        #region IDisposable 成员

        protected virtual void Dispose(bool disposing)
        {
            ReleaseUnmanaged();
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
        public unsafe bool HasOpend { get { return Module1.cxi(_pCGeomNetCls) != 0; } }
        public unsafe bool Open(GDataBase database,int id)
        {
            return Module1.cxm(_pCGeomNetCls, database._pCGDataBase, id, 1) != 0;
        }
        public unsafe bool Close()
        {
            return Module1.cxl(_pCGeomNetCls) != 0;
        }

        public unsafe bool AddSpaceClass(int clsId)
        {
            return Module1.cxk(_pCGeomNetCls, clsId, 0) != 0;
        }
        public unsafe bool RemoveSpaceClass(int clsId)
        {
            return Module1.cxj(_pCGeomNetCls, clsId) != 0;
        }
        public unsafe string Name { get { return Module1.CGeomNetCls_GetName(_pCGeomNetCls); } }
        public unsafe int ClassCount { get { return Module1.CGeomNetCls_GetClassCount(_pCGeomNetCls); } }
        /// <summary>
        /// A new wrapper on each call, borrowing the network's class.
        /// </summary>
        public unsafe SpaceClass GetSpaceClass(int index)
        {
            return new SpaceClass(new IntPtr(Module1.CGeomNetCls_GetClass(_pCGeomNetCls, index)));
        }
        public unsafe void ClearSpaceClass()
        {
            // Walks from the last index down, so if removal shifts later classes down, no class
            // still to be visited is skipped; each step reads the class only to get its Id.
            for (int i = ClassCount - 1; i >= 0; i--)
                RemoveSpaceClass(GetSpaceClass(i).Id);
        }
        public SpaceType Type { get { return SpaceType.GeometryNetCls; } }
        /// <summary>
        /// Returns a new live view on each call; the view reads and changes this network directly.
        /// </summary>
        public SpaceClassCollection Items { get { return new SpaceClassCollection(this); } }
        public override string ToString()
        {
            return this.Name;
        }
    }
}
