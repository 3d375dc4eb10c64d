// Part of the stand-in for the native GIS engine: the functions City.Data's own classes call
// beyond those of the first commit (creating and freeing the native objects they wrap, and the
// class, query, data set and network properties they read).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>A rectangle as the engine passes it: minimum and maximum corner.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct RectEnvelope
{
	public double MinX, MinY, MaxX, MaxY;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct CGDBServer { }

public unsafe partial class Engine
{
	// point runs, field structures and records: real memory
	public static CVarLine* CVarLine_New() { return (CVarLine*)@new((uint)sizeof(CVarLine)); }
	public static void CVarLine_Delete(CVarLine* line) { crm(line->Dots); delete(line); }

	public static CATT_STRU* CATT_STRU_New() { return (CATT_STRU*)@new((uint)sizeof(CATT_STRU)); }
	public static void CATT_STRU_Delete(CATT_STRU* stru) { crm(stru->Heads); delete(stru); }
	public static int CATT_STRU_GetCount(CATT_STRU* stru) { return stru->FieldNum; }

	/// <summary>Appends a copy of head as the structure's last field.</summary>
	public static void CATT_STRU_AddField(CATT_STRU* stru, CFIELD_HEAD* head)
	{
		int n = stru->FieldNum;
		CFIELD_HEAD* heads = (CFIELD_HEAD*)csz((uint)((n + 1) * sizeof(CFIELD_HEAD)));
		for (int i = 0; i < n; i++)
			heads[i] = stru->Heads[i];
		heads[n] = *head;
		heads[n].Order = (short)n;
		crm(stru->Heads);
		stru->Heads = heads;
		stru->FieldNum = (short)(n + 1);
	}

	public static CRecord* CRecord_New() { return (CRecord*)@new((uint)sizeof(CRecord)); }
	public static void CRecord_Delete(CRecord* rcd) { crm(rcd->Buffer); delete(rcd); }
	public static CATT_STRU* CRecord_GetStru(CRecord* rcd) { return rcd->Stru; }

	/// <summary>Lays the record out by stru; its values are cleared.</summary>
	public static void CRecord_SetStru(CRecord* rcd, CATT_STRU* stru)
	{
		crm(rcd->Buffer);
		rcd->Buffer = null;
		rcd->Length = 0;
		rcd->Stru = stru;
	}

	/// <summary>The value at index as its field's type (FieldType number): null for a null (empty)
	/// value or an index outside the fields. Binary values are hexadecimal text.</summary>
	public static object CRecord_GetValue(CRecord* rcd, int index)
	{
		string[] values = GetRecordValues(rcd);
		if (rcd->Stru == null || index < 0 || index >= rcd->Stru->FieldNum || index >= values.Length || values[index].Length == 0)
			return null;
		string v = values[index];
		CultureInfo c = CultureInfo.InvariantCulture;
		switch (rcd->Stru->Heads[index].Type)
		{
			case 1: return byte.Parse(v, c);
			case 2: return v == "1" || string.Equals(v, "true", StringComparison.OrdinalIgnoreCase);
			case 3: return short.Parse(v, c);
			case 4: return int.Parse(v, c);
			case 5: return long.Parse(v, c);
			case 6: return float.Parse(v, NumberStyles.Float, c);
			case 7: return double.Parse(v, NumberStyles.Float, c);
			case 8: return decimal.Parse(v, NumberStyles.Float, c);
			case 9:
			case 11: return DateTime.Parse(v, c);
			case 10: return TimeSpan.Parse(v, c);
			case 12:
			case 13:
			case 15:
			case 16:
			case 17:
			case 18:
			case 19:
			case 20:
				byte[] bytes = new byte[v.Length / 2];
				for (int i = 0; i < bytes.Length; i++)
					bytes[i] = byte.Parse(v.Substring(i * 2, 2), NumberStyles.HexNumber, c);
				return bytes;
			default: return v;
		}
	}

	/// <summary>The values of a record's buffer (EngineRecord.JoinValues text).</summary>
	public static string[] GetRecordValues(CRecord* rcd)
	{
		if (rcd == null || rcd->Buffer == null)
			return new string[0];
		return EngineRecord.SplitValues(Encoding.UTF8.GetString(rcd->Buffer, rcd->Length));
	}

	public static void SetRecordValues(CRecord* rcd, string[] values)
	{
		byte[] b = Encoding.UTF8.GetBytes(EngineRecord.JoinValues(values));
		byte* buffer = (byte*)csz((uint)b.Length);
		Marshal.Copy(b, 0, (IntPtr)buffer, b.Length);
		crm(rcd->Buffer);
		rcd->Buffer = buffer;
		rcd->Length = b.Length;
	}

	// feature classes: a CGarnebexDataCls block leads to the EngineClass it is attached to
	public static CGarnebexDataCls* CGarnebexDataCls_New() { return (CGarnebexDataCls*)Wrap(null, sizeof(CGarnebexDataCls)); }

	public static void CGarnebexDataCls_Delete(CGarnebexDataCls* cls)
	{
		Bind(cls, null, false);
		Unwrap(cls);
	}

	static readonly HashSet<IntPtr> attachMode = new HashSet<IntPtr>();

	/// <summary>Points the accessor at c (null: at nothing); attach marks a class taken over from
	/// an open object space (attach mode). 1 when it leads to a class.</summary>
	static int Bind(CGarnebexDataCls* cls, EngineClass c, bool attach)
	{
		lock (objects)
		{
			EngineClass old = Unwrap<EngineClass>(cls);
			if (old != null) old.Accessors--;
			Rebind(cls, c);
			if (c != null) c.Accessors++;
		}
		lock (attachMode)
		{
			if (attach && c != null) attachMode.Add((IntPtr)cls);
			else attachMode.Remove((IntPtr)cls);
		}
		return c == null ? 0 : 1;
	}

	static EngineClass ClassOf(CGarnebexDataCls* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		if (c == null) throw new InvalidOperationException("no feature class is open");
		return c;
	}

	public static string CGarnebexDataCls_GetName(CGarnebexDataCls* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		return c == null ? null : c.Name;
	}

	public static void CGarnebexDataCls_SetName(CGarnebexDataCls* cls, string name)
	{
		EngineClass c = ClassOf(cls);
		c.Name = name;
		c.Dirty = true;
	}

	public static string CGarnebexDataCls_GetUrl(CGarnebexDataCls* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		return c == null ? null : c.Path;
	}

	public static int CGarnebexDataCls_GetDsId(CGarnebexDataCls* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		return c == null ? 0 : c.DsId;
	}

	public static int CGarnebexDataCls_GetObjectCount(CGarnebexDataCls* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		return c == null ? 0 : c.Records.Count;
	}

	public static string CGarnebexDataCls_GetAlias(CGarnebexDataCls* cls) { return ClassOf(cls).Alias; }

	public static void CGarnebexDataCls_SetAlias(CGarnebexDataCls* cls, string alias)
	{
		EngineClass c = ClassOf(cls);
		c.Alias = alias ?? "";
		c.Dirty = true;
	}

	public static int CGarnebexDataCls_GetId(CGarnebexDataCls* cls) { return ClassOf(cls).Id; }
	/// <summary>A class file lies in no data set.</summary>
	public static string CGarnebexDataCls_GetDsName(CGarnebexDataCls* cls) { ClassOf(cls); return ""; }
	/// <summary>The database of a class is the folder of its file.</summary>
	public static CGDataBase* CGarnebexDataCls_GetGDataBase(CGarnebexDataCls* cls) { return DatabaseOf(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(ClassOf(cls).Path))); }
	/// <summary>1 while another accessor has the class open too.</summary>
	public static int CGarnebexDataCls_GetOccupied(CGarnebexDataCls* cls) { return ClassOf(cls).Accessors > 1 ? 1 : 0; }
	/// <summary>0 the create time, 1 the modify time.</summary>
	public static string CGarnebexDataCls_GetTime(CGarnebexDataCls* cls, int which) { EngineClass c = ClassOf(cls); return which == 0 ? c.Created : c.Modified; }
	public static int CGarnebexDataCls_GetNetId(CGarnebexDataCls* cls) { return ClassOf(cls).NetId; }
	/// <summary>Bit 1 read, bit 2 write: as the class file allows.</summary>
	public static int CGarnebexDataCls_GetPermission(CGarnebexDataCls* cls) { return (new FileInfo(ClassOf(cls).Path).Attributes & FileAttributes.ReadOnly) != 0 ? 1 : 3; }
	public static string CGarnebexDataCls_GetSymbolLibGuid(CGarnebexDataCls* cls) { return ClassOf(cls).SymbolLibGuid; }
	public static void CGarnebexDataCls_SetSymbolLibGuid(CGarnebexDataCls* cls, string guid) { ClassOf(cls).SymbolLibGuid = guid ?? ""; }
	/// <summary>0 the x scale, 1 the y scale.</summary>
	public static double CGarnebexDataCls_GetScale(CGarnebexDataCls* cls, int axis) { EngineClass c = ClassOf(cls); return axis == 0 ? c.ScaleX : c.ScaleY; }

	public static void CGarnebexDataCls_SetScale(CGarnebexDataCls* cls, int axis, double scale)
	{
		EngineClass c = ClassOf(cls);
		if (axis == 0) c.ScaleX = scale;
		else c.ScaleY = scale;
	}

	/// <summary>Opens the class file at url; 0 when it is missing or can't be read.</summary>
	public static int CGarnebexDataCls_OpenUrl(CGarnebexDataCls* cls, string url)
	{
		if (string.IsNullOrEmpty(url) || !File.Exists(url))
			return 0;
		try { return Bind(cls, EngineClass.Get(url), false); }
		catch (FormatException) { return 0; }
	}

	/// <summary>Opens the class name of the database: its file name.cls, of the SpaceType number type.</summary>
	public static int CGarnebexDataCls_OpenName(CGarnebexDataCls* cls, CGDataBase* gdb, int type, string name)
	{
		string path = System.IO.Path.Combine(FolderOf(gdb), name + ".cls");
		if (CGarnebexDataCls_OpenUrl(cls, path) == 0)
			return 0;
		if (ClassOf(cls).SpaceType == type)
			return 1;
		Bind(cls, null, false);
		return 0;
	}

	static void SetValues(EngineClass c, EngineRecord r, CRecord* rcd)
	{
		string[] values = GetRecordValues(rcd);
		r.Values = new string[c.Fields.Count];
		for (int i = 0; i < r.Values.Length; i++)
			r.Values[i] = i < values.Length ? values[i] : "";
	}

	static long Add(CGarnebexDataCls* cls, EngineRecord r, CRecord* rcd, void* symbol, string layout)
	{
		EngineClass c = ClassOf(cls);
		r.Id = c.NextId();
		SetValues(c, r, rcd);
		double[] numbers = symbol == null ? new double[0] : EngineRecord.FromStruct((byte*)symbol, layout);
		r.Symbol = r.Symbol == null ? numbers : numbers.Concat(r.Symbol).ToArray();
		c.Records.Add(r);
		c.Dirty = true;
		return r.Id;
	}

	static EngineRecord NewRecord(string kind, D_3DOT[] dots, int dim)
	{
		EngineRecord r = new EngineRecord { Kind = kind, Dim = dim };
		r.Parts.Add(dots);
		return r;
	}

	static EngineRecord NewRecord(string kind, CPoints* points)
	{
		D_3DOT[] dots = new D_3DOT[points->Count];
		bool z = false;
		for (int i = 0; i < dots.Length; i++)
		{
			dots[i] = points->Dots[i];
			z |= dots[i].dZ != 0;
		}
		return NewRecord(kind, dots, z ? 3 : 2);
	}

	public static long CGarnebexDataCls_AddPolygon(CGarnebexDataCls* cls, CPolygon* polygon, CRecord* rcd, PATTERN_INFOstruct* info)
	{
		EngineRecord r = new EngineRecord { Kind = "polygon" };
		for (int g = 0, at = 0; g < polygon->GroupNum; at += polygon->Groups[g++])
		{
			D_3DOT[] dots = new D_3DOT[polygon->Groups[g]];
			for (int i = 0; i < dots.Length; i++)
			{
				dots[i].dX = polygon->Dots[at + i].dX;
				dots[i].dY = polygon->Dots[at + i].dY;
			}
			r.Parts.Add(dots);
		}
		return Add(cls, r, rcd, info, EngineRecord.PatternLayout);
	}

	public static long CGarnebexDataCls_AddAnnotation(CGarnebexDataCls* cls, CGeomBase* position, CRecord* rcd, CAnnDat* ann, long linkedId)
	{
		EngineRecord r = NewRecord("text", (CPoints*)position);
		r.Text = ann == null ? "" : MarshalString(ann->Text) ?? "";
		r.Symbol = new double[] { linkedId };
		return Add(cls, r, rcd, ann == null ? null : CAnnDat_GetInfo(ann), EngineRecord.AnnLayout);
	}

	/// <summary>The record's shape (CPoints for point and annotation classes, a CAnyLine for line
	/// classes, a CPolygon for polygon classes) and, in info, its symbol struct or CAnnDat; the
	/// engine keeps both. Null when there is no such record.</summary>
	public static CGeomBase* CGarnebexDataCls_GetGeometry(CGarnebexDataCls* cls, long oid, void** info)
	{
		EngineClass c = ClassOf(cls);
		EngineRecord r = c.Find(oid);
		if (info != null) *info = null;
		if (r == null)
			return null;
		lock (r)
		{
			if (r.Geometry == null)
				BuildNative(c, r);
		}
		if (info != null) *info = r.Info;
		return (CGeomBase*)r.Geometry;
	}

	static void BuildNative(EngineClass c, EngineRecord r)
	{
		List<D_3DOT> all = r.Parts.SelectMany(p => p).ToList();
		if (c.SpaceType == 5 || c.GeomType == 1)
		{
			CPoints* points = (CPoints*)@new((uint)sizeof(CPoints));
			foreach (D_3DOT d in all)
			{
				D_3DOT dot = d;
				czb(points, &dot);
			}
			r.Geometry = points;
		}
		else if (c.GeomType == 3)
		{
			CPolygon* polygon = (CPolygon*)@new((uint)sizeof(CPolygon));
			D_DOT[] dots = all.Select(d => new D_DOT { dX = d.dX, dY = d.dY }).ToArray();
			int[] groups = r.Parts.Select(p => p.Length).ToArray();
			fixed (D_DOT* pd = dots)
			fixed (int* pg = groups)
				czg(polygon, pd, pg, groups.Length);
			r.Geometry = polygon;
		}
		else
		{
			CAnyLine* line = (CAnyLine*)@new((uint)sizeof(CAnyLine));
			double[] xyz = all.SelectMany(d => r.Dim == 3 ? new[] { d.dX, d.dY, d.dZ } : new[] { d.dX, d.dY }).ToArray();
			fixed (double* pd = xyz)
				cwz(&line->Line, pd, all.Count, r.Dim, 0);
			r.Geometry = line;
		}
		if (c.SpaceType == 5)
		{
			CAnnDat* ann = (CAnnDat*)@new((uint)sizeof(CAnnDat));
			byte[] text = Encoding.UTF8.GetBytes((r.Text ?? "") + "\0");
			fixed (byte* t = text)
				CAnnDat_SetText(ann, (sbyte*)t);
			EngineRecord.ToStruct(r.Symbol, (byte*)CAnnDat_GetInfo(ann), EngineRecord.AnnLayout);
			r.Info = ann;
		}
		else
		{
			int size = c.GeomType == 1 ? sizeof(PNTSYMBOL_INFOstruct) : c.GeomType == 3 ? sizeof(PATTERN_INFOstruct) : sizeof(LINSTYLE_INFOstruct);
			r.Info = @new((uint)size);
			EngineRecord.ToStruct(r.Symbol, (byte*)r.Info, c.SymbolLayout);
		}
	}

	/// <summary>An annotation's linked feature id: the 17th symbol number; 0 for none.</summary>
	public static long CGarnebexDataCls_GetLinkedId(CGarnebexDataCls* cls, long oid)
	{
		EngineRecord r = ClassOf(cls).Find(oid);
		return r == null || r.Symbol.Length < 17 ? 0 : (long)r.Symbol[16];
	}

	// databases: a database is a folder of class files (name.cls) on this machine
	sealed class Database { public string Folder; }
	static readonly Dictionary<string, IntPtr> databases = new Dictionary<string, IntPtr>();

	/// <summary>The database block of a folder, one block a folder.</summary>
	public static CGDataBase* DatabaseOf(string folder)
	{
		lock (databases)
		{
			IntPtr p;
			if (!databases.TryGetValue(folder, out p))
				databases[folder] = p = (IntPtr)Wrap(new Database { Folder = folder }, sizeof(CGDataBase));
			return (CGDataBase*)p;
		}
	}

	public static string FolderOf(CGDataBase* gdb) { return Unwrap<Database>(gdb).Folder; }

	static readonly CGDBServer* localServer = (CGDBServer*)Wrap("local", sizeof(CGDBServer));
	/// <summary>Every database lies on this machine's file system.</summary>
	public static CGDBServer* CGDataBase_GetServer(CGDataBase* gdb) { return gdb == null ? null : localServer; }
	/// <summary>ConnectType.Local.</summary>
	public static int CGDBServer_GetType(CGDBServer* server) { return 0; }

	// query conditions: a where clause, a box and a spatial relation
	sealed class Query
	{
		public string Where;
		public RectEnvelope? Rect;
		public int Rel;
	}

	public static CGarnebexQueryCondition* CGarnebexQueryCondition_New() { return (CGarnebexQueryCondition*)Wrap(new Query(), sizeof(CGarnebexQueryCondition)); }
	public static void CGarnebexQueryCondition_Delete(CGarnebexQueryCondition* cond) { Unwrap(cond); }
	public static string CGarnebexQueryCondition_GetWhere(CGarnebexQueryCondition* cond) { return Unwrap<Query>(cond).Where; }
	public static void CGarnebexQueryCondition_SetWhere(CGarnebexQueryCondition* cond, string where) { Unwrap<Query>(cond).Where = where; }
	public static int CGarnebexQueryCondition_GetRel(CGarnebexQueryCondition* cond) { return Unwrap<Query>(cond).Rel; }
	public static void CGarnebexQueryCondition_SetRel(CGarnebexQueryCondition* cond, int rel) { Unwrap<Query>(cond).Rel = rel; }
	public static void CGarnebexQueryCondition_SetRect(CGarnebexQueryCondition* cond, RectEnvelope* rect) { Unwrap<Query>(cond).Rect = rect == null ? (RectEnvelope?)null : *rect; }

	// data sets: the ids a query selected, and a cursor over them
	sealed class DataSet
	{
		public EngineClass Class;
		public List<long> Ids = new List<long>();
		public int Pos = -1;
	}

	static DataSet SetOf(CGarnebexDataSet* ds) { return Unwrap<DataSet>(ds); }

	public static CGarnebexDataSet* CGarnebexDataSet_New() { return (CGarnebexDataSet*)Wrap(new DataSet(), sizeof(CGarnebexDataSet)); }
	public static void CGarnebexDataSet_Delete(CGarnebexDataSet* ds) { Unwrap(ds); }

	/// <summary>Selects the ids of the class's records that pass cond (null: all), in record order.</summary>
	public static void CGarnebexDataSet_Select(CGarnebexDataSet* ds, CGarnebexDataCls* cls, CGarnebexQueryCondition* cond)
	{
		DataSet set = SetOf(ds);
		EngineClass c = ClassOf(cls);
		Query q = cond == null ? null : Unwrap<Query>(cond);
		set.Class = c;
		set.Ids = c.Records.Where(r => q == null || (Meets(r, q) && Matches(c, r, q.Where))).Select(r => r.Id).ToList();
		set.Pos = -1;
	}

	/// <summary>Whether the record's box stands to the query's box as its relation asks: 0 Contains,
	/// the box holds the record's box; 1 Crosses, it meets the box and reaches out of it; 2 Without,
	/// it does not meet the box; any other, it meets the box.</summary>
	static bool Meets(EngineRecord r, Query q)
	{
		if (q.Rect == null)
			return true;
		RectEnvelope b = q.Rect.Value;
		IEnumerable<D_3DOT> dots = r.Parts.SelectMany(p => p);
		if (!dots.Any())
			return q.Rel == 2;
		double minX = dots.Min(d => d.dX), maxX = dots.Max(d => d.dX), minY = dots.Min(d => d.dY), maxY = dots.Max(d => d.dY);
		bool meets = minX <= b.MaxX && maxX >= b.MinX && minY <= b.MaxY && maxY >= b.MinY;
		bool inside = minX >= b.MinX && maxX <= b.MaxX && minY >= b.MinY && maxY <= b.MaxY;
		switch (q.Rel)
		{
			case 0: return inside;
			case 1: return meets && !inside;
			case 2: return !meets;
			default: return meets;
		}
	}

	/// <summary>A where clause of terms `field = value` joined by `and`; a value is a number or
	/// text in single quotes (a quote doubled inside). Empty: every record.</summary>
	static bool Matches(EngineClass c, EngineRecord r, string where)
	{
		if (string.IsNullOrWhiteSpace(where))
			return true;
		foreach (string term in Regex.Split(where.Trim(), @"\s+and\s+", RegexOptions.IgnoreCase))
		{
			int eq = term.IndexOf('=');
			string name = eq < 0 ? term.Trim() : term.Substring(0, eq).Trim();
			string value = eq < 0 ? null : term.Substring(eq + 1).Trim();
			if (value != null && value.Length > 1 && value[0] == '\'' && value[value.Length - 1] == '\'')
				value = value.Substring(1, value.Length - 2).Replace("''", "'");
			int i = c.Fields.FindIndex(h => string.Equals(MarshalString(h.Name), name, StringComparison.OrdinalIgnoreCase));
			string v = i < 0 || i >= r.Values.Length ? null : r.Values[i];
			double x, y;
			bool numbers = double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out x)
				&& double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out y) && x == y;
			if (v == null || (v != value && !numbers))
				return false;
		}
		return true;
	}

	/// <summary>The id at the cursor; 0 before the first or past the last.</summary>
	public static long CGarnebexDataSet_GetCurrent(CGarnebexDataSet* ds)
	{
		DataSet set = SetOf(ds);
		return set.Pos >= 0 && set.Pos < set.Ids.Count ? set.Ids[set.Pos] : 0;
	}

	public static int CGarnebexDataSet_MoveFirst(CGarnebexDataSet* ds)
	{
		DataSet set = SetOf(ds);
		set.Pos = 0;
		return set.Ids.Count > 0 ? 1 : 0;
	}

	public static int CGarnebexDataSet_MoveNext(CGarnebexDataSet* ds)
	{
		DataSet set = SetOf(ds);
		set.Pos++;
		return set.Pos < set.Ids.Count ? 1 : 0;
	}

	public static long CGarnebexDataSet_GetCount(CGarnebexDataSet* ds) { return SetOf(ds).Ids.Count; }
	public static long CGarnebexDataSet_GetId(CGarnebexDataSet* ds, int index) { return SetOf(ds).Ids[index]; }

	// CGarnebexDataSet's own members (Types.cs)
	public static CObjectSpace* DataSet_GetModel(CGarnebexDataSet* ds) { EngineClass c = SetOf(ds).Class; return c == null ? null : c.Space; }

	/// <summary>Adds the other set's ids this set lacks (the union).</summary>
	public static void DataSet_Combine(CGarnebexDataSet* ds, CGarnebexDataSet* other)
	{
		DataSet set = SetOf(ds);
		set.Ids = set.Ids.Union(SetOf(other).Ids).ToList();
	}

	/// <summary>Keeps the ids the other set holds too (the intersection).</summary>
	public static void DataSet_Intersection(CGarnebexDataSet* ds, CGarnebexDataSet* other)
	{
		DataSet set = SetOf(ds);
		set.Ids = set.Ids.Intersect(SetOf(other).Ids).ToList();
	}

	public static void DataSet_Assign(CGarnebexDataSet* target, CGarnebexDataSet* source)
	{
		DataSet t = SetOf(target), s = SetOf(source);
		t.Class = s.Class;
		t.Ids = new List<long>(s.Ids);
		t.Pos = -1;
	}

	// geometric networks: a CGeomNetCls block leads to its EngineNetwork
	static EngineNetwork NetOf(CGeomNetCls* net) { return Unwrap<EngineNetwork>(net); }

	public static CGeomNetCls* CGeomNetCls_New() { return (CGeomNetCls*)Wrap(new EngineNetwork(), sizeof(CGeomNetCls)); }
	public static void CGeomNetCls_Delete(CGeomNetCls* net) { Unwrap(net); }
	/// <summary>Names a class to join the network when it is created.</summary>
	public static void CGeomNetCls_AddClass(CGeomNetCls* net, CObjectSpace* cls) { NetOf(net).Members.Add(Unwrap<EngineClass>(cls).Id); }
	/// <summary>Creates the network in the database folder (the data set id is not kept); 0 when
	/// the database has a network of that name.</summary>
	public static int CGeomNetCls_Create(CGeomNetCls* net, CGDataBase* gdb, string name, int dsId, double tolerance) { return NetOf(net).Create(FolderOf(gdb), name, tolerance); }
	public static string CGeomNetCls_GetName(CGeomNetCls* net) { return NetOf(net).Name; }
	public static int CGeomNetCls_GetClassCount(CGeomNetCls* net) { return NetOf(net).Members.Count; }

	/// <summary>The member class at index; null when there is none.</summary>
	public static CObjectSpace* CGeomNetCls_GetClass(CGeomNetCls* net, int index)
	{
		EngineClass c = NetOf(net).Member(index);
		return c == null ? null : c.Space;
	}
}
