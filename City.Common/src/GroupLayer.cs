/*
 * Keeps a managed list of child layers mirrored onto an engine group layer and lets the layer tree
 * be edited as an IList. Each edit updates the list and the child's Parent link, hooks or unhooks
 * the child's events, rebuilds the engine group's children from the list with SyncGroupLayer, and
 * raises LayerAdded or LayerRemoved. Child events are raised again on this group with the original
 * layer, so a handler on the root sees changes from every depth. Disposing a group disposes its
 * child wrappers and releases its engine references.
 */
namespace City.Common
{
    
    public partial class GroupLayer : MapLayer, System.Collections.Generic.IList<Common.MapLayer>, System.IEquatable<MapLayer>
    {
        public delegate void EventLayerAdded(GroupLayer parent, MapLayer layer);
        
        /// <summary>
        /// Subscriptions lock this instance through the synchronized accessors; raising runs the
        /// handlers on the caller's thread in the order they subscribed.
        /// </summary>
        private GroupLayer.EventLayerAdded m_layerAdded;
        
        public delegate void EventLayerRemoved(GroupLayer parent, MapLayer layer);
        
        private GroupLayer.EventLayerRemoved m_layerRemoved;
        
        /// <summary>
        /// The children in display order. SyncGroupLayer copies this order to the engine group, so
        /// after construction this list, not the engine, decides what the engine group holds.
        /// </summary>
        private System.Collections.Generic.List<MapLayer> m_layers;
        
        /// <summary>
        /// Created on the first read of Leaves and disposed with the group in DisposeGroup.
        /// </summary>
        private GroupLayerLeaves m_leaves;
        
        /// <summary>
        /// One engine reference of its own, taken in the handle constructor and released by
        /// FinalizeGroup; the base MapLayer holds the same address under a second reference. Map
        /// reads this field to set its own pointer.
        /// </summary>
        internal unsafe global::IGroupLayer* m_pIGroupLayer;
        
        /// <summary>
        /// A new, empty engine group with an empty child list.
        /// </summary>
        public unsafe GroupLayer() : this(global::Module1.CreateGroupLayer())
        {
            // The constructor below took its own references; the one from creation is dropped.
            global::Module1.LayerRelease((global::IMapLayer*)this.m_pIGroupLayer);
        }
        
        /// <summary>
        /// The name goes through MapLayer's setter once the engine group exists, so it is written
        /// to the engine layer.
        /// </summary>
        public GroupLayer(string name) : this()
        {
            this.Name = name;
        }
        
        /// <summary>
        /// Wraps an engine group (or map) and its children at every depth, each child wrapped as a
        /// group or a layer as the engine reports it. No LayerAdded is raised for them.
        /// </summary>
        internal unsafe GroupLayer(global::IGroupLayer* handle) : base((global::IMapLayer*)handle)
        {
            // The list must exist before the loop below appends the engine's current children to
            // it.
            this.m_layers = new System.Collections.Generic.List<MapLayer>();
            // Reference count for a group made by GroupLayer(): creation gives one, the base
            // MapLayer constructor adds one, this line adds one, and the public constructor drops
            // one, leaving two, which FinalizeGroup and FinalizeLayer release.
            global::Module1.LayerAddRef((global::IMapLayer*)handle);
            this.m_pIGroupLayer = handle;
            int count = global::Module1.GroupLayer_GetCount(handle);
            for (int i = 0; (i < count); i = (i + 1))
            {
                global::IMapLayer* child = global::Module1.GroupLayer_GetItem(handle, i);
                MapLayer layer;
                // The engine's type code picks the wrapper: a group child is wrapped recursively,
                // so its own children load too, and anything else becomes a plain MapLayer.
                if ((global::Module1.GetLayerType(child) == ((int)(MapLayerType.GroupLayer))))
                {
                    layer = new GroupLayer((global::IGroupLayer*)child);
                }
                else
                {
                    layer = new MapLayer(child);
                }
                this.m_layers.Add(layer);
                // Parent and event hooks are set as in Add, but without the Parent check, resync
                // or LayerAdded; the engine group already holds these children in this order.
                layer.m_parent = this;
                this.RegisterLayerEvents(layer);
            }
        }
        
