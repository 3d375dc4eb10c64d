/*
 * Writes a small map document into a temp folder and opens it with GisDocument. The tests check
 * the layer tree, the settings read from each layer line, and that a state change on a nested
 * layer reaches the map's StateChanged event.
 */
using System;
using System.IO;
using System.Linq;
using City.Common;
using Xunit;

public class MapDocumentTests
{
	/// <summary>A document in a new temp folder: G1[管线, G2[缺失 (no class file)]], 点.</summary>
	internal static string WriteDocument()
	{
		string dir = Path.Combine(Path.GetTempPath(), "map-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		// One class file serves both 管线 and 点, while G2's layer names none.txt, which this method
		// never writes, so that layer opens without a class handle.
		File.WriteAllText(Path.Combine(dir, "a.txt"), "class 管线 30 2\nfield 管径 3 0 0\n1\tline:0 0,10 5\t\t300\n");
		File.WriteAllText(Path.Combine(dir, "城市.map"), "map\t示例\t0 0 100 50\ngroup\tG1\n\tlayer\t管线\ta.txt\t7\t10\t500\t2\t管径{管径|编号}mm\n"
			+ "\tgroup\tG2\n\t\tlayer\t缺失\tnone.txt\n\tend\nend\nlayer\t点\ta.txt\n");
		return Path.Combine(dir, "城市.map");
	}

	[Fact]
	public void OpenReadsTheLayerTreeAndEachLayersSettings()
	{
		string path = WriteDocument();
		using (GisDocument doc = new GisDocument())
		{
			doc.Open(path);
			Map map = doc.CurrentMap;
			Assert.Equal("示例", map.Name);
			Assert.Equal(RectangleD.FromLTRB(0, 0, 100, 50), map.Bound);
			Assert.Equal(new[] { "管线", "缺失", "点" }, map.Leaves.Select(l => l.Name).ToArray());

			MapLayer pipe = map.FindGroup("G1")[0];
			// Url is resolved against the folder that holds the .map file.
			Assert.Equal(Path.Combine(Path.GetDirectoryName(path), "a.txt"), pipe.Url);
			Assert.Equal(MapLayerType.SFeatureLayer, pipe.Type);
			Assert.True(pipe.IsValid && pipe.XClsHandle != IntPtr.Zero);
			Assert.Equal(MapLayerState.Editable, pipe.State);
			Assert.Equal(new[] { 10.0, 500, 2 }, new[] { pipe.MinScale, pipe.MaxScale, pipe.SymbolScale });
			Assert.True(pipe.DynamicLabel);
			DynamicLabelItem[] items = pipe.DynamicLabelInfo.LabelItems;
			Assert.Equal(new[] { "管径", "编号" }, pipe.DynamicLabelInfo.LabelFields);
			// For the template 管径{管径|编号}mm, the text before the braces becomes the first item's
			// prefix and the text after becomes the last item's postfix; the other two stay empty.
			Assert.Equal(new[] { "管径", "", "", "mm" }, new[] { items[0].Prefix, items[1].Prefix, items[0].Postfix, items[1].Postfix });

			MapLayer missing = map.FindGroup("G1").FindGroup("G2")[0];
			Assert.False(missing.IsValid);
			Assert.Equal(IntPtr.Zero, missing.XClsHandle);
			// map[1] is 点, the top-level layer after G1, and its line carries no label template.
			Assert.False(map[1].DynamicLabel);
		}
		Directory.Delete(Path.GetDirectoryName(path), true);
	}

	[Fact]
	public void AChildsStateChangeIsHeardOnTheMapThoughItsGroupHasTheOldState()
	{
		string path = WriteDocument();
		using (GisDocument doc = new GisDocument())
		{
			doc.Open(path);
			MapLayer missing = doc.CurrentMap.FindGroup("G1").FindGroup("G2")[0];
			string heard = "";
			doc.CurrentMap.StateChanged += (layer, orig) => heard += layer.Name + orig;
			missing.State = MapLayerState.Unvisible;
			// The handler receives the layer and its state before the change, so the old Visible
			// state is appended after the layer's name.
			Assert.Equal("缺失Visible", heard);
		}
		Directory.Delete(Path.GetDirectoryName(path), true);
	}
}
