/*
 * Holds a circular arc as a center, a radius, and start and end angles in radians, plus a flag
 * that reverses its direction without touching the angles. The constructors and the angle setters
 * reduce angles modulo a full turn (2π) through CModule.fmod. ToVarLine turns the arc into a
 * polyline by sampling SampleAngles, which EllipticArc uses too, and Envelope is taken from that
 * polyline. FromPoint and ToPoint swap the two angles when the arc is reversed.
 */
namespace City.Data
{
    using System;
    using System.Runtime.InteropServices;

    public partial class CircularArc : IGeometry, ICircularArc, ICurve
    {
        public CircularArc(Point2D center, double radius, double startAngle, double endAngle)
        {
            this._center = new Point2D(center.X, center.Y);
            this._radius = radius;
            // Both angles are stored reduced by a full turn. ToVarLine, SampleAngles and IsClosed
            // all work on the difference between these stored values.
            this._startAngle = CModule.fmod(startAngle, 6.2831853071795862);
            this._endAngle = CModule.fmod(endAngle, 6.2831853071795862);
            this._reverse = false;
        }

        public CircularArc(Point2D center, double radius)
        {
            this._center = new Point2D(center.X, center.Y);
            this._radius = radius;
            // With both angles 0 the arc counts as a whole circle: IsClosed is true and ToVarLine
            // sweeps 2π.
            this._startAngle = 0.0;
            this._endAngle = 0.0;
            this._reverse = false;
        }

        public CircularArc()
        {
            this._center = new Point2D(0.0, 0.0);
            this._radius = 0.0;
            this._startAngle = 0.0;
            this._endAngle = 0.0;
            this._reverse = false;
        }

        public virtual void ReverseOrientation()
        {
            // Only the flag flips; the angles stay as stored. ToVarLine, FromPoint and ToPoint
            // read the flag to run the arc backwards.
            this._reverse = !this._reverse;
        }

        public virtual VarLine ToVarLine()
        {
            double startAngle = this._startAngle;
            double endAngle = this._endAngle;
            // An end below the start means the arc crosses angle 0, so the start is moved back one
            // turn. Example: start 3π/2 and end π/2 give start −π/2 and a sweep of π.
            if (startAngle > endAngle)
            {
                startAngle -= 6.2831853071795862;
            }
            // Equal angles mean a whole circle rather than an empty arc, so the sweep becomes 2π.
            double sweep = (CModule.abs(endAngle - startAngle) < double.Epsilon) ? 6.2831853071795862 : (endAngle - startAngle);
            // Dividing by 16 makes SampleAngles produce 16 steps, which is 17 vertices. A whole
            // circle is therefore stepped by π/8.
            return this.ToVarLine(sweep / 16.0);
        }

        /// <summary>
        /// The angles an arc from startAngle to endAngle is sampled at, stepAngle apart, the end
        /// angle included; an end below the start runs across angle 0, equal ones a whole turn.
        /// </summary>
        internal static double[] SampleAngles(double startAngle, double endAngle, double stepAngle)
        {
            // A step of zero or below would give no finite step count for the division further
            // down.
            if (stepAngle <= double.Epsilon)
            {
                throw new Exception("stepAngle must be above 0");
            }
            if (startAngle > endAngle)
            {
                startAngle -= 6.2831853071795862;
            }
            double sweep = (CModule.abs(endAngle - startAngle) < double.Epsilon) ? 6.2831853071795862 : (endAngle - startAngle);
            // The count is rounded up, so the last interval may be shorter than stepAngle. The
            // 1E-09 stops an exact multiple, such as a sweep of π in steps of π/4, from gaining an
            // extra step through rounding. Example: start 0, sweep π, step 1.0 gives ceil(3.14159)
            // = 4 steps and the angles 0, 1, 2, 3, π.
            int steps = (int) Math.Ceiling((sweep / stepAngle) - 1E-09);
            // A sweep much shorter than the step can round to 0 steps; forcing 1 still yields both
            // the start and the end angle.
            if (steps < 1)
            {
                steps = 1;
            }
            double[] angles = new double[steps + 1];
            for (int i = 0; i <= steps; i++)
            {
                // The last angle is set to start plus sweep exactly, instead of steps × stepAngle,
                // so the polyline ends on the arc's end point and never overshoots it.
                angles[i] = (i == steps) ? (startAngle + sweep) : (startAngle + (i * stepAngle));
            }
            return angles;
        }

