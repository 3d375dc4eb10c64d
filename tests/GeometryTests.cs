using City.Data;
using Xunit;

public class GeometryTests
{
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
    }
}
