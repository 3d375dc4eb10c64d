/*
 * Wraps a native CVarLine pointer, and _needFree marks a line that this object created and must
 * delete. AttachHandle frees an owned line before borrowing another, DetachHandle hands the line
 * out and creates a new one, and Dispose deletes only an owned line. Vertices, ReverseOrientation
 * and Envelope all work directly on the native vertex storage, so every wrapper of the same
 * pointer sees their changes.
 */
using System;

namespace City.Data
{
    /// <summary>
    /// Wraps one native CVarLine, a run of 2D vertices. VarLine() owns a new empty line;
    /// VarLine(IntPtr) borrows one that another object keeps alive.
    /// </summary>
    public unsafe class VarLine : IVarLine, ISegment, IHandleWrapper, IDisposable
    {
        internal CVarLine* _varLine;
        internal bool _needFree;

        public VarLine()
        {
            _varLine = Module1.CVarLine_New();
            _needFree = true;
        }

        public VarLine(IntPtr pCVarLine)
        {
            AttachHandle(pCVarLine);
        }

        /// <summary>
        /// Borrowed lines are never deleted here, so the caller must keep them alive.
        /// </summary>
        public virtual void AttachHandle(IntPtr pCVarLine)
        {
            if (_needFree && _varLine != null)
                Module1.CVarLine_Delete(_varLine);
            _varLine = (CVarLine*)pCVarLine.ToPointer();
            _needFree = false;
        }

        public virtual IntPtr DetachHandle()
        {
            CVarLine* line = _varLine;
            _varLine = Module1.CVarLine_New();
            _needFree = true;
            return new IntPtr(line);
        }

        public virtual IntPtr Handle
        {
            get { return new IntPtr(_varLine); }
        }

        /// <summary>
        /// A live view: points added through it go straight into the native line.
        /// </summary>
        public virtual Point2DCollection Vertices
        {
            // A new collection wrapper is built on every access.
            get { return new Point2DCollection(new IntPtr(_varLine)); }
        }

        public virtual Point2D FromPoint
        {
            // When cxa returns less than 1, FromPoint and ToPoint are null instead of indexing an
            // empty collection.
            get { return Module1.cxa(_varLine) < 1 ? null : Vertices[0]; }
        }

        public virtual Point2D ToPoint
        {
            get { return Module1.cxa(_varLine) < 1 ? null : Vertices[Module1.cxa(_varLine) - 1]; }
        }

        /// <summary>
        /// Closed when it has more than two vertices and the last one equals the first.
        /// </summary>
        public virtual bool IsClosed
        {
            get { return Module1.cxa(_varLine) > 2 && FromPoint == ToPoint; }
        }

        public virtual void ReverseOrientation()
        {
            // Vertices are swapped in place from both ends toward the middle: with five vertices,
            // 0↔4 and 1↔3 swap and vertex 2 stays.
            D_DOT* dots = (D_DOT*)Module1.cxb(_varLine);
            for (int i = 0, j = Module1.cxa(_varLine) - 1; i < j; i++, j--)
            {
                D_DOT temp = dots[i];
                dots[i] = dots[j];
                dots[j] = temp;
            }
        }

        public virtual VarLine ToVarLine()
        {
            VarLine varline = new VarLine();
            // The new line is owned by the returned wrapper, which the caller must dispose.
            Module1.ctu(varline._varLine, _varLine);
            return varline;
        }

        public virtual Envelope Envelope
        {
            get
            {
                // Starting from the empty values lets the first vertex set all four sides; a line
                // with no vertices gives back an empty envelope.
                Envelope envelope = new Envelope();
                foreach (Point2D point in Vertices)
                {
                    envelope.XMin = Math.Min(envelope.XMin, point.X);
                    envelope.YMin = Math.Min(envelope.YMin, point.Y);
                    envelope.XMax = Math.Max(envelope.XMax, point.X);
                    envelope.YMax = Math.Max(envelope.YMax, point.Y);
                }
                return envelope;
            }
        }

        public virtual Dimension Dimension { get { return Dimension.M2Dimension; } }
        public virtual GeometryType GeometryType { get { return GeometryType.VarLine; } }
        public virtual bool IsEmpty { get { return Module1.cxa(_varLine) < 1; } }

        public virtual void SetEmpty()
        {
            Module1.cwz(_varLine, null, 0, 2, 0);
        }

        public void Dispose()
        {
            if (_needFree && _varLine != null)
                Module1.CVarLine_Delete(_varLine);
            _varLine = null;
            _needFree = false;
            GC.SuppressFinalize(this);
        }
    }
}
