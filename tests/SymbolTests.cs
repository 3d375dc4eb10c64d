/*
 * Drives symbol libraries that are written as text to temp files and opened through
 * Engine.OpenSymbolLib, plus symbol records built in memory. The tests cover counting, listing,
 * deleting, reusing and reindexing symbols, and editing and saving a symbol's items. They also
 * cover line-type flags, double disposal, copying a point record through PntInfo, preview bitmaps
 * and simplifying a line style. Simplify exposes the inherited SimplifyLinInfo so a test can run
 * it on a LineSymbol's record.
 */
using System;
using System.IO;
using System.Linq;
using City.Common;
using City.Data;
using Xunit;

public class SymbolTests
{
    static unsafe SymbolLib Open(string path)
    {
        // OpenSymbolLib returns a raw pointer, which is wrapped in an IntPtr for SymbolLib.
        return new SymbolLib(new IntPtr(Engine.OpenSymbolLib(path)));
    }

    static string Write(string text)
    {
        string path = System.IO.Path.GetTempFileName();
        File.WriteAllText(path, text);
        return path;
    }

    class Simplify : SimplifyCls
    {
        public Simplify(SimplifyOption option) : base(option) { }
        /// <summary>
        /// _linInfo is the symbol's own record, so the simplification shows up in the symbol's
        /// properties afterwards.
        /// </summary>
        public unsafe void Line(LineSymbol symbol) { SimplifyLinInfo(symbol._linInfo); }
    }

    [Fact]
    public void LibraryCountsListsDeletesReusesAndReindexesItsSymbols()
    {
        SymbolLib lib = Open(Write("symlib 71\nsymbol point 1 10 0\nsymbol point 2 10 0 erased\nsymbol line 5 20 0\nsymbol point 3 20 0\n"));
        Assert.Equal(new[] { 2, 1, 3 }, new[] { lib.GetBaseNum(City.Data.SymbolType.Point), lib.GetBaseNum(City.Data.SymbolType.LineStyle), lib.SymbolNum });
        Assert.Equal(new[] { 1, 3 }, lib.GetSymbols(City.Data.SymbolType.Point).Select(s => s.ID).ToArray());
        // Before reindexing, Symbols keeps file order across types: 1, 5, 3.
        Assert.Equal(new[] { 1, 5, 3 }, lib.Symbols.Select(s => s.ID).ToArray());

        // A deleted symbol leaves the lists but can still be had by id until it is reused.
        Assert.True(lib.DeleteSymbol(1, City.Data.SymbolType.Point));
        Assert.True(lib.GetSymbol(1, City.Data.SymbolType.Point).IsErased);
        Assert.Equal(new[] { 3 }, lib.GetSymbols(City.Data.SymbolType.Point).Select(s => s.ID).ToArray());
        // Reuse succeeds on the erased 2 and fails on 3, which is live.
        Assert.True(lib.ReUseSymbol(2, City.Data.SymbolType.Point));
        Assert.False(lib.ReUseSymbol(3, City.Data.SymbolType.Point));

        Assert.True(lib.SetDefaultSymbol(3, City.Data.SymbolType.Point));
        // After SetDefaultSymbol(3), id 0 resolves to the default.
        Assert.Equal(3, lib.GetSymbol(0, City.Data.SymbolType.Point).ID);
        Assert.Null(lib.GetSymbol(3, City.Data.SymbolType.Point, 10));
        Assert.True(lib.ReCreateIndex());
        // Reindexing drops the deleted 1, keeps the reused 2 and lists by id: 2, 3, 5.
        Assert.Equal(new[] { 2, 3, 5 }, lib.Symbols.Select(s => s.ID).ToArray());
        lib.Close();
    }

    [Fact]
    public void SymbolItemsEditedAreKeptAfterSaveAndReopening()
    {
        string path = Write("symlib 72\nsymbol point 1 0 0\nline 1 0 0 0 0 0,2 0\ndisc 1 0 0 0 3 1 1\ntext 0 255 0 0 0 0 3 A b\n");
        SymbolLib lib = Open(path);
        Symbol symbol = lib.GetSymbol(1, City.Data.SymbolType.Point);
        SymbolItemCollection items = symbol.items;
        Assert.Equal(new[] { SymbolItemType.Polylin, SymbolItemType.SolidCir, SymbolItemType.Font }, items.Select(i => i.Type).ToArray());
        Point2DCollection line = ((VarLine)items[0].Geometry).Vertices;
        Assert.Equal(new[] { 0.0, 0, 2, 0 }, new[] { line[0].X, line[0].Y, line[1].X, line[1].Y });
        Assert.Equal(new[] { 0.0, 0, 4, 2 }, new[] { symbol.Envelope.XMin, symbol.Envelope.YMin, symbol.Envelope.XMax, symbol.Envelope.YMax });

        SymbolItem circle = new SymbolItem();
        circle.Type = SymbolItemType.Circle;
        circle.Geometry = new CircularArc(new Point2D(5, 5), 2);
        items.Add(circle);
        // items[1] is the disc, so the list becomes line, text, circle.
        Assert.True(items.Remove(items[1]));
        // Copying to index 1 puts every item into the array from slot 1 on.
        SymbolItem[] copies = new SymbolItem[4];
        items.CopyTo(copies, 1);
        Assert.Equal(new[] { SymbolItemType.Polylin, SymbolItemType.Font, SymbolItemType.Circle }, copies.Skip(1).Select(i => i.Type).ToArray());
        Assert.True(lib.Save());
        lib.Close();

        symbol = Open(path).GetSymbol(1, City.Data.SymbolType.Point);
        Assert.Equal(new[] { SymbolItemType.Polylin, SymbolItemType.Font, SymbolItemType.Circle }, symbol.items.Select(i => i.Type).ToArray());
        // After reopening, the circle's radius of 2 and the text "A b", space included, have
        // survived the save.
        Assert.Equal(2, ((CircularArc)symbol.GetItem(2).Geometry).Radius);
        Assert.Equal("A b", ((TextAnnotation)symbol.GetItem(1).Annotation).Text);
    }

