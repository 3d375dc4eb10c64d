/*
 * Holds a cubic Bézier curve as four control points and turns it into a polyline by sampling. The
 * array always has four slots, filled with origin points by the constructor. SetCoord, SetEmpty
 * and ReverseOrientation write coordinates into the existing point objects rather than replacing
 * them. Envelope and the parameterless ToVarLine both go through ToVarLine(256), so bounds come
 * from sampled vertices. Dispose frees nothing here, since FreeNative has an empty body.
 */
using System;
using System.Runtime.InteropServices;

namespace City.Data
{
  public partial class BezierCurve : IBezierCurve,IGeometry,ICurve,IDisposable
  {
    /// <summary>
    /// Slot 0 is the start, slot 3 the end, and slots 1 and 2 are the inner handles; no method here
    /// replaces a slot, so its length stays 4.
    /// </summary>
    protected Point2D[] _ctrlPntsPtr;

    public BezierCurve()
    {
      // Four separate objects, so writing coordinates through one slot never changes another.
      _ctrlPntsPtr = new Point2D[4];
      _ctrlPntsPtr[0] = new Point2D(0,0);
      _ctrlPntsPtr[1] = new Point2D(0, 0);
      _ctrlPntsPtr[2] = new Point2D(0, 0);
      _ctrlPntsPtr[3] = new Point2D(0, 0);
    }

    private void DisposeManaged()
    {
        FreeNative();
    }

    private void FreeNative()
    {
    }

