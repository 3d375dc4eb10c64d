/*
 * Wraps a native CAnnDat text annotation and exposes its text and its style block, an ANN_STR_INFO
 * pointer fetched with CAnnDat_GetInfo each time the annotation pointer changes. The wrapper
 * borrows an annotation passed to the constructor or AttachHandle and owns one created by
 * DetachHandle, and _needFree decides whether Dispose calls CAnnDat_Delete. Style properties read
 * and write the native fields directly, narrowing values to float, short or sbyte as the fields
 * require, while Text goes through the annotation's own text calls.
 */
using System;

namespace City.Data
{
    /// <summary>
    /// Stored in the annotation as an sbyte: HORIZONTAL_DIR is 0 and VERTICAL_DIR is 1.
    /// </summary>
    public enum Orientation
    {
        HORIZONTAL_DIR,
        VERTICAL_DIR
    }

    public unsafe partial class TextAnnotation : IHandleWrapper, ITextAnnotation, IDisposable
    {
        public CAnnDat* _pCAnnDat;
        /// <summary>
        /// Style data obtained from _pCAnnDat with CAnnDat_GetInfo; every style property goes
        /// through it, so it is fetched again whenever _pCAnnDat is replaced.
        /// </summary>
        public ANN_STR_INFO* _annStrInfo;
        /// <summary>
        /// Set true in DetachHandle; Dispose deletes the annotation only while it is true.
        /// </summary>
        public bool _needFree;

        /// <summary>
        /// Borrows the caller's annotation; _needFree starts false, so nothing is deleted first.
        /// </summary>
        public TextAnnotation(IntPtr pCAnnDat)
        {
            AttachHandle(pCAnnDat);
        }

        public virtual void AttachHandle(IntPtr pCAnnDat)
        {
            // Frees the old annotation only if this wrapper owns it, then borrows the given one.
            // The style block is made on first use when the annotation has none yet.
            if (_needFree && _pCAnnDat != null)
                Module1.CAnnDat_Delete(_pCAnnDat);
            _pCAnnDat = (CAnnDat*)pCAnnDat.ToPointer();
            // Fetched after the pointer is replaced, so the style properties follow the new
            // annotation.
            _annStrInfo = Module1.CAnnDat_GetInfo(_pCAnnDat);
            _needFree = false;
        }

        /// <summary>
        /// Hands the annotation to the caller, who then owns it. A new empty owned annotation takes
        /// its place, so the properties stay usable.
        /// </summary>
        public virtual IntPtr DetachHandle()
        {
            CAnnDat* ann = _pCAnnDat;
            _pCAnnDat = (CAnnDat*)Module1.@new((uint)sizeof(CAnnDat));
            _annStrInfo = Module1.CAnnDat_GetInfo(_pCAnnDat);
            _needFree = true;
            return new IntPtr(ann);
        }

        public virtual string Text
        {
            get
            {
                return new string(Module1.cre(_pCAnnDat));
            }

            set
            {
                // The annotation keeps its own copy, so the temporary UTF-8 buffer is freed at once.
                int size = System.Text.Encoding.UTF8.GetByteCount(value ?? "") + 1;
                // The byte count plus one leaves room for the terminating zero, and null is sized
                // as an empty string: "abc" asks for 4 bytes and "é" for 3.
                sbyte* text = (sbyte*)Module1.csz((uint)size);
                Module1.UnmarshalAndCopyString(text, value, size);
                Module1.CAnnDat_SetText(_pCAnnDat, text);
                Module1.crm(text);
            }
        }

        public virtual double Height
        {
            get
            {
                return _annStrInfo->fHeight;
            }

            set
            {
                // The field is a float, so values are narrowed: 0.1 reads back as about
                // 0.10000000149. Width, Space, the two angles and the offsets behave the same way.
                _annStrInfo->fHeight = (float)value;
            }
        }

        public virtual double Width
        {
            get
            {
                return _annStrInfo->fWidth;
            }

            set
            {
                _annStrInfo->fWidth = (float)value;
            }
        }

