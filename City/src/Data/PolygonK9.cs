/*
 * Wraps a native polygon made of point groups behind a raw pointer, with _needFree recording
 * whether this wrapper owns it. The parameterless constructor and DetachHandle allocate a fresh
 * owned polygon; the IntPtr constructor and AttachHandle borrow a caller's pointer. FreeNative,
 * reached from Dispose or the finalizer, deletes only owned memory and then clears both fields, so
 * a second Dispose does nothing. The indexer reads group sizes and a flat point buffer through
 * engine functions.
 */
using System;
using System.Runtime.InteropServices;
using static Engine;

namespace City.Data
{
  public partial class PolygonK9 : IDisposable,IHandleWrapper,IGeometry
  {
    public unsafe CPolygon* _polygon;
    /// <summary>
    /// True only when this wrapper must delete the polygon itself.
    /// </summary>
    public bool _needFree;

    public PolygonK9(IntPtr pCPolygon)
    {
      // _needFree starts false here, so AttachHandle deletes nothing and the pointer stays
      // borrowed.
      AttachHandle(pCPolygon);
    }

    /// <summary>
    /// Owns a new polygon with no point groups, which Dispose frees.
    /// </summary>
    public unsafe PolygonK9()
    {
      _polygon = (CPolygon*)Module1.@new((uint)sizeof(CPolygon));
      _needFree = true;
    }

    ~PolygonK9()
    {
      // Finalizer path: only the native polygon is freed.
      Dispose(false);
    }

    private void DisposeManaged()
    {
        FreeNative();
    }

    /// <summary>
    /// Frees the polygon only when this wrapper owns it; a borrowed one is left to its owner.
    /// </summary>
    private unsafe void FreeNative()
    {
        if (_needFree && _polygon != null)
        {
            Module1.CPolygon_Delete(_polygon);
        }
        // Cleared for borrowed pointers too, so a disposed wrapper no longer points into memory it
        // may not own.
        _polygon = null;
        _needFree = false;
    }

    public virtual unsafe void AttachHandle(IntPtr pCPolygon)
    {
        // An owned polygon is deleted before its pointer is overwritten, since nothing else would
        // free it.
        if (_needFree && _polygon != null)
        {
            Module1.CPolygon_Delete(_polygon);
        }
        _polygon = (CPolygon*)pCPolygon.ToPointer();
        _needFree = false;
    }

    /// <summary>
    /// Hands the polygon to the caller, who then owns it. A new empty owned polygon takes its
    /// place.
    /// </summary>
    public virtual unsafe IntPtr DetachHandle()
    {
        CPolygon* polygon = _polygon;
        // Keeps the wrapper usable after the old polygon is handed out.
        _polygon = (CPolygon*)Module1.@new((uint)sizeof(CPolygon));
        _needFree = true;
        return new IntPtr(polygon);
    }

    /// <summary>
    /// Removes every point group in place, so a borrowed polygon is emptied for its owner too.
    /// </summary>
    public virtual unsafe void SetEmpty()
    {
        CModule.czg(_polygon, null, null, 0);
    }
    public virtual unsafe int Count
    {
        get
        {
            return PolygonK9_GetCount(_polygon);
        }
    }

    public virtual unsafe Point2D[] this[int i]
    {
        get
        {
            int k;
            Point2D[] points = null;
            // Only the upper bound is checked against Count.
            if (i >= Count)
            {
                throw new Exception("Index Out Of Range");
            }
            // Groups is an int array of per-group point counts; points are one flat D_DOT array,
            // group after group. With counts {4, 3, 5} and i = 2, pointCount is 5, the start is 4
            // + 3 = 7, and entries 7 to 11 are read.
            int pointCount = *(int*)((byte*)PolygonK9_GetGroups(_polygon) + i * sizeof(int));
            int dmGroupStartIndex = 0;
            for (var j = 0; j < i; j++)
            {
                dmGroupStartIndex += *(int*)((byte*)PolygonK9_GetGroups(_polygon) + j * sizeof(int));
            }
            points = new Point2D[pointCount];
            for (k = 0; k < pointCount; k++)
            {
                IntPtr p = new IntPtr((byte*)PolygonK9_GetPoints(_polygon) + ((dmGroupStartIndex * sizeof(D_DOT)) + (k * sizeof(D_DOT))));
                points[k] = new Point2D(p);
            }
            return points;
        }
    }

    public virtual unsafe IntPtr Handle
    {
      get
      {
        // Gives out the pointer without passing ownership; an owned polygon is still deleted on
        // Dispose.
        return new IntPtr(_polygon);
      }
    }

    public virtual Dimension Dimension
    {
        get
        {
            return Dimension.M2Dimension;
        }
    }

    public virtual GeometryType GeometryType
    {
        get
        {
            return GeometryType.PolygonK9;
        }
    }

    public virtual unsafe bool IsEmpty
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            bool flag;
            // A group count of zero means empty.
            if (PolygonK9_GetCount(_polygon) > 0)
            {
                flag = false;
            }
            else
            {
                flag = true;
            }
            return flag;
        }
    }
      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
      {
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
          // Disposal has already released the polygon, so the finalizer is skipped.
          System.GC.SuppressFinalize(this);
      }
  }
}
