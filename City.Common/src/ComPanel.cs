/*
 * Hosts a native embedded view inside a WinForms panel, built from the ProgID string. Setting
 * ProgID destroys any current view and, for a non-empty value, creates a new one. The new view is
 * then fitted to the client area through the same handler that the Resize event uses. The native
 * pointer is the only state, and every path that destroys it also sets it to null, so reloading
 * and disposal never destroy the same view twice.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace City.Common
{
	public unsafe partial class ComPanel : UserControl
	{
		private unsafe IMPIEmbedView* m_pIMPIEmbedView;

		private string progId;

		private System.ComponentModel.Container components;

		public ComPanel()
		{
			bool flag = false;
			try
			{
				this.m_pIMPIEmbedView = null;
				this.InitializeComponent();
				flag = true;
			}
			finally
			{
				// If InitializeComponent threw, the half-built control is disposed before the
				// exception leaves the constructor.
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		public string ProgID
		{
			get
			{
				return this.progId;
			}
			set
			{
				this.progId = value;
				// Assigning even the same ProgID destroys and recreates the view; a null or empty
				// value leaves no view.
				this.ReloadComPanel();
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
			this.Name = "ComPanel";
			System.Drawing.Size size = new System.Drawing.Size(485, 453);
			this.Size = size;
			this.Resize += new System.EventHandler(this.OnResize);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Drops the embedded view and, when a ProgID is set, embeds a new view of it sized to the
		/// panel.
		/// </summary>
		private unsafe void ReloadComPanel()
		{
			this.DisposeUnmanaged();
			if (!string.IsNullOrEmpty(this.progId))
			{
				fixed (char* id = this.progId)
				{
					this.m_pIMPIEmbedView = Module1.EmbedView_Create(id);
				}
				// Resize fires only on later size changes, so the new view is fitted to the panel
				// once here.
				this.OnResize(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The embedded view fills the panel.
		/// </summary>
		private unsafe void OnResize(object sender, EventArgs e)
		{
			if (this.m_pIMPIEmbedView != null)
			{
				Module1.Wnd_MoveWindow((CWnd*)this.m_pIMPIEmbedView, 0, 0, this.ClientSize.Width, this.ClientSize.Height);
			}
		}

		private unsafe void DisposeUnmanaged()
		{
			if (this.m_pIMPIEmbedView != null)
			{
				Module1.Wnd_Destroy((CWnd*)this.m_pIMPIEmbedView);
				this.m_pIMPIEmbedView = null;
			}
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
