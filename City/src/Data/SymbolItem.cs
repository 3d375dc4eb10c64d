/*
 * Wraps a native CGarnebexSymbolItem and maps its fields to typed properties by reading and
 * writing at fixed byte offsets. Ownership works as in Symbol: the parameterless constructor and
 * DetachHandle allocate an owned item that Dispose frees, while an attached pointer stays with the
 * caller. Reading Geometry uses the type int at offset 0 to choose which part of the item becomes
 * a geometry object. Writing Geometry picks the part by the runtime type of the value. Position
 * and annotation properties work on fixed parts at 192 and 208.
 */
using System;

namespace City.Data
{
    unsafe public partial class SymbolItem : IHandleWrapper, IDisposable
    {
        public SymbolItem(IntPtr pCGarnebexSymbolItem)
        {
            AttachHandle(pCGarnebexSymbolItem);
        }

        /// <summary>
        /// Owns a new empty item, all parts zeroed; Dispose frees it.
        /// </summary>
        public SymbolItem()
        {
            _pCGarnebexSymbolItem = (CGarnebexSymbolItem*)Module1.@new((uint)sizeof(CGarnebexSymbolItem));
            _needFree = true;
        }
        /// <summary>
        /// The native item that every property reads and writes directly.
        /// </summary>
        public CGarnebexSymbolItem* _pCGarnebexSymbolItem;
        /// <summary>
        /// True when Dispose must free the item through Module1.cnz.
        /// </summary>
        public bool _needFree;

        private void DisposeUserResources()
        {
            DisposeNativeResources();
        }

