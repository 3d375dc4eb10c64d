// Part of the stand-in for the native GIS engine: its symbol libraries (CGarnebexSymbolLib), their
// symbols (CGarnebexSymbol) and the drawing of symbol records into a device context, which stands
// in for the engine's renderer. A library is a plain UTF-8 text file (format in
// stubs/GisEngine/README.md, "Symbol libraries").
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

/// <summary>One symbol of a library: its items are CGarnebexSymbolItem blocks it owns.</summary>
public sealed class EngineSymbol
{
	public int Type;
	public int Id;
	public int ClassCode;
	public int AssistLineId;
	public bool Erased;
	public bool Default;
	public readonly List<IntPtr> Items = new List<IntPtr>();
}

public unsafe sealed class EngineSymbolLib
{
	static readonly string[] typeWords = { "point", "line", "fill" };
	static readonly int[] types = { (int)enum_SymbolType.Point, (int)enum_SymbolType.LineStyle, (int)enum_SymbolType.Pattern };
	static readonly string[] itemWords = { "", "line", "", "fill", "text", "disc", "circle", "arc" };

	/// <summary>The open libraries by library id; symbol records name their library by it.</summary>
	public static readonly Dictionary<int, EngineSymbolLib> Open = new Dictionary<int, EngineSymbolLib>();

	public string Path;
	public int LibId;
	public readonly List<EngineSymbol> Symbols = new List<EngineSymbol>();

	public static EngineSymbolLib Load(string path)
	{
		EngineSymbolLib lib = new EngineSymbolLib { Path = path };
		EngineSymbol symbol = null;
		foreach (string raw in File.ReadAllLines(path, new UTF8Encoding(false)))
		{
			string line = raw.TrimEnd('\r');
			if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
				continue;
			string[] t = line.Split(new[] { ' ' }, 6, StringSplitOptions.RemoveEmptyEntries);
			if (t[0] == "symlib")
				lib.LibId = Int(t[1]);
			else if (t[0] == "symbol")
			{
				t = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				symbol = new EngineSymbol { Type = types[Array.IndexOf(typeWords, t[1])], Id = Int(t[2]), ClassCode = Int(t[3]), AssistLineId = Int(t[4]) };
				symbol.Erased = t.Contains("erased");
				symbol.Default = t.Contains("default");
				lib.Symbols.Add(symbol);
			}
			else
				symbol.Items.Add((IntPtr)ParseItem(t, symbol.Items.Count + 1));
		}
		lock (Open) Open[lib.LibId] = lib;
		return lib;
	}

	static int Int(string s) { return int.Parse(s, CultureInfo.InvariantCulture); }
	static double Num(string s) { return double.Parse(s, CultureInfo.InvariantCulture); }
	static string Text(double d) { return d.ToString("R", CultureInfo.InvariantCulture); }

