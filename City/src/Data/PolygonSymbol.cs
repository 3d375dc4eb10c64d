/*
 * Wraps a native fill-pattern record for polygon symbols behind typed properties and draws it into
 * bitmaps through a native draw call. The pointer constructor and AttachHandle install an outside
 * record. The parameterless constructor and DetachHandle allocate one and set _needFree, so that
 * FreeNative, reached from Dispose or the finalizer, deletes it. Several properties share fields:
 * FillColor and BeginColor are one colour, PatternAngle and GradualAngle are one angle, and
 * setting FillMode to single colour clears the pattern id. The nested PAD owns a separate block of
 * one-byte flags, with the same sharing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using City.Data;

namespace City.Data
{
    /// <summary>
    /// 面符号处理类
    /// </summary>
    public unsafe partial class PolygonSymbol : IHandleWrapper, IGeometrySymbol, IDisposable
    {
        /// <summary>
        /// Every field property dereferences this pointer directly; the setters write into the
        /// native record in place.
        /// </summary>
        internal PATTERN_INFOstruct* _regInfo; //指向C结构的指针
        /// <summary>
        /// Set by the parameterless constructor and DetachHandle, which allocate the record here;
        /// FreeNative deletes only while it is true.
        /// </summary>
        internal bool _needFree;
        /// <summary>
        ///面符号边缘FCODE恢复信息
        /// </summary>
        public PAD Pad;
        /// <summary>
        /// Stores the given pointer unchecked and marks it borrowed; a fresh PAD block is still
        /// allocated.
        /// </summary>
        public PolygonSymbol(IntPtr pREG_INFO)
        {
            _regInfo = (PATTERN_INFOstruct*)pREG_INFO;
            _needFree = false;
            Pad = new PAD();
        }

        /// <summary>
        /// Owns a new record with every field zero, which Dispose deletes.
        /// </summary>
        public PolygonSymbol()
        {
            // Allocation is sized by sizeof on the native struct, cast to uint for the allocator.
            _regInfo = (PATTERN_INFOstruct*)Module1.@new((uint)sizeof(PATTERN_INFOstruct));
            _needFree = true;
            Pad = new PAD();
        }

        private void OnDispose()
        {
            FreeNative();
        }

        private void FreeNative()
        {
            // Both the flag and the pointer are checked, and both are reset after deletion, so
            // repeated calls do nothing.
            if (_needFree && _regInfo != null)
            {
                Module1.delete(_regInfo);
                _regInfo = null;
                _needFree = false;
            }
        }

        /// <summary>
        ///将一个符号句柄关联到PolygonSymbol对象
        /// </summary>
        /// <param name="pREG_INFO">C#中用IntPtr类型来表示C中的一个指针</param>
        public virtual void AttachHandle(IntPtr pREG_INFO)
        {
            // The current record is deleted only when this object allocated it and it is non-null;
            // then the pointer switches to the given address, which ToPointer yields unchanged.
            if (_needFree && _regInfo!=null)
            {
                Module1.delete(_regInfo);
            }
            _regInfo = (PATTERN_INFOstruct*)pREG_INFO.ToPointer();
        }

        /// <summary>
        /// Hands the record to the caller, who then owns it. A new zeroed owned record takes its
        /// place, so the properties stay usable.
        /// </summary>
        public virtual IntPtr DetachHandle()
        {
            // The caller receives the current record; the replacement allocated next is owned, so
            // the properties keep working and Dispose deletes it.
            PATTERN_INFOstruct* info = _regInfo;
            _regInfo = (PATTERN_INFOstruct*)Module1.@new((uint)sizeof(PATTERN_INFOstruct));
            _needFree = true;
            return new IntPtr(info);
        }

        public virtual IntPtr Handle
        {
            // Raw pointer, with no ownership passed; it reads IntPtr.Zero once an owned record has
            // been freed.
            get { return new IntPtr(_regInfo); }
        }

        public virtual SymbolType Type
        {
            // Constant, independent of the record's contents.
            get { return SymbolType.Pattern; }
        }

        //下面是面符号的属性
        public static PolygonSymbol Default//获取默认一个PolygonSymbol对象
        {
            // Each read allocates a new owned record, so every caller gets its own instance to
            // dispose.
            get { return new PolygonSymbol(); }
        }

        public int LibId
        {
            get { return _regInfo->LibId; }
            // Only the low 16 bits are kept in an unchecked context: 40000 is stored and read back
            // as -25536.
            set { _regInfo->LibId = (short)value; }
        }

        public int PatternId
        {
            get { return _regInfo->PatternId; }
            set { _regInfo->PatternId = value; }
        }

        /// <summary>
        /// 不透明度
        /// </summary>
        public int Transparency
        {
            get { return _regInfo->Transparency; }
            // Stored as one signed byte, so only -128..127 round-trip: 200 is stored and read back
            // as -56.
            set { _regInfo->Transparency = (sbyte)value; }
        }

        public PolygonFillMode FillMode
        {
            // Stored as a short; the getter casts back to the enum without checking that the value
            // is defined.
            get { return (PolygonFillMode)_regInfo->FillMode; }
            set { _regInfo->FillMode = (short)value;
            // Choosing single colour forces PatternId to 0, while other modes leave it as it is;
            // setting PatternId before switching to single colour therefore loses it.
            if (value == PolygonFillMode.SingleColor)
            {
                _regInfo->PatternId = 0;
            }
            }
        }

        /// <summary>
        /// 单色面符号/渐变面符号的起始色，与下面属性BeginColor等价
        /// </summary>
        public int FillColor
        {
            get { return _regInfo->FillColor; }
            // Same field as BeginColor, so writing either one changes both.
            set { _regInfo->FillColor = value; }
        }

        /// <summary>
        /// 单色面符号/渐变面符号的起始色与FillColor等价
        /// </summary>
        public int BeginColor
        {
            get { return _regInfo->FillColor; }
            set { _regInfo->FillColor = value; }
        }

        public int EndColor
        {
            get { return _regInfo->EndColor; }
            set { _regInfo->EndColor = value; }
        }

        public double PatternHeight
        {
            get { return _regInfo->PatternHeight; }
            // The double is narrowed to float, so 0.1 reads back as 0.100000001490116;
            // PatternWidth, PatternAngle and PatternPenWidth narrow the same way.
            set { _regInfo->PatternHeight = (float)value; }
        }

        public double PatternWidth
        {
            get { return _regInfo->PatternWidth; }
            set { _regInfo->PatternWidth = (float)value; }
        }

        public double PatternAngle
        {
            get { return _regInfo->PatternAngle; }
            set { _regInfo->PatternAngle = (float)value; }
        }

        public double GradualAngle
        {
            get { return _regInfo->PatternAngle; }
            // Reads and writes the PatternAngle field, so setting either angle overwrites the
            // other.
            set { _regInfo->PatternAngle = (float)value; }
        }

        public int PatternColor
        {
            get { return _regInfo->PatternColor; }
            // Raw int colour, with no conversion to System.Drawing.Color.
            set { _regInfo->PatternColor = value; }
        }

        public double PatternPenWidth
        {
            get { return _regInfo->PatternPenWidth; }
            set { _regInfo->PatternPenWidth = (float)value; }
        }

        public bool IsFullFill
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _regInfo->IsFullFill != 0; }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Written as exactly 1 or 0, while the getter treats any nonzero byte as true.
                _regInfo->IsFullFill = (sbyte)((value) ? 1 : 0);
            }
        }

        /// <summary>
        /// 创建符号库中第 libId 库第 symbId 面符号的 位图
        /// </summary>
        /// <param name="size">需要返回符号的大小</param>
        public virtual Bitmap ToBitmap(Size size)
        {
            Bitmap result = null;
            // The 32-bit ARGB bitmap belongs to the caller, who should dispose it; a non-positive
            // width or height throws ArgumentException in the Bitmap constructor.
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
                // The native drawer is given the device context and the bitmap's full pixel size,
                // so the pattern fills the whole bitmap.
                Module1.PATTERN_INFOstruct_Draw(_regInfo, hdc, bitMap.Width, bitMap.Height);
            }
            finally
            {
                // The device context is released before the Graphics is disposed, even if the
                // native draw throws; GDI+ cannot use the bitmap while the context is held.
                graphics.ReleaseHdc(hdc);
                graphics.Dispose();
            }
        }

        #region IDisposable 成员

        ~PolygonSymbol()
        {
            // The finalizer path frees an owned record through the same FreeNative.
            Dispose(false);
        }

        /// <summary>
        /// Both branches call FreeNative, so explicit and finalizer cleanup release the same native
        /// record.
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
            // Skips the finalizer after explicit disposal; running it anyway would do nothing.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region PolygonSymbol 回读信息类
        /// <summary>
        /// 面符号回读信息类
        /// </summary>
        public class PAD : IDisposable
        {
            /// <summary>
            /// Allocated by this PAD and null once freed.
            /// </summary>
            public REG_PAD* _pREG_PAD;

            /// <summary>
            /// Allocates the 12 flag bytes, all cleared; FreeNative deletes them.
            /// </summary>
            public PAD()
            {
                _pREG_PAD = (REG_PAD*)Module1.@new((uint)sizeof(REG_PAD));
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
                // The null check makes a second Dispose, or finalization after Dispose, a no-op.
                if (_pREG_PAD != null)
                {
                    Module1.delete(_pREG_PAD);
                    _pREG_PAD = null;
                }
            }

            public IntPtr Handle
            {
                // Raw pointer, with no ownership passed; IntPtr.Zero after disposal.
                get { return new IntPtr(_pREG_PAD); }
            }
            public bool LibId
            {
                // Every flag is one signed byte: the setter writes 1 or 0, and the getter reports
                // any nonzero byte as true.
                [return: MarshalAs(UnmanagedType.U1)]
                get { return _pREG_PAD->LibId != 0; }
                [param: MarshalAs(UnmanagedType.U1)]    set { _pREG_PAD->LibId = (sbyte)((value) ? 1 : 0); }
            }

            public bool PatternId
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get { return _pREG_PAD->PatternId != 0; }
                [param: MarshalAs(UnmanagedType.U1)]   set { _pREG_PAD->PatternId = (sbyte)((value) ? 1 : 0); }
            }

            public bool Transparency
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get { return _pREG_PAD->Transparency != 0; }
                [param: MarshalAs(UnmanagedType.U1)]   set { _pREG_PAD->Transparency = (sbyte)((value) ? 1 : 0); }
            }

            public bool FillMode
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get { return _pREG_PAD->FillMode != 0; }
                [param: MarshalAs(UnmanagedType.U1)]   set { _pREG_PAD->FillMode = (sbyte)((value) ? 1 : 0); }
            }

            public bool FillColor
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get { return _pREG_PAD->FillColor != 0; }
                [param: MarshalAs(UnmanagedType.U1)]   set { _pREG_PAD->FillColor = (sbyte)((value) ? 1 : 0); }
            }

            public bool BeginColor
            {
                // Shares the FillColor flag byte, matching the shared colour field in the outer
                // class.
                [return: MarshalAs(UnmanagedType.U1)] get { return _pREG_PAD->FillColor != 0; }
                [param: MarshalAs(UnmanagedType.U1)]  set { _pREG_PAD->FillColor = (sbyte)((value) ? 1 : 0); }
            }

            public bool EndColor
            {
                [return: MarshalAs(UnmanagedType.U1)] get { return _pREG_PAD->EndColor != 0; }
                [param: MarshalAs(UnmanagedType.U1)]  set { _pREG_PAD->EndColor = (sbyte)((value) ? 1 : 0); }
            }

            public bool PatternHeight
            {
                [return: MarshalAs(UnmanagedType.U1)] get { return _pREG_PAD->PatternHeight != 0; }
                [param: MarshalAs(UnmanagedType.U1)]  set { _pREG_PAD->PatternHeight = (sbyte)((value) ? 1 : 0); }
            }

            public bool PatternWidth
            {
                [return: MarshalAs(UnmanagedType.U1)] get { return _pREG_PAD->PatternWidth != 0; }
                [param: MarshalAs(UnmanagedType.U1)]  set { _pREG_PAD->PatternWidth = (sbyte)((value) ? 1 : 0); }
            }

            public bool PatternAngle
            {
                [return: MarshalAs(UnmanagedType.U1)] get { return _pREG_PAD->PatternAngle != 0; }
                [param: MarshalAs(UnmanagedType.U1)]  set { _pREG_PAD->PatternAngle = (sbyte)((value) ? 1 : 0); }
            }

            public bool GradualAngle//与PatternAngle等价
            {
                // Shares the PatternAngle flag byte, so setting either flag changes both.
                [return: MarshalAs(UnmanagedType.U1)] get { return _pREG_PAD->PatternAngle != 0; }
                [param: MarshalAs(UnmanagedType.U1)]  set { _pREG_PAD->PatternAngle = (sbyte)((value) ? 1 : 0); }
            }

            public bool PatternColor
            {
                [return: MarshalAs(UnmanagedType.U1)] get { return _pREG_PAD->PatternColor != 0; }
                [param: MarshalAs(UnmanagedType.U1)]  set { _pREG_PAD->PatternColor = (sbyte)((value) ? 1 : 0); }
            }

            public bool PatternPenWidth
            {
                [return: MarshalAs(UnmanagedType.U1)] get { return _pREG_PAD->PatternPenWidth != 0; }
                [param: MarshalAs(UnmanagedType.U1)]  set { _pREG_PAD->PatternPenWidth = (sbyte)((value) ? 1 : 0); }
            }

            public bool IsFullFill
            {
                [return: MarshalAs(UnmanagedType.U1)] get { return _pREG_PAD->IsFullFill != 0; }
                [param: MarshalAs(UnmanagedType.U1)]  set { _pREG_PAD->IsFullFill = (sbyte)((value) ? 1 : 0); }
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
