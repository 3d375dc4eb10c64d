using System;
using System.Runtime.InteropServices;

namespace City.Common
{
	unsafe public partial class GisDocument : IEquatable<GisDocument>, IDisposable
	{
		private unsafe IGisDocument* m_pIGisDocument;

		/// <summary>
		/// A null native pointer marks the document as disposed, and the text says so.
		/// </summary>
		public override unsafe string ToString()
		{
			string str;

			if (m_pIGisDocument == null)
			{
				str = "GisDocument(Disposed): " + this.FileName;
			}
			else
			{
				str = "GisDocument: " + this.FileName;
			}
			return str;
		}

		/// <summary>
		/// Two documents are equal when they wrap the same native pointer, so distinct wrappers
		/// over one document compare equal.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Equals(GisDocument other)
		{
			bool flag;

			if ((object)other != null)
			{
				if (this.Handle != other.Handle)
				{
					flag = false;
				}
				else
				{
					flag = true;
				}
				return flag;
			}
			flag = false;
			return flag;
		}

		/// <summary>
		/// An instance of a derived type never equals a base instance, because the exact runtime
		/// types must match.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Equals(object obj)
		{
			bool flag;
			if (obj == null)
			{
				flag = false;
			}
			else if (obj.GetType() != this.GetType())
			{
				flag = false;
			}
			else
			{
				flag = this.Equals((GisDocument) obj);
			}
			return flag;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator ==(GisDocument left, GisDocument right)
		{
			bool flag;
			// object.Equals handles null on either side: two nulls are equal, one null is not.
			if (object.Equals(left, right))
			{
				flag = true;
			}
			else
				flag = false;
			return flag;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator !=(GisDocument left, GisDocument right)
		{
			bool flag;
			if (!(left == right))
			{
				flag = true;
			}
			else
				flag = false;
			return flag;
		}

		/// <summary>
		/// After disposal the native pointer is null, so this returns zero.
		/// </summary>
		public unsafe nint Handle
		{
			get
			{
				nint intPtr;
				intPtr= new IntPtr(this.m_pIGisDocument);
				return intPtr;
			}
		}

		private void DisposeManaged()
		{
			this.DisposeUnmanaged();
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
			GC.SuppressFinalize(this);
		}
	}
}
