namespace City.Common;

public partial class CADImport : System.IDisposable
{
	/// <summary>
	/// These three overloads forward with true as the second argument.
	/// </summary>
	public static void ReleaseSClsHandle(nint clsHandle)
	{
		ReleaseSClsHandle(clsHandle, true);
	}

	public static void ReleaseOClsHandle(nint clsHandle)
	{
		ReleaseOClsHandle(clsHandle, true);
	}

	public static void ReleaseAnnHandle(nint clsHandle)
	{
		ReleaseAnnHandle(clsHandle, true);
	}

	/// <summary>
	/// Frees the handle of an imported simple feature class; with freeCls false the handle is
	/// left to its other users. A zero handle is ignored.
	/// </summary>
	public unsafe static void ReleaseSClsHandle(nint clsHandle, bool freeCls)
	{
		if (clsHandle != 0 && freeCls)
		{
			Module1.CSFreeXClsPtr((void*)clsHandle, (int)City.Data.SpaceType.SFeatureCls);
		}
	}

	/// <summary>
	/// The same for an object class.
	/// </summary>
	public unsafe static void ReleaseOClsHandle(nint clsHandle, bool freeCls)
	{
		if (clsHandle != 0 && freeCls)
		{
			Module1.CSFreeXClsPtr((void*)clsHandle, (int)City.Data.SpaceType.ObjectCls);
		}
	}

	/// <summary>
	/// The same for an annotation class.
	/// </summary>
	public unsafe static void ReleaseAnnHandle(nint clsHandle, bool freeCls)
	{
		if (clsHandle != 0 && freeCls)
		{
			Module1.CSFreeXClsPtr((void*)clsHandle, (int)City.Data.SpaceType.AnnotationCls);
		}
	}

	/// <summary>
	/// Only the disposing path runs Destroy; a call with false does nothing.
	/// </summary>
	protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			Destroy();
			return;
		}
	}

	private void Destroy()
	{
	}

	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
