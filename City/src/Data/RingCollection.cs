/*
 * Holds Ring objects in insertion order behind ICollection<Ring>, with a read-write indexer. Each
 * member hands its work to the inner List<Ring>, so duplicates are allowed and Contains and Remove
 * use default equality. An index below 0, or at or beyond Count, throws
 * ArgumentOutOfRangeException.
 */
namespace City.Data {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	
	
	public class RingCollection : ICollection<Ring>, IDisposable {
		
		protected List<Ring> _rings;
		
		public RingCollection() {
			this._rings = new System.Collections.Generic.List<Ring>();
		}
		
		public virtual int Count {
			get {
				return this._rings.Count;
			}
		}
		
		public virtual bool IsReadOnly {
			[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
			get {
				return false;
			}
		}
		
		public virtual void Add(Ring item) {
			_rings.Add(item);
		}
		
		public virtual void Clear() {
			_rings.Clear();
		}
		
		[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual bool Contains(Ring item) {
			return _rings.Contains(item);
		}
		
		public virtual void CopyTo(Ring[] arr, int arrayIndex) {
			_rings.CopyTo(arr, arrayIndex);
		}
		
		[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual bool Remove(Ring item) {
			// Only the first matching ring is taken out; the result is false when no ring matches.
			return _rings.Remove(item);
		}
		
		public virtual void RemoveAt(int index) {
			_rings.RemoveAt(index);
		}
		
		public virtual System.Collections.Generic.IEnumerator<Ring> GetEnumerator() {
			return this._rings.GetEnumerator();
		}
		
		public virtual System.Collections.IEnumerator GetObjectEnumerator() {
			return this.GetEnumerator();
		}
		
		IEnumerator IEnumerable.GetEnumerator() {
			return this.GetObjectEnumerator();
		}
		
		public virtual Ring this[int index] {
			get {
				return this._rings[index];
			}
			set {
				// The ring at that position is replaced; Add is the way to grow the collection.
				this._rings[index] = value;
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
		/// Cleanup is empty, so Dispose neither clears the list nor touches the rings in it.
		/// </summary>
		private void Cleanup() {
		}
	}
}
