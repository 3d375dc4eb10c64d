/*
 * Hosts a native geometry-info grid inside a WinForms control. The grid is created after
 * InitializeComponent, kept filling the client area on each Resize, and destroyed on dispose.
 * Assigning SymbolInfo picks the native show call by symbol type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace City.Common
{
	public unsafe partial class GeomInfoView : UserControl
	{
		private System.ComponentModel.Container components;

		private unsafe CGarnebexGeomInfoGrid* m_pGridCtrl;

		private SymbolInfo symbolInfo;

		public unsafe GeomInfoView()
		{
			this.InitializeComponent();
			// Until this assignment the pointer is null, so OnResize does nothing for any resize
			// raised before the grid exists.
			this.m_pGridCtrl = Module1.GeomGrid_Create();
		}

		/// <summary>
		/// The property is write-only; the stored value is read only inside its own setter.
		/// </summary>
		public unsafe SymbolInfo SymbolInfo
		{
			// Setting null clears the grid. A symbol type other than Point, Line or Region leaves
			// the grid showing what it had before.
			set
			{
				this.symbolInfo = value;
				if (this.symbolInfo == null)
				{
					Module1.GeomGrid_Clear(this.m_pGridCtrl);
				}
				else
				{
					SymbolType symbolType = this.symbolInfo.SymbolType;
					if (symbolType == SymbolType.Point)
					{
						Module1.GeomGrid_ShowPointInfo(this.m_pGridCtrl, this.symbolInfo.ToHandle(), 0);
					}
					else if (symbolType == SymbolType.Line)
					{
						Module1.GeomGrid_ShowLineInfo(this.m_pGridCtrl, this.symbolInfo.ToHandle(), 0);
					}
					else if (symbolType == SymbolType.Region)
					{
						Module1.GeomGrid_ShowRegionInfo(this.m_pGridCtrl, this.symbolInfo.ToHandle(), 0);
					}
				}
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
			this.Name = "GeomInfoView";
			System.Drawing.Size size = new System.Drawing.Size(473, 488);
			this.Size = size;
			this.Resize += new System.EventHandler(this.OnResize);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The native grid fills the control.
		/// </summary>
		private unsafe void OnResize(object sender, EventArgs e)
		{
			if (this.m_pGridCtrl != null)
			{
				Module1.Wnd_MoveWindow((CWnd*)this.m_pGridCtrl, 0, 0, this.ClientSize.Width, this.ClientSize.Height);
			}
		}

		private unsafe void DisposeUnmanaged()
		{
			if (this.m_pGridCtrl != null)
			{
				Module1.Wnd_Destroy((CWnd*)this.m_pGridCtrl);
				// Nulling the pointer makes a second dispose do nothing and stops OnResize from
				// moving a destroyed window.
				this.m_pGridCtrl = null;
			}
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// The finalizer path skips components and releases only the native grid; base.Dispose
			// still runs if the destroy throws.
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
