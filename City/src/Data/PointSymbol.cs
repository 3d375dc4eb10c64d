/*
 * Wraps a native point-symbol record held by pointer, exposes its fields as typed properties, and
 * draws it into bitmaps through a native draw call. A record is either borrowed, through the
 * pointer constructor and AttachHandle, or owned, through the parameterless constructor and the
 * replacement DetachHandle allocates; _needFree records which. Only owned records are deleted, by
 * Dispose or the finalizer through FreeNative. The field properties read and write the record in
 * place, so native code sharing the same pointer sees each change at once. The nested PAD owns a
 * separate native block of one-byte flags, one per symbol field, read and written as booleans.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using City.Data;

namespace City.Data
{

    /// <summary>
    /// 点符号处理类
    /// </summary>
    public unsafe partial class PointSymbol : IHandleWrapper, IGeometrySymbol, IDisposable
    {
        /// <summary>
        /// Every field property dereferences this pointer, so the properties must not be used once
        /// an owned record has been freed and the pointer set to null.
        /// </summary>
        internal PNTSYMBOL_INFOstruct* _pntInfo; //指向C结构的指针
        /// <summary>
        /// True only while this object allocated the record and must delete it; borrowed pointers
        /// leave it false so their native owner keeps control of their lifetime.
        /// </summary>
        internal bool _needFree;
        /// <summary>
        ///点符号边缘FCODE恢复信息
        /// </summary>
        public PAD Pad;
        /// <summary>
        /// Borrows the record: the pointer is stored as given, with no null check, and Dispose will
        /// not delete it, so the caller must keep it alive while this object uses it. A fresh PAD
        /// block is still allocated here.
        /// </summary>
        public PointSymbol(IntPtr pPNT_INFO)
        {
            _pntInfo = (PNTSYMBOL_INFOstruct*)pPNT_INFO;
            _needFree = false;
            Pad = new PAD();
        }

        /// <summary>
        /// Owns a new record with every field zero, which Dispose deletes.
        /// </summary>
        public PointSymbol()
        {
            // The native allocator is given the struct's byte size, which sizeof yields in this
            // unsafe context, cast to uint for its parameter.
            _pntInfo = (PNTSYMBOL_INFOstruct*)Module1.@new((uint)sizeof(PNTSYMBOL_INFOstruct));
            _needFree = true;
            Pad = new PAD();
        }

        private void OnDispose()
        {
            FreeNative();
        }

        /// <summary>
        /// Shared by explicit disposal and the finalizer; clearing both the pointer and the flag
        /// makes a second call do nothing, so repeated Dispose calls never delete twice.
        /// </summary>
        private void FreeNative()
        {
            if (_needFree)
            {
                Module1.delete(_pntInfo);
                _pntInfo = null;
                _needFree = false;
            }
        }

        /// <summary>
        ///将一个符号句柄关联到PointSymbol对象
        /// </summary>
        /// <param name="pPNT_INFO">C#中用IntPtr类型来表示C中的一个指针</param>
        public virtual void AttachHandle(IntPtr pPNT_INFO)
        {
            // An owned record is deleted before the pointer is replaced, since nothing else holds
            // it; after this method the object only borrows.
            if (_needFree)
            {
                Module1.delete(_pntInfo);
            }
            _pntInfo = (PNTSYMBOL_INFOstruct*)pPNT_INFO;
            _needFree = false;
        }

        /// <summary>
        /// Hands the record to the caller, who then owns it. A new zeroed owned record takes its
        /// place, so the properties stay usable.
        /// </summary>
        public virtual IntPtr DetachHandle()
        {
            // Ownership of the old record passes to the caller only if this object owned it; a
            // borrowed record is returned unchanged and stays with its original owner. The
            // replacement allocated next is owned, so Dispose deletes it.
            PNTSYMBOL_INFOstruct* info = _pntInfo;
            _pntInfo = (PNTSYMBOL_INFOstruct*)Module1.@new((uint)sizeof(PNTSYMBOL_INFOstruct));
            _needFree = true;
            return new IntPtr(info);
        }

        public virtual IntPtr Handle
        {
            // Exposes the raw pointer without passing ownership; it becomes IntPtr.Zero once an
            // owned record has been freed.
            get { return new IntPtr(_pntInfo); }
        }

        public virtual SymbolType Type
        {
            // Constant, independent of the record's contents.
            get { return SymbolType.Point; }
        }

        //下面是点符号的属性
        public static PointSymbol Default//获取默认一个PointSymbol对象
        {
            // Each read allocates a new owned record, so callers get independent instances and
            // should dispose each one.
            get { return new PointSymbol(); }
        }

        public int LibId
        {
            get { return _pntInfo->LibId; }
            // The record keeps 16 bits, so in an unchecked context only the low 16 bits survive:
            // 70000 is stored as 4464 and read back as 4464.
            set { _pntInfo->LibId = (short)value; }
        }

        public int SymboleId
        {
            get { return _pntInfo->SymboleId; }
            set { _pntInfo->SymboleId = value; }
        }

        public double Height
        {
            get { return _pntInfo->Height; }
            // The double is narrowed to float, so a value may read back slightly changed: 0.1
            // returns as 0.100000001490116. Width, Angle and the three pen widths below narrow the
            // same way.
            set { _pntInfo->Height = (float)value; }
        }

        public double Width
        {
            get { return _pntInfo->Width; }
            set { _pntInfo->Width = (float)value; }
        }

        public double Angle
        {
            get { return _pntInfo->Angle; }
            set { _pntInfo->Angle = (float)value; }
        }

        public double PenWidth
        {
            get { return _pntInfo->PenWidth; }
            set { _pntInfo->PenWidth = (float)value; }
        }

        public double PenWidth1
        {
            get { return _pntInfo->PenWidth1; }
            set { _pntInfo->PenWidth1 = (float)value; }
        }

        public double PenWidth2
        {
            get { return _pntInfo->PenWidth2; }
            set { _pntInfo->PenWidth2 = (float)value; }
        }

        public int Color
        {
            // Colours are stored and returned as raw ints, with no conversion to or from
            // System.Drawing.Color.
            get { return _pntInfo->Color; }
            set { _pntInfo->Color = value; }
        }

        public int Color1
        {
            get { return _pntInfo->Color1; }
            set { _pntInfo->Color1 = value; }
        }

        public int Color2
        {
            get { return _pntInfo->Color2; }
            set { _pntInfo->Color2 = value; }
        }

        public SymbolOverlayMode OverlayMode
        {
            // Stored as one signed byte; enum values outside -128..127 wrap when set, and the
            // getter casts back without checking the value is defined.
            get { return (SymbolOverlayMode)_pntInfo->OverlayMode; }
            set { _pntInfo->OverlayMode = (sbyte)value; }
        }
        /// <summary>
        /// Unused)
        /// </summary>
        [Obsolete("Unused)")]
        public sbyte fillflg
        {
            // Still maps straight onto the record field, so setting it changes the native record
            // despite the Obsolete marking.
            get { return _pntInfo->fillflg; }
            set { _pntInfo->fillflg = value; }
        }
        /// <summary>
        /// Unused)
        /// </summary>
        [Obsolete("Unused)")]
        public double BackExpand
        {
            get { return _pntInfo->BackExpand; }
            set { _pntInfo->BackExpand = (float)value; }
        }

        /// <summary>
        /// Unused)
        /// </summary>
        [Obsolete("Unused)")]
        public int BackColor
        {
            get { return _pntInfo->BackColor; }
            set { _pntInfo->BackColor = value; }
        }

        /// <summary>
        /// 创建符号库中第 libId 库第 symbId 点符号的 位图
        /// </summary>
        /// <param name="size">需要返回符号的大小</param>
        public virtual Bitmap ToBitmap(Size size)
        {
            Bitmap result = null;
            // The bitmap is 32-bit ARGB and belongs to the caller, who should dispose it; a zero
            // or negative width or height makes the Bitmap constructor throw ArgumentException
            // before anything is drawn.
            result = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb); ;
            ToBitmap(result);
            return result;
        }

        /// <summary>
        /// Draws the symbol into the given bitmap, over the whole of it, through the bitmap's
        /// device context.
        /// </summary>
        public virtual void ToBitmap(Bitmap bitMap)
        {
            // Graphics.FromImage throws for indexed pixel formats, so the bitmap passed in needs a
            // non-indexed format.
            Graphics graphics = Graphics.FromImage(bitMap);
            IntPtr hdc = graphics.GetHdc();
            try
            {
                // The native drawer receives the GDI device context and the full pixel size, so
                // the symbol is fitted to the whole bitmap.
                Module1.PNTSYMBOL_INFOstruct_Draw(_pntInfo, hdc, bitMap.Width, bitMap.Height);
            }
            finally
            {
                // The device context must be released before the Graphics is disposed and before
                // GDI+ uses the bitmap again; the finally block does both even when the native
                // draw throws.
                graphics.ReleaseHdc(hdc);
                graphics.Dispose();
            }
        }

        #region IDisposable 成员

        ~PointSymbol()
        {
            // Runs only if Dispose was never called; it reaches the same FreeNative, so an owned
            // record is still deleted.
            Dispose(false);
        }

        /// <summary>
        /// Both branches end in FreeNative, so explicit and finalizer cleanup free exactly the same
        /// native record and nothing managed.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                OnDispose();
            }
            else
            {
                FreeNative();
            }
        }

        /// <summary>
        /// 释放非托管资源
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // After explicit disposal the finalizer is skipped; running it anyway would do
            // nothing, since FreeNative has already cleared the flag.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region PointSymbol 回读信息类
        /// <summary>
        /// 点符号回读信息类
        /// </summary>
        public class PAD : IDisposable
        {
            /// <summary>
            /// Always allocated by this PAD itself and set to null once it is freed.
            /// </summary>
            public PNT_PAD* _pPNT_PAD;

            /// <summary>
            /// Allocates the 15 flag bytes, all cleared; FreeNative deletes them.
            /// </summary>
            public PAD()
            {
                _pPNT_PAD = (PNT_PAD*)Module1.@new((uint)sizeof(PNT_PAD));
            }

            ~PAD()
            {
                Dispose(false);
            }

            private void OnDispose()
            {
                FreeNative();
            }

            private void FreeNative()
            {
                // The null check turns repeated Dispose calls, or finalization after Dispose, into
                // no-ops.
                if (_pPNT_PAD != null)
                {
                    Module1.delete(_pPNT_PAD);
                    _pPNT_PAD = null;
                }
            }

            public IntPtr Handle
            {
                // Raw pointer without ownership; it reads IntPtr.Zero after disposal.
                get { return new IntPtr(_pPNT_PAD); }
            }
            public bool LibId
            {
                // Each flag is one signed byte: the setter writes exactly 1 or 0, while the getter
                // treats any nonzero byte as true, so a 2 written by native code reads as true.
                // Every flag below follows this rule.
                [return: MarshalAs(UnmanagedType.U1)]
                get { return _pPNT_PAD->LibId != 0;  }
                [param: MarshalAs(UnmanagedType.U1)]    set { _pPNT_PAD->LibId = (sbyte)((value) ? 1 : 0); }
            }

            public bool SymboleId
            {
                [return: MarshalAs(UnmanagedType.U1)] 
                get {  return _pPNT_PAD->SymboleId != 0;  }
                [param: MarshalAs(UnmanagedType.U1)]   set { _pPNT_PAD->SymboleId = (sbyte)((value) ? 1 : 0); }
            }

            public bool Height
            {
                [return: MarshalAs(UnmanagedType.U1)] 
                get {  return _pPNT_PAD->Height != 0; }
                [param: MarshalAs(UnmanagedType.U1)]   set { _pPNT_PAD->Height = (sbyte)((value) ? 1 : 0); }
            }

            public bool Width
            {
                [return: MarshalAs(UnmanagedType.U1)] 
                get { return _pPNT_PAD->Width != 0;  }
                [param: MarshalAs(UnmanagedType.U1)]   set { _pPNT_PAD->Width = (sbyte)((value) ? 1 : 0); }
            }

            public bool Angle
            {
                [return: MarshalAs(UnmanagedType.U1)] 
                get { return _pPNT_PAD->Angle != 0; }
                [param: MarshalAs(UnmanagedType.U1)]  set { _pPNT_PAD->Angle = (sbyte)((value) ? 1 : 0); }
            }

            public bool PenWidth
            {
                [return: MarshalAs(UnmanagedType.U1)] 
                get { return _pPNT_PAD->PenWidth != 0;  }
                [param: MarshalAs(UnmanagedType.U1)]   set { _pPNT_PAD->PenWidth = (sbyte)((value) ? 1 : 0); }
            }

            public bool PenWidth1
            {
                [return: MarshalAs(UnmanagedType.U1)] 
                get { return _pPNT_PAD->PenWidth1 != 0; }
                [param: MarshalAs(UnmanagedType.U1)]   set { _pPNT_PAD->PenWidth1 = (sbyte)((value) ? 1 : 0); }
            }

            public bool PenWidth2
            {
                [return: MarshalAs(UnmanagedType.U1)] 
                get { return _pPNT_PAD->PenWidth2 != 0;  }
                [param: MarshalAs(UnmanagedType.U1)]  set { _pPNT_PAD->PenWidth2 = (sbyte)((value) ? 1 : 0); }
            }

            public bool Color
            {
                [return: MarshalAs(UnmanagedType.U1)] 
                get { return _pPNT_PAD->Color != 0; }
                [param: MarshalAs(UnmanagedType.U1)]  set { _pPNT_PAD->Color = (sbyte)((value) ? 1 : 0); }
            }

            public bool Color1
            {
                [return: MarshalAs(UnmanagedType.U1)] 
                get { return _pPNT_PAD->Color1 != 0; }
                [param: MarshalAs(UnmanagedType.U1)]  set { _pPNT_PAD->Color1 = (sbyte)((value) ? 1 : 0); }
            }

            public bool Color2
            {
                [return: MarshalAs(UnmanagedType.U1)] 
                get {  return _pPNT_PAD->Color2 != 0;  }
                [param: MarshalAs(UnmanagedType.U1)]  set { _pPNT_PAD->Color2 = (sbyte)((value) ? 1 : 0); }
            }

            public bool OverlayMode
            {
                [return: MarshalAs(UnmanagedType.U1)] get {  return _pPNT_PAD->OverlayMode != 0;  }
                [param: MarshalAs(UnmanagedType.U1)]  set { _pPNT_PAD->OverlayMode = ((sbyte)((value) ? 1 : 0)); }
            }

            public bool fillflg
            {
                [return: MarshalAs(UnmanagedType.U1)] 
                get { return _pPNT_PAD->fillflg != 0; }
                [param: MarshalAs(UnmanagedType.U1)] 
                set { _pPNT_PAD->fillflg = ((sbyte)((value) ? 1 : 0)); }
            }

            public bool BackExpand
            {
                [return: MarshalAs(UnmanagedType.U1)] 
                get { return _pPNT_PAD->BackExpand != 0; }
                [param: MarshalAs(UnmanagedType.U1)] 
                set { _pPNT_PAD->BackExpand = ((sbyte)((value) ? 1 : 0)); }
            }

            public bool BackColor
            {
                [return: MarshalAs(UnmanagedType.U1)] 
                get { return _pPNT_PAD->BackColor != 0; }
                [param: MarshalAs(UnmanagedType.U1)] 
                set { _pPNT_PAD->BackColor = ((sbyte)((value) ? 1 : 0)); }
            }

            #region IDisposable 成员

            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    OnDispose();
                }
                else
                {
                    FreeNative();
                }
            }
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            #endregion

        }

        #endregion
    }
}
