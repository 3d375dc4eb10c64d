namespace City.Data {
	using System;
	
	
	public partial class SelectionSet : ISelectionSet, IHandleWrapper, ICloneable, IDisposable {
		
		protected bool _needFree;
		
		protected unsafe CGarnebexDataSet* _pCGarnebexDataSet;
		
		public SelectionSet(IntPtr pCGarnebexDataSet) {
			this.AttachHandle(pCGarnebexDataSet);
		}
		
		public virtual unsafe IntPtr Handle {
			get {
				return new System.IntPtr(this._pCGarnebexDataSet);
			}
		}
		
		/// <summary>
		/// A new wrapper over the data set's model is built on every call.
		/// </summary>
		public virtual unsafe IFeatureClass FeatureClass {
			get {
				return new SpaceClass(new System.IntPtr(this._pCGarnebexDataSet->GetModel()));
			}
		}
		
		/// <summary>
		/// The other set must wrap a live native data set; its handle is passed straight to native
		/// code.
		/// </summary>
		public virtual unsafe void Combine(SelectionSet @set, CombiineOption option) {
			switch (option) {
			case CombiineOption.Union:
				this._pCGarnebexDataSet->Combine(((CGarnebexDataSet*)(@set.Handle.ToPointer())));
				break;
			case CombiineOption.Intersection:
				this._pCGarnebexDataSet->Intersection(((CGarnebexDataSet*)(@set.Handle.ToPointer())));
				break;
			// Difference leaves this set unchanged.
			case CombiineOption.Difference:
				break;
			default:
				throw new System.Exception("no implemet");
			}
		}
		
		public virtual FeatureCursor Search(IQueryFilter filter) {
			return new FeatureCursor(this, filter);
		}
		
		public virtual SelectionSet Select(IQueryFilter filter) {
			return new SelectionSet(this, filter);
		}
		
		/// <summary>
		/// Creates an empty set and assigns the native data set into it, so the clone has its own
		/// native object rather than sharing this handle.
		/// </summary>
		public virtual unsafe object Clone() {
			SelectionSet result = null;
			result = new SelectionSet();
			CGarnebexDataSet.op_Assign(result._pCGarnebexDataSet, this._pCGarnebexDataSet);
			return result;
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
