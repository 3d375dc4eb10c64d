// Part of the stand-in for the native GIS engine: its managed model of a feature class, read from
// the stand-in's plain UTF-8 text class file (format in stubs/GisEngine/README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

public unsafe sealed class EngineClass
{
	public string Name;
	public string Path;
	/// <summary>A City.Data.SpaceType number.</summary>
	public int SpaceType;
	/// <summary>A City.Data.ClassGeomType number.</summary>
	public int GeomType;
	public int DsId;
	/// <summary>City.Data.Character bits.</summary>
	public int Characters;
	public string Alias = "", Created = "", Modified = "", SymbolLibGuid = "";
	public int Id, NetId;
	public double ScaleX = 1, ScaleY = 1;
	/// <summary>Changed since it was read: written back to its file when it is closed.</summary>
	public bool Dirty;
	/// <summary>The accessors (CGarnebexDataCls blocks) bound to the class.</summary>
	public int Accessors;
	public readonly List<CFIELD_HEAD> Fields = new List<CFIELD_HEAD>();
	public readonly List<EngineRecord> Records = new List<EngineRecord>();
	/// <summary>The metadata's category and data type the class is filed under.</summary>
	public string Category = "", DataType = "";
	/// <summary>The field codes: the automatic values of fields.</summary>
	public readonly List<FieldCode> FieldCodes = new List<FieldCode>();
	/// <summary>The City.Data.SpaceIndexType numbers of the class's spatial indexes.</summary>
	public readonly SortedSet<int> SpaceIndexes = new SortedSet<int>();

	/// <summary>A field code: the field, its expression or device name, its City.Data.FieldCodeType
	/// number, and unique and auto as 1 or 0.</summary>
	public sealed class FieldCode
	{
		public string Field, Code;
		public int Type, Unique, Auto;
	}

	CObjectSpace* space;

	/// <summary>The class's CObjectSpace block; made once, it leads back to this object.</summary>
	public CObjectSpace* Space
	{
		get
		{
			if (space == null)
				space = (CObjectSpace*)Engine.Wrap(this, sizeof(CObjectSpace));
			return space;
		}
	}

	// the classes read so far, by full path: one model a file while it is in use
	static readonly Dictionary<string, EngineClass> open = new Dictionary<string, EngineClass>();

	/// <summary>The class of the file, read once while it is in use.</summary>
	public static EngineClass Get(string path)
	{
		string key = System.IO.Path.GetFullPath(path);
		lock (open)
		{
			EngineClass c;
			if (!open.TryGetValue(key, out c))
				open[key] = c = Load(path);
			return c;
		}
	}

	/// <summary>Writes the class back if it changed; once no accessor uses it, the next Get reads
	/// the file anew.</summary>
	public void Close()
	{
		if (Dirty)
			Save();
		if (Accessors <= 0)
			lock (open) open.Remove(System.IO.Path.GetFullPath(Path));
	}

	/// <summary>Removes the class and its file.</summary>
	public void Delete()
	{
		lock (open) open.Remove(System.IO.Path.GetFullPath(Path));
		File.Delete(Path);
	}

	/// <summary>The id line of a class file, read without loading it; 0 when it has none.</summary>
	public static int IdOf(string path)
	{
		string line = File.ReadLines(path).FirstOrDefault(l => l.StartsWith("id "));
		return line == null ? 0 : int.Parse(line.Substring(3).Trim(), CultureInfo.InvariantCulture);
	}

	CATT_STRU* stru;

	/// <summary>The field structure records of the class are laid out by; a new one after the
	/// fields change, the old ones stay valid for records that use them.</summary>
	public CATT_STRU* Stru
	{
		get
		{
			if (stru == null)
			{
				stru = Engine.CATT_STRU_New();
				stru->FieldNum = (short)Fields.Count;
				stru->Heads = (CFIELD_HEAD*)Engine.csz((uint)Math.Max(1, Fields.Count * sizeof(CFIELD_HEAD)));
				for (int i = 0; i < Fields.Count; i++)
					stru->Heads[i] = Fields[i];
			}
			return stru;
		}
	}

	public void FieldsChanged()
	{
		stru = null;
		Dirty = true;
	}

	public EngineRecord Find(long id)
	{
		foreach (EngineRecord r in Records)
			if (r.Id == id)
				return r;
		return null;
	}

	public long NextId()
	{
		long id = 0;
		foreach (EngineRecord r in Records)
			id = Math.Max(id, r.Id);
		return id + 1;
	}

