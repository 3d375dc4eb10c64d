/*
 * Walks a group's tree depth first and yields only non-group layers, in list order at each level.
 * A stack of child-list enumerators holds the position: the top one is advanced, a group found
 * there pushes its own enumerator, and an exhausted one is popped so the walk resumes in its
 * parent.
 */
namespace City.Common
{
    
    public class GroupLeafLayerEnumerator : System.Collections.Generic.IEnumerator<MapLayer>
    {
        private GroupLayer m_group;
        
        /// <summary>
        /// Null before the first MoveNext; after MoveNext returns false it still holds the last
        /// leaf.
        /// </summary>
        private MapLayer m_current;
        
        private System.Collections.Generic.Stack<System.Collections.Generic.IEnumerator<MapLayer>> m_enumeratorStack;
        
        public GroupLeafLayerEnumerator(GroupLayer group)
        {
            this.m_group = group;
            this.m_enumeratorStack = new System.Collections.Generic.Stack<System.Collections.Generic.IEnumerator<MapLayer>>();
            this.Reset();
        }
        
        private void DisposeEnumerator()
        {
            this.FinalizeEnumerator();
        }
        
        private void FinalizeEnumerator()
        {
            this.m_group = null;
        }
        
        public virtual MapLayer Current
        {
            get
            {
                return this.m_current;
            }
        }
        
        object System.Collections.IEnumerator.Current
        {
            get
            {
                return this.m_current;
            }
        }
        
        /// <summary>
        /// Example: root [A, G[B, H[], C], D] yields A, B, C, D; the empty group H is pushed, found
        /// exhausted at once and popped without yielding. Once the stack is empty every later call
        /// returns false until Reset.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool MoveNext()
        {
            System.Collections.Generic.IEnumerator<MapLayer> enumerator = null;
            MapLayer layer = null;
            GroupLayer group = null;
            if ((this.m_enumeratorStack.Count < 1))
            {
                return false;
            }
            for (
            ; ; 
            )
            {
                enumerator = this.m_enumeratorStack.Peek();
                while ((enumerator.MoveNext() == false))
                {
                    this.m_enumeratorStack.Pop();
                    if ((this.m_enumeratorStack.Count < 1))
                    {
                        return false;
                    }
                    enumerator = this.m_enumeratorStack.Peek();
                }
                layer = enumerator.Current;
                if ((layer.IsGroupLayer == false))
                {
                    this.m_current = layer;
                    return true;
                }
                group = ((GroupLayer)(layer));
                this.m_enumeratorStack.Push(group.GetEnumerator());
                // The pushed enumerator sits before its first item, so the next pass of the loop
                // advances it to the group's first child.
                this.m_enumeratorStack.Peek().Reset();
            }
        }
        
        /// <summary>
        /// Drops any partial descent and starts again before the root group's first child.
        /// </summary>
        public virtual void Reset()
        {
            this.m_enumeratorStack.Clear();
            this.m_enumeratorStack.Push(this.m_group.GetEnumerator());
            this.m_enumeratorStack.Peek().Reset();
        }
        
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.DisposeEnumerator();
            }
            else
            {
                this.FinalizeEnumerator();
            }
        }
        
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
