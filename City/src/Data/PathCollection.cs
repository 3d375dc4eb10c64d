/*
 * A growable, ordered list of Path objects with index access, which Polyline uses to hold its
 * parts. Every member passes straight through to the inner List<Path>, so its rules apply. An
 * index outside 0 to Count - 1 throws ArgumentOutOfRangeException, and Contains and Remove use
 * default equality.
 */
namespace City.Data {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	
	
	public class PathCollection : ICollection<Path>, IDisposable {
		
		protected List<Path> _paths;
		
		public PathCollection() {
			this._paths = new System.Collections.Generic.List<Path>();
		}
		
		public virtual int Count {
			get {
				return this._paths.Count;
			}
		}
		
		public virtual bool IsReadOnly {
			[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
			get {
				return false;
			}
		}
		
		public virtual void Add(Path item) {
			_paths.Add(item);
		}
		
		public virtual void Clear() {
			_paths.Clear();
		}
		
		[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual bool Contains(Path item) {
			return _paths.Contains(item);
		}
		
		public virtual void CopyTo(Path[] arr, int arrayIndex) {
			_paths.CopyTo(arr, arrayIndex);
		}
		
		[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual bool Remove(Path item) {
			return _paths.Remove(item);
		}
		
		public virtual void RemoveAt(int index) {
			_paths.RemoveAt(index);
		}
		
		public virtual System.Collections.Generic.IEnumerator<Path> GetEnumerator() {
			return this._paths.GetEnumerator();
		}
		
		public virtual System.Collections.IEnumerator GetObjectEnumerator() {
			return this.GetEnumerator();
		}
		
		/// <summary>
		/// The explicit IEnumerable form goes through GetObjectEnumerator, so an override of either
		/// enumerator method takes effect here.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() {
			return this.GetObjectEnumerator();
		}
		
		public virtual Path this[int index] {
			get {
				return this._paths[index];
			}
			// The setter replaces the path at an existing index and cannot append; Add is needed
			// to grow the list.
			set {
				this._paths[index] = value;
			}
		}
		
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
			if (disposing) {
				this.Destroy();
			}
			else {
				this.Cleanup();
			}
		}
		
		public void Dispose() {
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		
		private void Destroy() {
			this.Cleanup();
		}
		
		/// <summary>
		/// Cleanup is empty, so disposing the collection leaves the list and its paths as they are.
		/// </summary>
		private void Cleanup() {
		}
	}
}
