/*
 * Hosts a native map view in a WinForms control. The constructor creates a document, builds the
 * native view on it, takes the view's map control, and wraps the document's current map as
 * ActiveMap. That map's Changed event triggers a redraw of the map control. Ruler and scroll-bar
 * properties go through the map control pointer; once it is null, setters do nothing and getters
 * read false. Disposal undoes construction in reverse: it unhooks and disposes the map, destroys
 * the view window, and releases the document, nulling each pointer.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace City.Common
{
	unsafe public partial class MapView: UserControl
	{
		private System.ComponentModel.Container components;


		private Map m_map;

		private unsafe CGarnebexMapCtrl* m_pWndMapCtrl;

		private unsafe CGarnebexGisView* m_pWndGisView;

		private unsafe IGisDocument* m_pIGisDocument;

		/// <summary>
		/// The view starts on a new document, whose current map is the active map; any layer
		/// change in it redraws the map.
		/// </summary>
		public unsafe MapView()
		{
			this.InitializeComponent();
			this.m_pIGisDocument = Module1.CreateGisDocument();
			this.m_pWndGisView = Module1.GisView_Create(this.m_pIGisDocument);
			// The map control belongs to the view and is never destroyed on its own; its pointer
			// is only cleared when the view window is destroyed.
			this.m_pWndMapCtrl = Module1.GisView_GetMapCtrl(this.m_pWndGisView);
			this.m_map = new Map(Module1.GisDoc_GetCurrentMap(this.m_pIGisDocument));
			this.m_map.Changed += new MapLayer.EventChanged(this.OnLayerChanged);
		}

		[Description("显示模式, 可以是版面或者数据视图")]
		[DefaultValue(MapViewMode.Data)]
		public unsafe MapViewMode ViewMode
		{
			set
			{
				// The cast keeps the number, so Data 1, Layout 2 and Any 3 reach the native view
				// as those same values.
				ViewType viewType = (ViewType) value;
				// There is no getter, and the value is dropped when no view exists.
				if (!(this.m_pWndGisView == null))
				{
					Module1.GisView_SetViewType(this.m_pWndGisView, viewType);
					return;
				}
			}
		}

		[Description("设定标尺是否可见")]
		[DefaultValue(false)]
		public unsafe bool RulerVisible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool flag;

				if (this.m_pWndMapCtrl == null)
				{
					flag = false;
				}
				else
				{
					if (Module1.MapCtrl_GetRulerVisible(this.m_pWndMapCtrl) != 0)
					{
						flag = true;
					}
					else
					{
						flag = false;
					}
					
				}
				return flag;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{

				if (!(this.m_pWndMapCtrl == null))
				{
					Module1.MapCtrl_SetRulerVisible(this.m_pWndMapCtrl, (value ? 1 : 0));
				}
			}
		}

		[Description("设定滚动条是否可见")]
		[DefaultValue(false)]
		public unsafe bool ScrollBarVisible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool flag;

				if (this.m_pWndMapCtrl == null)
				{
					flag = false;
				}
				else
				{
					if (Module1.MapCtrl_GetScrollBarVisible(this.m_pWndMapCtrl) != 0)
					{
						flag = true;
					}
					else
					{
						flag = false;
					}

				}
				return flag;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (!(this.m_pWndMapCtrl == null))
				{
					Module1.MapCtrl_SetScrollBarVisible(this.m_pWndMapCtrl, (value ? 1 : 0));
				}
			}
		}

		[Description("当前地图")]
		public Map ActiveMap
		{
			get
			{
				return this.m_map;
			}
		}

		public void ClearLayers()
		{
			this.m_map.Clear();
		}

		public void GoNext()
		{
		}

		public unsafe void InvalidateMap()
		{
			if (this.m_pWndMapCtrl != null)
			{
				Module1.MapCtrl_Invalidate(this.m_pWndMapCtrl);
			}
		}

		private void DisposeManaged()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
			this.DisposeUnmanaged();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			System.Drawing.SizeF sizeF = new System.Drawing.SizeF(6f, 12f);
			this.AutoScaleDimensions = sizeF;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "MapView";
			System.Drawing.Size size = new System.Drawing.Size(754, 550);
			this.Size = size;
			this.Resize += new System.EventHandler(this.OnResize);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The native view fills the control.
		/// </summary>
		private unsafe void OnResize(object sender, EventArgs e)
		{
			if (this.m_pWndGisView != null)
			{
				Module1.Wnd_MoveWindow((CWnd*)this.m_pWndGisView, 0, 0, this.ClientSize.Width, this.ClientSize.Height);
			}
		}

		/// <summary>
		/// Releases the active map, the native view (with its map control) and the document; a
		/// second call does nothing.
		/// </summary>
		private unsafe void DisposeUnmanaged()
		{
			if (this.m_map != null)
			{
				// The handler is unhooked first, so nothing raised while the map is disposed
				// reaches OnLayerChanged.
				this.m_map.Changed -= new MapLayer.EventChanged(this.OnLayerChanged);
				this.m_map.Dispose();
				this.m_map = null;
			}
			if (this.m_pWndGisView != null)
			{
				Module1.Wnd_Destroy((CWnd*)this.m_pWndGisView);
				this.m_pWndGisView = null;
				// The map control is part of the view, so its pointer is cleared together with the
				// view's.
				this.m_pWndMapCtrl = null;
			}
			if (this.m_pIGisDocument != null)
			{
				Module1.GisDoc_Release(this.m_pIGisDocument);
				this.m_pIGisDocument = null;
			}
		}

		private void OnLayerChanged(MapLayer layer)
		{
			// InvalidateMap skips the redraw once the map control pointer is null.
			this.InvalidateMap();
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (!disposing)
			{
				try
				{
					this.DisposeUnmanaged();
				}
				finally
				{
					base.Dispose(false);
				}
			}
			else
			{
				try
				{
					this.DisposeManaged();
				}
				finally
				{
					base.Dispose(true);
				}
			}
		}
	}
}
