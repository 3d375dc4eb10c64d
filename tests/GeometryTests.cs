/*
 * Covers the geometry types: paths, rings and polygons built from segments, point collections and
 * their index checks, disposing points, conversion to PolygonK9 and back, a polyline read from a
 * native CPolyLine struct, and curves sampled into VarLines. Xy flattens points into x, y pairs
 * rounded to 9 decimals so samples from trigonometry compare exactly, and Points builds a
 * collection from a flat coordinate list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using City.Data;
using Xunit;

public class GeometryTests
{
    static double[] Xy(IEnumerable<Point2D> points)
    {
        return points.SelectMany(p => new[] { Math.Round(p.X, 9), Math.Round(p.Y, 9) }).ToArray();
    }

    static Point2DCollection Points(params double[] xy)
    {
        Point2DCollection points = new Point2DCollection();
        // xy is read in pairs, so it must have an even length.
        for (int i = 0; i < xy.Length; i += 2)
            points.Add(new Point2D(xy[i], xy[i + 1]));
        return points;
    }

    [Fact]
    public void PathOfLinesGivesItsEnvelopeAndVertices()
    {
        Path path = new Path();
        path.Add(new Line(new Point2D(1, 5), new Point2D(4, 2)));
        path.Add(new Line(new Point2D(4, 2), new Point2D(-3, 7)));

        Envelope envelope = path.Envelope;
        Assert.Equal(new[] { -3.0, 2, 4, 7 }, new[] { envelope.XMin, envelope.YMin, envelope.XMax, envelope.YMax });

        // Each segment brings both its ends, so the shared point appears twice.
        Point2DCollection vertices = path.ToVarLine().Vertices;
        Assert.Equal(4, vertices.Count);
        Assert.Equal(new[] { 1.0, 5, 4, 2, 4, 2, -3, 7 },
            new[] { vertices[0].X, vertices[0].Y, vertices[1].X, vertices[1].Y, vertices[2].X, vertices[2].Y, vertices[3].X, vertices[3].Y });

        // Reversed, the path runs from its old end back to its old start.
        path.ReverseOrientation();
        // Reversing also swaps each segment's ends, so the doubled joint stays in the middle.
        Assert.Equal(new double[] { -3, 7, 4, 2, 4, 2, 1, 5 }, Xy(path.ToVarLine().Vertices));
    }

    [Fact]
    public void PointCollectionsCopyFromTheArrayIndexAndRefuseIndexesOutsideTheirPoints()
    {
        Point2DCollection points = Points(1, 2, 3, 4);
        Point2D[] copies = new Point2D[3];
        // Copying starts at array index 1, leaving copies[0] null.
        points.CopyTo(copies, 1);
        Assert.Null(copies[0]);
        Assert.Equal(new double[] { 1, 2, 3, 4 }, Xy(copies.Skip(1)));
        // Index 2 equals Count, so it is out of range; Assert.Throws wants the exact type
        // Exception, not a subtype, and the count must stay 2.
        Assert.Throws<Exception>(() => points.RemoveAt(2));
        Assert.Throws<Exception>(() => points[-1] = new Point2D(0, 0));
        Assert.Equal(2, points.Count);

        Point3DCollection points3 = new Point3DCollection();
        points3.Add(new Point3D(1, 2, 3));
        points3.Add(new Point3D(4, 5, 6));
        Point3D[] copies3 = new Point3D[3];
        points3.CopyTo(copies3, 1);
        Assert.Equal(new double[] { 1, 2, 3, 4, 5, 6 }, copies3.Skip(1).SelectMany(p => new[] { p.X, p.Y, p.Z }).ToArray());
        Assert.Throws<Exception>(() => points3.RemoveAt(-1));
        Assert.Throws<Exception>(() => points3[-1] = new Point3D(0, 0, 0));
        Assert.Equal(2, points3.Count);
    }

    [Fact]
    public void PointsCompareWithNullAndFreeTheirBlockOnce()
    {
        Point2D p2 = new Point2D(1, 2);
        Point3D p3 = new Point3D(1, 2, 3);
        Assert.Equal(new[] { false, true, false, true }, new[] { p2 == null, p2 != null, null == p3, p3 != null });
        p2.Dispose();
        // Disposing a point a second time must not throw.
        p2.Dispose();
        p3.Dispose();
        p3.Dispose();
    }

    [Fact]
    public void PolygonRingsChainTheirPointsAndKeepThemThroughPolygonK9()
    {
        // Five points give five edges, the last one back to the first.
        Ring pentagon = new Ring(Points(0, 0, 4, 0, 4, 3, 2, 5, 0, 3));
        Assert.Equal(5, pentagon.Count);
        Assert.True(pentagon.IsClosed);
        Assert.Equal(new double[] { 0, 0, 4, 0, 4, 3, 2, 5, 0, 3 }, Xy(pentagon.Select(s => s.FromPoint)));
        Assert.Equal(new double[] { 4, 0, 4, 3, 2, 5, 0, 3, 0, 0 }, Xy(pentagon.Select(s => s.ToPoint)));

        Polygon polygon = new Polygon();
        polygon.Rings.Add(pentagon);
        polygon.Rings.Add(new Ring(Points(3, 1, 6, -1, 5, 2)));
        Envelope box = polygon.Envelope;
        // The second ring's (6, -1) lowers YMin to -1 and raises XMax to 6.
        Assert.Equal(new[] { 0.0, -1, 6, 5 }, new[] { box.XMin, box.YMin, box.XMax, box.YMax });

        // The rings hold 10 and 6 dots, so the second one starts at dot 10.
        PolygonK9 k9 = polygon.ToPolygonK9();
        Polygon back = Polygon.FromPolygonK9(k9);
        for (int i = 0; i < 2; i++)
        {
            Assert.Equal(Xy(polygon.Rings[i].ToVarLine().Vertices), Xy(k9[i]));
            // Without its last point, each K9 ring must match the from-points of the ring rebuilt
            // by FromPolygonK9, so no vertex is lost or moved.
            Assert.Equal(Xy(k9[i].Take(k9[i].Length - 1)), Xy(back.Rings[i].Select(s => s.FromPoint)));
        }
    }

    [Fact]
    public unsafe void PolylineReadsEachPartAfterThePartsBeforeIt()
    {
        // The parts hold 3 and 2 dots out of 5, and dot i is (i, 10i).
        int* counts = stackalloc int[] { 3, 2 };
        D_DOT* dots = stackalloc D_DOT[5];
        for (int i = 0; i < 5; i++)
        {
            dots[i].dX = i;
            dots[i].dY = 10 * i;
        }
        CPolyLine line = new CPolyLine { PartNum = 2, Dim = 2, DotNums = counts, Dots = dots };

        // &line points at stack memory that is valid only inside this method.
        Polyline polyline = new Polyline(new IntPtr(&line));
        // The first part reads dots 0 to 2 and, as in the path test, doubles its inner dot; the
        // second part starts at dot 3, after the first part's three.
        Assert.Equal(new double[] { 0, 0, 1, 10, 1, 10, 2, 20 }, Xy(polyline.Paths[0].ToVarLine().Vertices));
        Assert.Equal(new double[] { 3, 30, 4, 40 }, Xy(polyline.Paths[1].ToVarLine().Vertices));
    }

    [Fact]
    public void CurvesSampleFromTheirFromPointToTheirToPoint()
    {
        // The circle runs across angle 0 (start above end); the ellipse is turned and reversed.
        CircularArc circular = new CircularArc(new Point2D(1, 1), 2, 5, 1);
        EllipticArc elliptic = new EllipticArc(new Point2D(0, 0), 2, 1, Math.PI / 2, 0, 2);
        elliptic.ReverseOrientation();
        BezierCurve bezier = new BezierCurve();
        for (int i = 0; i < 4; i++)
            bezier.SetCoord(i, new Point2D(i, i % 3 == 0 ? 0 : 1));
        Spline spline = new Spline(new[] { new Point2D(0, 0), new Point2D(1, 1), new Point2D(2, 0), new Point2D(3, 1) });

        // 2π - 4 over 0.3 is 8 steps, 2 over 0.3 is 7, the Bézier 4 and the spline 16 a span.
        var lines = new[] { circular.ToVarLine(0.3), elliptic.ToVarLine(0.3), bezier.ToVarLine(4), spline.ToVarLine() };
        ICurve[] curves = { circular, elliptic, bezier, spline };
        // Each count is steps plus one: 8 + 1, 7 + 1, 4 + 1, and three spans of 16 plus one for
        // the spline.
        Assert.Equal(new[] { 9, 8, 5, 49 }, lines.Select(l => l.Vertices.Count));
        for (int i = 0; i < 4; i++)
            Assert.Equal(Xy(new[] { curves[i].FromPoint, curves[i].ToPoint }), Xy(new[] { lines[i].FromPoint, lines[i].ToPoint }));
        // With control points (0, 0), (1, 1), (2, 1), (3, 0), the halfway point is x = (3 + 6 + 3)
        // / 8 = 1.5 and y = (3 + 3) / 8 = 0.75.
        Assert.Equal(new double[] { 1.5, 0.75 }, Xy(new[] { lines[2].Vertices[2] }));
        // The spline passes through its inner control points at the span joints, vertices 16 and
        // 32.
        Assert.Equal(new double[] { 1, 1, 2, 0 }, Xy(new[] { lines[3].Vertices[16], lines[3].Vertices[32] }));
        // An arc's box reaches the circle's right side, where it crosses angle 0.
        Assert.Equal(3, circular.Envelope.XMax, 2);
        // Arcs across angle 0 are open; equal angles are the whole ellipse.
        Assert.Equal(new[] { false, false, true }, new[] { circular.IsClosed, new EllipticArc(new Point2D(0, 0), 2, 1, 0, 5, 1).IsClosed, new EllipticArc(new Point2D(0, 0), 2, 1, 0, 1, 1).IsClosed });
    }
}
