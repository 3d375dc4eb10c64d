// Part of the stand-in for the native GIS engine: the functions City.Data's class sets (TempData,
// TopographicMap, PipeTemplate, PipeNet), its metadata manager (MetaDataMng) and the preset values
// of a field (FieldPresetValueCollection) call beyond those of the first commit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

public unsafe partial class Engine
{
	// the preset values (combo items) of a field head: the head's spare int at +48 keys a copy of
	// its items kept here (0: none). Each write takes a new key, so copies of a head made before
	// (ctk, cyo, dbp) keep the items they had; the key is only good within this process.
	const int ComboKeyOffset = 48;
	static readonly Dictionary<int, tagComboFieldItem[]> comboItems = new Dictionary<int, tagComboFieldItem[]>();
	static int lastComboKey;

	/// <summary>Replaces the preset values of the head by count items copied from items.</summary>
	public static void CFIELD_HEAD_SetComboItems(CFIELD_HEAD* head, tagComboFieldItem* items, int count)
	{
		if (head == null)
			return;
		int* key = (int*)((byte*)head + ComboKeyOffset);
		if (count <= 0 || items == null)
		{
			*key = 0;
			return;
		}
		tagComboFieldItem[] copy = new tagComboFieldItem[count];
		for (int i = 0; i < count; i++)
			copy[i] = items[i];
		lock (comboItems)
		{
			comboItems[++lastComboKey] = copy;
			*key = lastComboKey;
		}
	}

	static tagComboFieldItem[] ComboItemsOf(CFIELD_HEAD* head)
	{
		tagComboFieldItem[] items;
		int key = *(int*)((byte*)head + ComboKeyOffset);
		lock (comboItems)
			return key != 0 && comboItems.TryGetValue(key, out items) ? items : new tagComboFieldItem[0];
	}

	/// <summary>A copy of the head's preset values the caller frees with crm (null when it has
	/// none); count receives their number.</summary>
	public static tagComboFieldItem* CFIELD_HEAD_GetComboItems(CFIELD_HEAD* head, int* count)
	{
		tagComboFieldItem[] items = ComboItemsOf(head);
		*count = items.Length;
		if (items.Length == 0)
			return null;
		tagComboFieldItem* copy = (tagComboFieldItem*)csz((uint)(items.Length * sizeof(tagComboFieldItem)));
		for (int i = 0; i < items.Length; i++)
			copy[i] = items[i];
		return copy;
	}

	// a preset value in a class file (README): "<value>\t<title>", escaped as record values; the
	// value is the item's text for string and date fields, its Int64 for Int64 fields, else its number
	static bool ComboText(int type) { return type == 0 || type >= 9; }

	/// <summary>The head's preset values as class file text, one item each.</summary>
	public static List<string> ComboItemLines(CFIELD_HEAD* head)
	{
		List<string> lines = new List<string>();
		tagComboFieldItem[] items = ComboItemsOf(head);
		fixed (tagComboFieldItem* first = items)
			for (tagComboFieldItem* p = first; p < first + items.Length; p++)
			{
				string value = head->Type == 5 ? p->Int64.ToString(CultureInfo.InvariantCulture)
					: ComboText(head->Type) ? MarshalString(p->Text) : p->Number.ToString("R", CultureInfo.InvariantCulture);
				lines.Add(EngineRecord.JoinValues(new[] { value, MarshalString(p->Title) }));
			}
		return lines;
	}

	/// <summary>Appends the preset value a line of class file text gives to the head's.</summary>
	public static void AddComboItem(CFIELD_HEAD* head, string line)
	{
		string[] cols = EngineRecord.SplitValues(line);
		tagComboFieldItem[] old = ComboItemsOf(head);
		tagComboFieldItem* items = (tagComboFieldItem*)@new((uint)((old.Length + 1) * sizeof(tagComboFieldItem)));
		for (int i = 0; i < old.Length; i++)
			items[i] = old[i];
		tagComboFieldItem* item = items + old.Length;
		UnmarshalAndCopyString(item->Title, cols.Length > 1 ? cols[1] : "", 512);
		if (head->Type == 5)
			item->Int64 = long.Parse(cols[0], CultureInfo.InvariantCulture);
		else if (ComboText(head->Type))
			UnmarshalAndCopyString(item->Text, cols[0], 512);
		else
			item->Number = double.Parse(cols[0], NumberStyles.Float, CultureInfo.InvariantCulture);
		CFIELD_HEAD_SetComboItems(head, items, old.Length + 1);
		crm(items);
	}