    public virtual Dimension Dimension
    {
        get
        {
            return Dimension.M2Dimension;
        }
    }
    public virtual Envelope Envelope
    {
        get
        {
            // The bounds come from the 256-step sampled polyline, not from the four control
            // points, which can lie outside the curve.
            return ToVarLine().Envelope;
        }
    }
    public virtual GeometryType GeometryType
    {
        get
        {
            return GeometryType.BezierCurve;
        }
    }
    public virtual bool IsEmpty
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            int isEmpty;
            // Empty means all eight coordinates are zero, the state the constructor and SetEmpty
            // leave; a curve placed with every control point at the origin therefore also reads as
            // empty.
            if ((_ctrlPntsPtr[0].X == 0d) && (_ctrlPntsPtr[0].Y == 0d) && (_ctrlPntsPtr[1].X == 0d) && (_ctrlPntsPtr[1].Y == 0d) && (_ctrlPntsPtr[2].X == 0d) && (_ctrlPntsPtr[2].Y == 0d) && (_ctrlPntsPtr[3].X == 0d) && (_ctrlPntsPtr[3].Y == 0d))
            {
                isEmpty = 1;
            }
            else
            {
                isEmpty = 0;
            }
            return isEmpty != 0;
        }
    }
    public virtual void SetEmpty()
    {
        // Zeroes coordinates in place, so point objects handed out earlier by GetCoord, FromPoint
        // or ToPoint show the change too.
        _ctrlPntsPtr[0].X = 0;
        _ctrlPntsPtr[0].Y = 0;
        _ctrlPntsPtr[1].X = 0;
        _ctrlPntsPtr[1].Y = 0;
        _ctrlPntsPtr[2].X = 0;
        _ctrlPntsPtr[2].Y = 0;
        _ctrlPntsPtr[3].X = 0;
        _ctrlPntsPtr[3].Y = 0;
    }
    public virtual Point2D FromPoint
    {
        get
        {
            // Returns the stored slot object itself, not a copy.
            return _ctrlPntsPtr[0];
        }
    }
    public virtual Point2D ToPoint
    {
        get
        {
            return _ctrlPntsPtr[3];
        }
    }
    public virtual bool IsClosed
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            // Only the first and last control points are compared; the inner handles play no part.
            return _ctrlPntsPtr[0] == _ctrlPntsPtr[3];
        }
    }
    public virtual void ReverseOrientation()
    {
        Point2D tempPoint = null;
        tempPoint = new Point2D();
        // Swaps slot 0 with 3 and slot 1 with 2, so the same shape is traced backwards and
        // FromPoint and ToPoint trade values; swapping only the ends would change the shape.
        tempPoint.X = _ctrlPntsPtr[0].X;
        tempPoint.Y = _ctrlPntsPtr[0].Y;
        _ctrlPntsPtr[0].X = _ctrlPntsPtr[3].X;
        _ctrlPntsPtr[0].Y = _ctrlPntsPtr[3].Y;
        _ctrlPntsPtr[3].X = tempPoint.X;
        _ctrlPntsPtr[3].Y = tempPoint.Y;
        tempPoint.X = _ctrlPntsPtr[1].X;
        tempPoint.Y = _ctrlPntsPtr[1].Y;
        _ctrlPntsPtr[1].X = _ctrlPntsPtr[2].X;
        _ctrlPntsPtr[1].Y = _ctrlPntsPtr[2].Y;
        _ctrlPntsPtr[2].X = tempPoint.X;
        _ctrlPntsPtr[2].Y = tempPoint.Y;
    }
    public virtual VarLine ToVarLine()
    {
        // 256 steps yield 257 vertices.
        return ToVarLine(256);
    }
    /// <summary>
    /// Samples the cubic curve in stepNum even parameter steps, so stepNum + 1 vertices from
    /// FromPoint to ToPoint inclusive; the inner handles 1 and 2 pull the curve but it does not
    /// pass through them.
    /// </summary>
    public virtual VarLine ToVarLine(int stepNum)
    {
        // A stepNum of 0 would divide by zero when computing t.
        if (stepNum < 1)
        {
            throw new Exception("stepNum must be above 0");
        }
        VarLine line = new VarLine();
        Point2DCollection vertices = line.Vertices;
        for (int i = 0; i <= stepNum; i++)
        {
            // With stepNum 4, t runs 0, 0.25, 0.5, 0.75, 1; i equal to stepNum gives exactly 1.0,
            // so the last vertex equals slot 3.
            double t = (double)i / stepNum;
            double s = 1.0 - t;
            // The four weights sum to 1. At t = 0.5 they are 0.125, 0.375, 0.375 and 0.125, so the
            // midpoint is (P0 + 3·P1 + 3·P2 + P3) / 8.
            double b0 = s * s * s;
            double b1 = 3.0 * s * s * t;
            double b2 = 3.0 * s * t * t;
            double b3 = t * t * t;
            // Add copies the point into the line, so the temporary is freed at once.
            Point2D vertex = new Point2D((b0 * _ctrlPntsPtr[0].X) + (b1 * _ctrlPntsPtr[1].X) + (b2 * _ctrlPntsPtr[2].X) + (b3 * _ctrlPntsPtr[3].X), (b0 * _ctrlPntsPtr[0].Y) + (b1 * _ctrlPntsPtr[1].Y) + (b2 * _ctrlPntsPtr[2].Y) + (b3 * _ctrlPntsPtr[3].Y));
            vertices.Add(vertex);
            vertex.Dispose();
        }
        return line;
    }
    public virtual void SetCoord(int index, Point2D point)
    {
        // The check runs before any write, so an invalid index leaves the curve unchanged.
        if ((index < 0) || (index > 3))
        {
            throw new Exception("index must be 0-3");
        }
        // Copies the coordinates instead of storing the caller's object, so later changes to point
        // do not move the curve.
        _ctrlPntsPtr[index].X = point.X;
        _ctrlPntsPtr[index].Y = point.Y;
    }
    public virtual Point2D GetCoord(int index)
    {
        if ((index < 0) || (index > 3))
        {
            throw new Exception("index must be 0-3");
        }
        // The returned object is the live slot, so setting its X or Y edits the curve.
        return _ctrlPntsPtr[index];
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
      {
          // Both branches end in FreeNative.
          if (disposing)
          {
              DisposeManaged();
          }
          else
          {
              FreeNative();
          }
      }

      public void Dispose()
      {
          Dispose(true);
          System.GC.SuppressFinalize(this);
      }
  }
}
