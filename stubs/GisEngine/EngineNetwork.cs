// Part of the stand-in for the native GIS engine: its managed model of a geometric network (the
// native CGeomNetCls), kept as a plain UTF-8 text file beside its database's class files (format
// in stubs/GisEngine/README.md).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

public sealed class EngineNetwork
{
	public string Folder, Name;
	public int Id;
	public double Tolerance;
	/// <summary>The ids of the member classes, in the order they joined.</summary>
	public readonly List<int> Members = new List<int>();
	public bool Opened;

	string FilePath { get { return System.IO.Path.Combine(Folder, Name + ".net"); } }

	/// <summary>The network files of a database folder.</summary>
	static string[] Files(string folder) { return Directory.GetFiles(folder, "*.net"); }

	/// <summary>Writes the network into its database folder as a new network: 0 when one of that
	/// name is there already.</summary>
	public int Create(string folder, string name, double tolerance)
	{
		if (File.Exists(System.IO.Path.Combine(folder, name + ".net")))
			return 0;
		Folder = folder;
		Name = name;
		Tolerance = tolerance;
		Id = Files(folder).Select(p => Load(p).Id).DefaultIfEmpty(0).Max() + 1;
		Save();
		Opened = true;
		foreach (int id in Members)
			SetNetId(id, Id);
		return 1;
	}

	/// <summary>Reads the network of the given id from the database folder; 0 when there is none.</summary>
	public int Open(string folder, int id)
	{
		EngineNetwork n = Files(folder).Select(Load).FirstOrDefault(x => x.Id == id);
		if (n == null)
			return 0;
		Folder = folder;
		Name = n.Name;
		Id = n.Id;
		Tolerance = n.Tolerance;
		Members.Clear();
		Members.AddRange(n.Members);
		Opened = true;
		return 1;
	}

	/// <summary>Adds the database's class of that id: 0 when the network isn't open, has it
	/// already or the database has no such class.</summary>
	public int Add(int clsId)
	{
		if (!Opened || Members.Contains(clsId) || ClassPath(clsId) == null)
			return 0;
		Members.Add(clsId);
		Save();
		SetNetId(clsId, Id);
		return 1;
	}

	public int Remove(int clsId)
	{
		if (!Opened || !Members.Remove(clsId))
			return 0;
		Save();
		SetNetId(clsId, 0);
		return 1;
	}

	/// <summary>The member class at index; null when there is none.</summary>
	public EngineClass Member(int index)
	{
		if (index < 0 || index >= Members.Count)
			return null;
		string path = ClassPath(Members[index]);
		if (path == null)
			return null;
		EngineClass c = EngineClass.Get(path);
		c.NetId = Id;
		return c;
	}

	string ClassPath(int clsId)
	{
		return Directory.GetFiles(Folder, "*.cls").FirstOrDefault(p => EngineClass.IdOf(p) == clsId);
	}

	void SetNetId(int clsId, int netId)
	{
		string path = ClassPath(clsId);
		if (path != null)
			EngineClass.Get(path).NetId = netId;
	}

	void Save()
	{
		StringBuilder b = new StringBuilder();
		b.Append("network ").Append(Name).Append('\n');
		b.Append("id ").Append(Id).Append('\n');
		b.Append("tolerance ").Append(Tolerance.ToString("R", CultureInfo.InvariantCulture)).Append('\n');
		foreach (int id in Members)
			b.Append("class ").Append(id).Append('\n');
		File.WriteAllText(FilePath, b.ToString(), new UTF8Encoding(false));
	}

	static EngineNetwork Load(string path)
	{
		EngineNetwork n = new EngineNetwork();
		foreach (string raw in File.ReadAllLines(path, new UTF8Encoding(false)))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			string word = line.Split(' ')[0];
			string rest = line.Substring(word.Length).Trim();
			if (word == "network") n.Name = rest;
			else if (word == "id") n.Id = int.Parse(rest, CultureInfo.InvariantCulture);
			else if (word == "tolerance") n.Tolerance = double.Parse(rest, NumberStyles.Float, CultureInfo.InvariantCulture);
			else if (word == "class") n.Members.Add(int.Parse(rest, CultureInfo.InvariantCulture));
		}
		return n;
	}
}
