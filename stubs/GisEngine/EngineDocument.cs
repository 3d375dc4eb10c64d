// Part of the stand-in for the native GIS engine: its managed model of documents, maps and layers
// (City.Common's GisDocument, Map, GroupLayer and MapLayer wrap them), read from plain text map
// documents (format in stubs/GisEngine/README.md). A document holds maps; a map
// is a group layer; a group holds a list of group and class layers; a class layer points at a
// feature class (EngineClass) by its url. Each object is counted the COM way: the creator, each
// wrapper and each group holding it own one reference, and the last release frees its block.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>A counted engine object and the native block that leads back to it.</summary>
public unsafe class EngineObject
{
	public int Refs = 1;
	public void* Block;
	IntPtr text;

	public EngineObject(int size = 16) { Block = Engine.Wrap(this, size); }

	/// <summary>Native text owned by the object, valid until its next call or its release.</summary>
	public char* Text(string s)
	{
		if (text != IntPtr.Zero) Marshal.FreeHGlobal(text);
		text = Marshal.StringToHGlobalUni(s ?? "");
		return (char*)text;
	}

	public void AddRef() { Refs++; }

	public void Release()
	{
		if (--Refs > 0) return;
		Free();
		if (text != IntPtr.Zero) Marshal.FreeHGlobal(text);
		text = IntPtr.Zero;
		Engine.Unwrap(Block);
		Block = null;
	}

	protected virtual void Free() { }

	public static T Of<T>(void* p) where T : EngineObject
	{
		T o = Engine.Unwrap<T>(p);
		if (o == null) throw new ArgumentException("not an engine " + typeof(T).Name + " handle");
		return o;
	}
}

/// <summary>A class layer: its name, source url, state bits (1 visible, 2 and 4 editable, 8
/// active), display scales and label settings.</summary>
public unsafe class EngineLayer : EngineObject
{
	public string Name = "";
	public string Url = "";
	public uint State = 1;
	public double MinScale, MaxScale, SymbolScale;
	public bool DynamicLabel;
	public EngineLabelInfo Labels;
	EngineClass cls;
	bool clsTried;

	/// <summary>A MapLayerType number.</summary>
	public virtual int Type { get { EngineClass c = Class; return c == null ? 0 : c.SpaceType; } }

	/// <summary>The class the url names, loaded once; null when it can't be read.</summary>
	public EngineClass Class
	{
		get
		{
			if (!clsTried && Url.Length > 0)
			{
				clsTried = true;
				try { cls = File.Exists(Url) ? Engine.Unwrap<EngineClass>(Engine.OpenClass(Url)) : null; }
				catch (FormatException) { cls = null; }
			}
			return cls;
		}
	}

	public void SetUrl(string url)
	{
		Url = url ?? "";
		cls = null;
		clsTried = false;
		if (Name.Length == 0) Name = Path.GetFileNameWithoutExtension(Url);
	}

	protected override void Free()
	{
		if (Labels != null) Labels.Release();
		Labels = null;
	}
}

public unsafe class EngineGroupLayer : EngineLayer
{
	public readonly List<EngineLayer> Children = new List<EngineLayer>();

	public override int Type { get { return 2; } }

	public void Add(EngineLayer layer) { layer.AddRef(); Children.Add(layer); }

	public void RemoveAll()
	{
		foreach (EngineLayer layer in Children) layer.Release();
		Children.Clear();
	}

	/// <summary>The class layers at any depth, depth first.</summary>
	public IEnumerable<EngineLayer> Leaves()
	{
		foreach (EngineLayer layer in Children)
		{
			EngineGroupLayer group = layer as EngineGroupLayer;
			if (group == null) yield return layer;
			else foreach (EngineLayer leaf in group.Leaves()) yield return leaf;
		}
	}

	protected override void Free() { RemoveAll(); base.Free(); }
}

public unsafe class EngineMap : EngineGroupLayer
{
	/// <summary>The extent its document gives (minX minY maxX maxY), or null.</summary>
	public double[] Extent;

	public override int Type { get { return 1; } }
}

/// <summary>A document: its file and its maps, one of them current. A new document has one empty
/// map.</summary>
public unsafe class EngineDocument : EngineObject
{
	public string FileName = "";
	public readonly List<EngineMap> Maps = new List<EngineMap>();
	public int Current;

	public EngineDocument() { Maps.Add(new EngineMap { Name = "Map" }); }

	public void Clear()
	{
		foreach (EngineMap map in Maps) map.Release();
		Maps.Clear();
		Current = 0;
		FileName = "";
	}

	protected override void Free() { Clear(); }

