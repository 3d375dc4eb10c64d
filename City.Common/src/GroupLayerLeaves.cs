/*
 * Gives a GroupLayer an enumerable view of its leaf layers, the non-group layers at every depth,
 * by handing out a new GroupLeafLayerEnumerator over the group on each call.
 */
namespace City.Common
{
    
    public class GroupLayerLeaves : System.Collections.Generic.IEnumerable<Common.MapLayer>, System.IDisposable
    {
        /// <summary>
        /// The group this view walks; the group disposes the view, not the other way round.
        /// </summary>
        private GroupLayer m_group;
        
        public GroupLayerLeaves(GroupLayer group)
        {
            this.m_group = group;
        }
        
        private void DisposeLeaves()
        {
        }
        
        private void FinalizeLeaves()
        {
        }
        
        /// <summary>
        /// A fresh enumerator each time, so several loops over the leaves run independently and
        /// each starts at the first leaf.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerator<MapLayer> GetEnumerator()
        {
            return new GroupLeafLayerEnumerator(this.m_group);
        }
        
        public virtual System.Collections.IEnumerator GetObjectEnumerator()
        {
            return new GroupLeafLayerEnumerator(this.m_group);
        }
        
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetObjectEnumerator();
        }
        
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.DisposeLeaves();
            }
            else
            {
                this.FinalizeLeaves();
            }
        }
        
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
