/*
 * Owns a native dialog created in the constructor and exposes opening it and its multi-select
 * setting. MultiSelect keeps a local copy of the value and updates it only when the native setter
 * reports a positive result, so the getter never asks the native side. All teardown goes through
 * DisposeFinalize, whose disposed flag makes it run once. The window is destroyed only when
 * handleNeedFree is set.
 */
using System;
using System.Runtime.InteropServices;

namespace City.Common
{
	unsafe public partial class GdbShellDialog : IDisposable
	{
		protected CGDBShellDlgEx* handle;

		protected bool handleNeedFree;

		protected bool multiselect;

		protected bool disposed;

		/// <summary>
		/// Creates the native dialog, owned by this object.
		/// </summary>
		public unsafe GdbShellDialog()
		{
			this.handle = Module1.GdbShellDlg_Create();
			this.handleNeedFree = true;
			this.multiselect = false;
			this.disposed = false;
		}

		private void DisposeManaged()
		{
			this.DisposeFinalize(false);
		}

		private void DisposeUnmanaged()
		{
			this.DisposeFinalize(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Destroys the native dialog when this object owns it; later calls do nothing.
		/// </summary>
		protected unsafe void DisposeFinalize(bool disposing)
		{
			if (!this.disposed)
			{
				if (this.handleNeedFree && this.handle != null)
				{
					Module1.Wnd_Destroy((CWnd*)this.handle);
				}
				this.handle = null;
				this.disposed = true;
			}
		}

		public unsafe int Open()
		{
			return Module1.GdbShellDlg_Open(this.handle);
		}

		public unsafe bool MultiSelect
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.multiselect;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (Module1.GdbShellDlg_SetMultiSelect(this.handle, (value ? 1 : 0)) > 0)
				{
					this.multiselect = value;
				}
			}
		}

		/// <summary>
		/// Both branches end in DisposeFinalize, so the native window is destroyed whether
		/// disposing is true or false.
		/// </summary>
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
			GC.SuppressFinalize(this);
		}
	}
}