	/// <summary>Reads a map document file (format in stubs/GisEngine/README.md, "Map documents") in
	/// place of the document's maps: its one map becomes the current map.</summary>
	public void Open(string path)
	{
		string dir = Path.GetDirectoryName(path);
		EngineMap map = new EngineMap { Name = Path.GetFileNameWithoutExtension(path) };
		Stack<EngineGroupLayer> groups = new Stack<EngineGroupLayer>();
		groups.Push(map);
		int lineNo = 0;
		try
		{
			foreach (string raw in File.ReadAllLines(path, new UTF8Encoding(false)))
			{
				lineNo++;
				string line = raw.TrimStart();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				string[] t = line.Split('\t');
				if (t[0] == "map")
				{
					map.Name = t[1];
					map.Extent = t.Length > 2 ? Array.ConvertAll(t[2].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), Number) : null;
					if (map.Extent != null && map.Extent.Length != 4)
						throw new FormatException("an extent is 4 numbers");
				}
				else if (t[0] == "group")
				{
					EngineGroupLayer group = new EngineGroupLayer { Name = t[1] };
					groups.Peek().Add(group);
					group.Release();
					groups.Push(group);
				}
				else if (t[0] == "end")
				{
					if (groups.Count == 1)
						throw new FormatException("end without group");
					groups.Pop();
				}
				else if (t[0] == "layer")
				{
					EngineLayer layer = new EngineLayer { Name = t[1] };
					layer.SetUrl(Path.GetFullPath(Path.Combine(dir, t[2])));
					layer.State = (uint)Column(t, 3, 1) & 15u;
					layer.MinScale = Column(t, 4, 0);
					layer.MaxScale = Column(t, 5, 0);
					layer.SymbolScale = Column(t, 6, 0);
					if (t.Length > 7 && t[7].Length > 0)
					{
						layer.DynamicLabel = true;
						layer.Labels = new EngineLabelInfo();
						char* label = layer.Labels.Text->mSzLabel;
						int n = Math.Min(t[7].Length, 255);
						for (int i = 0; i < n; i++) label[i] = t[7][i];
						label[n] = '\0';
					}
					groups.Peek().Add(layer);
					layer.Release();
				}
				else
					throw new FormatException("unknown item " + t[0]);
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
		{
			map.Release();
			throw new FormatException(string.Format("{0}({1}): {2}", path, lineNo, e.Message), e);
		}
		Clear();
		FileName = path;
		Maps.Add(map);
	}

	static double Number(string s) { return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }

	/// <summary>The number in column i; def when the column is missing or empty.</summary>
	static double Column(string[] t, int i, double def) { return i < t.Length && t[i].Length > 0 ? Number(t[i]) : def; }
}

/// <summary>A layer's label settings: the text, region, line and point records, one after the
/// other in the object's own block.</summary>
public unsafe class EngineLabelInfo : EngineObject
{
	public EngineLabelInfo() : base(sizeof(LABEL_STR_INFO) + sizeof(REG_LABEL_INFO) + sizeof(LIN_LABEL_INFO) + sizeof(PNT_LABEL_INFO)) { }

	public LABEL_STR_INFO* Text { get { return (LABEL_STR_INFO*)Block; } }
	public REG_LABEL_INFO* Reg { get { return (REG_LABEL_INFO*)((byte*)Text + sizeof(LABEL_STR_INFO)); } }
	public LIN_LABEL_INFO* Lin { get { return (LIN_LABEL_INFO*)((byte*)Reg + sizeof(REG_LABEL_INFO)); } }
	public PNT_LABEL_INFO* Pnt { get { return (PNT_LABEL_INFO*)((byte*)Lin + sizeof(LIN_LABEL_INFO)); } }
}

/// <summary>A project (CGarnebexProject): whether it is open and changed, and the layers it
/// follows.</summary>
public unsafe class EngineProject : EngineObject
{
	public bool Opened, Dirty;
	public string FileName;
	public readonly List<IntPtr> Items = new List<IntPtr>();
}

/// <summary>The state a native window or dialog keeps; nothing is shown.</summary>
public unsafe class EngineWindow : EngineObject
{
	public int X, Y, Width, Height;
	/// <summary>Its text: an embedded view's ProgID, the progress dialog's caption and comment.</summary>
	public string Title;
	public readonly Dictionary<string, int> Flags = new Dictionary<string, int>();
	/// <summary>A window it owns (a view's map control).</summary>
	public EngineWindow Child;
	public int Flag(string name) { int v; return Flags.TryGetValue(name, out v) ? v : 0; }

	protected override void Free() { if (Child != null) Child.Release(); Child = null; }
}

/// <summary>A grid control: rows of cells, each cell a check state.</summary>
public unsafe class EngineGrid : EngineWindow
{
	public readonly List<List<int>> Rows = new List<List<int>>();
	public readonly Dictionary<long, IntPtr> Parts = new Dictionary<long, IntPtr>();
	public byte[] Info;
	public int InfoKind;

	protected override void Free()
	{
		foreach (IntPtr p in Parts.Values) Engine.Unwrap<EngineObject>((void*)p).Release();
		Parts.Clear();
		base.Free();
	}
}