        /// <summary>
        /// The code casts a layer to GroupLayer whenever this returns true, in FindGroup,
        /// RegisterLayerEvents and the leaf enumerator.
        /// </summary>
        public override bool IsGroupLayer
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return true;
            }
        }
        
        /// <summary>
        /// Setting a source on a group is ignored, so a group never creates a class layer through
        /// MapLayer's Url setter; the getter is inherited from MapLayer.
        /// </summary>
        public override string Url
        {
            set
            {
            }
        }
        
        /// <summary>
        /// Every read returns the same view object, built on first use.
        /// </summary>
        public GroupLayerLeaves Leaves
        {
            get
            {
                if ((this.m_leaves == null))
                {
                    this.m_leaves = new GroupLayerLeaves(this);
                }
                return this.m_leaves;
            }
        }
        
        /// <summary>
        /// Hides MapLayer.Handle: through a GroupLayer reference this gives the IGroupLayer
        /// pointer, and through a MapLayer reference the same address typed as IMapLayer.
        /// </summary>
        public unsafe global::IGroupLayer* Handle
        {
            get
            {
                return this.m_pIGroupLayer;
            }
        }
        
        public event GroupLayer.EventLayerAdded LayerAdded
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.m_layerAdded = ((GroupLayer.EventLayerAdded)(System.Delegate.Combine(this.m_layerAdded, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.m_layerAdded = ((GroupLayer.EventLayerAdded)(System.Delegate.Remove(this.m_layerAdded, value)));
            }
        }
        
        /// <summary>
        /// The handler list is copied to a local before the null check, so a handler removed
        /// between the check and the call cannot leave a null to invoke.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_LayerAdded(GroupLayer parent, MapLayer layer)
        {
            GroupLayer.EventLayerAdded handler = this.m_layerAdded;
            if ((handler != null))
            {
                handler(parent, layer);
            }
        }
        
        public event GroupLayer.EventLayerRemoved LayerRemoved
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.m_layerRemoved = ((GroupLayer.EventLayerRemoved)(System.Delegate.Combine(this.m_layerRemoved, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.m_layerRemoved = ((GroupLayer.EventLayerRemoved)(System.Delegate.Remove(this.m_layerRemoved, value)));
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_LayerRemoved(GroupLayer parent, MapLayer layer)
        {
            GroupLayer.EventLayerRemoved handler = this.m_layerRemoved;
            if ((handler != null))
            {
                handler(parent, layer);
            }
        }
        
        public virtual int Count
        {
            get
            {
                return this.m_layers.Count;
            }
        }
        
        /// <summary>
        /// Reading by name has a side effect: a missing direct child group is created, appended and
        /// announced with LayerAdded.
        /// </summary>
        public virtual GroupLayer this[string name]
        {
            get
            {
                return this.EnsureGroup(name);
            }
            // Only direct child groups are matched. When none has the name, value is appended
            // whatever its own name is; otherwise it replaces the match at the same position
            // through the int indexer.
            set
            {
                GroupLayer group = this.FindGroup(name);
                if ((group == null))
                {
                    this.Add(value);
                }
                else
                {
                    int index = this.m_layers.IndexOf(group);
                    this[index] = value;
                }
            }
        }
        
        public virtual MapLayer this[int i]
        {
            get
            {
                return this.m_layers[i];
            }
            // Like RemoveAt and Add, the outgoing layer is detached and the incoming one gets this
            // group as its Parent.
            set
            {
                MapLayer old = this.m_layers[i];
                this.UnregisterLayerEvents(old);
                old.m_parent = null;
                this.m_layers[i] = value;
                value.m_parent = this;
                this.RegisterLayerEvents(value);
                // LayerRemoved runs before the resync, so its handlers still see the old child in
                // the engine group; LayerAdded runs after, with the new child in place.
                this.RaiseLayerRemoved(this, old);
                this.SyncGroupLayer();
                this.RaiseLayerAdded(this, value);
            }
        }
        
        public virtual bool IsReadOnly
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return false;
            }
        }
        
        /// <summary>
        /// Names are not checked for duplicates; with two child groups of one name, FindGroup
        /// returns the first in list order.
        /// </summary>
        public GroupLayer AddGroup(string name)
        {
            GroupLayer group = new GroupLayer();
            group.Name = name;
            this.Add(group);
            return group;
        }
        
        /// <summary>
        /// Linear scan of direct children in list order with ordinal string equality; nested groups
        /// are not searched and null is returned when nothing matches.
        /// </summary>
        public GroupLayer FindGroup(string name)
        {
            GroupLayer group;
            MapLayer layer = null;
            group = null;
            System.Collections.Generic.List<MapLayer>.Enumerator enumerator = this.m_layers.GetEnumerator();
            for (
            ; enumerator.MoveNext(); 
            )
            {
                layer = enumerator.Current;
                if ((layer.IsGroupLayer == false))
                {
                    continue;
                }
                group = ((GroupLayer)(layer));
                if ((group.Name == name))
                {
                    return group;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Returns the existing group when FindGroup finds one, so repeated calls with one name add
        /// at most one group.
        /// </summary>
        public GroupLayer EnsureGroup(string name)
        {
            GroupLayer group = this.FindGroup(name);
            GroupLayer result;
            if ((group != null))
            {
                result = group;
            }
            else
            {
                result = this.AddGroup(name);
            }
            return result;
        }
        
        /// <summary>
        /// A layer belongs to at most one group: the Parent check throws before anything changes.
        /// The engine is resynced before LayerAdded, so handlers see the new child in the engine
        /// group, unless the child has no engine layer yet and is only listed.
        /// </summary>
        public virtual void Add(MapLayer layer)
        {
            if ((layer.Parent != null))
            {
                throw new System.InvalidOperationException("The layer is already a child of other group.");
            }
            this.m_layers.Add(layer);
            layer.m_parent = this;
            this.RegisterLayerEvents(layer);
            this.SyncGroupLayer();
            this.RaiseLayerAdded(this, layer);
        }
        
        /// <summary>
        /// Same steps as Add at a list position; an index outside 0 to Count makes List.Insert
        /// throw after the Parent check and before any state changes.
        /// </summary>
        public virtual void Insert(int index, MapLayer layer)
        {
            if ((layer.Parent != null))
            {
                throw new System.InvalidOperationException("The layer is already a child of other group.");
            }
            this.m_layers.Insert(index, layer);
            layer.m_parent = this;
            this.RegisterLayerEvents(layer);
            this.SyncGroupLayer();
            this.RaiseLayerAdded(this, layer);
        }
        
        public virtual int IndexOf(MapLayer layer)
        {
            return this.m_layers.IndexOf(layer);
        }
        
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool Contains(MapLayer layer)
        {
            return this.m_layers.Contains(layer);
        }
        
        /// <summary>
        /// An out-of-range index throws on the list read before anything changes. LayerRemoved
        /// comes before the resync, so handlers see the layer with no Parent while the engine group
        /// still holds it.
        /// </summary>
        public virtual void RemoveAt(int index)
        {
            MapLayer layer = this.m_layers[index];
            this.UnregisterLayerEvents(layer);
            layer.m_parent = null;
            this.m_layers.RemoveAt(index);
            this.RaiseLayerRemoved(this, layer);
            this.SyncGroupLayer();
        }
        
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool Remove(MapLayer layer)
        {
            bool result;
            // IndexOf goes through MapLayer.Equals, which compares engine handles, so the first
            // child with the same handle as layer is the one removed; false means nothing changed
            // and nothing was raised.
            int index = this.m_layers.IndexOf(layer);
            if ((index < 0))
            {
                result = false;
            }
            else
            {
                this.RemoveAt(index);
                result = true;
            }
            return result;
        }
        
        /// <summary>
        /// Removes every child: each is unhooked and detached and raises LayerRemoved, then the
        /// engine group is emptied.
        /// </summary>
        public virtual void Clear()
        {
            // The list is copied and emptied first, so LayerRemoved handlers already see Count as
            // zero; the engine group is rebuilt once, after every handler has run.
            MapLayer[] layers = this.m_layers.ToArray();
            this.m_layers.Clear();
            for (int i = 0; (i < layers.Length); i = (i + 1))
            {
                MapLayer layer = layers[i];
                this.UnregisterLayerEvents(layer);
                layer.m_parent = null;
                this.RaiseLayerRemoved(this, layer);
            }
            this.SyncGroupLayer();
        }
        
        public virtual void CopyTo(MapLayer[] array, int index)
        {
            this.m_layers.CopyTo(array, index);
        }
        
        public virtual System.Collections.IEnumerator GetObjectEnumerator()
        {
            return (System.Collections.IEnumerator)(this.m_layers.GetEnumerator());
        }
        
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetObjectEnumerator();
        }
        
        /// <summary>
        /// The list enumerator is boxed into the interface, so it advances in place;
        /// GroupLeafLayerEnumerator stacks these and calls Reset on them. Changing the list during
        /// a walk makes the next MoveNext throw.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerator<MapLayer> GetEnumerator()
        {
            return (System.Collections.Generic.IEnumerator<MapLayer>)(this.m_layers.GetEnumerator());
        }
        
        public override string ToString()
        {
            return "Group: " + this.Name;
        }
        
        /// <summary>
        /// Only an object of exactly the same runtime type can match through this overload, so a
        /// GroupLayer never equals a Map here, even with the same engine pointer.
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
                    result = this.Equals(((GroupLayer)(obj)));
                }
            }
            return result;
        }
        
        /// <summary>
        /// Compares IGroupLayer pointers, so two wrappers of one engine group are equal.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual unsafe bool Equals(GroupLayer other)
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
            return same != 0;
        }
        
        /// <summary>
        /// object.Equals returns true for the same reference and false when just one side is null,
        /// and otherwise calls the virtual Equals(object) of left.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool operator ==(GroupLayer left, GroupLayer right)
        {
            return object.Equals(left, right);
        }
        
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool operator !=(GroupLayer left, GroupLayer right)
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
        /// Disposes the leaves view, then every child wrapper, each child group first disposing its
        /// own subtree, then drops this group's engine reference. The children stay in the list
        /// with their Parent set.
        /// </summary>
        private void DisposeGroup()
        {
            if ((this.m_leaves != null))
            {
                System.IDisposable leaves = this.m_leaves;
                if ((leaves != null))
                {
                    leaves.Dispose();
                }
            }
            if ((this.m_layers == null))
            {
            }
            else
            {
                System.Collections.Generic.List<MapLayer>.Enumerator enumerator = this.m_layers.GetEnumerator();
                for (
                ; enumerator.MoveNext(); 
                )
                {
                    MapLayer layer = enumerator.Current;
                    System.IDisposable disposable = layer;
                    if ((disposable != null))
                    {
                        disposable.Dispose();
                    }
                }
                System.Collections.Generic.List<MapLayer> layers = this.m_layers;
                System.IDisposable layersDisposable = (layers as System.IDisposable);
                if ((layersDisposable != null))
                {
                    layersDisposable.Dispose();
                }
            }
            this.FinalizeGroup();
        }
        
        /// <summary>
        /// Makes the engine group's children match the managed list, in its order. Children
        /// without an engine layer have nothing to add.
        /// </summary>
        private unsafe void SyncGroupLayer()
        {
            // Null after FinalizeGroup; from then on edits change only the managed list.
            if ((this.m_pIGroupLayer == null))
            {
                return;
            }
            // Rebuilding from scratch keeps the engine order equal to the list order for every
            // kind of edit. Example: children A, B without a handle, then C leave the engine group
            // holding A, C; once B gets a source, the HandleChanged path resyncs it to A, B, C.
            global::Module1.GroupLayer_RemoveAll(this.m_pIGroupLayer);
            System.Collections.Generic.List<MapLayer>.Enumerator enumerator = this.m_layers.GetEnumerator();
            for (
            ; enumerator.MoveNext(); 
            )
            {
                MapLayer layer = enumerator.Current;
                if ((layer.Handle != null))
                {
                    global::Module1.GroupLayer_Append(this.m_pIGroupLayer, layer.Handle);
                }
            }
        }
        
        /// <summary>
        /// Releases only the reference this class took; the base MapLayer releases its own in
        /// FinalizeLayer.
        /// </summary>
        private unsafe void FinalizeGroup()
        {
            if ((this.m_pIGroupLayer != null))
            {
                global::Module1.LayerRelease((global::IMapLayer*)this.m_pIGroupLayer);
                this.m_pIGroupLayer = null;
            }
        }
        
        /// <summary>
        /// Child events are raised again on this group with the original layer, so they climb to
        /// the root; the Raise methods compare old values against that layer, not against this
        /// group.
        /// </summary>
        protected void OnLayerChanged(MapLayer layer)
        {
            this.RaiseChanged(layer);
        }
        
        /// <summary>
        /// index is negative when layer is a grandchild forwarded by a child group, which has
        /// already resynced itself, so only a direct child triggers a resync here before the event
        /// moves up.
        /// </summary>
        protected unsafe void OnLayerHandleChanged(MapLayer layer, global::IMapLayer* orig)
        {
            int index = this.m_layers.IndexOf(layer);
            if ((index >= 0))
            {
                this.SyncGroupLayer();
            }
            this.RaiseHandleChanged(layer, orig);
        }
        
        protected void OnLayerNameChanged(MapLayer layer, string orig)
        {
            this.RaiseNameChanged(layer, orig);
        }
        
        protected void OnLayerUrlChanged(MapLayer layer, string orig)
        {
            this.RaiseUrlChanged(layer, orig);
        }
        
        protected void OnLayerStateChanged(MapLayer layer, MapLayerState orig)
        {
            this.RaiseStateChanged(layer, orig);
        }
        
        /// <summary>
        /// Passes on a descendant group's LayerAdded with that group as parent, so handlers on the
        /// root learn which group changed.
        /// </summary>
        protected void OnLayerAdded(GroupLayer parent, MapLayer layer)
        {
            this.RaiseLayerAdded(parent, layer);
        }
        
        protected void OnLayerRemoved(GroupLayer parent, MapLayer layer)
        {
            this.RaiseLayerRemoved(parent, layer);
        }
        
        internal void RaiseLayerAdded(GroupLayer parent, MapLayer layer)
        {
            this.raise_LayerAdded(parent, layer);
        }
        
        internal void RaiseLayerRemoved(GroupLayer parent, MapLayer layer)
        {
            this.raise_LayerRemoved(parent, layer);
        }
        
        /// <summary>
        /// Hooks the five MapLayer events and, for a group, its LayerAdded and LayerRemoved. Every
        /// path that takes a child out calls UnregisterLayerEvents first, or the old parent would
        /// keep receiving its events.
        /// </summary>
        private unsafe void RegisterLayerEvents(MapLayer layer)
        {
            layer.Changed += new MapLayer.EventChanged(this.OnLayerChanged);
            layer.HandleChanged += new MapLayer.EventHandleChanged(this.OnLayerHandleChanged);
            layer.NameChanged += new MapLayer.EventNameChanged(this.OnLayerNameChanged);
            layer.UrlChanged += new MapLayer.EventUrlChanged(this.OnLayerUrlChanged);
            layer.StateChanged += new MapLayer.EventStateChanged(this.OnLayerStateChanged);
            if ((layer.IsGroupLayer == false))
            {
            }
            else
            {
                this.RegisterGroupEvents(((GroupLayer)(layer)));
            }
        }
        
        /// <summary>
        /// Removing with newly built delegates works because delegates compare by target and
        /// method.
        /// </summary>
        private unsafe void UnregisterLayerEvents(MapLayer layer)
        {
            layer.Changed -= new MapLayer.EventChanged(this.OnLayerChanged);
            layer.HandleChanged -= new MapLayer.EventHandleChanged(this.OnLayerHandleChanged);
            layer.NameChanged -= new MapLayer.EventNameChanged(this.OnLayerNameChanged);
            layer.UrlChanged -= new MapLayer.EventUrlChanged(this.OnLayerUrlChanged);
            layer.StateChanged -= new MapLayer.EventStateChanged(this.OnLayerStateChanged);
            if ((layer.IsGroupLayer == false))
            {
            }
            else
            {
                this.UnregisterGroupEvents(((GroupLayer)(layer)));
            }
        }
        
        private void RegisterGroupEvents(GroupLayer group)
        {
            group.LayerAdded += new GroupLayer.EventLayerAdded(this.OnLayerAdded);
            group.LayerRemoved += new GroupLayer.EventLayerRemoved(this.OnLayerRemoved);
        }
        
        private void UnregisterGroupEvents(GroupLayer group)
        {
            group.LayerAdded -= new GroupLayer.EventLayerAdded(this.OnLayerAdded);
            group.LayerRemoved -= new GroupLayer.EventLayerRemoved(this.OnLayerRemoved);
        }
        
        /// <summary>
        /// The managed path runs DisposeGroup and then the base, which releases the MapLayer
        /// reference; the finally runs the base even if a child's Dispose throws. The other path
        /// touches no other managed object and only drops the engine reference.
        /// </summary>
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeGroup();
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
                    this.FinalizeGroup();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
