// Part of the stand-in for the native GIS engine: the native types City.dll names.
// Structs the libraries read by field or offset have exactly that layout; the others are opaque
// blocks made by Engine.Wrap that lead back to their managed object. Zeroed memory is a valid
// empty value of every point container below (CVarLine, CPoints, CPolygon, CPolyLine).
using System.Runtime.InteropServices;

// points and point containers
[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct D_DOT { public double dX; public double dY; }

[StructLayout(LayoutKind.Sequential, Size = 24)]
public struct D_3DOT { public double dX; public double dY; public double dZ; }

/// <summary>A run of points: count, dimension (2 or 3; 0 reads as 2), the csz-allocated point
/// array (D_DOT or D_3DOT) and its capacity in points.</summary>
[StructLayout(LayoutKind.Explicit, Size = 36)]
public unsafe struct CVarLine
{
	[FieldOffset(0)] public int Count;
	[FieldOffset(4)] public int Dim;
	[FieldOffset(8)] public void* Dots;
	[FieldOffset(16)] public int Capacity;
}

/// <summary>3D points: count, the csz-allocated D_3DOT array and its capacity.</summary>
[StructLayout(LayoutKind.Explicit, Size = 24)]
public unsafe struct CPoints
{
	[FieldOffset(0)] public int Count;
	[FieldOffset(8)] public D_3DOT* Dots;
	[FieldOffset(16)] public int Capacity;
}

/// <summary>Point groups (rings): group count, total point count, the csz-allocated int array of
/// group sizes and the csz-allocated D_DOT array of all points, group after group.</summary>
[StructLayout(LayoutKind.Explicit, Size = 24)]
public unsafe struct CPolygon
{
	[FieldOffset(0)] public int GroupNum;
	[FieldOffset(4)] public int DotNum;
	[FieldOffset(8)] public int* Groups;
	[FieldOffset(16)] public D_DOT* Dots;
}

/// <summary>Parts of a line: part count, dimension, the int array of part sizes and the point
/// array (D_DOT or D_3DOT), part after part.</summary>
[StructLayout(LayoutKind.Explicit, Size = 24)]
public unsafe struct CPolyLine
{
	[FieldOffset(0)] public int PartNum;
	[FieldOffset(4)] public int Dim;
	[FieldOffset(8)] public int* DotNums;
	[FieldOffset(16)] public void* Dots;
}

/// <summary>A curve: kind 0 a CVarLine at +8, 1 a circle (centre, radius), 3 an ellipse (centre,
/// major and minor radius, oblique angle), 4 an arc (centre, radius, start and end angle).</summary>
[StructLayout(LayoutKind.Explicit, Size = 112)]
public struct CAnyLine
{
	[FieldOffset(4)] public sbyte Kind;
	[FieldOffset(8)] public CVarLine Line;
	[FieldOffset(48)] public double CenterX;
	[FieldOffset(56)] public double CenterY;
	[FieldOffset(64)] public double Value0;
	[FieldOffset(72)] public double Value1;
	[FieldOffset(80)] public double Value2;
}

/// <summary>An annotation: csz-allocated NUL-terminated UTF-8 text and its csz-allocated
/// ANN_STR_INFO (either may be null).</summary>
[StructLayout(LayoutKind.Explicit, Size = 36)]
public unsafe struct CAnnDat
{
	[FieldOffset(0)] public sbyte* Text;
	[FieldOffset(8)] public ANN_STR_INFO* Info;
}

[StructLayout(LayoutKind.Explicit, Size = 48)]
public struct ANN_STR_INFO
{
	[FieldOffset(0)] public float fHeight;
	[FieldOffset(4)] public float fWidth;
	[FieldOffset(8)] public float fSpace;
	[FieldOffset(12)] public float fCharacterAngle;
	[FieldOffset(16)] public float fAngle;
	[FieldOffset(20)] public short wCHFont;
	[FieldOffset(22)] public short wENFont;
	[FieldOffset(24)] public sbyte cbCharacterShape;
	[FieldOffset(25)] public sbyte cbOrientation;
	[FieldOffset(26)] public sbyte cbOverlayMode;
	[FieldOffset(27)] public sbyte cbFillBackground;
	[FieldOffset(28)] public int iColor;
	[FieldOffset(32)] public float fBackExpand;
	[FieldOffset(36)] public int iBackColor;
	[FieldOffset(40)] public float fOffsetX;
	[FieldOffset(44)] public float fOffsetY;
}

// symbol records: packed, read at the byte offsets of LineSymbol, PointSymbol, PolygonSymbol and
// SimplifyCls (and of City.Common's LinInfo, PntInfo, RegInfo)

/// <summary>Library id short +0, style id int +2, overprint byte +6, pen widths float +7 +11 +15,
/// colours int +19 +23 +27, ends, corner, flag and make bytes +31..+34, scales float +35 +39; the
/// line-ends flag follows at +43.</summary>
[StructLayout(LayoutKind.Explicit, Size = 60)]
public struct LINSTYLE_INFOstruct
{
	[FieldOffset(43)] public libcitycom.LINEENDS_FLAG LineEndsFlag;
}

namespace libcitycom
{
	[StructLayout(LayoutKind.Explicit, Size = 17)]
	public struct LINEENDS_FLAG
	{
		[FieldOffset(0)] public byte iMode;
		[FieldOffset(1)] public int iSymId;
		[FieldOffset(5)] public int iSymColor;
		[FieldOffset(9)] public float iSymPWidth;
		[FieldOffset(13)] public float iSymSize;
	}
}

[StructLayout(LayoutKind.Explicit, Size = 52)]
public struct PNTSYMBOL_INFOstruct
{
	[FieldOffset(0)] public short LibId;
	[FieldOffset(2)] public int SymboleId;
	[FieldOffset(6)] public float Height;
	[FieldOffset(10)] public float Width;
	[FieldOffset(14)] public float Angle;
	[FieldOffset(18)] public float PenWidth;
	[FieldOffset(22)] public float PenWidth1;
	[FieldOffset(26)] public float PenWidth2;
	[FieldOffset(30)] public int Color;
	[FieldOffset(34)] public int Color1;
	[FieldOffset(38)] public int Color2;
	[FieldOffset(42)] public sbyte OverlayMode;
	[FieldOffset(43)] public sbyte fillflg;
	[FieldOffset(44)] public float BackExpand;
	[FieldOffset(48)] public int BackColor;
}

[StructLayout(LayoutKind.Explicit, Size = 38)]
public struct PATTERN_INFOstruct
{
	[FieldOffset(0)] public short LibId;
	[FieldOffset(2)] public int PatternId;
	[FieldOffset(6)] public sbyte Transparency;
	[FieldOffset(7)] public short FillMode;
	[FieldOffset(9)] public int FillColor;
	[FieldOffset(13)] public int EndColor;
	[FieldOffset(17)] public float PatternHeight;
	[FieldOffset(21)] public float PatternWidth;
	[FieldOffset(25)] public float PatternAngle;
	[FieldOffset(29)] public int PatternColor;
	[FieldOffset(33)] public float PatternPenWidth;
	[FieldOffset(37)] public sbyte IsFullFill;
}

/// <summary>One flag byte per LINSTYLE_INFOstruct property, read by offset 0..14.</summary>
[StructLayout(LayoutKind.Sequential, Size = 15)]
public struct LIN_PAD { }

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 15)]
public struct PNT_PAD
{
	public sbyte LibId, SymboleId, Height, Width, Angle, PenWidth, PenWidth1, PenWidth2;
	public sbyte Color, Color1, Color2, OverlayMode, fillflg, BackExpand, BackColor;
}

