/*
 * Holds an elliptic arc: a center, major and minor radii along the ellipse's own axes, an oblique
 * angle that turns those axes, and start and end parameter angles with a reverse flag. A point at
 * parameter t is (major·cos t, minor·sin t), rotated by the oblique angle and moved to the center.
 * FromPoint, ToPoint and ToVarLine all use this formula. Sampling reuses CircularArc.SampleAngles,
 * so span, step count and closure follow the circular arc's rules.
 */
namespace City.Data
{
    using System;
    using System.Runtime.InteropServices;

    public partial class EllipticArc : IGeometry, IEllipticArc
    {
        public EllipticArc(Point2D center, double majorRadius, double minorRadius, double obliqueAngle, double startAngle, double endAngle)
        {
            this._center = new Point2D(center.X, center.Y);
            this._majorRadius = majorRadius;
            this._minorRadius = minorRadius;
            this._obliqueAngle = obliqueAngle;
            // Only the two parameter angles are reduced modulo a full turn; the oblique angle is
            // stored as given.
            this._startAngle = CModule.fmod(startAngle, 6.2831853071795862);
            this._endAngle = CModule.fmod(endAngle, 6.2831853071795862);
            this._reverse = false;
        }

        public EllipticArc(Point2D center, double majorRadius, double minorRadius, double obliqueAngle)
        {
            this._center = new Point2D(center.X, center.Y);
            this._majorRadius = majorRadius;
            this._minorRadius = minorRadius;
            this._obliqueAngle = obliqueAngle;
            // With both parameter angles 0 the result is a whole ellipse: IsClosed is true and
            // ToVarLine samples the full 2π.
            this._startAngle = 0.0;
            this._endAngle = 0.0;
            this._reverse = false;
        }

        public EllipticArc()
        {
            this._center = new Point2D(0.0, 0.0);
            this._majorRadius = 0.0;
            this._minorRadius = 0.0;
            this._obliqueAngle = 0.0;
            this._startAngle = 0.0;
            this._endAngle = 0.0;
            this._reverse = false;
        }

        public virtual void ReverseOrientation()
        {
            // Only the flag flips. FromPoint, ToPoint and ToVarLine swap ends by reading it.
            this._reverse = !this._reverse;
        }

        public virtual VarLine ToVarLine()
        {
            double startAngle = this._startAngle;
            double endAngle = this._endAngle;
            // An end below the start means the arc crosses parameter 0, so the start is moved back
            // one turn before the sweep is measured.
            if (startAngle > endAngle)
            {
                startAngle -= 6.2831853071795862;
            }
            double sweep = (CModule.abs(endAngle - startAngle) < double.Epsilon) ? 6.2831853071795862 : (endAngle - startAngle);
            // Dividing by 16 gives 16 steps and 17 vertices, the same count as a circular arc.
            return this.ToVarLine(sweep / 16.0);
        }

        /// <summary>
        /// Vertices from the start angle to the end angle at stepAngle apart, each the parametric
        /// point rotated by the oblique angle as in FromPoint; the last one is the end point itself.
        /// A reversed arc runs from end to start.
        /// </summary>
        public virtual VarLine ToVarLine(double stepAngle)
        {
            // The rotation is the same for every vertex, so its cosine and sine are computed once,
            // outside the loop.
            double cosOblique = CModule.cos(this._obliqueAngle);
            double sinOblique = CModule.sin(this._obliqueAngle);
            VarLine line = new VarLine();
            Point2DCollection vertices = line.Vertices;
            foreach (double angle in CircularArc.SampleAngles(this._startAngle, this._endAngle, stepAngle))
            {
                // The angle is the ellipse parameter, not the polar angle of the point. With major
                // 2, minor 1 and t = π/4 the unrotated point is (1.414, 0.707), whose direction is
                // about 26.6° rather than 45°.
                double x = this._majorRadius * CModule.cos(angle);
                double y = this._minorRadius * CModule.sin(angle);
                // Add copies the point into the line, so the temporary is freed at once.
                Point2D vertex = new Point2D(this._center.X + ((x * cosOblique) - (y * sinOblique)), this._center.Y + ((x * sinOblique) + (y * cosOblique)));
                vertices.Add(vertex);
                vertex.Dispose();
            }
            // Vertices are generated start to end, and the finished line is reversed afterwards
            // when the flag is set.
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
                // A new polyline is sampled on each read, so the box reflects the current radii,
                // rotation and angles.
                return ToVarLine().Envelope;
            }
        }

