namespace City.Data {
	using System;
	
	
	/// <summary>
	/// Path meant to end where it starts; construction appends a closing line when needed.
	/// </summary>
	public class Ring : Path, IRing {
		
		public Ring(Point2DCollection points) {
			bool disposed = false;
			try {
				int i = 0;
				for (
; (i < points.Count); 
				) {
					// Points are taken in pairs (0-1, 2-3, ...), not as a chain; an odd last point
					// is ignored. Example: 5 points give lines 0-1 and 2-3.
					if (((((i % 2) == 0) 
								&& ((i + 1) < points.Count)) == true)) {
						this._segments.Add(new Line(points[i], points[(i + 1)]));
					}
					i = (i + 1);
				}
				this.Close();
				disposed = true;
			}
			finally {
				if ((disposed == false)) {
					base.Dispose(true);
				}
			}
		}
		
		public Ring() {
		}
		
		/// <summary>
		/// Endpoints are compared by reference, so equal coordinates in different point objects
		/// still get a closing line.
		/// </summary>
		public virtual void Close() {
			Line line = null;
			if ((this.FromPoint == this.ToPoint)) {
			}
			else {
				line = new Line(this.FromPoint, this.ToPoint);
				this._segments.Add(line);
			}
		}
		
		protected override void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool a) {
			if (a) {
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