[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 12)]
public struct REG_PAD
{
	public sbyte LibId, PatternId, Transparency, FillMode, FillColor, EndColor;
	public sbyte PatternHeight, PatternWidth, PatternAngle, PatternColor, PatternPenWidth, IsFullFill;
}

public enum enum_SymbolType { Unknown = -1, Point = 257, Pattern = 513, LineStyle = 1025 }

public enum CPP_SYMBOL_ITEM_TYPE
{
	SYMBOL_ITEM_TYPE_Lin = 1,
	SYMBOL_ITEM_TYPE_Fill = 3,
	SYMBOL_ITEM_TYPE_Font = 4,
	SYMBOL_ITEM_TYPE_Circle = 5,
	SYMBOL_ITEM_TYPE_CircleArc = 6,
	SYMBOL_ITEM_TYPE_CircleArc2 = 7,
}

/// <summary>One drawing element of a symbol; which part holds its geometry follows Type.</summary>
[StructLayout(LayoutKind.Explicit, Size = 248)]
public struct CGarnebexSymbolItem
{
	[FieldOffset(0)] public int Type;
	[FieldOffset(4)] public int PenWidthMode;
	[FieldOffset(8)] public short PenWidth;
	[FieldOffset(12)] public int ColorMode;
	[FieldOffset(16)] public short Color;
	[FieldOffset(20)] public CVarLine Line;
	[FieldOffset(56)] public CAnyLine Curve;
	[FieldOffset(168)] public CPolygon Polygon;
	[FieldOffset(192)] public D_DOT Position;
	[FieldOffset(208)] public CAnnDat Annotation;
	[FieldOffset(244)] public int Id;
}

