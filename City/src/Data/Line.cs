/*
 * A straight segment between two Point2D objects held by reference. It supplies the bounding box,
 * an emptiness test, reversal and conversion to a two-vertex VarLine. SetEmpty and
 * ReverseOrientation write into those point objects instead of replacing them, so anything else
 * holding the same points sees the change.
 */
namespace City.Data {
	using System;
	
	
	public class Line : ISegment, ICurve, IGeometry, IDisposable {
		
		protected Point2D _fromPoint;
		
		protected Point2D _toPoint;
		
		public Line(Point2D from, Point2D to) {
			this._fromPoint = from;
			this._toPoint = to;
		}
		
		public Line() {
			this._fromPoint = new Point2D();
			this._toPoint = new Point2D();
		}
		
		public virtual Dimension Dimension {
			get {
				return Dimension.M2Dimension;
			}
		}
		
		/// <summary>
		/// The box takes the smaller and the larger value of each coordinate. Example: a line from
		/// (3, 1) to (1, 4) gives X from 1 to 3 and Y from 1 to 4.
		/// </summary>
		public virtual Envelope Envelope {
			get {
				Envelope envelope = null;
				envelope = new Envelope();
				envelope.XMin = System.Math.Min(this._fromPoint.X, this._toPoint.X);
				envelope.XMax = System.Math.Max(this._fromPoint.X, this._toPoint.X);
				envelope.YMin = System.Math.Min(this._fromPoint.Y, this._toPoint.Y);
				envelope.YMax = System.Math.Max(this._fromPoint.Y, this._toPoint.Y);
				return envelope;
			}
		}
		
		public virtual GeometryType GeometryType {
			get {
				return GeometryType.Line;
			}
		}
		
		public virtual bool IsEmpty {
			[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
			get {
				// The line is empty only when all four coordinates lie within 1E-20 of zero. A
				// zero-length line away from the origin, such as (2, 2) to (2, 2), is not empty.
				if ((((System.Math.Abs(this._fromPoint.X) < 1E-20) 
							&& ((System.Math.Abs(this._fromPoint.Y) < 1E-20) 
							&& ((System.Math.Abs(this._toPoint.X) < 1E-20) 
							&& (System.Math.Abs(this._toPoint.Y) < 1E-20)))) == true)) {
					return true;
				}
				else {
					return false;
				}
			}
		}
		
		public virtual void SetEmpty() {
			this._fromPoint.X = 0;
			this._fromPoint.Y = 0;
			this._toPoint.X = 0;
			this._toPoint.Y = 0;
		}
		
		public virtual Point2D FromPoint {
			get {
				return this._fromPoint;
			}
		}
		
		public virtual Point2D ToPoint {
			get {
				return this._toPoint;
			}
		}
		
		public virtual bool IsClosed {
			[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
			get {
				return false;
			}
		}
		
		public virtual void ReverseOrientation() {
			Point2D tempPoint = null;
			// The start is copied first because both points are overwritten in place. The point
			// objects stay where they are and only their coordinates trade places.
			tempPoint = new Point2D(this._fromPoint.X, this._fromPoint.Y);
			this._fromPoint.X = this._toPoint.X;
			this._fromPoint.Y = this._toPoint.Y;
			this._toPoint.X = tempPoint.X;
			this._toPoint.Y = tempPoint.Y;
		}
		
		public virtual VarLine ToVarLine() {
			VarLine varline = null;
			varline = new VarLine();
			varline.Vertices.Add(this._fromPoint);
			varline.Vertices.Add(this._toPoint);
			return varline;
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