        public virtual double Space
        {
            get
            {
                return _annStrInfo->fSpace;
            }

            set
            {
                _annStrInfo->fSpace = (float)value;
            }
        }

        public virtual double CharacterAngle
        {
            get
            {
                return _annStrInfo->fCharacterAngle;
            }

            set
            {
                _annStrInfo->fCharacterAngle = (float)value;
            }
        }

        public virtual double Angle
        {
            get
            {
                return _annStrInfo->fAngle;
            }

            set
            {
                _annStrInfo->fAngle = (float)value;
            }
        }

        public virtual int CHFont
        {
            get
            {
                return _annStrInfo->wCHFont;
            }

            set
            {
                // Narrowed to 16 bits with no range check: 70000 is stored and read back as 4464.
                // ENFont behaves the same.
                _annStrInfo->wCHFont = (short)value;
            }

        }

        public virtual int ENFont
        {
            get
            {
                return _annStrInfo->wENFont;
            }

            set
            {
                _annStrInfo->wENFont = (short)value;
            }
        }

        public virtual CharacterShape CharacterShape
        {
            get
            {
                return (CharacterShape)_annStrInfo->cbCharacterShape;
            }

            set
            {
                // Cast to sbyte, so only enum values from -128 to 127 are kept intact; the getter
                // casts the stored byte back without checking it.
                _annStrInfo->cbCharacterShape = (sbyte)value;
            }
        }

        public virtual Orientation Orientation
        {
            get
            {
                // Any stored value is cast back, including ones other than HORIZONTAL_DIR and
                // VERTICAL_DIR.
                return (Orientation)_annStrInfo->cbOrientation;
            }

            set
            {
                _annStrInfo->cbOrientation = (sbyte)value;
            }
        }

        public virtual int Color
        {
            get
            {
                return _annStrInfo->iColor;
            }

            set
            {
                _annStrInfo->iColor = value;
            }
        }

        public virtual SymbolOverlayMode OverlayMode
        {
            get
            {
                return (SymbolOverlayMode)_annStrInfo->cbOverlayMode;
            }

            set
            {
                _annStrInfo->cbOverlayMode = (sbyte)value;
            }
        }

        public virtual bool FillBackground
        {
            get
            {
                // Any nonzero byte reads as true; the setter writes only 1 or 0.
                return _annStrInfo->cbFillBackground != 0;
            }

            set
            {
                int iVal;
                if (value)
                    iVal = 1;
                else
                    iVal = 0;
                _annStrInfo->cbFillBackground = (sbyte)iVal;
            }
        }

        [Obsolete("Unused)")]
        public virtual double BackExpand
        {
            get
            {
                return _annStrInfo->fBackExpand;
            }

            set
            {
                _annStrInfo->fBackExpand = (float)value;
            }
        }

        public virtual int BackColor
        {
            get
            {
                return _annStrInfo->iBackColor;
            }

            set
            {
                _annStrInfo->iBackColor = value;
            }
        }

        public virtual double OffsetX
        {
            get
            {
                return _annStrInfo->fOffsetX;
            }

            set
            {
                _annStrInfo->fOffsetX = (float)value;
            }
        }

        public virtual double OffsetY
        {
            get
            {
                return _annStrInfo->fOffsetY;
            }

            set
            {
                _annStrInfo->fOffsetY = (float)value;
            }
        }

        public virtual IntPtr Handle
        {
            get
            {
                // Returns the current annotation pointer without handing over ownership.
                return new IntPtr(_pCAnnDat);
            }
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Dispose_disposing();
            }
            else
            {
                Dispose_not_disposing();
            }
        }

        private void Dispose_disposing()
        {
            Dispose_not_disposing();
        }

        private void Dispose_not_disposing()
        {
            // A borrowed annotation is left to its owner.
            if (_needFree && _pCAnnDat != null)
                Module1.CAnnDat_Delete(_pCAnnDat);
            // Both pointers are cleared even for a borrowed annotation, so the wrapper no longer
            // refers to it or its style data after Dispose.
            _pCAnnDat = null;
            _annStrInfo = null;
            _needFree = false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