	// class sets: the classes of a database or data set URL
	/// <summary>The CObjectSpace of each class at url (a database or a data set, FolderOfUrl), in
	/// the order of their file names, in a csz-allocated array the caller frees with crm; count
	/// receives their number. Null when url names no database or data set.</summary>
	public static CObjectSpace** CGDataBase_GetClassList(string url, int* count)
	{
		string folder = FolderOfUrl(url);
		*count = 0;
		if (!Directory.Exists(folder))
			return null;
		string[] files = Directory.GetFiles(folder, "*.cls").OrderBy(f => f, StringComparer.Ordinal).ToArray();
		CObjectSpace** list = (CObjectSpace**)csz((uint)(files.Length * sizeof(CObjectSpace*)));
		for (int i = 0; i < files.Length; i++)
			list[i] = EngineClass.Get(files[i]).Space;
		*count = files.Length;
		return list;
	}

	/// <summary>The names of the data sets of the database at url, in order; none when url names no
	/// database.</summary>
	public static string[] CGDataBase_GetDataSetNames(string url)
	{
		string folder = FolderOfUrl(url);
		return Directory.Exists(folder) ? Directory.GetDirectories(folder).Select(System.IO.Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray() : new string[0];
	}

	/// <summary>The folder a database or data set URL names: a folder path as it is; a URL
	/// GDBP://server/db[/ds/set] the folder db (and its subfolder set) in the local server's
	/// folder, given by the GISENGINE_LOCAL environment variable.</summary>
	static string FolderOfUrl(string url)
	{
		const string scheme = "GDBP://";
		if (!url.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
			return url;
		string rest = url.Substring(scheme.Length);
		string root = Environment.GetEnvironmentVariable("GISENGINE_LOCAL")
			?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GisEngine");
		return System.IO.Path.Combine(root, rest.Substring(rest.IndexOf('/') + 1).Replace("/ds/", "/"));
	}

	/// <summary>Creates a class of the given SpaceType and ClassGeomType numbers, laid out by stru,
	/// in the data set at dsUrl; its CObjectSpace, or null when it can't be made.</summary>
	public static CObjectSpace* CGDataBase_CreateClass(string dsUrl, string name, int type, int geomType, CATT_STRU* stru)
	{
		dsUrl = FolderOfUrl(dsUrl);
		string path = System.IO.Path.Combine(dsUrl, name + ".cls");
		if (!Directory.Exists(dsUrl) || File.Exists(path))
			return null;
		EngineClass c = new EngineClass { Name = name, Path = path, SpaceType = type, GeomType = geomType };
		c.Id = Directory.GetFiles(dsUrl, "*.cls").Select(EngineClass.IdOf).DefaultIfEmpty(0).Max() + 1;
		for (int i = 0; stru != null && i < stru->FieldNum; i++)
			c.Fields.Add(stru->Heads[i]);
		c.Save();
		return EngineClass.Get(path).Space;
	}

	// class metadata: category and data type, and the field codes (automatic values) of a class;
	// a CSFeatureCls is a class's CObjectSpace block
	public static string CSFeatureCls_GetCategory(CSFeatureCls* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		return c == null ? null : c.Category;
	}

	public static string CSFeatureCls_GetDataType(CSFeatureCls* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		return c == null ? null : c.DataType;
	}

	/// <summary>Files the class under category and type; 0 for a block that is no class.</summary>
	public static int CSFeatureCls_SetDataType(CSFeatureCls* cls, string category, string type)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		if (c == null)
			return 0;
		c.Category = category ?? "";
		c.DataType = type ?? "";
		c.Dirty = true;
		return 1;
	}

	public static int CSFeatureCls_GetFieldCodeNum(CSFeatureCls* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		return c == null ? 0 : c.FieldCodes.Count;
	}

	/// <summary>The field name of the class's index-th field code; code receives its stored
	/// expression or device name, type its City.Data.FieldCodeType number, unique and auto 1 or 0.</summary>
	public static string CSFeatureCls_GetFieldCode(CSFeatureCls* cls, int index, out string code, out int type, out int unique, out int auto)
	{
		EngineClass.FieldCode f = Unwrap<EngineClass>(cls).FieldCodes[index];
		code = f.Code;
		type = f.Type;
		unique = f.Unique;
		auto = f.Auto;
		return f.Field;
	}
}
