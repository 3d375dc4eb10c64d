/*
 * Wraps a native data grid window as a WinForms control. The constructor creates the grid, and
 * each property or method forwards to a native call on that one pointer. Native calls answer with
 * integers, which the wrappers read as true when nonzero; setters pass true as 1 and false as 0.
 * Several properties cast the pointer to the generic grid type for calls shared with other grids.
 * Resize keeps the grid filling the client area, and disposal destroys the window and nulls the
 * pointer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace City.Common
{
	public unsafe partial class DataGridView : UserControl
	{
		private System.ComponentModel.Container components;

		private unsafe CGarnebexDataGridCtrl* m_pDataGrid;

		public unsafe DataGridView()
		{
			this.InitializeComponent();
			// The native grid is made only after the layout setup, and no code here sizes it until
			// the first Resize.
			this.m_pDataGrid = Module1.DataGrid_Create();
		}

		[Description("数据是否支持高亮, 只有简单要素类和注记类支持.")]
		public unsafe bool HighLightAble
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return Module1.DataGrid_IsHighLightAble(this.m_pDataGrid) != 0;
			}
		}

		[Description("是否已使任意数据高亮.")]
		public unsafe bool AnythingHighLighted
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return Module1.DataGrid_IsAnythingHighLighted(this.m_pDataGrid) != 0;
			}
		}

		[DefaultValue(false)]
		[Description("图形属性联动")]
		public unsafe bool LinkGraphAble
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return Module1.DataGrid_GetLinkGraphAble(this.m_pDataGrid) != 0;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				Module1.DataGrid_SetLinkGraphAble(this.m_pDataGrid, (value ? 1 : 0));
			}
		}

		[DefaultValue(false)]
		[Description("只读")]
		public unsafe bool ReadOnly
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// The cast lets the shared grid-control calls act on this data grid.
				return Module1.GridCtrl_GetReadOnly((CGUIPGridCtrl*)this.m_pDataGrid) != 0;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				Module1.GridCtrl_SetReadOnly((CGUIPGridCtrl*)this.m_pDataGrid, (value ? 1 : 0));
			}
		}

		[DefaultValue(false)]
		[Description("允许多选")]
		public unsafe bool MultiSelect
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool flag;
				// The native flag is the inverse, single selection: nonzero there means
				// MultiSelect is false.
				if (Module1.GridCtrl_GetSingleSelect((CGUIPGridCtrl*)this.m_pDataGrid) != 0)
				{
					flag = false;
				}
				else
				{
					flag = true;
				}
				return flag;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				// The value is inverted again on write, so MultiSelect true stores single-select
				// as 0.
				int singleSelect;
				if (value)
				{
					singleSelect = 0;
				}
				else
				{
					singleSelect = 1;
				}
				Module1.GridCtrl_SetSingleSelect((CGUIPGridCtrl*)this.m_pDataGrid, singleSelect);
			}
		}

		[DefaultValue(false)]
		[Description("整行选择, 仅在 ReadOnly 为 true 时受支持")]
		public unsafe bool WholeRowSelect
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return Module1.GridCtrl_GetWholeRowSelect((CGUIPGridCtrl*)this.m_pDataGrid) != 0;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				Module1.GridCtrl_SetWholeRowSelect((CGUIPGridCtrl*)this.m_pDataGrid, (value ? 1 : 0));
			}
		}

		[Description("显示当前行左侧的箭头")]
		[DefaultValue(false)]
		public unsafe bool RowMarkerVisible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return Module1.GridCtrl_GetRowMarkerVisible((CGUIPGridCtrl*)this.m_pDataGrid) != 0;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				Module1.GridCtrl_SetRowMarkerVisible((CGUIPGridCtrl*)this.m_pDataGrid, (value ? 1 : 0));
			}
		}

		[Description("显示当前行左侧的箭头")]
		[DefaultValue(false)]
		public unsafe bool DragHeaderItemsEnabled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return Module1.GridCtrl_GetDragHeaderItemsEnabled((CGUIPGridCtrl*)this.m_pDataGrid) != 0;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				Module1.GridCtrl_SetDragHeaderItemsEnabled((CGUIPGridCtrl*)this.m_pDataGrid, (value ? 1 : 0));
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

		public unsafe void Clear()
		{
			Module1.DataGrid_Clear(this.m_pDataGrid);
		}

		/// <summary>
		/// The native grid is refreshed first, then the base refresh invalidates and redraws the
		/// control.
		/// </summary>
		public override unsafe void Refresh()
		{
			Module1.DataGrid_Refresh(this.m_pDataGrid);
			base.Refresh();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Goto(int row)
		{
			// Returns whether the native grid accepted the row, read as true when the native
			// result is nonzero.
			return Module1.DataGrid_Goto(this.m_pDataGrid, row) != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Cut()
		{
			return Module1.DataGrid_Cut(this.m_pDataGrid) != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Copy([MarshalAs(UnmanagedType.U1)] bool withHeader)
		{
			// withHeader is passed as 1 or 0, and the result is true when the native copy returns
			// nonzero.
			return Module1.DataGrid_Copy(this.m_pDataGrid, (withHeader ? 1 : 0)) != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Paste()
		{
			return Module1.DataGrid_Paste(this.m_pDataGrid) != 0;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			System.Drawing.SizeF sizeF = new System.Drawing.SizeF(6f, 12f);
			this.AutoScaleDimensions = sizeF;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "DataGridView";
			System.Drawing.Size size = new System.Drawing.Size(703, 298);
			this.Size = size;
			this.Resize += new System.EventHandler(this.OnResize);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The native grid fills the control.
		/// </summary>
		private unsafe void OnResize(object sender, EventArgs e)
		{
			if (this.m_pDataGrid != null)
			{
				Module1.Wnd_MoveWindow((CWnd*)this.m_pDataGrid, 0, 0, this.ClientSize.Width, this.ClientSize.Height);
			}
		}

		private unsafe void DisposeUnmanaged()
		{
			if (this.m_pDataGrid != null)
			{
				Module1.Wnd_Destroy((CWnd*)this.m_pDataGrid);
				// Nulling the pointer makes a second dispose skip the destroy, and it also stops
				// OnResize from moving a dead window.
				this.m_pDataGrid = null;
			}
		}

		/// <summary>
		/// Both branches release the native grid before the base dispose, which the finally blocks
		/// run even if the release throws. Only the true branch also disposes components.
		/// </summary>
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
