/*
 * Wraps a native line-style record, reached through a raw pointer, so managed code can read and
 * write its fields at fixed byte offsets and draw a preview of it. A LineSymbol either owns its
 * record, allocated through Module1.@new and freed through Module1.delete, or borrows one from a
 * caller. The _needFree flag records which case applies, and AttachHandle, DetachHandle and
 * Dispose move or release ownership according to it. Every property getter and setter dereferences
 * _linInfo directly, so they work only while it points at a live record. The nested PAD class
 * holds a separate 15-byte native block of one-byte flags named after the line properties, and its
 * properties read and write that block the same way.
 */
namespace City.Data
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;

    public partial class LineSymbol : IHandleWrapper, IGeometrySymbol, IDisposable
    {
        /// <summary>
        /// Points at the record that every property reads and writes. FreeNative sets it to null
        /// after releasing an owned record, so properties must not be used after an owned instance
        /// is disposed.
        /// </summary>
        public unsafe LINSTYLE_INFOstruct* _linInfo;
        /// <summary>
        /// True when this object allocated the record and must delete it. False for a pointer
        /// supplied through the constructor or AttachHandle, which the caller keeps and frees.
        /// </summary>
        public bool _needFree;
        /// <summary>
        /// Each LineSymbol gets its own PAD, allocated apart from the line record.
        /// </summary>
        public PAD Pad;

        /// <summary>
        /// Borrows the caller's record rather than copying it. Property writes land in the caller's
        /// memory, and Dispose leaves that memory alone, so the record must outlive this object.
        /// </summary>
        public unsafe LineSymbol(IntPtr pLIN_INFO)
        {
            this._linInfo = (LINSTYLE_INFOstruct*) pLIN_INFO.ToPointer();
            this._needFree = false;
            this.Pad = new PAD();
        }

        /// <summary>
        /// Owns a new record with every field zero, which Dispose deletes.
        /// </summary>
        public unsafe LineSymbol()
        {
            this._linInfo = (LINSTYLE_INFOstruct*) Module1.@new((uint) sizeof(LINSTYLE_INFOstruct));
            this._needFree = true;
            this.Pad = new PAD();
        }

        /// <summary>
        /// Runs on the disposing path of Dispose(bool) and does the same work as the other branch:
        /// it releases an owned record.
        /// </summary>
        private void OnDispose()
        {
            this.FreeNative();
        }

        private unsafe void FreeNative()
        {
            // Borrowed records are skipped. Clearing the flag afterwards makes a second call a
            // no-op, so Dispose can run twice without deleting the same memory again.
            if (this._needFree)
            {
                Module1.delete(this._linInfo);
                this._linInfo = null;
                this._needFree = false;
            }
        }

        /// <summary>
        /// Switches this object to a caller's record. An owned record is deleted first so it does
        /// not leak, and the new pointer is only borrowed, so the caller stays responsible for
        /// freeing it. The pointer must not be this object's own owned record, because that memory
        /// is deleted before it is attached.
        /// </summary>
        public virtual unsafe void AttachHandle(IntPtr pLIN_INFO)
        {
            if (this._needFree)
            {
                Module1.delete(this._linInfo);
            }
            // No copy is made, so properties now read and write the caller's memory directly.
            this._linInfo = (LINSTYLE_INFOstruct*) pLIN_INFO.ToPointer();
            this._needFree = false;
        }

        /// <summary>
        /// Hands the record to the caller, who then owns it. A new zeroed owned record takes its
        /// place, so the properties stay usable.
        /// </summary>
        public virtual unsafe IntPtr DetachHandle()
        {
            LINSTYLE_INFOstruct* info = this._linInfo;
            this._linInfo = (LINSTYLE_INFOstruct*) Module1.@new((uint) sizeof(LINSTYLE_INFOstruct));
            this._needFree = true;
            return new IntPtr(info);
        }

        /// <summary>
        /// Exposes the current record without transferring ownership. After AttachHandle or
        /// DetachHandle it points elsewhere, so a saved value can go stale, and after an owned
        /// instance is disposed it is IntPtr.Zero.
        /// </summary>
        public virtual unsafe IntPtr Handle
        {
            get
            {
                return new IntPtr(this._linInfo);
            }
        }

        public virtual SymbolType Type
        {
            get
            {
                return SymbolType.LineStyle;
            }
        }

        /// <summary>
        /// Each read allocates a fresh owned record. Two reads give independent objects, and every
        /// result needs its own Dispose.
        /// </summary>
        public static LineSymbol Default
        {
            get
            {
                return new LineSymbol();
            }
        }

        /// <summary>
        /// Stored as a 16-bit value at offset 0, so the setter keeps only the low 16 bits. Setting
        /// 70000 stores 4464 and reads back as 4464, while setting 40000 reads back as -25536
        /// because the getter sign-extends the short.
        /// </summary>
        public unsafe int LibId
        {
            get
            {
                return *((short*) this._linInfo);
            }
            set
            {
                *((short*) this._linInfo) = (short) value;
            }
        }

        public unsafe int AssistLineId
        {
            get
            {
                return *((short*) this._linInfo);
            }
            set
            {
                *((short*) this._linInfo) = (short) value;
            }
        }

        /// <summary>
        /// A 32-bit value starting at byte 2, straight after the 16-bit field with no gap. This and
        /// every offset below assume a packed layout with no alignment padding.
        /// </summary>
        public unsafe int LineStyleId
        {
            get
            {
                return *((int*) ((byte*) this._linInfo + 2));
            }
            set
            {
                *((int*) ((byte*) this._linInfo + 2)) = value;
            }
        }

        /// <summary>
        /// Passes the address of this same record, not a copy of it, and makes a new wrapper on
        /// every read.
        /// </summary>
        public unsafe LineEndsFlagOption EndsFlagOption
        {
            get
            {
                LineEndsFlagOption option;
                option = new LineEndsFlagOption(new IntPtr(this._linInfo));
                return option;
            }
        }

        /// <summary>
        /// Widths are 32-bit floats at offsets 7, 11 and 15, so doubles are narrowed on write.
        /// Setting 0.1 reads back as about 0.100000001490116, and values beyond float range become
        /// infinity.
        /// </summary>
        public unsafe double PenWidth
        {
            get
            {
                return (double) (*((float*) ((byte*) this._linInfo + 7)));
            }
            set
            {
                *((float*) ((byte*) this._linInfo + 7)) = (float) value;
            }
        }

        /// <summary>
        /// Second width, four bytes after PenWidth.
        /// </summary>
        public unsafe double PenWidth1
        {
            get
            {
                return (double) (*((float*) ((byte*) this._linInfo + 11)));
            }
            set
            {
                *((float*) ((byte*) this._linInfo + 11)) = (float) value;
            }
        }

        /// <summary>
        /// Third width, ending at byte 19, where Color begins.
        /// </summary>
        public unsafe double PenWidth2
        {
            get
            {
                return (double) (*((float*) ((byte*) this._linInfo + 15)));
            }
            set
            {
                *((float*) ((byte*) this._linInfo + 15)) = (float) value;
            }
        }

        /// <summary>
        /// Three raw 32-bit colour values sit at offsets 0x13, 0x17 and 0x1B. The int passes
        /// through unchanged, with no conversion to or from System.Drawing.Color.
        /// </summary>
        public unsafe int Color
        {
            get
            {
                return *((int*) ((byte*) this._linInfo + 0x13));
            }
            set
            {
                *((int*) ((byte*) this._linInfo + 0x13)) = value;
            }
        }

        public unsafe int Color1
        {
            get
            {
                return *((int*) ((byte*) this._linInfo + 0x17));
            }
            set
            {
                *((int*) ((byte*) this._linInfo + 0x17)) = value;
            }
        }

        public unsafe int Color2
        {
            get
            {
                return *((int*) ((byte*) this._linInfo + 0x1b));
            }
            set
            {
                *((int*) ((byte*) this._linInfo + 0x1b)) = value;
            }
        }

        /// <summary>
        /// EndsMode, CornerMode and MakeMethod are each a single signed byte, so enum values
        /// outside -128 to 127 wrap. For example, 200 is stored as -56 and reads back as
        /// (LineEndsMode)(-56).
        /// </summary>
        public unsafe LineEndsMode EndsMode
        {
            get
            {
                return (LineEndsMode) (*((sbyte*) ((byte*) this._linInfo + 0x1f)));
            }
            set
            {
                *((sbyte*) ((byte*) this._linInfo + 0x1f)) = (sbyte) value;
            }
        }

        /// <summary>
        /// One byte at 0x20, between EndsMode and the shared flags byte.
        /// </summary>
        public unsafe LineCornerMode CornerMode
        {
            get
            {
                return (LineCornerMode) (*((sbyte*) ((byte*) this._linInfo + 0x20)));
            }
            set
            {
                *((sbyte*) ((byte*) this._linInfo + 0x20)) = (sbyte) value;
            }
        }

        /// <summary>
        /// Byte 0x21 is shared by two properties: bit value 2 belongs to LineType and bit value 1
        /// to IsAdjust. The getter masks with 2, so it yields only 0 or 2 as a LineMode.
        /// </summary>
        public unsafe LineMode LineType
        {
            get
            {
                return (LineMode) (*((sbyte*) ((byte*) this._linInfo + 0x21)) & 2);
            }
            // Clears bit value 2, then ORs in that bit from value, keeping IsAdjust and any other
            // bits. With the byte at 0x01, setting 2 gives 0x03, and setting 3 also gives 0x03
            // because only bit value 2 of value is used.
            set
            {
                *((sbyte*) ((byte*) this._linInfo + 0x21)) = (sbyte) ((*((sbyte*) ((byte*) this._linInfo + 0x21)) & ~2) | ((int) value & 2));
            }
        }

        /// <summary>
        /// Bit value 1 of the shared flags byte. With the byte at 0x03, this reads true while
        /// LineType reads 2.
        /// </summary>
        public unsafe bool IsAdjust
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (*((sbyte*) ((byte*) this._linInfo + 0x21)) & 1) != 0;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Takes the byte's address once and changes only bit value 1, leaving LineType's
                // bit as it was.
                sbyte* flags = (sbyte*) ((byte*) this._linInfo + 0x21);
                if (value)
                {
                    *flags = (sbyte) (*flags | 1);
                }
                else
                {
                    *flags = (sbyte) (*flags & ~1);
                }
            }
        }

        /// <summary>
        /// One signed byte at 0x22, right after the flags byte.
        /// </summary>
        public unsafe LineMakeMethod MakeMethod
        {
            get
            {
                return (LineMakeMethod) (*((sbyte*) ((byte*) this._linInfo + 0x22)));
            }
            set
            {
                *((sbyte*) ((byte*) this._linInfo + 0x22)) = (sbyte) value;
            }
        }

        /// <summary>
        /// Scale factors are 32-bit floats at 0x23 and 0x27, narrowed from double the same way as
        /// the widths. The last one ends at byte 0x2B.
        /// </summary>
        public unsafe double XScale
        {
            get
            {
                return (double) (*((float*) ((byte*) this._linInfo + 0x23)));
            }
            set
            {
                *((float*) ((byte*) this._linInfo + 0x23)) = (float) value;
            }
        }

        public unsafe double YScale
        {
            get
            {
                return (double) (*((float*) ((byte*) this._linInfo + 0x27)));
            }
            set
            {
                *((float*) ((byte*) this._linInfo + 0x27)) = (float) value;
            }
        }

        /// <summary>
        /// Allocates a new 32-bit ARGB bitmap of the given size and draws into it; the caller owns
        /// and disposes the result. A zero or negative width or height makes the Bitmap constructor
        /// throw before anything is drawn.
        /// </summary>
        public virtual Bitmap ToBitmap(Size size)
        {
            Bitmap bitmap = null;
            bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
            this.ToBitmap(bitmap);
            return bitmap;
        }

        /// <summary>
        /// Draws the preview into the given bitmap, over the whole of it, through the bitmap's
        /// device context.
        /// </summary>
        public virtual unsafe void ToBitmap(Bitmap bitMap)
        {
            // Graphics.FromImage throws for indexed pixel formats, so the bitmap passed in must
            // use a non-indexed format.
            Graphics graphics = Graphics.FromImage(bitMap);
            IntPtr hdc = graphics.GetHdc();
            try
            {
                // The record goes to the native drawer by pointer, so the preview reflects the
                // property values at the moment of this call.
                Module1.LINSTYLE_INFOstruct_Draw(this._linInfo, hdc, bitMap.Width, bitMap.Height);
            }
            finally
            {
                // ReleaseHdc must pair with GetHdc before the Graphics is disposed. The finally
                // block runs both even when native drawing throws.
                graphics.ReleaseHdc(hdc);
                graphics.Dispose();
            }
        }

        /// <summary>
        /// Both branches reach FreeNative, so only an owned record is deleted and a borrowed one is
        /// left to its owner.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.OnDispose();
            }
            else
            {
                this.FreeNative();
            }
        }

        /// <summary>
        /// Frees the owned record, then suppresses finalization. A repeated call is harmless
        /// because FreeNative has already cleared _needFree.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Owns its own native block of one-byte flags, each exposed as a bool. The block belongs
        /// to the PAD from construction until FreeNative deletes it.
        /// </summary>
        public class PAD : IDisposable
        {
            /// <summary>
            /// Non-null from construction until FreeNative. Afterwards Handle returns IntPtr.Zero
            /// and the flag properties must not be used.
            /// </summary>
            public unsafe LIN_PAD* _pLIN_PAD;

            /// <summary>
            /// Allocates the 15 flag bytes, all cleared; FreeNative deletes them.
            /// </summary>
            public unsafe PAD()
            {
                this._pLIN_PAD = (LIN_PAD*) Module1.@new(15U);
            }

            private void OnDispose()
            {
                this.FreeNative();
            }

            private unsafe void FreeNative()
            {
                // The null check makes every Dispose after the first a no-op.
                if (this._pLIN_PAD != null)
                {
                    Module1.delete(this._pLIN_PAD);
                    this._pLIN_PAD = null;
                }
            }

            /// <summary>
            /// Gives the flag block's address without transferring ownership. The block is deleted
            /// when this PAD is disposed.
            /// </summary>
            public unsafe IntPtr Handle
            {
                get
                {
                    return new IntPtr(this._pLIN_PAD);
                }
            }

            /// <summary>
            /// Each flag getter treats any nonzero byte as true, and each setter writes exactly 1
            /// or 0. A byte of 5 written by native code reads as true and becomes 1 if written
            /// back.
            /// </summary>
            public unsafe bool LibId
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) this._pLIN_PAD) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) this._pLIN_PAD) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            /// <summary>
            /// Byte 1 of the block; byte 2 follows for Mode.
            /// </summary>
            public unsafe bool LineStyleId
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 1)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) ((byte*) this._pLIN_PAD + 1)) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            public unsafe bool Mode
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 2)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) ((byte*) this._pLIN_PAD + 2)) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            public unsafe bool FlagSymbolId
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 7)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) ((byte*) this._pLIN_PAD + 7)) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            public unsafe bool FlagSymbolColor
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 8)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) ((byte*) this._pLIN_PAD + 8)) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            public unsafe bool FlagSymbolPenWidth
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 4)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) ((byte*) this._pLIN_PAD + 4)) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            public unsafe bool FlagSymbolSize
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 5)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) ((byte*) this._pLIN_PAD + 5)) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            public unsafe bool PenWidth
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 3)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) ((byte*) this._pLIN_PAD + 3)) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            public unsafe bool PenWidth1
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 4)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) ((byte*) this._pLIN_PAD + 4)) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            public unsafe bool PenWidth2
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 5)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) ((byte*) this._pLIN_PAD + 5)) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            public unsafe bool Color
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 6)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) ((byte*) this._pLIN_PAD + 6)) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            public unsafe bool Color1
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 7)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) ((byte*) this._pLIN_PAD + 7)) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            public unsafe bool Color2
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 8)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) ((byte*) this._pLIN_PAD + 8)) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            /// <summary>
            /// Bytes 9 and 10 hold the EndsMode and CornerMode flags.
            /// </summary>
            public unsafe bool EndsMode
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 9)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) ((byte*) this._pLIN_PAD + 9)) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            public unsafe bool CornerMode
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 10)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) ((byte*) this._pLIN_PAD + 10)) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            public unsafe bool LineType
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 11)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                }
            }

            public unsafe bool IsAdjust
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 11)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) ((byte*) this._pLIN_PAD + 11)) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            /// <summary>
            /// Bytes 12 to 14 hold the last three flags, MakeMethod, XScale and YScale, filling the
            /// 15-byte block.
            /// </summary>
            public unsafe bool MakeMethod
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 12)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) ((byte*) this._pLIN_PAD + 12)) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            public unsafe bool XScale
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 13)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) ((byte*) this._pLIN_PAD + 13)) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            public unsafe bool YScale
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return *((sbyte*) ((byte*) this._pLIN_PAD + 14)) != 0;
                }
                [param: MarshalAs(UnmanagedType.U1)]
                set
                {
                    *((sbyte*) ((byte*) this._pLIN_PAD + 14)) = value ? ((sbyte) 1) : ((sbyte) 0);
                }
            }

            /// <summary>
            /// Either branch frees the block, so the PAD's memory is released whichever value is
            /// passed.
            /// </summary>
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    this.OnDispose();
                }
                else
                {
                    this.FreeNative();
                }
            }

            /// <summary>
            /// Releases the flag block and suppresses finalization. A second call finds the pointer
            /// null and does nothing.
            /// </summary>
            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