    [Fact]
    public void LineTypeReadsBackEachValueSetAndKeepsTheAdjustBit()
    {
        LineSymbol symbol = new LineSymbol();
        symbol.IsAdjust = true;
        symbol.LineType = LineMode.Curve;
        // Each LineType value is read back as set, while IsAdjust, which was set first, stays
        // true.
        Assert.Equal(LineMode.Curve, symbol.LineType);
        symbol.LineType = LineMode.BlokenLine;
        Assert.Equal(LineMode.BlokenLine, symbol.LineType);
        Assert.True(symbol.IsAdjust);
    }

    [Fact]
    public void SymbolsTheirFlagsAndInfosFreeTheirRecordsOnce()
    {
        IDisposable[] owners = { new LineSymbol(), new PointSymbol(), new PolygonSymbol(), new LineSymbol.PAD(), new PointSymbol.PAD(), new PolygonSymbol.PAD(), new LinInfo(), new PntInfo(), new RegInfo() };
        foreach (IDisposable owner in owners)
        {
            // The second Dispose on each owner must not throw.
            owner.Dispose();
            owner.Dispose();
        }
    }

    [Fact]
    public void PntInfoCopiesAPointSymbolRecordOutAndBackIn()
    {
        PointSymbol symbol = new PointSymbol { LibId = 3, SymboleId = 7, Height = 2.5, Color2 = 99 };
        PntInfo info = PntInfo.FromHandle(symbol.Handle);
        // The record's Color2 appears at outclr[2] in the copy.
        Assert.Equal(new[] { 3, 7, 99 }, new[] { info.libID, info.symID, info.outclr[2] });
        info.angle = 45;
        // The angle set on the copy reaches the new symbol only through ToHandle, along with the
        // height, which is unchanged.
        PointSymbol back = new PointSymbol(info.ToHandle());
        Assert.Equal(new[] { 7, 99 }, new[] { back.SymboleId, back.Color2 });
        Assert.Equal(new[] { 2.5, 45 }, new[] { back.Height, back.Angle });
    }

    [Fact]
    public void PreviewBitmapDrawsTheSymbolInTheRecordColour()
    {
        Open(Write("symlib 73\nsymbol point 4 0 0\ndisc 1 0 0 0 0 0 5\n"));
        // LibId 73 matches the number on the library's header line, and the disc is symbol 4 in
        // it.
        PointSymbol symbol = new PointSymbol { LibId = 73, SymboleId = 4, Color = Utilties.GetColorNoByColor(System.Drawing.Color.Red) };
        foreach (System.Drawing.Bitmap preview in new[] { Utilties.BitmapFromSymbol(symbol, new System.Drawing.Size(21, 21)), symbol.ToBitmap(new System.Drawing.Size(21, 21)) })
        {
            // Both drawing paths must put the record's colour at the centre pixel of the 21×21
            // bitmap and leave the corner at alpha 0.
            Assert.Equal(Utilties.GetColorByColorNo(symbol.Color).ToArgb(), preview.GetPixel(10, 10).ToArgb());
            Assert.Equal(0, preview.GetPixel(1, 1).A);
        }
    }

    [Fact]
    public void SimplifyClearsColour1AndRoundsSizesOfALineStyle()
    {
        LineSymbol symbol = new LineSymbol { Color = 7, Color1 = 5, PenWidth = 1.3, PenWidth1 = 0.7, XScale = 1.1, EndsMode = LineEndsMode.Flat };
        // With SizePresion 0.5, sizes go to the nearest multiple of 0.5: 1.3 becomes 1.5, 0.7
        // becomes 0.5 and 1.1 becomes 1. IgnoreColor1 zeroes Color1 but keeps Color.
        new Simplify(new SimplifyOption { IgnoreColor1 = true, SizePresion = 0.5 }).Line(symbol);
        Assert.Equal(new[] { 7, 0 }, new[] { symbol.Color, symbol.Color1 });
        Assert.Equal(new[] { 1.5, 0.5, 1 }, new[] { symbol.PenWidth, symbol.PenWidth1, symbol.XScale });
        // Flat line ends come back as Round.
        Assert.Equal(LineEndsMode.Round, symbol.EndsMode);
    }
}
