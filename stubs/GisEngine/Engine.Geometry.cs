// Part of the stand-in for the native GIS engine: the functions City.Data's geometry, annotation
// and symbol wrappers use to free the native objects they own (symbol drawing is in EngineSymbol.cs).
// A zeroed block is a valid empty value of each of these objects (see Types.cs), so owners make
// them with @new and free them here.
using System;

public unsafe partial class Engine
{
	// CPoints
	/// <summary>Frees the point array and the CPoints itself.</summary>
	public static void CPoints_Delete(CPoints* points)
	{
		if (points == null)
			return;
		crm(points->Dots);
		crm(points);
	}

	// CPolygon
	/// <summary>Frees the group and point arrays and the CPolygon itself.</summary>
	public static void CPolygon_Delete(CPolygon* polygon)
	{
		if (polygon == null)
			return;
		crm(polygon->Groups);
		crm(polygon->Dots);
		crm(polygon);
	}

	// CAnnDat
	/// <summary>The annotation's style block; a zeroed one is made on first use.</summary>
	public static ANN_STR_INFO* CAnnDat_GetInfo(CAnnDat* ann)
	{
		if (ann == null)
			return null;
		if (ann->Info == null)
			ann->Info = (ANN_STR_INFO*)@new((uint)sizeof(ANN_STR_INFO));
		return ann->Info;
	}

	/// <summary>Replaces the text by a copy of the NUL-terminated UTF-8 text (null: no text).</summary>
	public static void CAnnDat_SetText(CAnnDat* ann, sbyte* text)
	{
		sbyte* copy = CopyString(text);
		if (ann->Text != null) crm(ann->Text);
		ann->Text = copy;
	}

	/// <summary>Frees the text, the style block and the CAnnDat itself.</summary>
	public static void CAnnDat_Delete(CAnnDat* ann)
	{
		if (ann == null)
			return;
		crm(ann->Text);
		crm(ann->Info);
		crm(ann);
	}

	// symbols
	/// <summary>A symbol block that leads to nothing until a library fills it (GetSymbol); coa
	/// frees it.</summary>
	public static CGarnebexSymbol* CGarnebexSymbol_New()
	{
		return (CGarnebexSymbol*)Wrap(null, sizeof(CGarnebexSymbol));
	}
}
