/*
 * Wraps a native set of selected feature ids. The set can be filled from a class by a query
 * filter, narrowed by another set, merged with one, counted, listed and cloned. Search and Select
 * pass this set to the FeatureCursor and SelectionSet constructors, which select from this set's
 * class again and intersect the result with this set. As in FeatureCursor, Dispose deletes the
 * native set only when this object created it.
 */
namespace City.Data {
	using System;
	
	
	public partial class SelectionSet : ISelectionSet, IHandleWrapper, ICloneable, IDisposable {
		
		protected bool _needFree;
		
		protected unsafe CGarnebexDataSet* _pCGarnebexDataSet;
		
		public SelectionSet(IntPtr pCGarnebexDataSet) {
			this.AttachHandle(pCGarnebexDataSet);
		}
		
		public unsafe SelectionSet() {
			this._pCGarnebexDataSet = NativeMethods.CGarnebexDataSet_New();
			this._needFree = true;
		}
		
		/// <summary>
		/// The features of the class that pass the filter; a null filter passes all.
		/// </summary>
		public unsafe SelectionSet(SpaceClass cls, IQueryFilter filter) : this() {
			// Chaining to this() creates the owned native set before the select writes into it.
			NativeMethods.CGarnebexDataSet_Select(this._pCGarnebexDataSet, cls._clsptr, filter == null ? null : (CGarnebexQueryCondition*)filter.Handle.ToPointer());
		}
		
		/// <summary>
		/// The features of the set that also pass the filter.
		/// </summary>
		public unsafe SelectionSet(SelectionSet @set, IQueryFilter filter) : this((SpaceClass)@set.FeatureClass, filter) {
			// FeatureClass, as written here, returns a new SpaceClass, so the cast holds.
			this._pCGarnebexDataSet->Intersection((CGarnebexDataSet*)@set.Handle.ToPointer());
		}
		
		public virtual unsafe void AttachHandle(IntPtr pCGarnebexDataSet) {
			this.Cleanup();
			this._pCGarnebexDataSet = (CGarnebexDataSet*)pCGarnebexDataSet.ToPointer();
			this._needFree = false;
		}
		
		public virtual unsafe IntPtr DetachHandle() {
			IntPtr result = new System.IntPtr(this._pCGarnebexDataSet);
			this._pCGarnebexDataSet = null;
			this._needFree = false;
			return result;
		}
		
		public virtual unsafe long Count {
			get {
				return NativeMethods.CGarnebexDataSet_GetCount(this._pCGarnebexDataSet);
			}
		}
		
		public virtual unsafe long[] IDs {
			get {
				// The array takes its length from Count and fills each slot with the id at that
				// position; an empty set gives an empty array.
				long[] result = new long[this.Count];
				for (int i = 0; i < result.Length; i++) {
					result[i] = NativeMethods.CGarnebexDataSet_GetId(this._pCGarnebexDataSet, i);
				}
				return result;
			}
		}
		
		public virtual unsafe IntPtr Handle {
			get {
				return new System.IntPtr(this._pCGarnebexDataSet);
			}
		}
		
		public virtual unsafe IFeatureClass FeatureClass {
			get {
				// Each call returns a new wrapper around the native model of this set.
				return new SpaceClass(new System.IntPtr(this._pCGarnebexDataSet->GetModel()));
			}
		}
		
		public virtual unsafe void Combine(SelectionSet @set, CombiineOption option) {
			switch (option) {
			case CombiineOption.Union:
				this._pCGarnebexDataSet->Combine(((CGarnebexDataSet*)(@set.Handle.ToPointer())));
				break;
			case CombiineOption.Intersection:
				this._pCGarnebexDataSet->Intersection(((CGarnebexDataSet*)(@set.Handle.ToPointer())));
				break;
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
		
		public virtual unsafe object Clone() {
			SelectionSet result = null;
			result = new SelectionSet();
			// The clone owns a newly created native set, filled by native assignment from this
			// one. On Dispose each object deletes only its own native set.
			CGarnebexDataSet.op_Assign(result._pCGarnebexDataSet, this._pCGarnebexDataSet);
			return result;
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
		
		private unsafe void Cleanup() {
			if (this._needFree && this._pCGarnebexDataSet != null) {
				NativeMethods.CGarnebexDataSet_Delete(this._pCGarnebexDataSet);
			}
			this._pCGarnebexDataSet = null;
			this._needFree = false;
		}
	}
}
