/*
 * Wraps one engine layer and mirrors its properties, falling back to cached fields while the layer
 * has no engine object. Setting Url on a layer without one creates the engine class layer, pushes
 * the cached name and state into it and raises HandleChanged so a parent GroupLayer can resync.
 * The Name, Url and State setters raise their own event only when the value read back differs from
 * the old one, every setter raises Changed, and one suspend flag silences all of them. Each
 * wrapper holds one engine reference, dropped on disposal.
 */
namespace City.Common
{
    
    public partial class MapLayer : System.IEquatable<MapLayer>, System.IDisposable
    {
        public delegate void EventChanged(MapLayer layer);
        
        /// <summary>
        /// Each event keeps its handlers in the matching m_ field, combined and removed under this
        /// instance's lock.
        /// </summary>
        private MapLayer.EventChanged m_changed;
        
        public unsafe delegate void EventHandleChanged(MapLayer layer, global::IMapLayer* orig);
        
        private MapLayer.EventHandleChanged m_handleChanged;
        
        public delegate void EventNameChanged(MapLayer layer, string orig);
        
        private MapLayer.EventNameChanged m_nameChanged;
        
        public delegate void EventUrlChanged(MapLayer layer, string orig);
        
        private MapLayer.EventUrlChanged m_urlChanged;
        
        public delegate void EventStateChanged(MapLayer layer, MapLayerState orig);
        
        private MapLayer.EventStateChanged m_stateChanged;
        
        /// <summary>
        /// m_name and m_state are the only store while there is no engine layer; with one they are
        /// read back from the engine after each set, whereas m_url always keeps the assigned value.
        /// </summary>
        private string m_name;
        
        private string m_url;
        
        /// <summary>
        /// Zero means not fetched yet; the Url setter clears it so the next read asks the engine
        /// for the new class.
        /// </summary>
        private System.IntPtr m_xClsHandle;
        
        private MapLayerState m_state;
        
        private bool m_dynamicLabel;
        
        /// <summary>
        /// The scale getters overwrite these from the engine whenever there is a handle, so the
        /// cached values matter only for a layer without one.
        /// </summary>
        private double m_minScale;
        
        private double m_maxScale;
        
        private double m_symbolScale;
        
        private bool m_noSymbolDrawEnabled;
        
        private double m_noSymbolDrawScale;
        
        private bool m_constSymbolSizeEnabled;
        
        private double m_constSymbolSizeScale;
        
        /// <summary>
        /// When true, every Raise method returns without raising anything.
        /// </summary>
        private bool m_suspentRaisingEvent;
        
        private DynamicLabelInfo m_dynamicLabelInfo;
        
        /// <summary>
        /// Written by GroupLayer when the layer is added or taken out; Add and Insert refuse a
        /// layer whose Parent is not null.
        /// </summary>
        internal GroupLayer m_parent;
        
        /// <summary>
        /// Null until a source is set or an existing engine layer is wrapped; held as one
        /// reference, which FinalizeLayer releases.
        /// </summary>
        internal unsafe global::IMapLayer* m_pIMapLayer;
        
        /// <summary>
        /// Starts as a fresh layer and then goes through the Url setter, so a non-empty url creates
        /// the engine class layer at once; no handler is attached yet, so the events it raises
        /// reach nobody.
        /// </summary>
        public unsafe MapLayer(string url)
        {
            this.m_pIMapLayer = null;
            this.InteralRelease();
            this.Url = url;
        }
        
        /// <summary>
        /// No engine object until Url is set; Name and State assigned meanwhile are kept in the
        /// caches.
        /// </summary>
        public unsafe MapLayer()
        {
            this.m_pIMapLayer = null;
            this.InteralRelease();
        }
        