// fields and records

/// <summary>One field of a class: name (UTF-8, NUL-terminated) +4, FieldType +24, length +32,
/// mask length +34, precision +36, flags +38 (2 read-only, 8 hidden, 0x10 no nulls), display
/// order +42, domain id +44.</summary>
[StructLayout(LayoutKind.Explicit, Size = 52)]
public unsafe struct CFIELD_HEAD
{
	public const short ReadOnlyFlag = 2, HiddenFlag = 8, NotNullFlag = 0x10;
	[FieldOffset(4)] public fixed sbyte Name[20];
	[FieldOffset(24)] public sbyte Type;
	[FieldOffset(32)] public short Length;
	[FieldOffset(34)] public short MaskLength;
	[FieldOffset(36)] public sbyte Precision;
	[FieldOffset(38)] public short Flags;
	[FieldOffset(42)] public short Order;
	[FieldOffset(44)] public int DmnId;
}

/// <summary>A field structure: field count +0, csz-allocated CFIELD_HEAD array +0x10.</summary>
[StructLayout(LayoutKind.Explicit, Size = 24)]
public unsafe struct CATT_STRU
{
	[FieldOffset(0)] public short FieldNum;
	[FieldOffset(16)] public CFIELD_HEAD* Heads;
}

/// <summary>An attribute row: value buffer length +4, csz-allocated value buffer +8, the field
/// structure it is laid out by +16.</summary>
[StructLayout(LayoutKind.Explicit, Size = 24)]
public unsafe struct CRecord
{
	[FieldOffset(4)] public int Length;
	[FieldOffset(8)] public byte* Buffer;
	[FieldOffset(16)] public CATT_STRU* Stru;
}

/// <summary>A preset value of a field: title +0, text value +512, number +1024, int64 +1032.</summary>
[StructLayout(LayoutKind.Explicit, Size = 1040)]
public unsafe struct tagComboFieldItem
{
	[FieldOffset(0)] public fixed sbyte Title[512];
	[FieldOffset(512)] public fixed sbyte Text[512];
	[FieldOffset(1024)] public double Number;
	[FieldOffset(1032)] public long Int64;
}

// batch write buffers: the geometry first (so the buffer passes as a CGeomBase), then the
// attribute row and the symbol
[StructLayout(LayoutKind.Explicit, Size = 104)]
public struct PNT_BUFFER
{
	[FieldOffset(0)] public CPoints points;
	[FieldOffset(24)] public CRecord rcd;
	[FieldOffset(48)] public PNTSYMBOL_INFOstruct symbol;
}

[StructLayout(LayoutKind.Explicit, Size = 128)]
public struct LIN_BUFFER
{
	[FieldOffset(0)] public CVarLine line;
	[FieldOffset(40)] public CRecord rcd;
	[FieldOffset(64)] public LINSTYLE_INFOstruct symbol;
}

// opaque engine objects (blocks made by Engine.Wrap)

/// <summary>A feature class accessor; leads back to the EngineClass it is attached to (or to
/// nothing while detached).</summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct CGarnebexDataCls { }

/// <summary>An opened class; leads back to its EngineClass (EngineClass.Space).</summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct CObjectSpace { }

/// <summary>The feature-class view of a CObjectSpace: the same block.</summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct CSFeatureCls { }

[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct CGDataBase { }

[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct CGeomNetCls { }

[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct CGeomBase { }

[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct CBlockedQueue { }

[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct CGarnebexQueryCondition { }

[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct CGarnebexSymbolLib { }

[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct CGarnebexSymbol { }

/// <summary>A set of feature ids of one class.</summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
public unsafe struct CGarnebexDataSet
{
	public CObjectSpace* GetModel() { fixed (CGarnebexDataSet* self = &this) return Engine.DataSet_GetModel(self); }
	public void Combine(CGarnebexDataSet* other) { fixed (CGarnebexDataSet* self = &this) Engine.DataSet_Combine(self, other); }
	public void Intersection(CGarnebexDataSet* other) { fixed (CGarnebexDataSet* self = &this) Engine.DataSet_Intersection(self, other); }
	public static void op_Assign(CGarnebexDataSet* target, CGarnebexDataSet* source) { Engine.DataSet_Assign(target, source); }
}
