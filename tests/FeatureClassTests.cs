/*
 * Checks SpaceClass against class files written from text: opening by path or through the file's
 * database by id or name, reading fields, shapes and symbols, adding points, lines, polygons and
 * annotations, selecting by box relation and where clause, combining selections, and changes to
 * fields and features that reach the file. Each text holds a class header, optional alias, id and
 * field lines, then tab-separated records of id, geometry, symbol and field values. WriteClass is
 * the shared helper, also used by the other test classes.
 */
using System;
using System.IO;
using System.Linq;
using City.Data;
using Xunit;

public class FeatureClassTests
{
    // A class file name.cls in a new database folder.
    internal static string WriteClass(string name, string text, string dir = null)
    {
        // With no dir a new GUID-named temporary folder is made, so the class gets its own
        // database; passing dir puts several classes into one database.
        dir = dir ?? Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        string path = System.IO.Path.Combine(dir, name + ".cls");
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// Only feature 1 carries a symbol, read back as style 3, pen width 0.5 and colour 255;
    /// features 2 and 3 leave that column empty.
    /// </summary>
    const string Pipes = "class 管线 30 2\nalias 给水管线\nid 7\nfield 编号 0 21 0\nfield 管径 7 12 2\n" +
        "1\tline:0 0,10 0\t0 3 0 0.5 0 0 255\tGS-1\t300\n" +
        "2\tline:50 50,60 70\t\tGS-2\t200\n" +
        "3\tline:5 5,8 9\t\tGS-3\t300\n";

    static long[] Ids(SpaceClass cls, SpatialFilter filter)
    {
        // Only the selected ids, in their order, are compared.
        return cls.Select(filter).IDs;
    }

    [Fact]
    public void ClassOpenedByUrlAndByDatabaseGivesItsBasicsAndFeatures()
    {
        SpaceClass cls = new SpaceClass(WriteClass("管线", Pipes));
        Assert.Equal(("管线", "给水管线", 7, 3, 2), (cls.Name, cls.Alias, cls.Id, cls.ObjectCount, cls.GetFields().Count));
        Envelope box = cls.Envelope;
        // The box covers all three lines: x from 0 to 60 and y from 0 to 70.
        Assert.Equal(new[] { 0.0, 0, 60, 70 }, new[] { box.XMin, box.YMin, box.XMax, box.YMax });

        GeometryFeature f = cls.GetGeometryFeature(1);
        // Values are reached by index or by field name, and 管径 reads back as a double.
        Assert.Equal(new object[] { "GS-1", 300.0 }, new[] { f.Record[0], f.Record["管径"] });
        Assert.Equal(2, ((VarLine)f.Shape).Vertices.Count);
        Assert.Equal((3, 0.5, 255), (((LineSymbol)f.Symbol).LineStyleId, ((LineSymbol)f.Symbol).PenWidth, ((LineSymbol)f.Symbol).Color));

        // The database is the class file's folder: its classes open by id or by name.
        GDataBase gdb = cls.GDataBase;
        // A class opened from a file sits on a local server.
        Assert.Equal(ConnectType.Local, gdb.GDBServer.Type);
        Assert.Equal("GS-3", new SpaceClass(gdb, 7).GetGeometryFeature(3).Record[0]);
        Assert.True(new SpaceClass(gdb, SpaceType.SFeatureCls, "管线").IsOpened);
        // Opening by name also checks the space type, so asking for an annotation class named 管线
        // fails.
        Assert.False(new SpaceClass(gdb, SpaceType.AnnotationCls, "管线").IsOpened);
        // Equals with null or with a string must return false rather than throw.
        Assert.False(cls.Equals((object)null) || cls.Equals("管线"));
    }

    [Fact]
    public void LineWithZReadsItsXAndY()
    {
        // The stand-in README's example class, whose second line carries a z.
        SpaceClass cls = new SpaceClass(WriteClass("给水管线", "class 给水管线 30 2\nfield 编号 0 21 0\nfield 管径 7 12 2\n" +
            "1\tline:100.5 200.25,130 210.75\t0 12 0 0.5\tGS-001\t300\n2\tline:130 210.75,150 260 3.5\t\tGS-002\t200\n"));
        VarLine line = (VarLine)cls.GetGeometryFeature(2).Shape;
        // The z of 3.5 on the second vertex is dropped, leaving x and y only.
        Assert.Equal("130,210.75 150,260", string.Join(" ", line.Vertices.Select(p => p.X + "," + p.Y)));
        Envelope box = line.Envelope;
        Assert.Equal(new[] { 130, 210.75, 150, 260 }, new[] { box.XMin, box.YMin, box.XMax, box.YMax });
    }

    [Fact]
    public void AddedFeaturesReadBackByIdWithShapeValuesAndSymbol()
    {
        string lines = WriteClass("管线", Pipes);
        string dir = System.IO.Path.GetDirectoryName(lines);
        SpaceClass pipes = new SpaceClass(lines);
        // wells and areas share the pipes' folder and the same two fields, so feature 2's record
        // fits every class.
        SpaceClass wells = new SpaceClass(WriteClass("井", "class 井 30 1\nfield 编号 0 21 0\nfield 管径 7 12 2\n", dir));
        string areasPath = WriteClass("区", "class 区 30 3\nfield 编号 0 21 0\nfield 管径 7 12 2\n", dir);
        SpaceClass areas = new SpaceClass(areasPath);
        City.Data.Record values = pipes.GetGeometryFeature(2).Record;

        PointSymbol dot = new PointSymbol();
        dot.Color = 9;
        Point point = new Point();
        point.X = 5;
        point.Y = 6;
        // AddPoint returns the new id, which is read straight back.
        GeometryFeature w = wells.GetGeometryFeature(wells.AddPoint(point, values, dot));
        Assert.Equal((5.0, 6.0, 9, "GS-2"), (((Point)w.Shape).X, ((Point)w.Shape).Y, ((PointSymbol)w.Symbol).Color, w.Record[0]));

        VarLine line = new VarLine();
        line.Vertices.Add(new Point2D(1, 1));
        line.Vertices.Add(new Point2D(2, 3));
        // A null symbol is accepted, and the new line takes id 4, after the three in the file.
        long lid = pipes.AddVarLine(line, values, null);
        Assert.Equal(4, lid);
        Point2D end = ((VarLine)pipes.GetGeometryFeature(lid).Shape).Vertices[1];
        Assert.Equal((2.0, 3.0, 200.0), (end.X, end.Y, pipes.GetGeometryFeature(lid).Record[1]));

        Ring ring = new Ring();
        ring.Add(new Line(new Point2D(0, 0), new Point2D(10, 0)));
        ring.Add(new Line(new Point2D(10, 0), new Point2D(10, 10)));
        ring.Add(new Line(new Point2D(10, 10), new Point2D(0, 0)));
        Polygon polygon = new Polygon();
        polygon.Rings.Add(ring);
        PolygonSymbol fill = new PolygonSymbol();
        fill.FillColor = 5;
        GeometryFeature a = areas.GetGeometryFeature(areas.AddPolygon(polygon, values, fill));
        Envelope box = ((Polygon)a.Shape).Envelope;
        Assert.Equal((10.0, 10.0, 5, "GS-2"), (box.XMax, box.YMax, ((PolygonSymbol)a.Symbol).FillColor, a.Record[0]));

        // Written back when closed.
        areas.Close();
        // A new SpaceClass on the same path reads the file itself, so the count shows that Close
        // wrote the polygon out.
        Assert.Equal(1, new SpaceClass(areasPath).ObjectCount);
    }

    [Fact]
    public void QueriesSelectByBoxRelationAndWhereClause()
    {
        SpaceClass cls = new SpaceClass(WriteClass("管线", Pipes));
        SpatialFilter filter = new SpatialFilter();
        filter.Geometry = new Envelope(-1, -1, 9, 9);
        // Contains (the default) takes the features inside the box; Crosses those reaching out of it.
        Assert.Equal(new long[] { 3 }, Ids(cls, filter));
        filter.SpatialRel = FilterSpatialRel.Crosses;
        Assert.Equal(new long[] { 1 }, Ids(cls, filter));
        filter.SpatialRel = FilterSpatialRel.Without;
        // Without takes the features with no part in the box.
        Assert.Equal(new long[] { 2 }, Ids(cls, filter));

        SpatialFilter where = new SpatialFilter();
        where.WhereClause = "管径 = 300";
        // Where clauses compare field values by name, and and narrows the result to rows meeting
        // both.
        Assert.Equal(new long[] { 1, 3 }, Ids(cls, where));
        where.WhereClause = "管径 = 300 and 编号 = 'GS-3'";
        Assert.Equal(new long[] { 3 }, Ids(cls, where));

        // Union and intersection of two selections, and a clone that stays as it was.
        SelectionSet all = cls.Select(null);
        SelectionSet copy = (SelectionSet)all.Clone();
        // Combine changes all in place; filter still uses Without here, so the intersection leaves
        // only 2 while the clone keeps all 3.
        all.Combine(cls.Select(filter), CombiineOption.Intersection);
        Assert.Equal(new long[] { 2 }, all.IDs);
        Assert.Equal(3, copy.Count);

        // Once 3 is gone, the where clause finds only 1, and a cursor over the whole class starts
        // at 1.
        Assert.True(cls.DeleteFeature(3));
        where.WhereClause = "管径 = 300";
        Assert.Equal(new long[] { 1 }, Ids(cls, where));
        FeatureCursor cursor = cls.Search(null);
        Assert.True(cursor.MoveFirst());
        Assert.Equal(1, ((GeometryFeature)cursor.Current).OID);
    }

    [Fact]
    public void FieldAddedThroughUpdateFieldsIsThereAfterReopening()
    {
        string path = WriteClass("管线", Pipes);
        SpaceClass cls = new SpaceClass(path);
        FieldCollection fields = cls.GetFields();
        Field year = new Field();
        year.Name = "年份";
        year.Type = FieldType.Int32;
        fields.Add(year);
        // UpdateFields takes the whole collection with the new field appended, and Close writes
        // it, so the reopened class lists it third.
        Assert.True(cls.UpdateFields(fields));
        cls.Close();

        SpaceClass again = new SpaceClass(path);
        Assert.Equal(new[] { "编号", "管径", "年份" }, again.GetFields().Select(f => f.Name).ToArray());
        Assert.Equal("GS-2", again.GetGeometryFeature(2).Record[0]);
        // Features that already existed get null for the new field.
        Assert.Null(again.GetGeometryFeature(2).Record[2]);
        Assert.True(again.Clear());
        Assert.Equal(0, again.ObjectCount);
        again.Delete();
        // Delete must remove the class file itself.
        Assert.False(File.Exists(path));
    }

    [Fact]
    public void AnnotationsKeepTextStyleAndLinkedFeature()
    {
        // The escaped \t in the text reads back as a real tab; the feature must come back with
        // height 2.5 and linked id 12.
        SpaceClass notes = new SpaceClass(WriteClass("注记", "class 注记 5 1\nfield 层 0 9 0\n" +
            "1\ttext:3 4\t2.5 2 0 0 0 0 0 0 0 0 0 255 0 0 0 0 12\t阀门\\t1\t甲\n"));
        AnnotationFeature a = notes.GetAnnotationFeature(1);
        Assert.Equal(("阀门\t1", 2.5, 12L, "甲"), (a.Annotation.Text, a.Annotation.Height, a.LinkedFeatureID, (string)a.Record[0]));

        // a's record and annotation are reused at a new point with link 13, so only the position
        // and link change.
        long id = notes.AddTextAnnotation(new Point2D(7, 8), a.Record, a.Annotation, 13);
        AnnotationFeature b = notes.GetAnnotationFeature(id);
        Assert.Equal(("阀门\t1", 2.5, 13L, 7.0), (b.Annotation.Text, b.Annotation.Height, b.LinkedFeatureID, ((Point)b.Shape).X));
    }
}
