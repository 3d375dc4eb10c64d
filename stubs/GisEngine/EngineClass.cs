// Part of the stand-in for the native GIS engine: its managed model of a feature class, read from
// the stand-in's plain UTF-8 text class file (format in stubs/GisEngine/README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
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
	public readonly List<CFIELD_HEAD> Fields = new List<CFIELD_HEAD>();
	public readonly List<EngineRecord> Records = new List<EngineRecord>();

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
				if (line.StartsWith("class ") || line.StartsWith("field "))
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
public sealed class EngineRecord
{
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
		return r;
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
