/*
 * An ordered list of segments treated as one curve. The start and end come from the first and last
 * segment, and the box, the VarLine and the reversal are built by visiting each segment in turn.
 * The list is also exposed as a writable ICollection, so callers add and remove segments directly.
 * Ring builds on this class by filling _segments itself.
 */
namespace City.Data {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	
	
	public class Path : IPath, ICurve, IGeometry, ICollection<ISegment>, IEnumerable<ISegment>, IDisposable {
		
		protected List<ISegment> _segments;
		
		public Path() {
			this._segments = new System.Collections.Generic.List<ISegment>();
		}
		
		public virtual void Generalize(double maxAllowableOffset) {
			throw new System.Exception("no implement");
		}
		
		public virtual void Smooth(double maxAllowableOffset) {
			throw new System.Exception("no implement");
		}
		
		public virtual Point2D FromPoint {
			get {
				if ((_segments.Count < 1)) {
					return null;
				}
				else {
					return this._segments[0].FromPoint;
				}
			}
		}
		
		public virtual Point2D ToPoint {
			get {
				if ((_segments.Count < 1)) {
					return null;
				}
				else {
					return this._segments[(this._segments.Count - 1)].ToPoint;
				}
			}
		}
		
		/// <summary>
		/// Closed when the first segment's start point has the coordinates of the last segment's
		/// end point (Point2D ==); an empty path is open.
		/// </summary>
		public virtual bool IsClosed {
			[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
			get {
				if ((_segments.Count < 1)) {
					return false;
				}
				else {
					if ((this.FromPoint == this.ToPoint)) {
						return true;
					}
					else {
						return false;
					}
				}
			}
		}
		
		/// <summary>
		/// Reverses each segment and their order in the list, so FromPoint and ToPoint of the whole
		/// path are swapped.
		/// </summary>
		public virtual void ReverseOrientation() {
			// Every segment is reversed first and the list afterwards, because calling
			// List.Reverse inside the loop would change the list under its enumerator and throw.
			// Example: p0→p1, p1→p2 becomes p2→p1, p1→p0.
			IEnumerator<ISegment> enumerator = this.GetEnumerator();
			try {
				for (
; enumerator.MoveNext(); 
				) {
					ISegment segment = enumerator.Current;
					segment.ReverseOrientation();
				}
			}
			finally {
				if (enumerator != null) {
					enumerator.Dispose();
				}
			}
			this._segments.Reverse();
		}
		
		public virtual VarLine ToVarLine() {
			VarLine varline = null;
			varline = new VarLine();
			IEnumerator<ISegment> enumerator = this.GetEnumerator();
			try {
				for (
; enumerator.MoveNext(); 
				) {
					ISegment segment = enumerator.Current;
					// Each segment's vertices are appended whole, so a joint shared by two
					// segments appears twice. Example: lines p0→p1 and p1→p2 give p0, p1, p1, p2.
					varline.Vertices.AddRange(segment.ToVarLine().Vertices);
				}
			}
			finally {
				if (enumerator != null) {
					enumerator.Dispose();
				}
			}
			return varline;
		}
		
		public virtual Dimension Dimension {
			get {
				return Dimension.M2Dimension;
			}
		}
		
		public virtual Envelope Envelope {
			get {
				Envelope envelope = null;
				// Each segment box is unioned into a fresh Envelope; an empty path returns that
				// fresh Envelope unchanged.
				envelope = new Envelope();
				IEnumerator<ISegment> enumerator = this.GetEnumerator();
				try {
					for (
; enumerator.MoveNext(); 
					) {
						ISegment segment = enumerator.Current;
						envelope.Union(segment.Envelope);
					}
				}
				finally {
					if (enumerator != null) {
						enumerator.Dispose();
					}
				}
				return envelope;
			}
		}
		
		public virtual GeometryType GeometryType {
			get {
				return GeometryType.Path;
			}
		}
		
		public virtual bool IsEmpty {
			[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
			get {
				// Only segments are counted here, unlike Line, which tests its coordinates. A path
				// holding one zero-length line is therefore not empty.
				return (this._segments.Count < 1);
			}
		}
		
		public virtual void SetEmpty() {
			// The call goes through the virtual Clear, so an override of Clear also runs.
			this.Clear();
		}
		
		public virtual int Count {
			get {
				return this._segments.Count;
			}
		}
		
		public virtual bool IsReadOnly {
			[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
			get {
				return false;
			}
		}
		
		public virtual void Add(ISegment item) {
			_segments.Add(item);
		}
		
		public virtual void Clear() {
			_segments.Clear();
		}
		
		[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual bool Contains(ISegment item) {
			// Contains and Remove compare segments with the list's default equality for ISegment.
			return _segments.Contains(item);
		}
		
		public virtual void CopyTo(ISegment[] arr, int arrayIndex) {
			_segments.CopyTo(arr, arrayIndex);
		}
		
		[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual bool Remove(ISegment item) {
			// When the list holds duplicates, only the first equal segment is removed.
			return _segments.Remove(item);
		}
		
		public void RemoveAt(int index) {
			_segments.RemoveAt(index);
		}
		
		public virtual System.Collections.Generic.IEnumerator<ISegment> GetEnumerator() {
			return this._segments.GetEnumerator();
		}
		
		/// <summary>
		/// This non-generic enumerator serves the explicit IEnumerable implementation below and
		/// returns the same list enumerator.
		/// </summary>
		public virtual System.Collections.IEnumerator GetEnumerator2() {
			return this.GetEnumerator();
		}
		
		IEnumerator IEnumerable.GetEnumerator() {
			return this.GetEnumerator2();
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
		}
		
		private void Cleanup() {
		}
	}
}
