/*
 * Holds a native query condition built from a where clause, a bounding box and a spatial relation,
 * which FeatureCursor and SelectionSet receive through Handle. The default constructor creates and
 * owns the condition, while the handle constructor only borrows one. Properties write straight
 * through to the native condition. The one exception is the geometry, which is also kept in
 * managed code so that the getter returns what was set.
 */
namespace City.Data {
	using System;
	
	
	public partial class SpatialFilter : ISpatialFilter, IHandleWrapper, IDisposable {
		
		protected bool _needFree;
		
		protected unsafe CGarnebexQueryCondition* _pCGarnebexQueryCondition;
		
		/// <summary>
		/// Holds the geometry as last set. This can differ from what the native side holds, because
		/// only an Envelope reaches it.
		/// </summary>
		protected IGeometry _geometry;
		
		public unsafe SpatialFilter() {
			this._pCGarnebexQueryCondition = NativeMethods.CGarnebexQueryCondition_New();
			this._needFree = true;
		}
		
		public SpatialFilter(IntPtr pCGarnebexQueryCondition) {
			this.AttachHandle(pCGarnebexQueryCondition);
		}
		
		public virtual unsafe IntPtr Handle {
			get {
				return new System.IntPtr(this._pCGarnebexQueryCondition);
			}
		}
		
		public virtual unsafe void AttachHandle(IntPtr pCGarnebexQueryCondition) {
			this.Cleanup();
			this._pCGarnebexQueryCondition = (CGarnebexQueryCondition*)pCGarnebexQueryCondition.ToPointer();
			this._needFree = false;
		}
		
		public virtual unsafe IntPtr DetachHandle() {
			IntPtr result = new System.IntPtr(this._pCGarnebexQueryCondition);
			this._pCGarnebexQueryCondition = null;
			this._needFree = false;
			return result;
		}
		
		public virtual unsafe string WhereClause {
			get {
				return NativeMethods.CGarnebexQueryCondition_GetWhere(this._pCGarnebexQueryCondition);
			}
			set {
				NativeMethods.CGarnebexQueryCondition_SetWhere(this._pCGarnebexQueryCondition, value);
			}
		}
		
		/// <summary>
		/// The engine filters by the geometry's box: an Envelope is passed as it is; any other
		/// geometry, or null, clears the box.
		/// </summary>
		public virtual unsafe IGeometry Geometry {
			get {
				return this._geometry;
			}
			set {
				this._geometry = value;
				Envelope envelope = value as Envelope;
				NativeMethods.CGarnebexQueryCondition_SetRect(this._pCGarnebexQueryCondition, envelope == null ? null : envelope._rc);
			}
		}
		
		public virtual unsafe FilterSpatialRel SpatialRel {
			get {
				// The relation is stored as an int, so enum values and native codes must share the
				// same numbering. A code with no matching enum member still casts without error.
				return (FilterSpatialRel)NativeMethods.CGarnebexQueryCondition_GetRel(this._pCGarnebexQueryCondition);
			}
			set {
				NativeMethods.CGarnebexQueryCondition_SetRel(this._pCGarnebexQueryCondition, (int)value);
			}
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
			// Only an owned condition is deleted. Both fields are then cleared, so a repeated
			// Dispose, or an AttachHandle afterwards, frees nothing again.
			if (this._needFree && this._pCGarnebexQueryCondition != null) {
				NativeMethods.CGarnebexQueryCondition_Delete(this._pCGarnebexQueryCondition);
			}
			this._pCGarnebexQueryCondition = null;
			this._needFree = false;
		}
	}
}
