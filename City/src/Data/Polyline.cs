/*
 * Builds a geometry of paths, each a chain of Line segments. The geometry starts either empty or
 * copied from a native polyline. The native constructor walks the part count, each part's dot
 * count and the flat dot array, making one line for each pair of neighbouring dots. The box is the
 * union of all path boxes.
 */
namespace City.Data {
	using System;
	
	
	public class Polyline : IPolyline, IGeometry, IDisposable {
		
		protected PathCollection _pathsptr;
		
		public unsafe Polyline(IntPtr pCPolyLine) {
			this._pathsptr = new PathCollection();
			CPolyLine* pPolyLine = ((CPolyLine*)(pCPolyLine.ToPointer()));
			int i = 0;
			int offset = 0;
			for (
; (i < NativeMethods.LY_getPartNum(pPolyLine)); 
) {
				// A part of n dots gives n - 1 lines. Parts of 3 and 4 dots give paths of 2 and 3
				// lines, and a part of one dot gives an empty path.
				Path path = new Path();
				int j = 0;
				for (
; (j < (NativeMethods.LY_getDotNumPtr(pPolyLine)[i] - 1)); 
				) {
					Line line = null;
					// Each line gets new Point2D objects and the dot bytes are copied into them,
					// so neighbouring lines share no point.
					line = new Line();
					// Any dimension other than 2 is read as an array of D_3DOT, stepping by that
					// size. Only sizeof(D_DOT) bytes of each dot are copied.
					if ((NativeMethods.LY_getDim(pPolyLine) == 2)) {
						D_DOT* pDot = ((D_DOT*)(NativeMethods.LY_getDotPtr(pPolyLine)));
						// The parts lie back to back, so part i starts after the dots of the parts
						// before it. Example: parts of 3 and 4 dots put part 1 dot 2 at 3 + 2 = 5.
						int index = (offset + j);
						NativeMethods.memcpy(line.FromPoint._dot, (pDot + index), (uint)sizeof(D_DOT));
						NativeMethods.memcpy(line.ToPoint._dot, ((pDot + index) 
									+ 1), (uint)sizeof(D_DOT));
					}
					else {
						D_3DOT* pDot = ((D_3DOT*)(NativeMethods.LY_getDotPtr(pPolyLine)));
						int index = (offset + j);
						NativeMethods.memcpy(line.FromPoint._dot, (pDot + index), (uint)sizeof(D_DOT));
						NativeMethods.memcpy(line.ToPoint._dot, ((pDot + index) 
									+ 1), (uint)sizeof(D_DOT));
					}
					path.Add(line);
					j = (j + 1);
				}
				_pathsptr.Add(path);
				// The offset advances by the full dot count, not the line count, so the next part
				// starts at its own first dot.
				offset = (offset + NativeMethods.LY_getDotNumPtr(pPolyLine)[i]);
				i = (i + 1);
			}
		}
		
		public Polyline() {
			this._pathsptr = new PathCollection();
		}
		
		public virtual PathCollection Paths {
			get {
				return this._pathsptr;
			}
		}
		
		public virtual Dimension Dimension {
			get {
				return Dimension.M2Dimension;
			}
		}
		
		public virtual Envelope Envelope {
			get {
				Envelope envelope = null;
				envelope = new Envelope();
				System.Collections.Generic.IEnumerator<Path> enumerator = this._pathsptr.GetEnumerator();
				try {
					for (
; enumerator.MoveNext(); 
					) {
						Path path = null;
						path = enumerator.Current;
						envelope.Union(path.Envelope);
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
				return GeometryType.Polyline;
			}
		}
		
		public virtual bool IsEmpty {
			[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
			get {
				// Only paths are counted, so a polyline holding one empty path is not empty.
				return (this._pathsptr.Count < 1);
			}
		}
		
		public virtual void SetEmpty() {
			this._pathsptr.Clear();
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
		
		private void Cleanup() {
		}
	}
}
