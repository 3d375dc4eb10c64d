namespace City.Common;

public partial class CADImport : System.IDisposable
{
	/// <summary>
	/// These three overloads forward with true as the second argument.
	/// </summary>
	public static void ReleaseSClsHandle(int clsHandle)
	{
		ReleaseSClsHandle(clsHandle, true);
	}

	public static void ReleaseOClsHandle(int clsHandle)
	{
		ReleaseOClsHandle(clsHandle, true);
	}

	public static void ReleaseAnnHandle(int clsHandle)
	{
		ReleaseAnnHandle(clsHandle, true);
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
