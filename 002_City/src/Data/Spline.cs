namespace City.Data
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public class Spline : IGeometry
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
        /// This always throws, so there is no spline extent.
        /// </summary>
        public virtual Envelope Envelope
        {
            get
            {
                throw new Exception("no implement");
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

        public List<Point2D> _ctrlPoint;
    }
}
