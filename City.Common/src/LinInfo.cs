namespace City.Common;

/// <summary>
/// Line style settings mapped onto a packed native structure. The one-byte ovprnt at 6 moves the
/// three pen widths to the odd offsets 7, 11 and 15.
/// </summary>
public class LinInfo : SymbolInfo, System.IDisposable
{
	public short libID;

	public int linstyID;

	public byte ovprnt;

	public float[] outpenw;

	public int[] outclr;

	public byte headtype;

	public byte jointype;

	public byte adjustflg;

	public byte makemethod;

	public float xscale;

	public float yscale;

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

	/// <summary>
	/// Reads a packed layout that ends with yscale at 39..42, 43 bytes in all. outpenw and outclr
	/// must each hold three entries.
	/// </summary>
	public static unsafe LinInfo FromHandle(nint ptr)
	{
		LinInfo linInfo = null;
		LINSTYLE_INFOstruct* ptr2 = (LINSTYLE_INFOstruct*)ptr;
		linInfo = new LinInfo();
		linInfo.libID = (*(short*)ptr2);
		linInfo.linstyID = ((int*)((byte*)ptr2 + 2))[0];
		linInfo.ovprnt = ((byte*)ptr2)[6];
		linInfo.outpenw[0] = ((float*)((byte*)ptr2 + 7))[0];
		linInfo.outpenw[1] = ((float*)((byte*)ptr2 + 11))[0];
		linInfo.outpenw[2] = ((float*)((byte*)ptr2 + 15))[0];
		linInfo.outclr[0] = ((int*)((byte*)ptr2 + 19))[0];
		linInfo.outclr[1] = ((int*)((byte*)ptr2 + 23))[0];
		linInfo.outclr[2] = ((int*)((byte*)ptr2 + 27))[0];
		linInfo.headtype = ((byte*)ptr2)[31];
		linInfo.jointype = ((byte*)ptr2)[32];
		linInfo.adjustflg = ((byte*)ptr2)[33];
		linInfo.makemethod = ((byte*)ptr2)[34];
		linInfo.xscale = ((float*)((byte*)ptr2 + 35))[0];
		linInfo.yscale = ((float*)((byte*)ptr2 + 39))[0];
		return linInfo;
	}

	/// <summary>
	/// Writes the same offsets that FromHandle reads; if one side changes, the other must change
	/// with it.
	/// </summary>
	public override unsafe nint ToHandle()
	{
		*(short*)(void*)handle = libID;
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
		nint result = (nint)handle;
		return result;
	}

	/// <summary>
	/// The native buffer is freed on both the disposing and the finalizer path.
	/// </summary>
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
