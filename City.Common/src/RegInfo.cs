/*
 * Region-pattern record in managed form: FromHandle reads twelve scalar fields from fixed byte
 * offsets of a native PATTERN_INFOstruct into a new instance, and ToHandle writes them into the
 * buffer the instance allocated and returns its address. That is the same pointer type
 * CommonEdit.AppendReg takes as infoHandle.
 */
namespace City.Common;

public class RegInfo : SymbolInfo, System.IDisposable
{
	public short libID;

	public int patID;

	public byte ovprnt;

	/// <summary>
	/// A 2-byte short at offset 7, so fillclr starts at 9.
	/// </summary>
	public short fillmode;

	public int fillclr;

	public int endclr;

	public float pathei;

	public float patwid;

	public float ang;

	public int patclr;

	public float outpenw;

	public byte fullpatflg;

	/// <summary>
	/// Freed by Dispose and then set to null.
	/// </summary>
	private unsafe PATTERN_INFOstruct* handle;

	/// <summary>
	/// Allocates the zeroed native buffer this instance owns.
	/// </summary>
	public unsafe RegInfo()
		: base(SymbolType.Region)
	{
		handle = (PATTERN_INFOstruct*)Module1.@new((uint)sizeof(PATTERN_INFOstruct));
	}

	public static unsafe RegInfo FromHandle(nint ptr)
	{
		PATTERN_INFOstruct* nativeInfo = (PATTERN_INFOstruct*)ptr;
		RegInfo regInfo = new RegInfo();
		regInfo.libID = (*(short*)nativeInfo);
		regInfo.patID = ((int*)((byte*)nativeInfo + 2))[0];
		regInfo.ovprnt = ((byte*)nativeInfo)[6];
		regInfo.fillmode = ((short*)((byte*)nativeInfo + 7))[0];
		regInfo.fillclr = ((int*)((byte*)nativeInfo + 9))[0];
		regInfo.endclr = ((int*)((byte*)nativeInfo + 13))[0];
		regInfo.pathei = ((float*)((byte*)nativeInfo + 17))[0];
		regInfo.patwid = ((float*)((byte*)nativeInfo + 21))[0];
		regInfo.ang = ((float*)((byte*)nativeInfo + 25))[0];
		regInfo.patclr = ((int*)((byte*)nativeInfo + 29))[0];
		regInfo.outpenw = ((float*)((byte*)nativeInfo + 33))[0];
		// Last field is a single byte at 37, so the reads cover 38 bytes.
		regInfo.fullpatflg = ((byte*)nativeInfo)[37];
		return regInfo;
	}

	public override unsafe nint ToHandle()
	{
		*(short*)handle = libID;
		*(int*)((byte*)handle + 2) = patID;
		*((byte*)handle + 6) = ovprnt;
		*(short*)((byte*)handle + 7) = fillmode;
		*(int*)((byte*)handle + 9) = fillclr;
		*(int*)((byte*)handle + 13) = endclr;
		*(float*)((byte*)handle + 17) = pathei;
		*(float*)((byte*)handle + 21) = patwid;
		*(float*)((byte*)handle + 25) = ang;
		*(int*)((byte*)handle + 29) = patclr;
		*(float*)((byte*)handle + 33) = outpenw;
		*((byte*)handle + 37) = fullpatflg;
		return (nint)handle;
	}

	protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			Destroy();
			return;
		}

		FreeNativeHandle();
	}

	private void Destroy()
	{
		FreeNativeHandle();
	}

	private unsafe void FreeNativeHandle()
	{
		Module1.delete((void*)handle);
		handle = null;
	}

	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
