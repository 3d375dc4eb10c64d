/*
 * Keeps a polygon as a managed list of rings and converts it to and from the engine's PolygonK9.
 * In PolygonK9 all vertices sit in one flat array, alongside a vertex count for each ring. The
 * first ring is taken as the exterior and every later ring as interior; FindExteriorRing,
 * FindInteriorRings and the ring counts go only by this order and never consult their ring
 * arguments. The envelope is the union of the ring envelopes.
 */
namespace City.Data
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public class Polygon : IPolygon, IGeometry, IDisposable
    {
        public Polygon()
        {
            // The ring collection is created here and never replaced, so the members below use it
            // without a null check.
            this._rings = new RingCollection();
        }

        private void ReleaseManaged()
        {
            this.ReleaseUnmanaged();
        }

        private void ReleaseUnmanaged()
        {
        }

        public static unsafe Polygon FromPolygonK9(PolygonK9 polygonk9)
        {
            int index;
            CPolygon* polygon;
            int vertexIndex;
            Point2DCollection points = null;
            Polygon result = null;
            int dotIndex;
            int offset = 0;
            Point2D location = null;
            result = new Polygon();
            polygon = polygonk9._polygon;
            // czf bounds the ring loop, cze gives each ring's vertex count, and czd is read as an
            // array of doubles holding x, y pairs.
            for (index = 0; index < CModule.czf(polygon); index++)
            {
                points = new Point2DCollection();
                for (vertexIndex = 0; vertexIndex < CModule.cze(polygon)[index]; vertexIndex++)
                {
                    // The rings lie back to back, so ring index starts after the vertices of the
                    // rings before it.
                    dotIndex = offset + vertexIndex;
                    // Example: with rings of 4 and 5 vertices, vertex 1 of ring 1 is dot 5, read
                    // from doubles 10 and 11.
                    location = new Point2D(((double*) CModule.czd(polygon))[dotIndex * 2], ((double*) CModule.czd(polygon))[(dotIndex * 2) + 1]);
                    points.Add(location);
                }
                result.Rings.Add(new Ring(points));
                // The offset moves past this ring only after its vertices are read, so the next
                // ring starts right after them.
                offset += CModule.cze(polygon)[index];
            }
            return result;
        }

        public unsafe PolygonK9 ToPolygonK9()
        {
            int index;
            int ringCount;
            int ringIndex;
            int vertexTotal;
            int* vertexCounts;
            List<VarLine> lines;
            IEnumerator<Ring> ringEnumerator;
            D_DOT* dots;
            PolygonK9 polygonK9 = null;
            IEnumerator<Point2D> vertexEnumerator = null;
            Point2D current = null;
            VarLine line = null;
            Ring ring = null;
            polygonK9 = new PolygonK9();
            ringCount = this._rings.Count;
            // The counts buffer is sized from Count before the rings are enumerated; ring i's
            // vertex count goes into slot i.
            vertexCounts = (int*) CModule.csz((uint) (sizeof(int) * ringCount));
            ringIndex = 0;
            vertexTotal = 0;
            lines = new List<VarLine>();
            ringEnumerator = this.Rings.GetEnumerator();
            try
            {
                while (ringEnumerator.MoveNext())
                {
                    ring = ringEnumerator.Current;
                    // Each ring is converted to a VarLine once and kept, so the second pass copies
                    // exactly the vertices whose counts were summed here.
                    line = ring.ToVarLine();
                    lines.Add(line);
                    vertexTotal += line.Vertices.Count;
                    vertexCounts[ringIndex] = line.Vertices.Count;
                    ringIndex++;
                }
            }
            finally
            {
                if (ringEnumerator != null)
                {
                    ringEnumerator.Dispose();
                }
            }
            // One buffer holds every vertex, in ring order, matching the order of the counts
            // buffer.
            dots = (D_DOT*) CModule.csz((uint) (sizeof(D_DOT) * vertexTotal));
            index = 0;
            foreach (VarLine ringLine in lines)
            {
                vertexEnumerator = ringLine.Vertices.GetEnumerator();
                try
                {
                    while (vertexEnumerator.MoveNext())
                    {
                        current = vertexEnumerator.Current;
                        // Each Point2D's _dot is copied byte for byte as one D_DOT at position
                        // index.
                        CModule.memcpy((byte*) dots + (index * sizeof(D_DOT)), current._dot, (uint) sizeof(D_DOT));
                        index++;
                    }
                }
                finally
                {
                    if (vertexEnumerator != null)
                    {
                        vertexEnumerator.Dispose();
                    }
                }
            }
            // czg receives the flat vertices, the counts and the ring count. Both scratch buffers
            // are freed with crm directly after this call.
            CModule.czg(polygonK9._polygon, dots, vertexCounts, ringCount);
            CModule.crm(dots);
            CModule.crm(vertexCounts);
            return polygonK9;
        }

        ~Polygon()
        {
            this.Dispose(false);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseManaged();
            }
            else
            {
                this.ReleaseUnmanaged();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual int ExteriorRingCount
        {
            get
            {
                // There is at most one exterior ring, and it is ring 0.
                if (this._rings.Count >= 1)
                {
                    return 1;
                }
                return 0;
            }
        }

        public virtual int InteriorRingCount
        {
            get
            {
                if (this._rings.Count >= 1)
                {
                    // Example: 3 rings give 1 exterior and 2 interior rings.
                    return (this._rings.Count - 1);
                }
                return 0;
            }
        }

        public virtual RingCollection Rings
        {
            get
            {
                return this._rings;
            }
        }

        public virtual Ring FindExteriorRing(IRing interiorRing)
        {
            // The argument is not used; ring 0 is returned whenever any ring exists.
            if (this._rings.Count < 1)
            {
                return null;
            }
            return this._rings[0];
        }

        public virtual Ring[] FindInteriorRings(IRing exteriorRing)
        {
            // With fewer than two rings the result is null, not an empty array.
            if (this._rings.Count < 2)
            {
                return null;
            }
            Ring[] interiorRings = new Ring[this._rings.Count - 1];
            for (int i = 1; i < this._rings.Count; i++)
            {
                interiorRings[i - 1] = this._rings[i];
            }
            return interiorRings;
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
                IEnumerator<Ring> enumerator;
                Envelope envelope = null;
                enumerator = null;
                Ring ring = null;
                // With no rings the result is a new Envelope with nothing merged into it.
                envelope = new Envelope();
                try
                {
                    enumerator = this.Rings.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        ring = enumerator.Current;
                        envelope.Union(ring.Envelope);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
                return envelope;
            }
        }

        public virtual GeometryType GeometryType
        {
            get
            {
                return GeometryType.Polygon;
            }
        }

        public virtual bool IsEmpty
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // A polygon is empty exactly when it has no rings.
                return (this._rings.Count < 1);
            }
        }

        public virtual void SetEmpty()
        {
            // Clearing the rings makes IsEmpty true and both ring counts 0.
            this._rings.Clear();
        }

        protected RingCollection _rings;
    }
}
