namespace City.Data {
	using System;
	
	
	/// <summary>
	/// Path meant to end where it starts; construction appends a closing line when needed.
	/// </summary>
	public class Ring : Path, IRing {
		
		public Ring(Point2DCollection points) {
			bool constructed = false;
			try {
				int i = 0;
				for (
; (i < points.Count); 
				) {
					// Points are joined as a chain (0-1, 1-2, ...); Close then adds the edge back to
					// point 0. Example: 5 points give lines 0-1, 1-2, 2-3, 3-4 and 4-0.
					if ((((i + 1) < points.Count) == true)) {
						this._segments.Add(new Line(points[i], points[(i + 1)]));
					}
					i = (i + 1);
				}
				this.Close();
				constructed = true;
			}
			finally {
				if ((constructed == false)) {
					base.Dispose(true);
				}
			}
		}
		
		public Ring() {
		}
		
		/// <summary>
		/// Endpoints are compared by coordinates (Point2D ==); when they differ a line from the last
		/// point back to the first is added.
		/// </summary>
		public virtual void Close() {
			Line line = null;
			if ((this.FromPoint == this.ToPoint)) {
			}
			else {
				line = new Line(this.ToPoint, this.FromPoint);
				this._segments.Add(line);
			}
		}
		
		protected override void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
			if (disposing) {
				try {
					this.Destroy();
				}
				finally {
					base.Dispose(true);
				}
			}
			else {
				try {
					this.Cleanup();
				}
				finally {
					base.Dispose(false);
				}
			}
		}
		
		private void Destroy() {
			this.Cleanup();
		}
		
		private void Cleanup() {
		}
	}
}
