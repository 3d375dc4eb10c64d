// Stand-in for the native types City.Common.dll names. Opaque engine objects
// (documents, maps, layers, controls, dialogs) are blocks made by Engine.Wrap that lead back to
// their managed model; the structs below that 001 reads or writes by field or by offset have
// exactly the layout it uses.
using System.Runtime.InteropServices;

// engine objects: documents, maps, layers, labels
public struct IGisDocument { }
public struct IMap { }
public struct IMapLayer { }
public struct IGroupLayer { }
public struct ILabelInfo { }
public struct CGarnebexProject { }
public struct CMapFontLib { }
public struct IMPIEmbedView { }

// display interfaces
public struct IDisplay { }
public struct IDisplayDrv { }
public struct IDisplayDrv2 { }
public struct IDisplayOption { }
public struct IDisplayProperty { }
public struct IScreenDisplay { }
public struct ITransformation { }

// windows and dialogs
public struct CWnd { }
public struct CGarnebexMapCtrl { }
public struct CGarnebexGisView { }
public struct CGUIPGridCtrl { }
public struct CGarnebexDataGridCtrl { }
public struct CGarnebexGeomInfoGrid { }
public struct CGDBShellDlgEx { }
public struct CGarnebexExtendDialog { }
/// <summary>A grid row and a grid cell of CGUIPGridCtrl.</summary>
public struct CGUIPGridRow { }
public struct CGUIPGridItem { }

public enum ViewType { Data = 1, Layout = 2, Any = 3 }

// geometry records
public struct CPointD { public double X; public double Y; }
public struct CSizeD { public double Width; public double Height; }
public struct CRectD { public double X; public double Y; public double Width; public double Height; }
public struct D_RECT { public double Left; public double Top; public double Right; public double Bottom; }

// label records
public unsafe struct LABEL_STR_INFO
{
	public fixed char mSzLabel[256];
	public float mNWidth;
	public float mNLength;
	public float mNSpace;
	public float mNFontang;
	public float mNStrang;
	public float mNBackexp;
	public short mShortZt;
	public int mNIclr;
	public int mNBackclr;
	public sbyte mCIfnx;
	public sbyte mCHvpl;
	public sbyte mCAllow;
	public sbyte mCFill;
}
public struct REG_LABEL_INFO { public byte mBTryLabelOutside; public byte mBLimitRegion; public int mNKeepRegion; public sbyte mCSection; }
public struct LIN_LABEL_INFO { public double mDOffset; public short mCRestrict; public short mCSpread; public short mCRepeat; public double mDInterval; }
public struct PNT_LABEL_INFO { public double mDLength; public byte mBAvoidPoint; public byte mBFollowPoint; }

/// <summary>One string slot of CGarnebexDataUrl: an int handle of an engine string.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct UrlText { public int text; }

/// <summary>Eight string slots at 4-byte steps (url, server, user, password, database, dataset,
/// class name, class type text), then the class type.</summary>
[StructLayout(LayoutKind.Sequential, Size = 36)]
public struct CGarnebexDataUrl
{
	public UrlText url, server, user, password, gdb, ds, xcls, xclsType;
	public int type;
}

/// <summary>Int 0 the storage handle, int 1 the element size in bytes, int 2 the count.</summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
public struct ElementBuffer { public int storage; public int elementSize; public int count; }

/// <summary>The metadata dialog: its grid at +356, its class buffer at +2008.</summary>
[StructLayout(LayoutKind.Explicit, Size = 2020)]
public struct CDlgWSMetaApp
{
	[FieldOffset(356)] public CGUIPGridCtrl grid;
	[FieldOffset(2008)] public ElementBuffer classes;
}

/// <summary>130 bytes of label text.</summary>
[StructLayout(LayoutKind.Sequential, Size = 130)]
public struct CGarnebexLabelParser { }

/// <summary>Int 1 the data block, int 2 the size, int 3 the capacity, int 4 the grow step.</summary>
[StructLayout(LayoutKind.Sequential, Size = 20)]
public struct LayerArray { public int vtbl; public int data; public int size; public int capacity; public int growBy; }
public struct CObject { }
public struct CArchive { }

