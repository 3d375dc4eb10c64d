/*
 * Tests the mobile conversion: a bounded queue that blocks its producer, the tile model that cuts
 * vectors into grid cells and links partial models, and a full MobileConverter run that writes a
 * SQLite database with attribute tables, display info and deflated tile pages. WriteClasses writes
 * four class files, Converter builds a map whose first layer names a class that is not there, and
 * Run starts the converter, aborts it when asked, then waits for both the Done event and IsRunning
 * before returning the reported success.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using City.Common;
using City.Data;
using City.Data.Convert.Mobile;
using City.Data.Mobile;
using Xunit;
using Path = System.IO.Path;

public class ConvertTests
{
    [Fact]
    public void QueueWaitsWhileFullAndABreakFreesItsProducer()
    {
        // Each pass fills the one-slot queue, then frees the blocked producer by a plain Dequeue,
        // after which its Enqueue must return true, or by DequeueBreak, after which it must return
        // false; put starts equal to broken, so a value left unchanged fails the check.
        foreach (bool broken in new[] { false, true })
        {
            var q = new ConcurrentQueue<string>(1);
            bool put = broken;
            q.Enqueue("a");
            var producer = new Thread(() => put = q.Enqueue("b"));
            producer.Start();
            // This join must time out, showing that the second Enqueue waits while the queue is
            // full.
            Assert.False(producer.Join(200));
            if (broken) q.DequeueBreak(); else q.Dequeue();
            Assert.True(producer.Join(5000) && put != broken);
        }
    }

    static VarLine Line(double x0, double y, double x1)
    {
        var line = new VarLine();
        line.Vertices.AddRange(new[] { new Point2D(x0, y), new Point2D(x1, y) });
        return line;
    }

    [Fact]
    public void ALevelCutsAFeatureIntoTheTilesItMeetsAndLinksThemOnceBothHaveCome()
    {
        var symbols = new MobileSymbolize();
        var places = new MobileVectorLocation();
        places.AddLayer(1);
        // A level-1 model over a 100 x 100 box; the level-5 model built next over the same box
        // must report a CurrentRange 32 wide.
        var level = new MobileModel(new Point2D(0, 0), new Envelope(0, 0, 100, 100), 1, symbols, places) { AllowConnections = true, FilterSize = 1 };
        Assert.Equal(32, new MobileModel(new Point2D(0, 0), new Envelope(0, 0, 100, 100), 5, symbols, places).CurrentRange.Width);
        // left and lone are given the same range and right another, while pool is given null.
        MobileModel left = level.AllocPartial(new GridRange(0, 0, 1, 0)), right = level.AllocPartial(new GridRange(0, 1, 1, 1));
        MobileModel pool = level.AllocPartial(null), lone = level.AllocPartial(new GridRange(0, 0, 1, 0));
        // lone is listed twice, so it receives each vector twice; every model gets the long line
        // id 7 with attribute x and the 0.1-long line id 8 with none.
        foreach (MobileModel m in new[] { left, right, lone, lone })
        {
            m.AppendVector(ClassGeomType.Line, Line(10, 10, 90), 1, 7, new LineSymbol { Color = 4 }, 1, "x");
            m.AppendVector(ClassGeomType.Line, Line(10, 20, 10.1), 1, 8, new LineSymbol(), 1, null);
        }

        // Links are built left, then right, then pool into a fresh partial, after which left must
        // hold no grid and right and pool one each.
        left.BuildConnections(pool);
        right.BuildConnections(pool);
        pool.BuildConnections(level.AllocPartial(null));
        lone.DropBadConnections();
        Assert.Equal(new[] { 0, 1, 1 }, new[] { left.GridCount, right.GridCount, pool.GridCount });

        // one link, to column 0; one vector, a line, cut at x = 50
        byte[] p = right.GetPackage(0, 1);
        Assert.Equal(new double[] { 1, 0, 1, 2, 50 }, new double[] { BitConverter.ToInt32(p, 6), BitConverter.ToInt16(p, 22), BitConverter.ToInt32(p, 24), p[38], BitConverter.ToDouble(p, 61) });
        // lone never built connections and only dropped bad ones, so its package must report no
        // links.
        Assert.Equal(0, BitConverter.ToInt32(lone.GetPackage(0, 0), 6));
        Assert.Equal(new byte[] { 1, 0, 0, 0, 1, 0, 28, 0, 0, 0, 1, 0, 0, 0, 0, 0, 14, 0, 0, 0 }, places.Get(1, 7));
        // With FilterSize 1 the 0.1-long line, id 8, must leave no location record.
        Assert.Null(places.Get(1, 8));
        Assert.Equal(new byte[] { 1, 0, 0, 0, 60 }, symbols.GetLineSymbolBuffer().Take(5));
    }

    // Points, a line of 5000 vertices (its tile passes 64 KiB), a polygon and an annotation.
    internal static string[] WriteClasses(string dir)
    {
        // x cycles through 0 to 99 while y climbs one step every 50 vertices, ending at 99, so the
        // 5000 vertices stay in a 100 x 100 box.
        var line = new StringBuilder("1\tline:0 0");
        for (int i = 1; i < 5000; i++)
            line.Append(',').Append(i % 100).Append(' ').Append(i / 50);
        string[] texts = {
            "class 点 30 1\nfield 名称 0 21 0\nfield 高 7 12 2\nfield 备注 0 21 0\n1\tpoint:10 10\t0 3\tA'1\t1.5\tx\n2\tpoint:20 20\t0 3\tB\t\ty",
            "class 线 30 2\nfield 编号 0 21 0\n" + line + "\t0 0 0 1\tL1",
            "class 区 30 3\n1\tpolygon:0 0,100 0,100 100,0 0\t0 1 0 0 5",
            "class 注记 5 0\n1\ttext:50 50\t3 3\t文字" };
        Directory.CreateDirectory(dir);
        // Split(' ', '\n')[1] is the class name after the word class, so the files are 点.cls,
        // 线.cls, 区.cls and 注记.cls, returned in the order of texts.
        return texts.Select(t => Path.Combine(dir, t.Split(' ', '\n')[1] + ".cls")).Select((path, i) => { File.WriteAllText(path, texts[i]); return path; }).ToArray();
    }

    // A layer whose class is missing comes first: its queries fail and the others go on.
    static MobileConverter Converter(string dir)
    {
        var map = new Map();
        map.Add(new MapLayer(Path.Combine(dir, "无.cls")));
        foreach (string path in WriteClasses(dir))
            map.Add(new MapLayer(path));
        var options = new MobileConvertOption(map) { SavePath = dir, Name = "城", Level = 5 };
        foreach (MapLayer layer in map)
            options.LayerOptions.Add(new MobileConvertLayerOption(layer) { NeedAtt = layer.Name != "区", IncludeFields = layer.Name == "点" ? "名称, 高" : null });
        return new MobileConverter(options);
    }

    static bool Run(MobileConverter converter, bool abort)
    {
        bool succeed = true;
        var done = new ManualResetEvent(false);
        converter.Done += s => { succeed = s; done.Set(); };
        converter.Begin();
        // Abort is only called when abort is true, through the short-circuit, and must then return
        // true.
        Assert.Equal(abort, abort && converter.Abort());
        Assert.True(done.WaitOne(60000));
        // Results are read only after IsRunning has cleared as well as Done having fired.
        while (converter.IsRunning)
            Thread.Sleep(10);
        return succeed;
    }

    [Fact]
    public void AMapConvertsIntoTablesTilesAndSymbolsOfItsLayers()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Assert.True(Run(Converter(dir), false));

        using (var db = new SQLiteConnection("Data Source=" + Path.Combine(dir, "城", "城.db")))
        {
            db.Open();
            Func<string, object> q = sql => new SQLiteCommand(sql, db).ExecuteScalar();
            Assert.Equal(1L, q("select count(*) from mpdb_gdbinfo"));
            // The missing 无 layer gets no entry; the four classes take ids 1 to 4, and each ftype
            // equals the last number of its class header.
            Assert.Equal("1点1,2线2,3区3,4注记0", q("select group_concat(id || name || ftype) from mpdb_fcls"));
            Assert.Equal("点,线,注记", q("select group_concat(name) from sqlite_master where type = 'table' and name not like 'mpdb%'"));
            Assert.Equal("FID,名称,高,Flag,GeoOff", q("select group_concat(name) from pragma_table_info('点')"));
            // The quote in A'1 survives, and B's empty 高 comes back NULL, printed as a dash.
            Assert.Equal("1:A'1:1.5,2:B:-", q("select group_concat(FID || ':' || 名称 || ':' || ifnull(高, '-')) from 点"));
            Assert.Equal("60,68,46", q("select group_concat(length(Info)) from mpdb_dispinfo"));

            // The one tile's package: two pages, the first of 64 KiB, with the five vectors.
            byte[][] pages = new SQLiteCommand("select data from mpdb_geodata order by quadKey", db).ExecuteReader().Cast<System.Data.IDataRecord>().Select(r => Inflate((byte[])r[0])).ToArray();
            // Pages are read in quadKey order and inflated one by one before being joined into one
            // package.
            Assert.Equal(new[] { 65536, 2 }, new[] { pages[0].Length, pages.Length });
            byte[] package = pages[0].Concat(pages[1]).ToArray();
            // Two points, the line, the polygon and the annotation make the five vectors.
            Assert.Equal(5, BitConverter.ToInt32(package, 10));

            // Each attribute row's GeoOff leads to its feature's vector there.
            foreach (string table in new[] { "1点", "2线", "4注记" })
            {
                var rows = new SQLiteCommand("select FID, GeoOff from " + table.Substring(1), db).ExecuteReader();
                while (rows.Read())
                {
                    // GeoOff holds the vector's offset at byte 6; there the package must start
                    // with the class id as an Int16 and the FID as an Int64, so point B gives 1:2.
                    int at = BitConverter.ToInt32((byte[])rows[1], 6);
                    Assert.Equal(table[0] - '0' + ":" + rows[0], BitConverter.ToInt16(package, at) + ":" + BitConverter.ToInt64(package, at + 2));
                }
            }
        }
    }

    static byte[] Inflate(byte[] page)
    {
        var output = new MemoryStream();
        // Each page is read as a raw deflate stream.
        new DeflateStream(new MemoryStream(page), CompressionMode.Decompress).CopyTo(output);
        return output.ToArray();
    }

    [Fact]
    public void AnAbortedRunEndsUnsucceededWithTheCancelLogLine()
    {
        MobileConverter converter = Converter(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
        Assert.False(Run(converter, true));
        // Aborting right after Begin must make Done report failure and leave the cancel caption
        // among the logs.
        Assert.Contains(converter.Logs, l => l.Caption == "裁剪被用户取消");
    }
}
