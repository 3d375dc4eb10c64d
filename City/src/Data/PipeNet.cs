using System;

namespace City.Data
{
    public partial class PipeNet : ClassCollection, IDisposable
    {
        /// <summary>
        /// Builds a second wrapper over the same native pointer; both objects then refer to one
        /// native network.
        /// </summary>
        public static explicit operator GeometryNetClass(PipeNet pipeNet)
        {
            return new GeometryNetClass(pipeNet.Handle);
        }

        public string NetClsUrl { get { return _netClsUrl; } }

        public unsafe IntPtr Handle
        {
            get
            {
                return new IntPtr(_pCGeomNetCls);
            }
        }

        /// <summary>
        /// Re-initialises from the current native pointer rather than from the Url.
        /// </summary>
        public override unsafe void Reload()
        {
            Initalize(_pCGeomNetCls);
        }

        /// <summary>
        /// Takes over the native network (Dispose frees it; a different one held before is freed
        /// here) and loads its member classes; the name is the network's name.
        /// </summary>
        public unsafe void Initalize(CGeomNetCls* pCGeomNetCls)
        {
            if (_pCGeomNetCls != null && _pCGeomNetCls != pCGeomNetCls)
                Module1.CSFreeXClsPtr(_pCGeomNetCls, (int)SpaceType.GeometryNetCls);
            _pCGeomNetCls = pCGeomNetCls;
            if (pCGeomNetCls == null)
            {
                FillClsList(null, 0, null);
                return;
            }
            _name = Module1.CGeomNetCls_GetName(pCGeomNetCls);
            int count = Math.Max(Module1.CGeomNetCls_GetClassCount(pCGeomNetCls), 0);
            CObjectSpace** arrCls = (CObjectSpace**)Module1.csz((uint)(count * sizeof(CObjectSpace*)));
            for (int i = 0; i < count; i++)
                arrCls[i] = Module1.CGeomNetCls_GetClass(pCGeomNetCls, i);
            FillClsList(arrCls, count, null);
            Module1.crm(arrCls);
        }


        #region IDisposable 成员

        /// <summary>
        /// Frees the native pointer whenever it is non-null and resets it, so it is freed once.
        /// </summary>
        protected virtual unsafe void Dispose(bool disposing)
        {
            if (_pCGeomNetCls != null)
                Module1.CSFreeXClsPtr(_pCGeomNetCls, (int)SpaceType.GeometryNetCls);
            _pCGeomNetCls = null;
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

        protected unsafe CGeomNetCls* _pCGeomNetCls;
        protected string _netClsUrl;

        #region Events
        public event AppendLogEventHandler AppendLogEvent;// 日志
        public event StepEventHandler StepEvent;  // 批量处理的时，进度条
        #endregion
    }

}
