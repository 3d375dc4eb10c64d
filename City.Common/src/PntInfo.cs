/*
 * Point-symbol record with the same shape as the line and region info classes: the fields map
 * one-to-one onto a packed native record with no padding, FromHandle copies a native record into a
 * new instance, and ToHandle copies the fields into the instance's own buffer and returns its
 * address. Each instance allocates that buffer in its constructor, so FromHandle allocates one too
 * even though it only reads ptr. Dispose frees the buffer and nulls the pointer.
 */
namespace City.Common;

public class PntInfo : SymbolInfo, System.IDisposable
{
	public short libID;

	public int symID;

	public float height;

	public float width;

	public float angle;

	/// <summary>
	/// Three pen widths at offsets 18, 22 and 26; ToHandle reads indexes 0 to 2, so a replacement
	/// array shorter than three would throw there.
	/// </summary>
	public float[] outpenw;

	public int[] outclr;

	/// <summary>
	/// ovprnt and fillflg are single bytes at 42 and 43, which places backexp at 44.
	/// </summary>
	public byte ovprnt;

	public byte fillflg;

	public float backexp;

	public int backclr;

	/// <summary>
	/// The address returned by ToHandle; it is no longer valid after Dispose.
	/// </summary>
	private unsafe PNTSYMBOL_INFOstruct* handle;

	/// <summary>
	/// Allocates the zeroed native buffer this instance owns.
	/// </summary>
	public unsafe PntInfo()
		: base(SymbolType.Point)
	{
		outpenw = new float[3];
		outclr = new int[3];
		handle = (PNTSYMBOL_INFOstruct*)Module1.@new((uint)sizeof(PNTSYMBOL_INFOstruct));
	}

	/// <summary>
	/// ptr is the native structure address as an nint. The last field, backclr, ends at byte
	/// 52 (48 + 4).
	/// </summary>
	public static unsafe PntInfo FromHandle(nint ptr)
	{
		PntInfo pntInfo = new PntInfo();
		PNTSYMBOL_INFOstruct* nativeInfo = (PNTSYMBOL_INFOstruct*)ptr;
		pntInfo.libID = (*(short*)nativeInfo);
		pntInfo.symID = ((int*)((byte*)nativeInfo + 2))[0];
		// Floats begin at byte 6, after the 2-byte libID and the 4-byte symID; for example width
		// sits at 6 + 4 = 10.
		pntInfo.height = ((float*)((byte*)nativeInfo + 6))[0];
		pntInfo.width = ((float*)((byte*)nativeInfo + 10))[0];
		pntInfo.angle = ((float*)((byte*)nativeInfo + 14))[0];
		pntInfo.outpenw[0] = ((float*)((byte*)nativeInfo + 18))[0];
		pntInfo.outpenw[1] = ((float*)((byte*)nativeInfo + 22))[0];
		pntInfo.outpenw[2] = ((float*)((byte*)nativeInfo + 26))[0];
		pntInfo.outclr[0] = ((int*)((byte*)nativeInfo + 30))[0];
		pntInfo.outclr[1] = ((int*)((byte*)nativeInfo + 34))[0];
		pntInfo.outclr[2] = ((int*)((byte*)nativeInfo + 38))[0];
		pntInfo.ovprnt = ((byte*)nativeInfo)[42];
		pntInfo.fillflg = ((byte*)nativeInfo)[43];
		pntInfo.backexp = ((float*)((byte*)nativeInfo + 44))[0];
		pntInfo.backclr = ((int*)((byte*)nativeInfo + 48))[0];
		return pntInfo;
	}

	/// <summary>
	/// Writes every field into the native buffer held by this instance and returns its address as
	/// an nint; the buffer is owned by this instance.
	/// </summary>
	public override unsafe nint ToHandle()
	{
		*(short*)handle = libID;
		*(int*)((byte*)handle + 2) = symID;
		*(float*)((byte*)handle + 6) = height;
		*(float*)((byte*)handle + 10) = width;
		*(float*)((byte*)handle + 14) = angle;
		*(float*)((byte*)handle + 18) = outpenw[0];
		*(float*)((byte*)handle + 22) = outpenw[1];
		*(float*)((byte*)handle + 26) = outpenw[2];
		*(int*)((byte*)handle + 30) = outclr[0];
		*(int*)((byte*)handle + 34) = outclr[1];
		*(int*)((byte*)handle + 38) = outclr[2];
		*((byte*)handle + 42) = ovprnt;
		*((byte*)handle + 43) = fillflg;
		*(float*)((byte*)handle + 44) = backexp;
		*(int*)((byte*)handle + 48) = backclr;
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
		// Runs on both Dispose paths; handle becomes null, so ToHandle must not be called
		// afterwards.
		Module1.delete((void*)handle);
		handle = null;
	}

	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
