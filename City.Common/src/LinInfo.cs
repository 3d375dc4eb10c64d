/*
 * Moves a line-style record between managed fields and a packed native buffer: FromHandle reads
 * each field from fixed byte offsets of a native address into a new instance, and ToHandle writes
 * the fields back into the buffer the instance allocated and returns that address. The offsets
 * leave no padding, so multi-byte values sit at odd offsets such as 7 and 35. Dispose frees the
 * buffer and nulls the pointer, so ToHandle must not be called afterwards.
 */
namespace City.Common;

public class LinInfo : SymbolInfo, System.IDisposable
{
	public short libID;

	public int linstyID;

	public byte ovprnt;

	/// <summary>
	/// Three pen widths at offsets 7, 11 and 15; ToHandle reads indexes 0 to 2, so the array must
	/// keep at least three entries.
	/// </summary>
	public float[] outpenw;

	/// <summary>
	/// Three colours at offsets 19, 23 and 27, right after the last 4-byte width.
	/// </summary>
	public int[] outclr;

	public byte headtype;

	public byte jointype;

	public byte adjustflg;

	public byte makemethod;

	public float xscale;

	public float yscale;

	/// <summary>
	/// The address ToHandle returns; it stays usable only until Dispose frees it.
	/// </summary>
	private unsafe LINSTYLE_INFOstruct* handle;

	/// <summary>
	/// Allocates the zeroed native buffer this instance owns.
	/// </summary>
	public unsafe LinInfo()
		: base(SymbolType.Line)
	{
		outpenw = new float[3];
		outclr = new int[3];
		handle = (LINSTYLE_INFOstruct*)Module1.@new((uint)sizeof(LINSTYLE_INFOstruct));
	}

	public static unsafe LinInfo FromHandle(nint ptr)
	{
		LINSTYLE_INFOstruct* nativeInfo = (LINSTYLE_INFOstruct*)ptr;
		// The new instance allocates its own buffer; the memory at ptr is only read and is not
		// kept.
		LinInfo linInfo = new LinInfo();
		linInfo.libID = (*(short*)nativeInfo);
		linInfo.linstyID = ((int*)((byte*)nativeInfo + 2))[0];
		linInfo.ovprnt = ((byte*)nativeInfo)[6];
		linInfo.outpenw[0] = ((float*)((byte*)nativeInfo + 7))[0];
		linInfo.outpenw[1] = ((float*)((byte*)nativeInfo + 11))[0];
		linInfo.outpenw[2] = ((float*)((byte*)nativeInfo + 15))[0];
		linInfo.outclr[0] = ((int*)((byte*)nativeInfo + 19))[0];
		linInfo.outclr[1] = ((int*)((byte*)nativeInfo + 23))[0];
		linInfo.outclr[2] = ((int*)((byte*)nativeInfo + 27))[0];
		linInfo.headtype = ((byte*)nativeInfo)[31];
		linInfo.jointype = ((byte*)nativeInfo)[32];
		linInfo.adjustflg = ((byte*)nativeInfo)[33];
		linInfo.makemethod = ((byte*)nativeInfo)[34];
		linInfo.xscale = ((float*)((byte*)nativeInfo + 35))[0];
		// Last field is a 4-byte float at 39, so the reads cover bytes 0 through 42.
		linInfo.yscale = ((float*)((byte*)nativeInfo + 39))[0];
		return linInfo;
	}

	public override unsafe nint ToHandle()
	{
		*(short*)handle = libID;
		*(int*)((byte*)handle + 2) = linstyID;
		*((byte*)handle + 6) = ovprnt;
		*(float*)((byte*)handle + 7) = outpenw[0];
		*(float*)((byte*)handle + 11) = outpenw[1];
		*(float*)((byte*)handle + 15) = outpenw[2];
		*(int*)((byte*)handle + 19) = outclr[0];
		*(int*)((byte*)handle + 23) = outclr[1];
		*(int*)((byte*)handle + 27) = outclr[2];
		*((byte*)handle + 31) = headtype;
		*((byte*)handle + 32) = jointype;
		*((byte*)handle + 33) = adjustflg;
		*((byte*)handle + 34) = makemethod;
		*(float*)((byte*)handle + 35) = xscale;
		*(float*)((byte*)handle + 39) = yscale;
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