        public virtual bool IsGroupLayer
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return false;
            }
        }
        
        public virtual bool IsMap
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return false;
            }
        }
        
        /// <summary>
        /// Null for a layer without a source; SyncGroupLayer skips such children, and Equals
        /// compares this pointer.
        /// </summary>
        public unsafe global::IMapLayer* Handle
        {
            get
            {
                return this.m_pIMapLayer;
            }
        }
        
        /// <summary>
        /// Wraps a layer the engine already has (a child of a document's map); the wrapper takes
        /// its own reference.
        /// </summary>
        internal unsafe MapLayer(global::IMapLayer* handle)
        {
            // The fields are reset first so the caches start as for a new layer; FinalizeLayer
            // inside does nothing because the handle is still null.
            this.m_pIMapLayer = null;
            this.InteralRelease();
            global::Module1.LayerAddRef(handle);
            this.m_pIMapLayer = handle;
        }
        
        /// <summary>
        /// With a native handle the name is the engine layer's; without one m_name is the only
        /// store, as for State.
        /// </summary>
        public unsafe string Name
        {
            get
            {
                string result;
                if ((this.m_pIMapLayer != null))
                {
                    // The engine's character buffer is copied into a new string on every read.
                    result = new string(global::Module1.GetLayerName(this.m_pIMapLayer));
                }
                else
                {
                    result = this.m_name;
                }
                return result;
            }
            set
            {
                // orig is read before the change so RaiseNameChanged can compare; with a handle,
                // m_name is then read back so the cache holds the name the engine kept.
                string orig = this.Name;
                if ((this.m_pIMapLayer != null))
                {
                    fixed (char* name = value)
                    {
                        global::Module1.SetLayerName(this.m_pIMapLayer, name);
                    }
                    this.m_name = this.Name;
                }
                else
                {
                    this.m_name = value;
                }
                // Example: renaming Roads to Roads raises no NameChanged, but Changed is still
                // raised.
                this.RaiseNameChanged(this, orig);
                this.RaiseChanged(this);
            }
        }
        
        /// <summary>
        /// Setting a source on a layer without a native handle creates the engine class layer for
        /// it, which raises HandleChanged so the parent group resyncs.
        /// </summary>
        public virtual unsafe string Url
        {
            get
            {
                string result;
                if ((this.m_pIMapLayer != null))
                {
                    result = new string(global::Module1.GetLayerUrl(this.m_pIMapLayer));
                }
                else
                {
                    result = this.m_url;
                }
                return result;
            }
            set
            {
                // origHandle lets RaiseHandleChanged tell whether this set created the engine
                // layer: it fires when the handle goes from null to new, not when an existing
                // layer only changes its source.
                string orig = this.Url;
                global::IMapLayer* origHandle = this.m_pIMapLayer;
                // Three cases: no handle and a non-empty value create a class layer that keeps the
                // creation reference; an existing handle gets the new source, even an empty one;
                // no handle and an empty value only update the cache.
                if ((this.m_pIMapLayer == null) && !string.IsNullOrEmpty(value))
                {
                    fixed (char* url = value)
                    {
                        this.m_pIMapLayer = global::Module1.CreateClassLayer(url);
                    }
                    // The name and state set before the layer existed carry over to it.
                    if (!string.IsNullOrEmpty(this.m_name))
                    {
                        fixed (char* name = this.m_name)
                        {
                            global::Module1.SetLayerName(this.m_pIMapLayer, name);
                        }
                    }
                    // Only name and state are pushed; scales and the label flag cached earlier are
                    // not, so their getters afterwards report the engine's values.
                    global::Module1.SetLayerState(this.m_pIMapLayer, EnumToLayerState(this.m_state));
                }
                else if ((this.m_pIMapLayer != null))
                {
                    fixed (char* url = value)
                    {
                        global::Module1.SetLayerUrl(this.m_pIMapLayer, url);
                    }
                }
                this.m_url = value;
                this.m_xClsHandle = System.IntPtr.Zero;
                // HandleChanged comes first so a parent resyncs its engine group before the
                // UrlChanged and Changed handlers run.
                this.RaiseHandleChanged(this, origHandle);
                this.RaiseUrlChanged(this, orig);
                this.RaiseChanged(this);
            }
        }
        
        /// <summary>
        /// The engine class the layer shows (a CGarnebexDataCls block), zero when the layer has no
        /// class or its source cannot be opened.
        /// </summary>
        public unsafe System.IntPtr XClsHandle
        {
            get
            {
                // Zero is not kept as an answer, so while the engine reports zero every read asks
                // again.
                if ((this.m_pIMapLayer != null) && (this.m_xClsHandle == System.IntPtr.Zero))
                {
                    this.m_xClsHandle = new System.IntPtr(global::Module1.GetLayerXCls(this.m_pIMapLayer));
                }
                return this.m_xClsHandle;
            }
        }
        
        public unsafe MapLayerType Type
        {
            get
            {
                MapLayerType result;
                if ((this.m_pIMapLayer != null))
                {
                    // The engine's type code is cast to MapLayerType unchecked, so a code outside
                    // the enum comes back as a bare number.
                    result = ((MapLayerType)(global::Module1.GetLayerType(this.m_pIMapLayer)));
                }
                else
                {
                    result = MapLayerType.Unknown;
                }
                return result;
            }
        }
        
        /// <summary>
        /// A group is valid as it is; a class layer only when the engine can open its source.
        /// </summary>
        public unsafe bool IsValid
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                bool result;
                if ((this.m_pIMapLayer != null))
                {
                    // A layer with no source yet counts as invalid.
                    result = (global::Module1.IsLayerValid(this.m_pIMapLayer) != 0);
                }
                else
                {
                    result = false;
                }
                return result;
            }
        }
        
        public unsafe double MinScale
        {
            get
            {
                if ((this.m_pIMapLayer != null))
                {
                    this.m_minScale = global::Module1.GetLayerMinScale(this.m_pIMapLayer);
                }
                return this.m_minScale;
            }
            set
            {
                // The scale and label setters raise only Changed, with no comparison, so assigning
                // the current value still notifies.
                if ((this.m_pIMapLayer != null))
                {
                    global::Module1.SetLayerMinScale(this.m_pIMapLayer, value);
                }
                this.m_minScale = value;
                this.RaiseChanged(this);
            }
        }
        
        public unsafe double MaxScale
        {
            get
            {
                if ((this.m_pIMapLayer != null))
                {
                    this.m_maxScale = global::Module1.GetLayerMaxScale(this.m_pIMapLayer);
                }
                return this.m_maxScale;
            }
            set
            {
                if ((this.m_pIMapLayer != null))
                {
                    global::Module1.SetLayerMaxScale(this.m_pIMapLayer, value);
                }
                this.m_maxScale = value;
                this.RaiseChanged(this);
            }
        }
        
        public unsafe double SymbolScale
        {
            get
            {
                if ((this.m_pIMapLayer != null))
                {
                    this.m_symbolScale = global::Module1.GetLayerSymbolScale(this.m_pIMapLayer);
                }
                return this.m_symbolScale;
            }
            set
            {
                if ((this.m_pIMapLayer != null))
                {
                    global::Module1.SetLayerSymbolScale(this.m_pIMapLayer, value);
                }
                this.m_symbolScale = value;
                this.RaiseChanged(this);
            }
        }
        
        public unsafe bool DynamicLabel
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                if ((this.m_pIMapLayer != null))
                {
                    this.m_dynamicLabel = (global::Module1.GetLayerDynamicLabel(this.m_pIMapLayer) != 0);
                }
                return this.m_dynamicLabel;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if ((this.m_pIMapLayer != null))
                {
                    // The engine takes the flag as an integer, 1 or 0.
                    global::Module1.SetLayerDynamicLabel(this.m_pIMapLayer, (value ? 1 : 0));
                }
                this.m_dynamicLabel = value;
                this.RaiseChanged(this);
            }
        }
        
        /// <summary>
        /// The label settings of the engine layer, wrapped on first access; null without a native
        /// layer.
        /// </summary>
        public unsafe DynamicLabelInfo DynamicLabelInfo
        {
            get
            {
                // The wrapper is built once and is disposed with the layer in DisposeLayer.
                if ((this.m_dynamicLabelInfo == null) && (this.m_pIMapLayer != null))
                {
                    this.m_dynamicLabelInfo = new DynamicLabelInfo(global::Module1.GetLayerLabelInfo(this.m_pIMapLayer));
                }
                return this.m_dynamicLabelInfo;
            }
        }
        
        public unsafe MapLayerState State
        {
            get
            {
                MapLayerState result;
                if (this.m_pIMapLayer != null)
                {
                    result = LayerStateToEnum(global::Module1.GetLayerState(this.m_pIMapLayer));
                }
                else
                {
                    result = this.m_state;
                }
                return result;
            }
            set
            {
                // Example: setting Editable writes 7; the engine reading back 7 or 3 both give
                // Editable, so m_state matches what the engine kept and orig is compared against
                // that.
                MapLayerState orig = this.State;
                if (this.m_pIMapLayer != null)
                {
                    global::Module1.SetLayerState(this.m_pIMapLayer, EnumToLayerState(value));
                    this.m_state = this.State;
                }
                else
                {
                    this.m_state = value;
                }
                this.RaiseStateChanged(this, orig);
                this.RaiseChanged(this);
            }
        }
        
        public bool Visible
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                // The state is turned back into engine bits and tested: Visible needs bit 0,
                // IsEditable bits 0 to 2, IsActive bits 0 to 3. Example: Editable gives 7, so
                // Visible and IsEditable are true and IsActive is false; Unknown gives 0, making
                // all three false.
                return (EnumToLayerState(this.State) & 1U) != 0U;
            }
        }
        
        public bool IsEditable
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return (EnumToLayerState(this.State) & 7U) == 7U;
            }
        }
        
        public bool IsActive
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return (EnumToLayerState(this.State) & 15U) == 15U;
            }
        }
        
        public GroupLayer Parent
        {
            get
            {
                return this.m_parent;
            }
        }
        
        public override string ToString()
        {
            return "Layer: " + this.Name;
        }
        
        /// <summary>
        /// Exact runtime type is required, so a MapLayer and a GroupLayer wrapping the same engine
        /// layer are not equal through this overload.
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
                    result = this.Equals(((MapLayer)(obj)));
                }
            }
            return result;
        }
        
        /// <summary>
        /// List lookups reach this through IEquatable; only engine pointers are compared, so two
        /// wrappers of one engine layer are equal, and so are two layers that both lack a handle.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual unsafe bool Equals(MapLayer other)
        {
            int same;
            if (((object)other != null) && (this.Handle == other.Handle))
            {
                same = 1;
            }
            else
            {
                same = 0;
            }
            return same != 0;
        }
        
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool operator ==(MapLayer left, MapLayer right)
        {
            return object.Equals(left, right);
        }
        
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool operator !=(MapLayer left, MapLayer right)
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
        /// Raised after every property set and, on a group, for every descendant's change, with
        /// that descendant as the argument.
        /// </summary>
        public event MapLayer.EventChanged Changed
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.m_changed = ((MapLayer.EventChanged)(System.Delegate.Combine(this.m_changed, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.m_changed = ((MapLayer.EventChanged)(System.Delegate.Remove(this.m_changed, value)));
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_Changed(MapLayer layer)
        {
            // The field is read once, so the handler list cannot turn null between the check and
            // the call.
            MapLayer.EventChanged handler = this.m_changed;
            if ((handler != null))
            {
                handler(layer);
            }
        }
        
        /// <summary>
        /// In the Url setter orig is null, because the event passes the check only when the class
        /// layer was just created there.
        /// </summary>
        public event MapLayer.EventHandleChanged HandleChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.m_handleChanged = ((MapLayer.EventHandleChanged)(System.Delegate.Combine(this.m_handleChanged, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.m_handleChanged = ((MapLayer.EventHandleChanged)(System.Delegate.Remove(this.m_handleChanged, value)));
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        protected unsafe void raise_HandleChanged(MapLayer layer, global::IMapLayer* orig)
        {
            MapLayer.EventHandleChanged handler = this.m_handleChanged;
            if ((handler != null))
            {
                handler(layer, orig);
            }
        }
        
        public event MapLayer.EventNameChanged NameChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.m_nameChanged = ((MapLayer.EventNameChanged)(System.Delegate.Combine(this.m_nameChanged, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.m_nameChanged = ((MapLayer.EventNameChanged)(System.Delegate.Remove(this.m_nameChanged, value)));
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_NameChanged(MapLayer layer, string orig)
        {
            MapLayer.EventNameChanged handler = this.m_nameChanged;
            if ((handler != null))
            {
                handler(layer, orig);
            }
        }
        
        public event MapLayer.EventUrlChanged UrlChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.m_urlChanged = ((MapLayer.EventUrlChanged)(System.Delegate.Combine(this.m_urlChanged, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.m_urlChanged = ((MapLayer.EventUrlChanged)(System.Delegate.Remove(this.m_urlChanged, value)));
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_UrlChanged(MapLayer layer, string orig)
        {
            MapLayer.EventUrlChanged handler = this.m_urlChanged;
            if ((handler != null))
            {
                handler(layer, orig);
            }
        }
        
        public event MapLayer.EventStateChanged StateChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.m_stateChanged = ((MapLayer.EventStateChanged)(System.Delegate.Combine(this.m_stateChanged, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.m_stateChanged = ((MapLayer.EventStateChanged)(System.Delegate.Remove(this.m_stateChanged, value)));
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_StateChanged(MapLayer layer, MapLayerState orig)
        {
            MapLayer.EventStateChanged handler = this.m_stateChanged;
            if ((handler != null))
            {
                handler(layer, orig);
            }
        }
        
        /// <summary>
        /// Disposes the label wrapper before dropping the engine layer it belongs to.
        /// </summary>
        private void DisposeLayer()
        {
            if ((this.m_dynamicLabelInfo != null))
            {
                System.IDisposable labelInfo = this.m_dynamicLabelInfo;
                if ((labelInfo != null))
                {
                    labelInfo.Dispose();
                }
            }
            this.FinalizeLayer();
        }
        
        /// <summary>
        /// Releases the engine layer and resets every cached value to that of a new layer: no
        /// name, no source, visible, no scales, no labels, no parent.
        /// </summary>
        private void InteralRelease()
        {
            this.FinalizeLayer();
            this.m_name = "";
            this.m_url = "";
            this.m_xClsHandle = System.IntPtr.Zero;
            // A fresh layer is visible, so a class layer created later by Url starts with engine
            // state 1.
            this.m_state = MapLayerState.Visible;
            this.m_dynamicLabel = false;
            this.m_minScale = 0;
            this.m_maxScale = 0;
            this.m_symbolScale = 0;
            this.m_noSymbolDrawEnabled = false;
            this.m_noSymbolDrawScale = 0;
            this.m_constSymbolSizeEnabled = false;
            this.m_constSymbolSizeScale = 0;
            this.m_suspentRaisingEvent = false;
            this.m_dynamicLabelInfo = null;
            this.m_parent = null;
        }
        
        /// <summary>
        /// Drops this wrapper's reference to the engine layer; the engine frees the layer when no
        /// group or wrapper holds it any more.
        /// </summary>
        private unsafe void FinalizeLayer()
        {
            if ((this.m_pIMapLayer != null))
            {
                global::Module1.LayerRelease(this.m_pIMapLayer);
                this.m_pIMapLayer = null;
            }
        }
        
        /// <summary>
        /// Engine values 3 and 7 both give Editable, so a round trip turns 3 into 7; any value
        /// other than 0, 1, 3, 7 or 15, such as 5, gives Unknown.
        /// </summary>
        internal static MapLayerState LayerStateToEnum(uint dwLayerState)
        {
            MapLayerState result;
            switch (dwLayerState)
            {
                case 0:
                    result = MapLayerState.Unvisible;
                    break;
                case 1:
                    result = MapLayerState.Visible;
                    break;
                case 3:
                case 7:
                    result = MapLayerState.Editable;
                    break;
                case 15:
                    result = MapLayerState.Active;
                    break;
                default:
                    result = MapLayerState.Unknown;
                    break;
            }
            return result;
        }
        
        /// <summary>
        /// Unknown and any undefined value give 0, the same as Unvisible, so setting State to
        /// Unknown writes a value that reads back as Unvisible.
        /// </summary>
        internal static uint EnumToLayerState(MapLayerState layerState)
        {
            uint result;
            switch (layerState)
            {
                case MapLayerState.Unvisible:
                    result = 0U;
                    break;
                case MapLayerState.Visible:
                    result = 1U;
                    break;
                case MapLayerState.Editable:
                    result = 7U;
                    break;
                case MapLayerState.Active:
                    result = 15U;
                    break;
                default:
                    result = 0U;
                    break;
            }
            return result;
        }
        
        /// <summary>
        /// layer may be this layer or a descendant forwarded by a group; the suspend flag checked
        /// is this instance's own.
        /// </summary>
        internal void RaiseChanged(MapLayer layer)
        {
            if (this.m_suspentRaisingEvent)
            {
            }
            else
            {
                this.raise_Changed(layer);
            }
        }
        
        internal unsafe void RaiseHandleChanged(MapLayer layer, global::IMapLayer* orig)
        {
            if (this.m_suspentRaisingEvent)
            {
            }
            else
            {
                // Fires only on a real change of the changed layer, which may be a child a group
                // forwards: raising with an orig equal to its current handle is a no-op.
                if ((layer.Handle != orig))
                {
                    this.raise_HandleChanged(layer, orig);
                }
            }
        }
        
        internal void RaiseNameChanged(MapLayer layer, string orig)
        {
            if (this.m_suspentRaisingEvent)
            {
            }
            else
            {
                // The current name is compared with orig by ordinal equality, so a change of
                // letter case counts as a change.
                if ((layer.Name != orig))
                {
                    this.raise_NameChanged(layer, orig);
                }
            }
        }
        
        internal void RaiseUrlChanged(MapLayer layer, string orig)
        {
            if (this.m_suspentRaisingEvent)
            {
            }
            else
            {
                // Setting the same source again raises neither UrlChanged nor HandleChanged, only
                // Changed.
                if ((layer.Url != orig))
                {
                    this.raise_UrlChanged(layer, orig);
                }
            }
        }
        
        internal void RaiseStateChanged(MapLayer layer, MapLayerState orig)
        {
            if (this.m_suspentRaisingEvent)
            {
            }
            else
            {
                // The changed layer's state is compared with orig, so a child's change a group
                // forwards is kept whatever the group's own state.
                if ((layer.State != orig))
                {
                    this.raise_StateChanged(layer, orig);
                }
            }
        }
        
        /// <summary>
        /// The managed path also disposes the label wrapper; the other path only releases the
        /// engine reference.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.DisposeLayer();
            }
            else
            {
                this.FinalizeLayer();
            }
        }
        
        public void Dispose()
        {
            // FinalizeLayer nulls the handle, so a second Dispose releases no further engine
            // reference.
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
