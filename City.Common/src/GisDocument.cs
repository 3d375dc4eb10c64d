using System;
using System.Runtime.InteropServices;

namespace City.Common
{
	unsafe public partial class GisDocument : IEquatable<GisDocument>, IDisposable
	{
		private unsafe IGisDocument* m_pIGisDocument;

		private Map m_currentMap;

		private string m_fileName = "";

		/// <summary>
		/// A new document with one empty map.
		/// </summary>
		public unsafe GisDocument()
		{
			this.m_pIGisDocument = Module1.CreateGisDocument();
		}

		/// <summary>
		/// The document's file; kept after disposal so ToString can still name it.
		/// </summary>
		public unsafe string FileName
		{
			get
			{
				if (this.m_pIGisDocument != null)
				{
					this.m_fileName = new string(Module1.GisDoc_GetFileName(this.m_pIGisDocument));
				}
				return this.m_fileName;
			}
		}

		/// <summary>
		/// The document's current map with its layer tree, wrapped on first access; null when the
		/// document has no map.
		/// </summary>
		public unsafe Map CurrentMap
		{
			get
			{
				if (this.m_currentMap == null && this.m_pIGisDocument != null)
				{
					IMap* map = Module1.GisDoc_GetCurrentMap(this.m_pIGisDocument);
					if (map != null)
					{
						this.m_currentMap = new Map(map);
					}
				}
				return this.m_currentMap;
			}
		}

		/// <summary>
		/// Opens a map document file in place of the current content.
		/// </summary>
		public unsafe void Open(string fileName)
		{
			this.ReleaseCurrentMap();
			fixed (char* name = fileName)
			{
				if (Module1.GisDoc_Open(this.m_pIGisDocument, name) == 0)
				{
					throw new System.IO.IOException("打开地图文档失败: " + fileName);
				}
			}
		}

		/// <summary>
		/// Closes the file; the document is left with one empty map.
		/// </summary>
		public unsafe void Close()
		{
			this.ReleaseCurrentMap();
			Module1.GisDoc_Close(this.m_pIGisDocument);
		}

		private void ReleaseCurrentMap()
		{
			if (this.m_currentMap != null)
			{
				this.m_currentMap.Dispose();
				this.m_currentMap = null;
			}
		}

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
			// object.Equals handles null on either side: two nulls are equal, one null is not.
			return object.Equals(left, right);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator !=(GisDocument left, GisDocument right)
		{
			return !(left == right);
		}

		/// <summary>
		/// After disposal the native pointer is null, so this returns zero.
		/// </summary>
		public unsafe nint Handle
		{
			get
			{
				return new IntPtr(this.m_pIGisDocument);
			}
		}

		private unsafe void DisposeUnmanaged()
		{
			if (this.m_pIGisDocument != null)
			{
				this.m_fileName = new string(Module1.GisDoc_GetFileName(this.m_pIGisDocument));
				this.ReleaseCurrentMap();
				Module1.GisDoc_Release(this.m_pIGisDocument);
				this.m_pIGisDocument = null;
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
