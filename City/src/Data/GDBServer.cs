using System;

namespace City.Data
{
    /// <summary>
    /// A data server: the connection that geodatabases are reached through.
    /// </summary>
    public unsafe class GDBServer
    {
        internal CGDBServer* _pCGDBServer;

        public GDBServer(IntPtr pCGDBServer)
        {
            _pCGDBServer = (CGDBServer*)pCGDBServer.ToPointer();
        }

        public virtual IntPtr Handle
        {
            get { return new IntPtr(_pCGDBServer); }
        }

        public virtual ConnectType Type
        {
            get { return (ConnectType)Module1.CGDBServer_GetType(_pCGDBServer); }
        }
    }
}