	/// <summary>The symbol struct layout of the class's records: "s" short, "i" int, "f" float, "b"
	/// byte, each with its byte offset (Types.cs).</summary>
	public string SymbolLayout
	{
		get
		{
			if (SpaceType == 5) return EngineRecord.AnnLayout;
			return GeomType == 1 ? EngineRecord.PntLayout : GeomType == 3 ? EngineRecord.PatternLayout : EngineRecord.LinLayout;
		}
	}

	public void Save()
	{
		StringBuilder b = new StringBuilder();
		b.Append("class ").Append(Name).Append(' ').Append(SpaceType).Append(' ').Append(GeomType).Append('\n');
		if (Alias.Length > 0) b.Append("alias ").Append(Alias).Append('\n');
		b.Append("id ").Append(Id).Append('\n');
		Modified = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		if (Created.Length == 0) Created = Modified;
		b.Append("created ").Append(Created).Append('\n').Append("modified ").Append(Modified).Append('\n');
		if (Category.Length > 0) b.Append("category ").Append(Category).Append('\n');
		if (DataType.Length > 0) b.Append("datatype ").Append(DataType).Append('\n');
		if (SpaceIndexes.Count > 0) b.Append("index ").Append(string.Join(" ", SpaceIndexes)).Append('\n');
		foreach (CFIELD_HEAD h in Fields)
		{
			CFIELD_HEAD f = h;
			int length = f.Type == 6 || f.Type == 7 ? f.MaskLength : f.Length;
			b.AppendFormat(CultureInfo.InvariantCulture, "field {0} {1} {2} {3}\n", Engine.MarshalString(f.Name), f.Type, length, f.Precision);
			foreach (string preset in Engine.ComboItemLines(&f))
				b.Append("preset ").Append(preset).Append('\n');
		}
		foreach (FieldCode c in FieldCodes)
			b.AppendFormat(CultureInfo.InvariantCulture, "fieldcode {0} {1} {2} {3} {4}\n", c.Field, c.Type, c.Unique, c.Auto, c.Code);
		foreach (EngineRecord r in Records)
			b.Append(r.ToLine()).Append('\n');
		File.WriteAllText(Path, b.ToString(), new UTF8Encoding(false));
		Dirty = false;
	}

