namespace City.Data {
	using System;
	
	
	public partial class FeatureCursor : IFeatureCursor, IHandleWrapper, IDisposable {
		
		protected IFeatureClass _featureClass;
		
		protected bool _needFree;
		
		protected unsafe CGarnebexDataSet* _pCGarnebexDataSet;
		
		/// <summary>
		/// Wraps an existing native data set handle.
		/// </summary>
		public FeatureCursor(IntPtr pCGarnebexDataSet) {
			this.AttachHandle(pCGarnebexDataSet);
		}
		
		/// <summary>
		/// Exposes the raw native pointer; it stays valid only as long as the native data set does.
		/// </summary>
		public virtual unsafe IntPtr Handle {
			get {
				return new System.IntPtr(this._pCGarnebexDataSet);
			}
		}
		
		public virtual IFeatureClass FeatureClass {
			get {
				return this._featureClass;
			}
		}
		
		[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual bool UpdateFeature(IFeature Object) {
			throw new System.Exception("no implement");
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
