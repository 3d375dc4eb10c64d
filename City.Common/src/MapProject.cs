/*
 * Manages a native project object created in the constructor and, after a successful CreateNew, a
 * managed Map. Layers added to or removed from that map are reported to the project by layer
 * handle. Close disposes the map before closing the native project. Dispose disposes the map and
 * then destroys the native object, nulling the pointer so that a repeated call skips it.
 * Properties forward to native calls and read a nonzero result as true.
 */
using System;
using System.Runtime.InteropServices;

namespace City.Common
{
	public unsafe class MapProject : IDisposable
	{
		protected unsafe CGarnebexProject* m_garnebexData;

		protected Map map;

		public unsafe MapProject()
		{
			m_garnebexData = Module1.CXCreateGarnebexData(0);
		}

		private void DisposeManaged()
		{
			if (this.map != null)
			{
				this.map.Dispose();
			}
			this.DisposeUnmanaged();
		}

		private unsafe void DisposeUnmanaged()
		{
			if (m_garnebexData != null)
			{
				Module1.CXDestoryGarnebexData(m_garnebexData);
				m_garnebexData = null;
			}
		}

		public unsafe bool IsOpened
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return Module1.CXIsOpened(m_garnebexData) != 0;
			}
		}

		public unsafe bool IsDirty
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return Module1.CXIsDirty(m_garnebexData) != 0;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				Module1.CXSetDirty(m_garnebexData, (value ? 1 : 0));
			}
		}

		public unsafe int ItemCount
		{
			get
			{
				return Module1.CXGetItemCount(m_garnebexData);
			}
		}

		/// <summary>
		/// The project's map, made by CreateNew; null until then and after Close.
		/// </summary>
		public Map Map
		{
			get
			{
				return this.map;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool CreateNew()
		{
			bool flag;

			// On a zero native result, any existing map is left as it is and false is returned.
			if (Module1.CXCreateProject(m_garnebexData, null, 0) != 0)
			{
				// The project follows the layers added to and removed from its map.
				this.map = new Map();
				this.map.LayerAdded += new GroupLayer.EventLayerAdded(this.OnLayerAdded);
				this.map.LayerRemoved += new GroupLayer.EventLayerRemoved(this.OnLayerRemoved);
				flag = true;
			}
			else
			{
				flag = false;
			}
			return flag;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Save()
		{
			return Module1.CXSaveProject(m_garnebexData) != 0;
		}

		public unsafe void Close()
		{
			// Nulling the field keeps a later Dispose from disposing the same map again.
			if (this.map != null)
			{
				this.map.Dispose();
				this.map = null;
			}
			Module1.CXCloseProject(m_garnebexData, 0);
		}

		protected unsafe void OnLayerAdded(GroupLayer parent, MapLayer layer)
		{
			// The project records the layer's native handle; the parent argument is not used.
			Module1.CXOnAddLayer(m_garnebexData, layer.Handle);
		}

		protected unsafe void OnLayerRemoved(GroupLayer parent, MapLayer layer)
		{
			Module1.CXOnDelLayer(m_garnebexData, layer.Handle);
		}

		protected void OnLayerUpdated(MapLayer layer)
		{
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.DisposeManaged();
			}
			else
			{
				this.DisposeUnmanaged();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
}