        /// <summary>
        /// Vertices from the start angle to the end angle at stepAngle apart; the last one is the
        /// end point itself. The span is the one the parameterless ToVarLine measures, and a
        /// reversed arc runs from end to start.
        /// </summary>
        public virtual VarLine ToVarLine(double stepAngle)
        {
            VarLine line = new VarLine();
            Point2DCollection vertices = line.Vertices;
            foreach (double angle in SampleAngles(this._startAngle, this._endAngle, stepAngle))
            {
                // Add copies the point into the line, so the temporary is freed at once.
                Point2D vertex = new Point2D(this._center.X + (this._radius * CModule.cos(angle)), this._center.Y + (this._radius * CModule.sin(angle)));
                vertices.Add(vertex);
                vertex.Dispose();
            }
            // Points are always generated from start to end; a reversed arc is handled by
            // reversing the finished line.
            if (this._reverse)
            {
                line.ReverseOrientation();
            }
            return line;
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
                // A new polyline is sampled on every read, so changes to center, radius or angles
                // show up at once.
                return ToVarLine().Envelope;
            }
        }

        public virtual Point2D FromPoint
        {
            get
            {
                // Both local angles end up holding the same value: the end angle when reversed,
                // otherwise the start angle. The point is then center + radius·(cos, sin) of that
                // angle.
                double startAngle;
                double fromAngle;
                if (this._reverse)
                {
                    fromAngle = this._endAngle;
                }
                else
                {
                    fromAngle = this._startAngle;
                }
                if (this._reverse)
                {
                    startAngle = this._endAngle;
                }
                else
                {
                    startAngle = this._startAngle;
                }
                return new Point2D(this._center.X + (this._radius * CModule.cos(fromAngle)), this._center.Y + (this._radius * CModule.sin(startAngle)));
            }
        }

        public virtual double FromAngle
        {
            get
            {
                return this._startAngle;
            }
            set
            {
                // Applies the same full-turn reduction as the constructor, so IsClosed and
                // SampleAngles see values in the same range.
                this._startAngle = CModule.fmod(value, 6.2831853071795862);
            }
        }

        public virtual GeometryType GeometryType
        {
            get
            {
                return GeometryType.CircularArc;
            }
        }

        /// <summary>
        /// Closed when end and start are the same angle modulo 2π, the full sweep ToVarLine draws.
        /// </summary>
        public virtual bool IsClosed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Angles that are equal, or exactly one turn apart, count as closed. Example: the
                // two-argument constructor leaves 0 and 0, which is closed.
                if (CModule.abs(CModule.fmod(this._endAngle - this._startAngle, 6.2831853071795862)) < double.Epsilon)
                {
                    return true;
                }
                return false;
            }
        }

        public virtual bool IsEmpty
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // A radius of zero or below counts as empty.
                if (this.Radius > double.Epsilon)
                {
                    return false;
                }
                return true;
            }
        }

        public virtual Point2D ToPoint
        {
            get
            {
                double endAngle;
                double toAngle;
                // Mirrors FromPoint: a reversed arc ends at the stored start angle.
                if (this._reverse)
                {
                    toAngle = this._startAngle;
                }
                else
                {
                    toAngle = this._endAngle;
                }
                if (this._reverse)
                {
                    endAngle = this._startAngle;
                }
                else
                {
                    endAngle = this._endAngle;
                }
                return new Point2D(this._center.X + (this._radius * CModule.cos(toAngle)), this._center.Y + (this._radius * CModule.sin(endAngle)));
            }
        }

        public virtual Point2D Center
        {
            get
            {
                return this._center;
            }
            set
            {
                // The coordinates are copied into the arc's own Point2D, so later changes to value
                // do not move the arc. The getter, by contrast, returns that internal object
                // itself, so changing it does move the arc.
                this._center.X = value.X;
                this._center.Y = value.Y;
            }
        }

        public virtual double Radius
        {
            get
            {
                return this._radius;
            }
            set
            {
                this._radius = value;
            }
        }

        public virtual double ToAngle
        {
            get
            {
                return this._endAngle;
            }
            set
            {
                this._endAngle = CModule.fmod(value, 6.2831853071795862);
            }
        }

        public virtual void SetEmpty()
        {
            // SetEmpty resets geometry only; the _reverse flag keeps its value.
            this._center.X = 0.0;
            this._center.Y = 0.0;
            this._startAngle = 0.0;
            this._endAngle = 0.0;
            this._radius = 0.0;
        }

        public Point2D _center;
        public double _radius;
        public double _startAngle;
        public double _endAngle;
        /// <summary>
        /// Direction flag read by ToVarLine, FromPoint and ToPoint; it is false in every
        /// constructor and toggled only by ReverseOrientation.
        /// </summary>
        public bool _reverse;
    }
}
