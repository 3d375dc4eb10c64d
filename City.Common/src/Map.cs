/*
 * Wraps an engine map as the root GroupLayer of a layer tree and adds the map's data extent and
 * map-level equality. It keeps an IMap pointer next to the group and layer pointers of its bases,
 * each field holding its own engine reference, and on disposal releases them from the most derived
 * class down.
 */
namespace City.Common
{
    [System.Reflection.DefaultMemberAttribute("Item")]
    public partial class Map : GroupLayer, System.IEquatable<Map>
    {
        /// <summary>
        /// Same address as the base group pointer, held under its own reference and released by
        /// FinalizeMap.
        /// </summary>
        private unsafe global::IMap* m_pIMap;
        
        /// <summary>
        /// A new, empty engine map. Its creation reference is the one m_pIMap holds.
        /// </summary>
        public unsafe Map() : base((global::IGroupLayer*)global::Module1.CreateMap())
        {
            // Shares the address the base constructor stored in m_pIGroupLayer.
            this.m_pIMap = (global::IMap*)this.m_pIGroupLayer;
        }
        
        /// <summary>
        /// Wraps an engine map, such as one of a document's, with its whole layer tree.
        /// </summary>
        internal unsafe Map(global::IMap* handle) : base((global::IGroupLayer*)handle)
        {
            // Reference count for a wrapped map: the MapLayer and GroupLayer constructors each add
            // one and this line a third, and the three finalizers each release one, so the engine
            // map ends with the count it had before.
            global::Module1.LayerAddRef((global::IMapLayer*)handle);
            this.m_pIMap = handle;
        }
        
        /// <summary>
        /// The extent of the map's data: the union of its layers' class extents, as the engine
        /// computes it.
        /// </summary>
        public unsafe RectangleD Bound
        {
            get
            {
                global::RectEnvelope envelope;
                // The engine writes the extent into a local envelope, which is converted to
                // RectangleD before returning; the value is read fresh on every call.
                global::Module1.GetMapBound(this.m_pIMap, &envelope);
                return RectangleD.FromEnvelope(&envelope);
            }
        }
        
        public override string ToString()
        {
            return "Map: " + this.Name;
        }
        
        /// <summary>
        /// Only an exact Map instance matches through this overload, so a subclass wrapping the
        /// same map does not.
        /// </summary>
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
        /// Compares IMap pointers, so two Map wrappers of one engine map are equal; a null argument
        /// gives false.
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
            return object.Equals(left, right);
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
            return different != 0;
        }
        
        /// <summary>
        /// Hides GroupLayer.Handle, so the pointer type returned depends on the static type of the
        /// reference used.
        /// </summary>
        public unsafe global::IMap* Handle
        {
            get
            {
                return this.m_pIMap;
            }
        }
        
        public override bool IsMap
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return true;
            }
        }
        
        private unsafe void FinalizeMap()
        {
            if ((this.m_pIMap != null))
            {
                global::Module1.LayerRelease((global::IMapLayer*)this.m_pIMap);
                this.m_pIMap = null;
            }
        }
        
        private void DisposeMap()
        {
            this.FinalizeMap();
        }
        
        /// <summary>
        /// The map reference is released first, then the base disposes the children and releases
        /// the group and layer references; the finally keeps that order even if a step throws.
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