// Win32 and COM
public struct HDC__ { }
public struct HBITMAP__ { }
[StructLayout(LayoutKind.Sequential, Size = 24)]
public struct _RTL_CRITICAL_SECTION { }
[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct tagVARIANT { }

/// <summary>A 4-byte handle slot of the module start-up.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct NativeHandleSlot { }
[StructLayout(LayoutKind.Sequential, Size = 4)]
public struct NativeObjectSlot { }

namespace f
{
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	public struct LanguageSupport { }
}

namespace Gdiplus
{
	public enum Status { Ok = 0, GenericError = 1, InvalidParameter = 2, OutOfMemory = 3, ObjectBusy = 4, InsufficientBuffer = 5, NotImplemented = 6 }
	public struct Size { public int Width; public int Height; }
	public struct SizeF { public float Width; public float Height; }
	public struct Point { public int X; public int Y; }
	public struct PointF { public float X; public float Y; }
	public struct GpStringFormat { }
	public struct GpPath { }
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct StringFormat { }
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct GraphicsPath { }
}

namespace ATL
{
	/// <summary>The smart-pointer slots 001 keeps: each holds one interface pointer.</summary>
	public unsafe struct DocumentRef { public void* p; }
	public unsafe struct DocumentHolder { public void* p; }
	public unsafe struct LayerRef { public void* p; }
	public unsafe struct LayerHolder { public void* p; }
	public unsafe struct LayerHolderRef { public void* p; }
	public unsafe struct GroupLayerRef { public void* p; }
	public unsafe struct GroupLayerHolder { public void* p; }
	public unsafe struct GroupLayerHolderRef { public void* p; }
	public unsafe struct MapRef { public void* p; }
	public unsafe struct MapHolder { public void* p; }
	public unsafe struct DisplayRef { public void* p; }
	public unsafe struct DisplayHolder { public void* p; }
	public unsafe struct TransformRef { public void* p; }
	public unsafe struct TransformHolder { public void* p; }
	public unsafe struct DisplayDrvRef { public void* p; }
	public unsafe struct DisplayDrvHolder { public void* p; }
	public unsafe struct DisplayDrvPtr { public void* p; }
	public unsafe struct ScreenDisplayRef { public void* p; }
	public unsafe struct ScreenDisplayHolder { public void* p; }
	public unsafe struct ScreenDisplayPtr { public void* p; }
	public unsafe struct DisplayDrv2Ref { public void* p; }
	public unsafe struct DisplayDrv2Holder { public void* p; }
	public unsafe struct DisplayDrv2Ptr { public void* p; }
	public unsafe struct DisplayPropertyRef { public void* p; }
	public unsafe struct DisplayPropertyHolder { public void* p; }
	public unsafe struct DisplayPropertyPtr { public void* p; }
	public unsafe struct DisplayOptionRef { public void* p; }
	public unsafe struct DisplayOptionHolder { public void* p; }
	public struct DisplayRefData { }
	public struct DisplayData { }
	public struct TransformData { }
	public struct ScreenDisplayData { }
	public struct DisplayPropertyData { }
	public struct DisplayOptionData { }
	public unsafe struct CComBSTR { public char* m_str; }
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct CComVariant { }

	/// <summary>Ints 1..6 and 8 and bytes 28, 29 as 001 reads them: bitmap, bits, width, height,
	/// pitch, bpp, transparent colour and the two flags.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 36)]
	public struct CImage
	{
		public enum DIBOrientation { DIBOR_DEFAULT = 0, DIBOR_BOTTOMUP = 1, DIBOR_TOPDOWN = 2 }

		/// <summary>Int 0 the start-up token, a critical section at +4, int 7 the use count.</summary>
		[StructLayout(LayoutKind.Sequential, Size = 32)]
		public struct CInitGDIPlus { }

		/// <summary>Four cached device contexts.</summary>
		[StructLayout(LayoutKind.Sequential, Size = 32)]
		public struct CDCCache { }
	}
}
