namespace City.Data {
	using System;
	
	
	public partial class SpatialFilter : ISpatialFilter, IHandleWrapper, IDisposable {
		
		protected bool _needFree;
		
		/// <summary>
		/// Native query condition this filter wraps.
		/// </summary>
		protected unsafe CGarnebexQueryCondition* _pCGarnebexQueryCondition;
		
		/// <summary>
		/// Attaches to an existing native query condition rather than creating one.
		/// </summary>
		public SpatialFilter(IntPtr pCGarnebexQueryCondition) {
			this.AttachHandle(pCGarnebexQueryCondition);
		}
		
		/// <summary>
		/// Raw native pointer, valid only while the wrapped condition lives.
		/// </summary>
		public virtual unsafe IntPtr Handle {
			get {
				return new System.IntPtr(this._pCGarnebexQueryCondition);
			}
		}
		
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool a) {
			if (a) {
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
	}
}
