/*
 * Exercises the common layer over the data classes: splitting and formatting data urls, a map
 * project's dirty flag, merging regions that share an edge, appending a region through raw native
 * handles in a batch, finding a class's network, and placing map and info views on a form. Every
 * test but the url one writes its class through FeatureClassTests.WriteClass, so each test gets
 * its own temporary folder and file and none sees another's edits.
 */
using System.Windows.Forms;
using City.Common;
using City.Data;
using Xunit;
using Polygon = City.Data.Polygon;

public class CommonTests
{
    // Two 10 x 10 squares side by side in a polygon class of id 4.
    const string Squares = "class 区 30 3\nid 4\nfield 名称 0 21 0\n" +
        "1\tpolygon:0 0,10 0,10 10,0 10\t\tA\n2\tpolygon:20 0,30 0,30 10,20 10\t\tB\n";

    /// <summary>
    /// Each call writes a fresh copy of Squares into a new folder, so a test may change its class
    /// freely.
    /// </summary>
    static string WriteSquares() { return FeatureClassTests.WriteClass("区", Squares); }

    [Fact]
    public void UrlsOfEachKindSplitIntoTheirPartsAndFormatBack()
    {
        // kind 1 server, 2 database, 3 data set, 4 class; parts: server, user, password, database, data set, class
        var urls = new[] {
            ("GDBP://srv", 1, "srv|||||"),
            ("GDBP://u:pw@srv/gdb", 2, "srv|u|pw|gdb||"),
            ("GDBP://srv/gdb/ds/set", 3, "srv|||gdb|set|"),
            ("GDBP://u:pw@srv/gdb/ds/set/cls", 4, "srv|u|pw|gdb|set|cls"),
            ("GDBP://srv/gdb/cls", 4, "srv|||gdb||cls"),
        };
        // FormatUrl and SplitUrl must both succeed before the flags and parts are read; missing
        // parts show up as empty slots between the bars.
        foreach (var (text, kind, parts) in urls)
            using (GarnebexDataUrl url = new GarnebexDataUrl(text))
            {
                Assert.True(url.FormatUrl() && url.SplitUrl() && url.IsValid);
                Assert.Equal(new[] { kind == 1, kind == 2, kind == 3, kind == 4, kind == 2 || kind == 3 },
                    new[] { url.IsGDBServer, url.IsGDataBase, url.IsDs, url.IsXCls, url.IsGDataBaseOrDs });
                Assert.Equal(parts, string.Join("|", url.GDBServer, url.User, url.PassWord, url.GDataBase, url.DsName, url.XClsName));
                // Format(false) keeps the password, so every url must come back unchanged, user
                // and password included.
                Assert.Equal(text, url.Format(false));
            }
        // Each Format* cuts the url after its part, empty when the url lacks it; noPsw drops the password.
        using (GarnebexDataUrl url = new GarnebexDataUrl("GDBP://u:pw@srv/gdb/ds/set/cls"))
            Assert.Equal(new[] { "GDBP://u@srv", "GDBP://u:pw@srv/gdb", "GDBP://u@srv/gdb/ds/set", "GDBP://u:pw@srv/gdb/ds/set", "GDBP://u@srv/gdb/ds/set/cls" },
                new[] { url.FormatGDBServer(true), url.FormatGDataBase(false), url.FormatGDataBaseOrDs(true), url.FormatDs(false), url.FormatXCls(true) });
        // A database url has no data set or class, so FormatGDataBaseOrDs still returns it while
        // FormatDs and FormatXCls give empty strings.
        using (GarnebexDataUrl url = new GarnebexDataUrl("GDBP://srv/gdb"))
            Assert.Equal(("GDBP://srv/gdb", "", ""), (url.FormatGDataBaseOrDs(false), url.FormatDs(false), url.FormatXCls(false)));
        Assert.True(new GarnebexDataUrl().IsEmpty);
        Assert.False(new GarnebexDataUrl("GDBP://srv//cls").IsValid || new GarnebexDataUrl("srv/gdb").IsValid);
    }