        /// <summary>
        /// Frees only an owned item, then nulls the pointer so a second Dispose does nothing.
        /// </summary>
        private void DisposeNativeResources()
        {
            if (_needFree && _pCGarnebexSymbolItem != null)
            {
                CGarnebexSymbolItem *item = _pCGarnebexSymbolItem;
                if (item != null)
                {
                    Module1.cnz(item, 1);
                }
                _pCGarnebexSymbolItem = null;
            }
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeUserResources();
            }
            else
            {
                DisposeNativeResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region IHandleWrapper Members
        /// <summary>
        /// When the current item is owned, it is freed first. The new pointer is then wrapped as
        /// not owned, so Dispose leaves it to the caller.
        /// </summary>
        public virtual void AttachHandle(IntPtr pCGarnebexSymbolItem)
        {
            if (_needFree && _pCGarnebexSymbolItem != null)
            {
                CGarnebexSymbolItem *item = _pCGarnebexSymbolItem;
                if (item != null)
                {
                    Module1.cnz(item, 1);
                }
            }
            _pCGarnebexSymbolItem = (CGarnebexSymbolItem*)pCGarnebexSymbolItem.ToPointer();
            _needFree = false;
        }

        /// <summary>
        /// Hands the item to the caller, who then owns it. A new empty owned item takes its place.
        /// </summary>
        public virtual IntPtr DetachHandle()
        {
            CGarnebexSymbolItem* item = _pCGarnebexSymbolItem;
            _pCGarnebexSymbolItem = (CGarnebexSymbolItem*)Module1.@new((uint)sizeof(CGarnebexSymbolItem));
            _needFree = true;
            return new IntPtr(item);
        }

        public virtual IntPtr Handle
        {
            get
            {
                return new IntPtr(_pCGarnebexSymbolItem);
            }
        }

        #endregion


        //类型
        public SymbolItemType Type
        {
            // Type is the int at offset 0, and Geometry switches on that same int, so set Type
            // before reading Geometry back.
            get { SymbolItemType type = (SymbolItemType)(*(int*)_pCGarnebexSymbolItem); return type; }
            set { *(int*)_pCGarnebexSymbolItem = (Int32)value; }
        }

        //线宽模式
        public SymbolItemPenWidthMode PenWidthMode
        {
            // Like Type, these properties write straight into the native item with no checks, so a
            // value outside its enum is stored as is.
            get { SymbolItemPenWidthMode widthMode = (SymbolItemPenWidthMode)(*(int*)((byte*)_pCGarnebexSymbolItem + 4)); return widthMode; }
            set { *(int*)((byte*)_pCGarnebexSymbolItem + 4) = (Int32)value; }
        }

        //固有线宽
        public Int16 IntrinsicPenWidth
        {
            // A 16-bit field at offset 8, so values above 32767 cannot be stored.
            get { Int16 penWidth = *(Int16*)((byte*)_pCGarnebexSymbolItem + 8); return penWidth; }
            set { *(Int16*)((byte*)_pCGarnebexSymbolItem + 8) = value; }
        }

        //颜色模式
        public SymbolItemColorMode ColorMode
        {
            get { SymbolItemColorMode colorMode = (SymbolItemColorMode)(*(int*)((byte*)_pCGarnebexSymbolItem + 12)); return colorMode; }
            set { *(int*)((byte*)_pCGarnebexSymbolItem + 12) = (Int32)value; }
        }

        //固有颜色
        public Int16 IntrinsicColor
        {
            get { Int16 color = *(Int16*)((byte*)_pCGarnebexSymbolItem + 16); return color; }
            set { *(Int16*)((byte*)_pCGarnebexSymbolItem + 16) = value; }
        }

        //几何
        public IGeometry Geometry
        {
            // Builds a new geometry object from the part that Type names.
            get
            {
                IGeometry geo;
                switch ((*(System.Int32*)_pCGarnebexSymbolItem))
                {
                    case (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_Lin:
                        {
                            // The line is built from the address at offset 20 inside this item.
                            IntPtr pCVarLine = (IntPtr)((byte*)_pCGarnebexSymbolItem + 20);
                            geo = new VarLine(pCVarLine);
                            break;
                        }
                    case (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_Fill:
						{
							// The fill polygon at offset 168 is turned into a Polygon through
							// PolygonK9.
							IntPtr pCPolygonK9 = (IntPtr)((byte*)_pCGarnebexSymbolItem + 168);
							geo = Polygon.FromPolygonK9(new PolygonK9(pCPolygonK9));
                            break;
                        }
                    case (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_Font:
                        {
                            throw new Exception("symbol item type must not be SYMBOL_ITEM_TYPE_Font");
                        }
                    // Circle and CircleArc both come back as a full circle from the centre at 104
                    // and 112 and the radius at 120. The angles at 128 and 136 are read only for
                    // CircleArc2.
                    case (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_Circle:
                    case (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_CircleArc:
                        {
                            Point2D center = new Point2D(*(double*)((byte*)_pCGarnebexSymbolItem + 104), *(double*)((byte*)_pCGarnebexSymbolItem + 112));
                            geo = new CircularArc(center, *(double*)((byte*)_pCGarnebexSymbolItem + 120));
                            break;
                        }

                    case (int)CPP_SYMBOL_ITEM_TYPE.SYMBOL_ITEM_TYPE_CircleArc2:
                        {
                            Point2D center = new Point2D(*(double*)((byte*)_pCGarnebexSymbolItem + 104), *(double*)((byte*)_pCGarnebexSymbolItem + 112));
                            geo = new CircularArc(center, *(double*)((byte*)_pCGarnebexSymbolItem + 120), *(double*)((byte*)_pCGarnebexSymbolItem + 128), *(double*)((byte*)_pCGarnebexSymbolItem + 136));
                            break;
                        }

                    // Any other Type value throws.
                    default:
                        throw new Exception("unknown type");
                }
                return geo;
            }
            // Picks a branch by the exact runtime type name, so a subclass of a listed type falls
            // through to the exception, and a null value throws at GetType. The setter does not
            // write Type at offset 0, so set Type to match or the getter will read a different
            // part.
            set
            {
                VarLine varLine = null;
                CircularArc arc = null;
                EllipticArc ellipticArc = null;
                Spline spline = null;
                Envelope env = null;
                VarLine envVarLine = null;
                Polygon polygon = null;
                if (value.GetType().FullName == "City.Data.VarLine")
                {
                    varLine = (VarLine)value;
                    // The native call copies the line into the part at offset 20.
                    Module1.ctu((CVarLine*)((byte*)_pCGarnebexSymbolItem + 20), varLine._varLine);
                }
                else
                {
                    if (value.GetType().FullName == "City.Data.CircularArc")
                    {
                        arc = (CircularArc)value;

                        // A closed arc stores 1 in the byte at 60 and writes only centre and
                        // radius. An open arc stores 4 and also writes the from and to angles at
                        // 128 and 136.
                        if (arc.IsClosed)
                        {
                            *(System.SByte*)((byte*)_pCGarnebexSymbolItem + 60) = 1;
                            *(double*)((byte*)_pCGarnebexSymbolItem + 104) = arc.Center.X;
                            *(double*)((byte*)_pCGarnebexSymbolItem + 112) = arc.Center.Y;
                            *(double*)((byte*)_pCGarnebexSymbolItem + 120) = arc.Radius;
                        }
                        else
                        {
                            *(System.SByte*)((byte*)_pCGarnebexSymbolItem + 60) = 4;
                            *(double*)((byte*)_pCGarnebexSymbolItem + 104) = arc.Center.X;
                            *(double*)((byte*)_pCGarnebexSymbolItem + 112) = arc.Center.Y;
                            *(double*)((byte*)_pCGarnebexSymbolItem + 120) = arc.Radius;
                            *(double*)((byte*)_pCGarnebexSymbolItem + 128) = arc.FromAngle;
                            *(double*)((byte*)_pCGarnebexSymbolItem + 136) = arc.ToAngle;
                        }
                    }
                    else
                    {
                        if (value.GetType().FullName == "City.Data.EllipticArc")
                        {

                            ellipticArc = (EllipticArc)value;
                            // Ellipses, splines and envelopes are turned into a VarLine, the byte
                            // at 60 is set to 0, and the line is written into the part at 56
                            // rather than the one at 20.
                            varLine = ellipticArc.ToVarLine();

                            *(System.SByte*)((byte*)_pCGarnebexSymbolItem + 60)=0;
                            Module1.dbd((CAnyLine*)((byte*)_pCGarnebexSymbolItem + 56), varLine._varLine);
                            
                        }
                        else
                        {
                            if (value.GetType().FullName == "City.Data.Spline")
                            {

                                spline = (Spline)value;
                                varLine = spline.ToVarLine();
                                *(System.SByte*)((byte*)_pCGarnebexSymbolItem + 60)=0;
                             Module1.dbd((CAnyLine*)((byte*)_pCGarnebexSymbolItem + 56), varLine._varLine);  
                            }
                            else
                            {
                                if (value.GetType().FullName == "City.Data.Envelope")
                                {

                                    env = (Envelope)value;
                                    envVarLine = env.ToVarLine();

                                    *(System.SByte*)((byte*)_pCGarnebexSymbolItem + 60)=0;
                              Module1.dbd((CAnyLine*)((byte*)_pCGarnebexSymbolItem + 56), envVarLine._varLine);    
                                }
                                    else if (value.GetType().FullName == "City.Data.Polygon")
                                {
                                    polygon = (Polygon)value;
                                    // Converted to PolygonK9 and copied into the polygon part at
                                    // offset 168.
                                    Module1.cuf((CPolygon*)((byte*)_pCGarnebexSymbolItem + 168), polygon.ToPolygonK9()._polygon);
                                }
                               else
                                {
                                    throw new Exception("unsupport geometry type");
                                }
                            }
                        }
                    }

                }
            }
        }


        //定位点
        public Point2D AnnotationPosition
        {
            get
            {
                // The Point2D is built from the address at 192; the setter writes X there and Y at
                // 200.
                Point2D pos = new Point2D((IntPtr)((byte*)_pCGarnebexSymbolItem + 192)); return pos;
            }
            set
            {
                *(double*)((byte*)_pCGarnebexSymbolItem + 192) = value.X;
                *(double*)((byte*)_pCGarnebexSymbolItem + 200) = value.Y;
            }
        }

        //文本注记
        public ITextAnnotation Annotation
        {
            get
            {
                // Built from the address at offset 208 inside this item.
                return new TextAnnotation(
                    (IntPtr)((byte*)_pCGarnebexSymbolItem + 208));
            }
            set
            {
                TextAnnotation text = null;
                // Only an exact TextAnnotation is accepted, and Module1.dfd copies its native data
                // to offset 208. Any other type throws, and null throws at GetType.
                if (value.GetType().FullName == "City.Data.TextAnnotation")
                {
                    text = (TextAnnotation)value;
                    Module1.dfd((CAnnDat*)((byte*)_pCGarnebexSymbolItem + 208), text._pCAnnDat);
                }
                else
                {
                    throw new Exception("no implement");
                }
            }
        }
    }
}
