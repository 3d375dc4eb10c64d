namespace City.Data
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public class Spline : ISegment, ICurve, IGeometry
    {
        /// <summary>
        /// Copies the array's references into a new list, and a null array throws.
        /// </summary>
        public Spline(Point2D[] ctrlPoints)
        {
            this._ctrlPoint = new List<Point2D>();
            this._ctrlPoint.AddRange(ctrlPoints);
        }

        public Spline()
        {
            this._ctrlPoint = new List<Point2D>();
        }

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list.
        /// </summary>
        public Point2D GetControlPointAt(int i)
        {
            List<Point2D> ctrlPoint = this._ctrlPoint;
            if (ctrlPoint == null)
            {
                return null;
            }
            return ctrlPoint[i];
        }

        public void InsertControlPointAt(int i, Point2D point)
        {
            this._ctrlPoint.Insert(i, point);
        }

        public void SetControlPointAt(int i, Point2D point)
        {
            this._ctrlPoint[i] = point;
        }

        public virtual void SetEmpty()
        {
            this._ctrlPoint.Clear();
        }

        public virtual Dimension Dimension
        {
            get
            {
                return Dimension.M2Dimension;
            }
        }

        /// <summary>
        /// The box of the vertices ToVarLine samples.
        /// </summary>
        public virtual Envelope Envelope
        {
            get
            {
                return ToVarLine().Envelope;
            }
        }

        public virtual GeometryType GeometryType
        {
            get
            {
                return GeometryType.Spline;
            }
        }

        public virtual bool IsEmpty
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                if (this._ctrlPoint.Count > 0)
                {
                    return false;
                }
                return true;
            }
        }

        public int NumControlPoint
        {
            get
            {
                List<Point2D> ctrlPoint = this._ctrlPoint;
                if (ctrlPoint == null)
                {
                    return 0;
                }
                return ctrlPoint.Count;
            }
        }

        /// <summary>
        /// The first control point itself, or null when there is none.
        /// </summary>
        public virtual Point2D FromPoint
        {
            get
            {
                if (this.NumControlPoint < 1)
                {
                    return null;
                }
                return this._ctrlPoint[0];
            }
        }

        public virtual Point2D ToPoint
        {
            get
            {
                if (this.NumControlPoint < 1)
                {
                    return null;
                }
                return this._ctrlPoint[this._ctrlPoint.Count - 1];
            }
        }

        /// <summary>
        /// Closed when it has more than two control points and the last one equals the first.
        /// </summary>
        public virtual bool IsClosed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                if ((this.NumControlPoint > 2) && (this.FromPoint == this.ToPoint))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Reverses the order of the control points; the curve keeps its shape.
        /// </summary>
        public virtual void ReverseOrientation()
        {
            this._ctrlPoint.Reverse();
        }

        /// <summary>
        /// The curve runs through every control point in order (a Catmull-Rom spline); each span
        /// between two control points is sampled with 16 steps, so n points give 16(n-1)+1
        /// vertices. At the open ends the end point stands in for its missing neighbour; a closed
        /// spline takes its neighbours across the join, so it has no corner there. Fewer than three
        /// points are copied as they are.
        /// </summary>
        public virtual VarLine ToVarLine()
        {
            VarLine line = new VarLine();
            Point2DCollection vertices = line.Vertices;
            int count = this.NumControlPoint;
            if (count < 3)
            {
                for (int i = 0; i < count; i++)
                {
                    vertices.Add(this._ctrlPoint[i]);
                }
                return line;
            }
            bool closed = this.IsClosed;
            for (int i = 0; i < count - 1; i++)
            {
                Point2D p0 = this.GetNeighbour(i - 1, closed);
                Point2D p1 = this._ctrlPoint[i];
                Point2D p2 = this._ctrlPoint[i + 1];
                Point2D p3 = this.GetNeighbour(i + 2, closed);
                for (int j = 0; j < 16; j++)
                {
                    double t = j / 16.0;
                    double t2 = t * t;
                    double t3 = t2 * t;
                    double x = 0.5 * ((2.0 * p1.X) + ((p2.X - p0.X) * t) + ((((2.0 * p0.X) - (5.0 * p1.X)) + (4.0 * p2.X) - p3.X) * t2) + ((((3.0 * p1.X) - p0.X) - (3.0 * p2.X) + p3.X) * t3));
                    double y = 0.5 * ((2.0 * p1.Y) + ((p2.Y - p0.Y) * t) + ((((2.0 * p0.Y) - (5.0 * p1.Y)) + (4.0 * p2.Y) - p3.Y) * t2) + ((((3.0 * p1.Y) - p0.Y) - (3.0 * p2.Y) + p3.Y) * t3));
                    // Add copies the point into the line, so the temporary is freed at once.
                    Point2D vertex = new Point2D(x, y);
                    vertices.Add(vertex);
                    vertex.Dispose();
                }
            }
            vertices.Add(this._ctrlPoint[count - 1]);
            return line;
        }

        /// <summary>
        /// The control point at index, which may lie one step outside the list: an open spline
        /// repeats its end point there, a closed one wraps past the shared first and last point.
        /// </summary>
        private Point2D GetNeighbour(int index, bool closed)
        {
            int count = this._ctrlPoint.Count;
            if (index < 0)
            {
                index = closed ? (index + (count - 1)) : 0;
            }
            else if (index >= count)
            {
                index = closed ? (index - (count - 1)) : (count - 1);
            }
            return this._ctrlPoint[index];
        }

        public List<Point2D> _ctrlPoint;
    }
}
