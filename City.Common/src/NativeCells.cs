/// <summary>
/// Value-type shells for native objects, each exposing static helpers that take raw pointers and
/// forward them to one Module1 routine: CopyFrom passes target then source, and Destroy, present
/// only on NativeHandleCell and CGUIPRestoredTabInfo, passes the single object. None of the structs
/// declares fields; StructLayout fixes NativeHandleCell at 4 bytes and CGUIPRestoredTabInfo at 24,
/// while the other seven give no explicit size. The caller owns the memory behind every pointer,
/// and the helpers check nothing before the native call.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 4)]
[System.Runtime.CompilerServices.NativeCppClass]
[Microsoft.VisualC.MiscellaneousBits(64)]
[Microsoft.VisualC.DebugInfoInPDB]
internal struct NativeHandleCell
{
	/// <summary>
	/// Returns nothing; target receives the copy, and both pointers must address live cells.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public static unsafe void CopyFrom(NativeHandleCell* target, NativeHandleCell* source)
	{
		Module1.dnc(target, source);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public static unsafe void Destroy(NativeHandleCell* cell)
	{
		Module1.djo(cell);
	}
}

/// <summary>
/// NativeValueCell through NativeTreeCell offer only CopyFrom, with no Destroy helper.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(64)]
[Microsoft.VisualC.DebugInfoInPDB]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeValueCell
{
	[System.Runtime.CompilerServices.SpecialName]
	public static unsafe void CopyFrom(NativeValueCell* target, NativeValueCell* source)
	{
		Module1.diw(target, source);
	}
}

[Microsoft.VisualC.DebugInfoInPDB]
[Microsoft.VisualC.MiscellaneousBits(64)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeBufferCell
{
	[System.Runtime.CompilerServices.SpecialName]
	public static unsafe void CopyFrom(NativeBufferCell* target, NativeBufferCell* source)
	{
		Module1.cih(target, source);
	}
}

[System.Runtime.CompilerServices.NativeCppClass]
[Microsoft.VisualC.MiscellaneousBits(64)]
[Microsoft.VisualC.DebugInfoInPDB]
internal struct NativeStreamCell
{
	[System.Runtime.CompilerServices.SpecialName]
	public static unsafe void CopyFrom(NativeStreamCell* target, NativeStreamCell* source)
	{
		Module1.cim(target, source);
	}
}

[Microsoft.VisualC.DebugInfoInPDB]
[Microsoft.VisualC.MiscellaneousBits(64)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeListCell
{
	[System.Runtime.CompilerServices.SpecialName]
	public static unsafe void CopyFrom(NativeListCell* target, NativeListCell* source)
	{
		Module1.cin(target, source);
	}
}

[Microsoft.VisualC.MiscellaneousBits(64)]
[Microsoft.VisualC.DebugInfoInPDB]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeMapCell
{
	[System.Runtime.CompilerServices.SpecialName]
	public static unsafe void CopyFrom(NativeMapCell* target, NativeMapCell* source)
	{
		Module1.cio(target, source);
	}
}

[Microsoft.VisualC.DebugInfoInPDB]
[System.Runtime.CompilerServices.NativeCppClass]
[Microsoft.VisualC.MiscellaneousBits(64)]
internal struct NativeSetCell
{
	[System.Runtime.CompilerServices.SpecialName]
	public static unsafe void CopyFrom(NativeSetCell* target, NativeSetCell* source)
	{
		Module1.djz(target, source);
	}
}

[Microsoft.VisualC.MiscellaneousBits(64)]
[Microsoft.VisualC.DebugInfoInPDB]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeTreeCell
{
	[System.Runtime.CompilerServices.SpecialName]
	public static unsafe void CopyFrom(NativeTreeCell* target, NativeTreeCell* source)
	{
		Module1.cjk(target, source);
	}
}

/// <summary>
/// Size = 24 sets the managed size, so pointer arithmetic and arrays of this struct step by 24
/// bytes.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
[System.Runtime.CompilerServices.NativeCppClass]
[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDB]
internal struct CGUIPRestoredTabInfo
{
	[System.Runtime.CompilerServices.SpecialName]
	public static unsafe void CopyFrom(CGUIPRestoredTabInfo* target, CGUIPRestoredTabInfo* source)
	{
		Module1.clj(target, source);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public static unsafe void Destroy(CGUIPRestoredTabInfo* info)
	{
		Module1.cli(info);
	}
}
