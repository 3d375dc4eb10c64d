/*
 * Steps through the features held in a native data set and turns each current id into a feature
 * through the owning feature class. The filtering constructors create and own a native set, run
 * the filter's query condition against the class, and the set-based one then intersects the result
 * with another set. The handle constructor only borrows a set. MoveFirst and MoveNext move the
 * native position that Current and DeleteFeature read, and Dispose deletes the native set only
 * when this object created it.
 */
namespace City.Data {
	using System;
	
	
	public partial class FeatureCursor : IFeatureCursor, IHandleWrapper, IDisposable {
		
		/// <summary>
		/// Set only by the filtering constructors; a cursor made from a handle leaves it null.
		/// </summary>
		protected IFeatureClass _featureClass;
		
		/// <summary>
		/// True only while this object created the native set and must delete it. Cleanup and
		/// DetachHandle reset it, so a second Dispose deletes nothing.
		/// </summary>
		protected bool _needFree;
		
		protected unsafe CGarnebexDataSet* _pCGarnebexDataSet;
		
		public FeatureCursor(IntPtr pCGarnebexDataSet) {
			this.AttachHandle(pCGarnebexDataSet);
		}
		
		/// <summary>
		/// The features of the class that pass the filter; a null filter passes all.
		/// </summary>
		public unsafe FeatureCursor(SpaceClass cls, IQueryFilter filter) {
			this._featureClass = cls;
			this._pCGarnebexDataSet = NativeMethods.CGarnebexDataSet_New();
			this._needFree = true;
			NativeMethods.CGarnebexDataSet_Select(this._pCGarnebexDataSet, cls._clsptr, filter == null ? null : (CGarnebexQueryCondition*)filter.Handle.ToPointer());
		}
		
		/// <summary>
		/// The features of the set that also pass the filter.
		/// </summary>
		public unsafe FeatureCursor(SelectionSet @set, IQueryFilter filter) : this((SpaceClass)@set.FeatureClass, filter) {
			// This runs after the chained constructor has selected from the class, so the result
			// is the filter's hits narrowed to the members of the given set.
			this._pCGarnebexDataSet->Intersection((CGarnebexDataSet*)@set.Handle.ToPointer());
		}
		
		public virtual unsafe void AttachHandle(IntPtr pCGarnebexDataSet) {
			// A set this object owns is freed before the new pointer is adopted. The adopted
			// pointer is borrowed and is not deleted by Dispose.
			this.Cleanup();
			this._pCGarnebexDataSet = (CGarnebexDataSet*)pCGarnebexDataSet.ToPointer();
			this._needFree = false;
		}
		
		public virtual unsafe IntPtr DetachHandle() {
			IntPtr result = new System.IntPtr(this._pCGarnebexDataSet);
			// Forgetting the pointer hands an owned set over to the caller, so a later Dispose
			// deletes nothing.
			this._pCGarnebexDataSet = null;
			this._needFree = false;
			return result;
		}
		
		/// <summary>
		/// The feature at the cursor, read anew on each call; null before MoveFirst or past the end.
		/// </summary>
		public virtual unsafe IFeature Current {
			get {
				long oid = NativeMethods.CGarnebexDataSet_GetCurrent(this._pCGarnebexDataSet);
				// An id of zero or below means there is no current feature.
				if (oid <= 0) {
					return null;
				}
				return this._featureClass.GetFeature(oid);
			}
		}
		
		[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual unsafe bool MoveFirst() {
			return NativeMethods.CGarnebexDataSet_MoveFirst(this._pCGarnebexDataSet) != 0;
		}
		
		[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual unsafe bool MoveNext() {
			return NativeMethods.CGarnebexDataSet_MoveNext(this._pCGarnebexDataSet) != 0;
		}
		
		[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual unsafe bool DeleteFeature() {
			return this._featureClass.DeleteFeature(NativeMethods.CGarnebexDataSet_GetCurrent(this._pCGarnebexDataSet));
		}
		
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
