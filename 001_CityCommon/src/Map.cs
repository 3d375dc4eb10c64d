namespace City.Common
{
    [System.Reflection.DefaultMemberAttribute("Item")]
    public partial class Map : GroupLayer, System.IEquatable<Map>
    {
        /// <summary>
        /// The native map interface. It is read only through Handle, and Map equality uses it.
        /// </summary>
        private unsafe global::IMap* m_pIMap;
        
        public override string ToString()
        {
            string result = ("Map: " + this.Name);
            return result;
        }
        
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool Equals(object obj)
        {
            bool result;
            if ((obj == null))
            {
                result = false;
            }
            else
            {
                if ((obj.GetType() != this.GetType()))
                {
                    result = false;
                }
                else
                {
                    result = this.Equals(((Map)(obj)));
                }
            }
            return result;
        }
        
        /// <summary>
        /// Unlike the base classes, a null other returns false here instead of throwing.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual unsafe bool Equals(Map other)
        {
            bool result;
            if (((object)other == null))
            {
                result = false;
            }
            else
            {
                int same;
                // This.Handle resolves to Map.Handle (IMap*), which hides the group and layer
                // handles. Two Maps with no native map compare equal.
                if ((this.Handle == other.Handle))
                {
                    same = 1;
                }
                else
                {
                    same = 0;
                }
                result = (same != 0);
            }
            return result;
        }
        
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool operator ==(Map left, Map right)
        {
            bool result = object.Equals(left, right);
            return result;
        }
        
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool operator !=(Map left, Map right)
        {
            int different;
            if (!(left == right))
            {
                different = 1;
            }
            else
            {
                different = 0;
            }
            bool result = (different != 0);
            return result;
        }
        
        public unsafe global::IMap* Handle
        {
            get
            {
                global::IMap* result = this.m_pIMap;
                return result;
            }
        }
        
        public override bool IsMap
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                bool result = true;
                return result;
            }
        }
        
        private void DisposeMap()
        {
            this.FinalizeMap();
        }
        
        /// <summary>
        /// The disposal chain is Map, then group, then layer. Each level releases its own part
        /// first and calls base in finally, so the native map goes before its children and the
        /// group.
        /// </summary>
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeMap();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    this.FinalizeMap();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