	public static EngineClass Load(string path)
	{
		EngineClass cls = new EngineClass { Path = path };
		int lineNo = 0;
		foreach (string raw in File.ReadAllLines(path, new UTF8Encoding(false)))
		{
			lineNo++;
			string line = raw.TrimEnd('\r');
			if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
				continue;
			try
			{
				string word = line.Split(' ')[0];
				string rest = line.Substring(word.Length).Trim();
				if (word == "alias") cls.Alias = rest;
				else if (word == "id") cls.Id = int.Parse(rest, CultureInfo.InvariantCulture);
				else if (word == "created") cls.Created = rest;
				else if (word == "modified") cls.Modified = rest;
				else if (word == "category") cls.Category = rest;
				else if (word == "datatype") cls.DataType = rest;
				else if (word == "index")
				{
					foreach (string t in rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
						cls.SpaceIndexes.Add(int.Parse(t, CultureInfo.InvariantCulture));
				}
				else if (word == "preset")
				{
					CFIELD_HEAD h = cls.Fields[cls.Fields.Count - 1];
					Engine.AddComboItem(&h, line.Substring(7));
					cls.Fields[cls.Fields.Count - 1] = h;
				}
				else if (word == "fieldcode")
				{
					string[] t = rest.Split(new[] { ' ' }, 5);
					cls.FieldCodes.Add(new FieldCode { Field = t[0], Type = int.Parse(t[1], CultureInfo.InvariantCulture),
						Unique = int.Parse(t[2], CultureInfo.InvariantCulture), Auto = int.Parse(t[3], CultureInfo.InvariantCulture), Code = t.Length > 4 ? t[4] : "" });
				}
				else if (line.StartsWith("class ") || line.StartsWith("field "))
				{
					string[] t = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					if (t[0] == "class")
					{
						cls.Name = t[1];
						cls.SpaceType = int.Parse(t[2], CultureInfo.InvariantCulture);
						cls.GeomType = int.Parse(t[3], CultureInfo.InvariantCulture);
					}
					else
					{
						cls.Fields.Add(NewField(t[1], int.Parse(t[2], CultureInfo.InvariantCulture),
							int.Parse(t[3], CultureInfo.InvariantCulture), int.Parse(t[4], CultureInfo.InvariantCulture),
							(short)cls.Fields.Count));
					}
				}
				else
				{
					cls.Records.Add(EngineRecord.Parse(line));
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
			{
				throw new FormatException(string.Format("{0}({1}): {2}", path, lineNo, e.Message), e);
			}
		}
		if (cls.Name == null)
			throw new FormatException(path + ": no class line");
		return cls;
	}

	// FieldType number -> default length and mask length
	static readonly Dictionary<int, short[]> defaults = new Dictionary<int, short[]>
	{
		{ 0, new short[] { 65, 64 } }, { 1, new short[] { 1, 3 } }, { 2, new short[] { 1, 1 } },
		{ 3, new short[] { 2, 5 } }, { 4, new short[] { 4, 10 } }, { 5, new short[] { 8, 19 } },
		{ 6, new short[] { 4, 8 } }, { 7, new short[] { 8, 15 } }, { 8, new short[] { 22, 15 } },
		{ 9, new short[] { 4, 10 } }, { 10, new short[] { 10, 10 } }, { 11, new short[] { 16, 21 } },
		{ 12, new short[] { 256, 5 } }, { 13, new short[] { 12, 5 } }, { 14, new short[] { 256, 5 } },
		{ 15, new short[] { 256, 5 } }, { 16, new short[] { 256, 5 } }, { 17, new short[] { 256, 5 } },
		{ 18, new short[] { 256, 5 } }, { 19, new short[] { 256, 5 } }, { 20, new short[] { 256, 5 } },
		{ 21, new short[] { 15, 15 } },
	};

	/// <summary>A field head of the type's default sizes; length is the value City.Data.Field.Length
	/// reads (the string byte length, the display width of Float and Double, the Binary length;
	/// fixed for the other types), precision is stored as given.</summary>
	public static CFIELD_HEAD NewField(string name, int type, int length, int precision, short order)
	{
		short[] d;
		if (!defaults.TryGetValue(type, out d))
			throw new FormatException("unknown field type " + type);
		CFIELD_HEAD h = new CFIELD_HEAD();
		Engine.UnmarshalAndCopyString(h.Name, name, 20);
		h.Type = (sbyte)type;
		h.Length = d[0];
		h.MaskLength = d[1];
		h.Precision = (sbyte)precision;
		if (type == 0) { h.Length = (short)length; h.MaskLength = (short)(length - 1); }
		else if (type == 6 || type == 7) h.MaskLength = (short)length;
		else if (type == 12) h.Length = (short)length;
		h.Order = order;
		return h;
	}
}

/// <summary>One record line of a class file, kept as read.</summary>
public unsafe sealed class EngineRecord
{
	// the symbol structs by field: type letter and byte offset (Types.cs)
	public const string PntLayout = "s0 i2 f6 f10 f14 f18 f22 f26 i30 i34 i38 b42 b43 f44 i48";
	public const string LinLayout = "s0 i2 b6 f7 f11 f15 i19 i23 i27 b31 b32 b33 b34 f35 f39";
	public const string PatternLayout = "s0 i2 b6 s7 i9 i13 f17 f21 f25 i29 f33 b37";
	public const string AnnLayout = "f0 f4 f8 f12 f16 s20 s22 b24 b25 b26 b27 i28 f32 i36 f40 f44";

	/// <summary>An annotation's text (kind "text": the first value column).</summary>
	public string Text;
	/// <summary>The shape and symbol blocks handed out for the record, made on first use; the
	/// engine keeps them while the process lives, as callers borrow them.</summary>
	public void* Geometry, Info;

	public long Id;
	/// <summary>The geometry kind word (point, line, polygon, ...).</summary>
	public string Kind;
	/// <summary>2 or 3: the most coordinates any point gave.</summary>
	public int Dim = 2;
	/// <summary>The point runs (parts or rings); 2D points have dZ 0.</summary>
	public readonly List<D_3DOT[]> Parts = new List<D_3DOT[]>();
	public double[] Symbol;
	public string[] Values;

	public static EngineRecord Parse(string line)
	{
		string[] cols = line.Split('\t');
		EngineRecord r = new EngineRecord { Id = long.Parse(cols[0], CultureInfo.InvariantCulture) };
		string geom = cols.Length > 1 ? cols[1] : "";
		int colon = geom.IndexOf(':');
		r.Kind = colon < 0 ? geom : geom.Substring(0, colon);
		if (colon >= 0)
		{
			foreach (string part in geom.Substring(colon + 1).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] pts = part.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				D_3DOT[] dots = new D_3DOT[pts.Length];
				for (int i = 0; i < pts.Length; i++)
				{
					double[] c = Numbers(pts[i]);
					if (c.Length < 2 || c.Length > 3)
						throw new FormatException("a point needs 2 or 3 coordinates: " + pts[i]);
					dots[i].dX = c[0];
					dots[i].dY = c[1];
					if (c.Length == 3) { dots[i].dZ = c[2]; r.Dim = 3; }
				}
				r.Parts.Add(dots);
			}
		}
		r.Symbol = Numbers(cols.Length > 2 ? cols[2] : "");
		r.Values = new string[Math.Max(0, cols.Length - 3)];
		for (int i = 0; i < r.Values.Length; i++)
			r.Values[i] = Unescape(cols[i + 3]);
		if (r.Kind == "text" && r.Values.Length > 0)
		{
			r.Text = r.Values[0];
			r.Values = r.Values.Skip(1).ToArray();
		}
		return r;
	}

	public string ToLine()
	{
		StringBuilder b = new StringBuilder();
		b.Append(Id.ToString(CultureInfo.InvariantCulture)).Append('\t').Append(Kind).Append(':');
		for (int p = 0; p < Parts.Count; p++)
		{
			if (p > 0) b.Append(';');
			for (int i = 0; i < Parts[p].Length; i++)
			{
				D_3DOT d = Parts[p][i];
				if (i > 0) b.Append(',');
				b.Append(Num(d.dX)).Append(' ').Append(Num(d.dY));
				if (Dim == 3) b.Append(' ').Append(Num(d.dZ));
			}
		}
		b.Append('\t').Append(string.Join(" ", Symbol.Select(Num)));
		if (Kind == "text")
			b.Append('\t').Append(Escape(Text));
		foreach (string v in Values)
			b.Append('\t').Append(Escape(v));
		return b.ToString();
	}

	static string Num(double v) { return v.ToString("R", CultureInfo.InvariantCulture); }

	/// <summary>The record's values as a CRecord value buffer holds them: escaped, tab-separated
	/// UTF-8 text, an empty value standing for null.</summary>
	public static string JoinValues(string[] values)
	{
		return string.Join("\t", values.Select(Escape));
	}

	public static string[] SplitValues(string text)
	{
		return text.Length == 0 ? new string[0] : text.Split('\t').Select(Unescape).ToArray();
	}

	static string Escape(string s)
	{
		return (s ?? "").Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
	}

	/// <summary>Writes numbers into a packed struct by a layout; missing numbers are 0.</summary>
	public static void ToStruct(double[] values, byte* dst, string layout)
	{
		string[] items = layout.Split(' ');
		for (int i = 0; i < items.Length; i++)
		{
			double v = i < values.Length ? values[i] : 0;
			byte* p = dst + int.Parse(items[i].Substring(1));
			switch (items[i][0])
			{
				case 's': *(short*)p = (short)v; break;
				case 'i': *(int*)p = (int)(long)v; break;
				case 'f': *(float*)p = (float)v; break;
				default: *(sbyte*)p = (sbyte)v; break;
			}
		}
	}

	public static double[] FromStruct(byte* src, string layout)
	{
		string[] items = layout.Split(' ');
		double[] values = new double[items.Length];
		for (int i = 0; i < items.Length; i++)
		{
			byte* p = src + int.Parse(items[i].Substring(1));
			switch (items[i][0])
			{
				case 's': values[i] = *(short*)p; break;
				case 'i': values[i] = *(int*)p; break;
				case 'f': values[i] = (double)(decimal)*(float*)p; break;
				default: values[i] = *(sbyte*)p; break;
			}
		}
		return values;
	}

	static double[] Numbers(string text)
	{
		string[] t = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		double[] v = new double[t.Length];
		for (int i = 0; i < t.Length; i++)
			v[i] = double.Parse(t[i], NumberStyles.Float, CultureInfo.InvariantCulture);
		return v;
	}

	static string Unescape(string s)
	{
		if (s.IndexOf('\\') < 0)
			return s;
		StringBuilder b = new StringBuilder(s.Length);
		for (int i = 0; i < s.Length; i++)
		{
			char c = s[i];
			if (c == '\\' && i + 1 < s.Length)
			{
				c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			else
				b.Append(c);
		}
		return b.ToString();
	}
}
