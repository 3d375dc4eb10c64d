using System.IO;
using System.Threading;
using City.Data;
using City.Data.Mobile;
using Xunit;

public class ConvertTests
{
    [Fact]
    public void QueueWaitsWhileFullEndsWithNullAndABreakFreesItsProducer()
    {
        foreach (bool broken in new[] { false, true })
        {
            var q = new ConcurrentQueue<string>(1);
            bool put = broken;
            Assert.True(q.Enqueue("a"));
            var producer = new Thread(() => put = q.Enqueue("b"));
            producer.Start();
            Assert.False(producer.Join(200));
            if (broken)
                q.DequeueBreak();
            else
                Assert.Equal("a", q.Dequeue());
            Assert.True(producer.Join(5000));
            Assert.Equal(!broken, put);
        }
        var ended = new ConcurrentQueue<string>(2);
        ended.Enqueue("a");
        ended.EnqueueEnd();
        Assert.Equal("a", ended.Dequeue());
        Assert.Null(ended.Dequeue());
    }

    static VarLine Line(double x0, double y0, double x1, double y1)
    {
        var line = new VarLine();
        line.Vertices.Add(new Point2D(x0, y0));
        line.Vertices.Add(new Point2D(x1, y1));
        return line;
    }

    [Fact]
    public void ALevelCutsAFeatureIntoTheTilesItMeetsAndLinksThemOnceBothHaveCome()
    {
        var symbols = new MobileSymbolize();
        var places = new MobileVectorLocation();
        places.AddLayer(1);
        var level = new MobileModel(new Point2D(0, 0), new Envelope(0, 0, 100, 100), 1, symbols, places);
        Assert.Equal(2, level.CurrentRange.Width);
        Assert.Equal(32, new MobileModel(new Point2D(0, 0), new Envelope(0, 0, 100, 100), 5, symbols, places).CurrentRange.Height);
        level.AllowConnections = true;
        level.FilterSize = 1;
        MobileModel left = level.AllocPartial(new GridRange(0, 0, 1, 0)), right = level.AllocPartial(new GridRange(0, 1, 1, 1));
        MobileModel pool = level.AllocPartial(null), lone = level.AllocPartial(new GridRange(0, 0, 1, 0));
        var red = new LineSymbol { Color = 4 };
        foreach (MobileModel m in new[] { left, right, lone })
        {
            m.AppendVector(ClassGeomType.Line, Line(10, 10, 90, 10), 1, 7, red, 1, "x");
            m.AppendVector(ClassGeomType.Line, Line(10, 20, 10.1, 20), 1, 8, new LineSymbol(), 1, null);
        }
        left.AppendVector(ClassGeomType.Line, Line(10, 30, 20, 30), 1, 9, new LineSymbol { Color = 4 }, 1, null);

        left.BuildConnections(pool);
        Assert.Equal(0, left.GridCount);
        right.BuildConnections(pool);
        pool.BuildConnections(level.AllocPartial(null));
        Assert.Equal(new[] { 1, 1 }, new[] { right.GridCount, pool.GridCount });
        lone.DropBadConnections();

        var r = new BinaryReader(new MemoryStream(right.GetPackage(0, 1)));
        Assert.Equal(new[] { 1, 0, 1 }, new int[] { r.ReadInt16(), r.ReadInt16(), r.ReadInt16() });
        Assert.Equal(1, r.ReadInt32());
        Assert.Equal(new long[] { 1, 7, 0, 0 }, new long[] { r.ReadInt16(), r.ReadInt64(), r.ReadInt16(), r.ReadInt16() });
        Assert.Equal(1, r.ReadInt32());
        Assert.Equal(new long[] { 1, 7, 2, 0, 0 }, new long[] { r.ReadInt16(), r.ReadInt64(), r.ReadByte(), r.ReadByte(), r.ReadInt32() });
        r.ReadSingle();
        Assert.Equal("x", new string(r.ReadChars(r.ReadInt32())));
        Assert.Equal(new[] { 1, 2 }, new[] { r.ReadInt32(), r.ReadInt32() });
        Assert.Equal(new[] { 50.0, 10, 90, 10 }, new[] { r.ReadDouble(), r.ReadDouble(), r.ReadDouble(), r.ReadDouble() });

        r = new BinaryReader(new MemoryStream(lone.GetPackage(0, 0)));
        r.ReadBytes(6);
        Assert.Equal(0, r.ReadInt32());
        Assert.Equal(new byte[] { 1, 0, 0, 0, 1, 0, 28, 0, 0, 0, 1, 0, 0, 0, 0, 0, 14, 0, 0, 0 }, places.Get(1, 7));
        Assert.Null(places.Get(1, 8));
        Assert.Equal(new[] { 1, 60 }, new[] { System.BitConverter.ToInt32(symbols.GetLineSymbolBuffer(), 0), System.BitConverter.ToInt32(symbols.GetLineSymbolBuffer(), 4) });
    }
}