    [Fact]
    public void ProjectFollowsALayerAddedToItsMapAndSavingClearsItsDirtyFlag()
    {
        using (MapProject project = new MapProject())
        {
            Assert.True(project.CreateNew());
            Assert.False(project.IsDirty);
            // The layer is added to project.Map directly, yet ItemCount and IsDirty must follow
            // it.
            project.Map.Add(new MapLayer(WriteSquares()));
            Assert.Equal((1, true), (project.ItemCount, project.IsDirty));
            // Save must succeed on a project made by CreateNew with no path given, and must clear
            // the dirty flag.
            Assert.True(project.Save());
            Assert.False(project.IsDirty);
            project.Close();
            Assert.False(project.IsOpened);
        }
    }

    [Fact]
    public void MergeRegJoinsSquaresSharingAnEdgeIntoOneRing()
    {
        SpaceClass cls = new SpaceClass(FeatureClassTests.WriteClass("区", "class 区 30 3\n1\tpolygon:0 0,40 0,40 40,0 40\n2\tpolygon:40 0,80 0,80 40,40 40\n"));
        // The two 40 x 40 squares share the edge x = 40, so the merge leaves one feature whose
        // single ring spans 0 to 80 by 0 to 40.
        Assert.True(SpatialAnalysis.MergeReg(cls));
        Assert.Equal(1, cls.ObjectCount);
        Polygon merged = (Polygon)cls.GetGeometryFeature(1).Shape;
        Envelope box = merged.Envelope;
        Assert.Equal((1, 0.0, 0.0, 80.0, 40.0), (merged.Rings.Count, box.XMin, box.YMin, box.XMax, box.YMax));
    }

    [Fact]
    public void BatchAppendAddsARegionWithItsAttributesAndFill()
    {
        SpaceClass cls = new SpaceClass(WriteSquares());
        // The raw class handle must yield the id 4 declared in the Squares text.
        Assert.Equal(4, Utilties.CSGetXClsIDByPtr(cls.ObjectClsHandle));
        GeometryFeature b = cls.GetGeometryFeature(2);
        RegInfo fill = new RegInfo();
        fill.fillclr = 7;
        // Feature B's polygon, record and a fill of colour 7 are passed as native handles into a
        // batch opened on the class handle.
        long batch = CommonEdit.BeginBatchWriteDatas(cls.ObjectClsHandle);
        long id = CommonEdit.AppendReg(batch, ((Polygon)b.Shape).ToPolygonK9().Handle, b.Record.Handle, fill.ToHandle());
        Assert.True(CommonEdit.EndBatchWriteDatas(batch));
        // Ending the same batch a second time must fail, so a batch handle is good for one end
        // only.
        Assert.False(CommonEdit.EndBatchWriteDatas(batch));
        GeometryFeature added = cls.GetGeometryFeature(id);
        // The new id follows the two features in the file, giving 3; the copy keeps B's name and
        // its right edge at x = 30 and takes fill colour 7.
        Assert.Equal((3L, "B", 7, 30.0), (id, (string)added.Record[0], ((PolygonSymbol)added.Symbol).FillColor, ((Polygon)added.Shape).Envelope.XMax));
    }

    [Fact]
    public void ClassInANetworkLeadsToItForTheNetworkEdits()
    {
        SpaceClass cls = new SpaceClass(WriteSquares());
        // A class in no network gives a zero pointer; once GeometryNetClass.Create puts it into 网,
        // the pointer must be nonzero and both network edits must succeed.
        Assert.Equal(0, CommonEdit.GetNetPtr(cls.ObjectClsHandle));
        GeometryNetClass.Create(cls.GDataBase, "网", 0, new[] { cls });
        nint net = CommonEdit.GetNetPtr(cls.ObjectClsHandle);
        Assert.True(net != 0 && CommonEdit.UpdateCharacters(net) && CommonEdit.NetPushTopoInfoByGUIDToFCls(net));
    }

    [Fact]
    public void MapViewOnAFormTakesALayerAndClearsItAndGeomInfoViewShowsALine()
    {
        using (Form form = new Form())
        {
            MapView view = new MapView();
            GeomInfoView info = new GeomInfoView();
            form.Controls.Add(view);
            form.Controls.Add(info);
            // Layers go in through view.ActiveMap, and ClearLayers must leave it empty.
            view.ActiveMap.Add(new MapLayer(WriteSquares()));
            Assert.Single(view.ActiveMap);
            view.ClearLayers();
            Assert.Empty(view.ActiveMap);
            LinInfo line = new LinInfo();
            line.linstyID = 3;
            // Only that setting a line symbol with style 3 does not throw is checked here.
            info.SymbolInfo = line;
        }
    }
}