	static CGarnebexSymbolItem* ParseItem(string[] t, int id)
	{
		CGarnebexSymbolItem* item = (CGarnebexSymbolItem*)Engine.@new((uint)sizeof(CGarnebexSymbolItem));
		item->Type = Array.IndexOf(itemWords, t[0]);
		item->ColorMode = Int(t[1]);
		item->Color = (short)Int(t[2]);
		item->PenWidthMode = Int(t[3]);
		item->PenWidth = (short)Int(t[4]);
		item->Id = id;
		string g = t.Length > 5 ? t[5] : "";
		if (item->Type == (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_Font)
		{
			string[] p = g.Split(new[] { ' ' }, 4);
			item->Position.dX = Num(p[0]);
			item->Position.dY = Num(p[1]);
			Engine.CAnnDat_GetInfo(&item->Annotation)->fHeight = (float)Num(p[2]);
			byte[] b = Encoding.UTF8.GetBytes((p.Length > 3 ? p[3] : "") + "\0");
			fixed (byte* s = b) Engine.CAnnDat_SetText(&item->Annotation, (sbyte*)s);
			return item;
		}
		List<double[]> rings = g.Split(';').Select(r => r.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Num).ToArray()).ToList();
		if (item->Type == (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_Lin)
		{
			fixed (double* d = rings[0]) Engine.cwz(&item->Line, d, rings[0].Length / 2, 2, 0);
		}
		else if (item->Type == (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_Fill)
		{
			double[] all = rings.SelectMany(r => r).ToArray();
			int[] sizes = rings.Select(r => r.Length / 2).ToArray();
			fixed (double* d = all)
			fixed (int* s = sizes)
				Engine.czg(&item->Polygon, (D_DOT*)d, s, sizes.Length);
		}
		else
		{
			double[] v = rings[0];
			item->Curve.Kind = (sbyte)(item->Type == (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_CircleArc2 ? 4 : 1);
			item->Curve.CenterX = v[0];
			item->Curve.CenterY = v[1];
			item->Curve.Value0 = v[2];
			if (v.Length > 4)
			{
				item->Curve.Value1 = v[3];
				item->Curve.Value2 = v[4];
			}
		}
		return item;
	}

	static string ItemText(CGarnebexSymbolItem* item)
	{
		StringBuilder b = new StringBuilder();
		b.Append(item->Type > 0 && item->Type < itemWords.Length ? itemWords[item->Type] : "line").Append(' ');
		b.Append(item->ColorMode).Append(' ').Append(item->Color).Append(' ').Append(item->PenWidthMode).Append(' ').Append(item->PenWidth).Append(' ');
		switch (item->Type)
		{
			case (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_Font:
				float h = item->Annotation.Info == null ? 0 : item->Annotation.Info->fHeight;
				b.Append(Text(item->Position.dX)).Append(' ').Append(Text(item->Position.dY)).Append(' ').Append(Text(h)).Append(' ').Append(Engine.MarshalString(item->Annotation.Text));
				break;
			case (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_Fill:
				int k = 0;
				for (int r = 0; r < item->Polygon.GroupNum; r++)
				{
					if (r > 0) b.Append(';');
					for (int i = 0; i < item->Polygon.Groups[r]; i++, k++)
						b.Append(i > 0 ? "," : "").Append(Text(item->Polygon.Dots[k].dX)).Append(' ').Append(Text(item->Polygon.Dots[k].dY));
				}
				break;
			case (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_Circle:
			case (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_CircleArc:
			case (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_CircleArc2:
				b.Append(Text(item->Curve.CenterX)).Append(' ').Append(Text(item->Curve.CenterY)).Append(' ').Append(Text(item->Curve.Value0));
				if (item->Type == (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_CircleArc2)
					b.Append(' ').Append(Text(item->Curve.Value1)).Append(' ').Append(Text(item->Curve.Value2));
				break;
			default:
				int dim = item->Line.Dim == 3 ? 3 : 2;
				double* d = (double*)item->Line.Dots;
				for (int i = 0; i < item->Line.Count; i++)
					b.Append(i > 0 ? "," : "").Append(Text(d[i * dim])).Append(' ').Append(Text(d[i * dim + 1]));
				break;
		}
		return b.ToString();
	}

	public void Save()
	{
		StringBuilder b = new StringBuilder();
		b.Append("symlib ").Append(LibId).Append('\n');
		foreach (EngineSymbol s in Symbols)
		{
			b.Append("symbol ").Append(typeWords[Array.IndexOf(types, s.Type)]).Append(' ').Append(s.Id).Append(' ').Append(s.ClassCode).Append(' ').Append(s.AssistLineId);
			b.Append(s.Erased ? " erased" : "").Append(s.Default ? " default" : "").Append('\n');
			foreach (IntPtr item in s.Items)
				b.Append(ItemText((CGarnebexSymbolItem*)item)).Append('\n');
		}
		File.WriteAllText(Path, b.ToString(), new UTF8Encoding(false));
	}

	/// <summary>The symbol of the type with the id (0: the type's default) in the linked class
	/// (0: any class), erased or not; null when there is none.</summary>
	public EngineSymbol Find(int id, int type, int linkedClass)
	{
		return Symbols.FirstOrDefault(s => s.Type == type && (id == 0 ? s.Default : s.Id == id) && (linkedClass == 0 || s.ClassCode == linkedClass));
	}

	/// <summary>The symbols not erased, of the type (Unknown: of any type), in library order.</summary>
	public List<EngineSymbol> Live(int type)
	{
		return Symbols.Where(s => !s.Erased && (type == (int)enum_SymbolType.Unknown || s.Type == type)).ToList();
	}
}

public unsafe partial class Engine
{
	static EngineSymbolLib Lib(CGarnebexSymbolLib* lib) { return Unwrap<EngineSymbolLib>(lib); }
	static EngineSymbol Sym(CGarnebexSymbol* symbol) { return Unwrap<EngineSymbol>(symbol); }

	/// <summary>Opens the symbol library file at path; its library id makes it the one symbol
	/// records with that LibId are drawn from.</summary>
	public static CGarnebexSymbolLib* OpenSymbolLib(string path)
	{
		return (CGarnebexSymbolLib*)Wrap(EngineSymbolLib.Load(path), sizeof(CGarnebexSymbolLib));
	}

	// symbol libraries
	/// <summary>The symbol manager window is not rebuilt: it shows nothing.</summary>
	public static void _SYMLibManage() { }
	public static void CGarnebexSymbolLib__scalar_deleting_destructor_(CGarnebexSymbolLib* lib, uint flags) { if ((flags & 1) != 0) Unwrap(lib); }

	/// <summary>Takes the library out of the open libraries; 0 when it was not open.</summary>
	public static int CGarnebexSymbolLib_Close(CGarnebexSymbolLib* lib)
	{
		EngineSymbolLib l = Lib(lib);
		lock (EngineSymbolLib.Open)
		{
			EngineSymbolLib open;
			if (!EngineSymbolLib.Open.TryGetValue(l.LibId, out open) || open != l)
				return 0;
			EngineSymbolLib.Open.Remove(l.LibId);
		}
		return 1;
	}

	public static int CGarnebexSymbolLib_Save(CGarnebexSymbolLib* lib) { Lib(lib).Save(); return 1; }

	/// <summary>The classes are the class codes of the symbols not erased, in ascending order.</summary>
	static List<int> Classes(EngineSymbolLib lib) { return lib.Live((int)enum_SymbolType.Unknown).Select(s => s.ClassCode).Distinct().OrderBy(c => c).ToList(); }
	public static int CGarnebexSymbolLib_ClassNum(CGarnebexSymbolLib* lib) { return Classes(Lib(lib)).Count; }

	/// <summary>The index-th class code; -1 past the last.</summary>
	public static int CGarnebexSymbolLib_GetClass(CGarnebexSymbolLib* lib, short index)
	{
		List<int> classes = Classes(Lib(lib));
		return index >= 0 && index < classes.Count ? classes[index] : -1;
	}

	/// <summary>Moves the symbols of the class to the recycle bin; 0 when it has none.</summary>
	public static int CGarnebexSymbolLib_DelClass(CGarnebexSymbolLib* lib, short classCode)
	{
		List<EngineSymbol> symbols = Lib(lib).Live((int)enum_SymbolType.Unknown).Where(s => s.ClassCode == classCode).ToList();
		symbols.ForEach(s => s.Erased = true);
		return symbols.Count > 0 ? 1 : 0;
	}

	public static int CGarnebexSymbolLib_SymbolNum(CGarnebexSymbolLib* lib) { return Lib(lib).Live((int)enum_SymbolType.Unknown).Count; }
	public static int CGarnebexSymbolLib_GetBaseNum(CGarnebexSymbolLib* lib, enum_SymbolType type) { return Lib(lib).Live((int)type).Count; }

	/// <summary>Points symbol at the library's own symbol, so edits through it are the library's.</summary>
	public static int CGarnebexSymbolLib_GetSymbol(CGarnebexSymbolLib* lib, int id, enum_SymbolType type, CGarnebexSymbol* symbol, int linkedClass, int related)
	{
		EngineSymbol s = Lib(lib).Find(id, (int)type, linkedClass);
		if (s == null)
			return 0;
		Rebind(symbol, s);
		return 1;
	}

	/// <summary>Fills symbol with the index-th symbol of the library of the given type (Unknown:
	/// of any type), in library order; 0 when there is none.</summary>
	public static int CGarnebexSymbolLib_GetSymbolAt(CGarnebexSymbolLib* lib, enum_SymbolType type, int index, CGarnebexSymbol* symbol)
	{
		List<EngineSymbol> symbols = Lib(lib).Live((int)type);
		if (index < 0 || index >= symbols.Count)
			return 0;
		Rebind(symbol, symbols[index]);
		return 1;
	}

	/// <summary>Moves the symbol to the recycle bin; 0 when there is no such symbol there to move.</summary>
	public static int CGarnebexSymbolLib_DeleteSymbol(CGarnebexSymbolLib* lib, int id, enum_SymbolType type, int linkedClass)
	{
		EngineSymbol s = Lib(lib).Find(id, (int)type, linkedClass);
		if (s == null || s.Erased)
			return 0;
		s.Erased = true;
		return 1;
	}

	/// <summary>Makes the symbol the default of its type, the one id 0 stands for.</summary>
	public static int CGarnebexSymbolLib_SetDefaultSymbol(CGarnebexSymbolLib* lib, int id, enum_SymbolType type, int linkedClass)
	{
		EngineSymbol s = Lib(lib).Find(id, (int)type, linkedClass);
		if (s == null || s.Erased)
			return 0;
		Lib(lib).Symbols.ForEach(o => o.Default &= o.Type != (int)type);
		s.Default = true;
		return 1;
	}

	public static int CGarnebexSymbolLib_CancelDefaultSymbol(CGarnebexSymbolLib* lib, enum_SymbolType type)
	{
		EngineSymbol s = Lib(lib).Find(0, (int)type, 0);
		if (s == null)
			return 0;
		s.Default = false;
		return 1;
	}

	/// <summary>Brings the symbol back from the recycle bin; 0 when it is not there.</summary>
	public static int CGarnebexSymbolLib_ReUseSymbol(CGarnebexSymbolLib* lib, int id, enum_SymbolType type, int linkedClass)
	{
		EngineSymbol s = Lib(lib).Find(id, (int)type, linkedClass);
		if (s == null || !s.Erased)
			return 0;
		s.Erased = false;
		return 1;
	}

	/// <summary>Drops the erased symbols for good.</summary>
	public static int CGarnebexSymbolLib_ClearRecycle(CGarnebexSymbolLib* lib)
	{
		EngineSymbolLib l = Lib(lib);
		foreach (EngineSymbol s in l.Symbols.Where(s => s.Erased))
			deo(s);
		l.Symbols.RemoveAll(s => s.Erased);
		return 1;
	}

	/// <summary>Orders the symbols by type, class code and id: the order they are listed and
	/// saved in.</summary>
	public static int CGarnebexSymbolLib_ReCreateIndex(CGarnebexSymbolLib* lib)
	{
		List<EngineSymbol> sorted = Lib(lib).Symbols.OrderBy(s => s.Type).ThenBy(s => s.ClassCode).ThenBy(s => s.Id).ToList();
		Lib(lib).Symbols.Clear();
		Lib(lib).Symbols.AddRange(sorted);
		return 1;
	}

	// symbols: an empty block (CGarnebexSymbol_New) reads as a symbol of no items
	public static void coa(CGarnebexSymbol* symbol, int flags) { if ((flags & 1) != 0) Unwrap(symbol); }
	public static int dez(CGarnebexSymbol* symbol) { EngineSymbol s = Sym(symbol); return s == null ? 0 : s.Id; }
	public static int dey(CGarnebexSymbol* symbol) { EngineSymbol s = Sym(symbol); return s == null ? (int)enum_SymbolType.Unknown : s.Type; }
	public static int dex(CGarnebexSymbol* symbol) { EngineSymbol s = Sym(symbol); return s != null && s.Erased ? 1 : 0; }
	public static int dew(CGarnebexSymbol* symbol) { EngineSymbol s = Sym(symbol); return s == null ? 0 : s.AssistLineId; }
	public static int det(CGarnebexSymbol* symbol) { EngineSymbol s = Sym(symbol); return s == null ? 0 : s.Items.Count; }

	/// <summary>The bounding box of the items: the points of lines and fills, the whole circle of
	/// circles and arcs, the position of texts; all 0 with no items.</summary>
	public static void deu(CGarnebexSymbol* symbol, RectEnvelope* rect)
	{
		*rect = Envelope(Sym(symbol));
	}

	static RectEnvelope Envelope(EngineSymbol s)
	{
		List<double> xs = new List<double>(), ys = new List<double>();
		foreach (IntPtr p in s == null ? new List<IntPtr>() : s.Items)
		{
			CGarnebexSymbolItem* item = (CGarnebexSymbolItem*)p;
			switch (item->Type)
			{
				case (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_Lin:
					int dim = item->Line.Dim == 3 ? 3 : 2;
					for (int i = 0; i < item->Line.Count; i++)
					{
						xs.Add(((double*)item->Line.Dots)[i * dim]);
						ys.Add(((double*)item->Line.Dots)[i * dim + 1]);
					}
					break;
				case (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_Fill:
					for (int i = 0; i < item->Polygon.DotNum; i++)
					{
						xs.Add(item->Polygon.Dots[i].dX);
						ys.Add(item->Polygon.Dots[i].dY);
					}
					break;
				case (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_Font:
					xs.Add(item->Position.dX);
					ys.Add(item->Position.dY);
					break;
				default:
					xs.Add(item->Curve.CenterX - item->Curve.Value0);
					xs.Add(item->Curve.CenterX + item->Curve.Value0);
					ys.Add(item->Curve.CenterY - item->Curve.Value0);
					ys.Add(item->Curve.CenterY + item->Curve.Value0);
					break;
			}
		}
		RectEnvelope rc = new RectEnvelope();
		if (xs.Count > 0)
		{
			rc.MinX = xs.Min();
			rc.MinY = ys.Min();
			rc.MaxX = xs.Max();
			rc.MaxY = ys.Max();
		}
		return rc;
	}

	/// <summary>Makes target a copy of source that owns copies of its points and text.</summary>
	static void CopyItem(CGarnebexSymbolItem* target, CGarnebexSymbolItem* source)
	{
		cnz(target, 0);
		*target = *source;
		target->Line = default(CVarLine);
		target->Curve.Line = default(CVarLine);
		target->Polygon = default(CPolygon);
		target->Annotation = default(CAnnDat);
		ctu(&target->Line, &source->Line);
		ctu(&target->Curve.Line, &source->Curve.Line);
		cuf(&target->Polygon, &source->Polygon);
		dfd(&target->Annotation, &source->Annotation);
	}

	/// <summary>Copies the index-th item into item.</summary>
	public static int des(CGarnebexSymbol* symbol, short index, CGarnebexSymbolItem* item)
	{
		EngineSymbol s = Sym(symbol);
		if (s == null || index < 0 || index >= s.Items.Count)
			return 0;
		CopyItem(item, (CGarnebexSymbolItem*)s.Items[index]);
		return 1;
	}

	/// <summary>Appends a copy of item under a new item id, which item takes too.</summary>
	public static int der(CGarnebexSymbol* symbol, CGarnebexSymbolItem* item)
	{
		EngineSymbol s = Sym(symbol);
		if (s == null)
			return 0;
		int id = s.Items.Count == 0 ? 1 : s.Items.Max(p => ((CGarnebexSymbolItem*)p)->Id) + 1;
		CGarnebexSymbolItem* copy = (CGarnebexSymbolItem*)@new((uint)sizeof(CGarnebexSymbolItem));
		CopyItem(copy, item);
		copy->Id = item->Id = id;
		s.Items.Add((IntPtr)copy);
		return 1;
	}

	/// <summary>Replaces the index-th item by a copy of item; the item keeps its id.</summary>
	public static int deq(CGarnebexSymbol* symbol, short index, CGarnebexSymbolItem* item)
	{
		EngineSymbol s = Sym(symbol);
		if (s == null || index < 0 || index >= s.Items.Count)
			return 0;
		CGarnebexSymbolItem* target = (CGarnebexSymbolItem*)s.Items[index];
		int id = target->Id;
		CopyItem(target, item);
		target->Id = id;
		return 1;
	}

	public static int dep(CGarnebexSymbol* symbol, short index)
	{
		EngineSymbol s = Sym(symbol);
		if (s == null || index < 0 || index >= s.Items.Count)
			return 0;
		cnz((CGarnebexSymbolItem*)s.Items[index], 1);
		s.Items.RemoveAt(index);
		return 1;
	}

	public static void deo(CGarnebexSymbol* symbol) { deo(Sym(symbol)); }

	static void deo(EngineSymbol s)
	{
		if (s == null)
			return;
		foreach (IntPtr p in s.Items)
			cnz((CGarnebexSymbolItem*)p, 1);
		s.Items.Clear();
	}

	// symbol drawing: the renderer is not rebuilt. A record is drawn by drawing the items of the
	// symbol it names (in the open library of its LibId) fitted into the box, each in its own
	// colour (colour mode 0) or in the record's colour 1, 2 or 3; a fill record first fills the
	// box with its fill colour.
	public static void LINSTYLE_INFOstruct_Draw(LINSTYLE_INFOstruct* info, nint hdc, int width, int height) { DrawRecord(2, info, hdc, 0, 0, width, height); }
	public static void PNTSYMBOL_INFOstruct_Draw(PNTSYMBOL_INFOstruct* info, nint hdc, int width, int height) { DrawRecord(1, info, hdc, 0, 0, width, height); }
	public static void PATTERN_INFOstruct_Draw(PATTERN_INFOstruct* info, nint hdc, int width, int height) { DrawRecord(3, info, hdc, 0, 0, width, height); }

	static Color ColorOf(int colorNo)
	{
		int r, g, b;
		ColorNoToRGB(colorNo, &r, &g, &b);
		return Color.FromArgb(r, g, b);
	}

	/// <summary>Draws a record of the kind (1 point PNTSYMBOL_INFOstruct, 2 line LINSTYLE_INFOstruct,
	/// 3 fill PATTERN_INFOstruct) into the box of the device context.</summary>
	static void DrawRecord(int kind, void* record, nint hdc, int left, int top, int width, int height)
	{
		byte* p = (byte*)record;
		int libId = *(short*)p, id = *(int*)(p + 2), type;
		int[] colors;
		if (kind == 1)
		{
			type = (int)enum_SymbolType.Point;
			colors = new[] { *(int*)(p + 30), *(int*)(p + 34), *(int*)(p + 38) };
		}
		else if (kind == 2)
		{
			type = (int)enum_SymbolType.LineStyle;
			colors = new[] { *(int*)(p + 19), *(int*)(p + 23), *(int*)(p + 27) };
		}
		else
		{
			type = (int)enum_SymbolType.Pattern;
			colors = new[] { *(int*)(p + 29), *(int*)(p + 29), *(int*)(p + 29) };
		}
		EngineSymbolLib lib;
		lock (EngineSymbolLib.Open) EngineSymbolLib.Open.TryGetValue(libId, out lib);
		EngineSymbol s = lib == null ? null : lib.Find(id, type, 0);
		using (Graphics g = Graphics.FromHdc((IntPtr)hdc))
		{
			if (kind == 3)
				using (SolidBrush fill = new SolidBrush(ColorOf(*(int*)(p + 9))))
					g.FillRectangle(fill, left, top, width, height);
			if (s != null && !s.Erased)
				DrawItems(g, s, colors, new RectangleF(left, top, width, height));
		}
	}

	static void DrawItems(Graphics g, EngineSymbol s, int[] colors, RectangleF box)
	{
		RectEnvelope e = Envelope(s);
		double ew = e.MaxX - e.MinX, eh = e.MaxY - e.MinY;
		double scale = ew > 0 && eh > 0 ? Math.Min((box.Width - 1) / ew, (box.Height - 1) / eh) : ew > 0 ? (box.Width - 1) / ew : eh > 0 ? (box.Height - 1) / eh : 1;
		double cx = (e.MinX + e.MaxX) / 2, cy = (e.MinY + e.MaxY) / 2;
		Func<double, double, PointF> at = (x, y) => new PointF((float)(box.X + box.Width / 2 + (x - cx) * scale), (float)(box.Y + box.Height / 2 - (y - cy) * scale));
		foreach (IntPtr ip in s.Items)
		{
			CGarnebexSymbolItem* item = (CGarnebexSymbolItem*)ip;
			Color color = ColorOf(item->ColorMode == 0 ? item->Color : colors[Math.Min(Math.Max(item->ColorMode, 1), 3) - 1]);
			using (Pen pen = new Pen(color))
			using (SolidBrush brush = new SolidBrush(color))
			{
				switch (item->Type)
				{
					case (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_Lin:
						int dim = item->Line.Dim == 3 ? 3 : 2;
						double* d = (double*)item->Line.Dots;
						PointF[] line = Enumerable.Range(0, item->Line.Count).Select(i => at(d[i * dim], d[i * dim + 1])).ToArray();
						if (line.Length > 1)
							g.DrawLines(pen, line);
						break;
					case (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_Fill:
						using (GraphicsPath path = new GraphicsPath(FillMode.Alternate))
						{
							for (int r = 0, k = 0; r < item->Polygon.GroupNum; k += item->Polygon.Groups[r++])
								path.AddPolygon(Enumerable.Range(k, item->Polygon.Groups[r]).Select(i => at(item->Polygon.Dots[i].dX, item->Polygon.Dots[i].dY)).ToArray());
							g.FillPath(brush, path);
						}
						break;
					case (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_Font:
						float size = (float)Math.Max(1, (item->Annotation.Info == null ? 0 : item->Annotation.Info->fHeight) * scale);
						using (Font font = new Font(FontFamily.GenericSansSerif, size, GraphicsUnit.Pixel))
						{
							PointF pos = at(item->Position.dX, item->Position.dY);
							g.DrawString(MarshalString(item->Annotation.Text) ?? "", font, brush, pos.X, pos.Y - size);
						}
						break;
					default:
						PointF c = at(item->Curve.CenterX, item->Curve.CenterY);
						float rr = (float)(item->Curve.Value0 * scale);
						RectangleF rc = new RectangleF(c.X - rr, c.Y - rr, 2 * rr, 2 * rr);
						if (item->Type == (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_Circle)
							g.FillEllipse(brush, rc);
						else if (item->Type == (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_CircleArc)
							g.DrawEllipse(pen, rc);
						else if (rr > 0)
						{
							// radians counterclockwise with y up become degrees clockwise with y down
							double sweep = (item->Curve.Value2 - item->Curve.Value1) * 180 / Math.PI;
							sweep = sweep <= 0 ? sweep + 360 : sweep;
							g.DrawArc(pen, rc, (float)(-item->Curve.Value2 * 180 / Math.PI), (float)sweep);
						}
						break;
				}
			}
		}
	}
}