        public virtual Point2D FromPoint
        {
            get
            {
                double cosOblique = CModule.cos(this._obliqueAngle);
                double sinOblique = CModule.sin(this._obliqueAngle);
                Point2D point = new Point2D();
                // A reversed arc starts at the stored end angle; the rest is the same point
                // formula ToVarLine uses.
                double angle = this._reverse ? this._endAngle : this._startAngle;
                point.X = this._center.X + (((this._majorRadius * CModule.cos(angle)) * cosOblique) - ((this._minorRadius * CModule.sin(angle)) * sinOblique));
                point.Y = this._center.Y + (((this._majorRadius * CModule.cos(angle)) * sinOblique) + ((this._minorRadius * CModule.sin(angle)) * cosOblique));
                return point;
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
                // Same reduction as the constructor, so start and end stay comparable for
                // SampleAngles and IsClosed.
                this._startAngle = CModule.fmod(value, 6.2831853071795862);
            }
        }

        public virtual GeometryType GeometryType
        {
            get
            {
                return GeometryType.EllipticArc;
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
                // Equal angles, or angles exactly a whole turn apart, count as closed.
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
                // If either radius is at or below epsilon the arc is empty, because the ellipse
                // then collapses to a segment or a point.
                if ((this._majorRadius > double.Epsilon) && (this._minorRadius > double.Epsilon))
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
                double cosOblique = CModule.cos(this._obliqueAngle);
                double sinOblique = CModule.sin(this._obliqueAngle);
                Point2D point = new Point2D();
                // A reversed arc ends at the stored start angle.
                double angle = this._reverse ? this._startAngle : this._endAngle;
                point.X = this._center.X + (((this._majorRadius * CModule.cos(angle)) * cosOblique) - ((this._minorRadius * CModule.sin(angle)) * sinOblique));
                point.Y = this._center.Y + (((this._majorRadius * CModule.cos(angle)) * sinOblique) + ((this._minorRadius * CModule.sin(angle)) * cosOblique));
                return point;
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
                // The coordinates are copied into the arc's own Point2D; the getter returns that
                // internal object itself.
                this._center.X = value.X;
                this._center.Y = value.Y;
            }
        }

        public virtual double MajorRadius
        {
            get
            {
                return this._majorRadius;
            }
            set
            {
                this._majorRadius = value;
            }
        }

        public virtual double MinorRadius
        {
            get
            {
                return this._minorRadius;
            }
            set
            {
                this._minorRadius = value;
            }
        }

        public virtual double ObliqueAngle
        {
            get
            {
                return this._obliqueAngle;
            }
            set
            {
                // Stored without reduction, unlike the parameter angles; cos and sin give the same
                // rotation for any multiple of a turn.
                this._obliqueAngle = value;
            }
        }

        public virtual double EndAngle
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
            this._center.X = 0.0;
            this._center.Y = 0.0;
            this._majorRadius = 0.0;
            this._minorRadius = 0.0;
            this._obliqueAngle = 0.0;
            this._startAngle = 0.0;
            // SetEmpty leaves the _reverse flag unchanged.
            this._endAngle = 0.0;
        }

        public Point2D _center;
        public double _majorRadius;
        public double _minorRadius;
        public double _obliqueAngle;
        public double _startAngle;
        public double _endAngle;
        /// <summary>
        /// Direction flag, false after construction and toggled only by ReverseOrientation.
        /// </summary>
        public bool _reverse;
    }
}
