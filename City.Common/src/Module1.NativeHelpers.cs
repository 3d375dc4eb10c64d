/*
 * Low-level helpers that work on raw native object memory through fixed offsets, for a dialog
 * grid, a counted element buffer, a growable layer-pointer array with archive serialization, a
 * fixed-size label text buffer, COM smart-pointer slots, GDI+ value types and an image object with
 * a shared DC cache. Most helpers read or write the first int of a holder, which stores the
 * interface pointer. The layer array keeps its data pointer, size, capacity and grow step at int
 * offsets 1 to 4. SetLayerArraySize, GetLayerSlot and WriteLayerElements all depend on that
 * layout. The GDI+ start-up record is guarded by a critical section at byte offset 4, and its
 * reference count at int offset 7 decides when shutdown runs.
 */
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal unsafe static int ApplyGridRowFlags(CDlgWSMetaApp* dialog)
    {
        int result;
        // The grid at byte offset 356 and the element buffer at byte offset 2008 must report the
        // same count before any row is applied. If they differ, nothing is written and the method
        // returns 0.
        int rowCount = dpq((CGUIPGridCtrl*)((byte*)dialog + 356));
        if (rowCount != cle((ElementBuffer*)((byte*)dialog + 2008)))
        {
            result = 0;
        }
        else
        {
            bool isChecked;
            // Each row becomes a bit mask built from columns 3 to 9, mapped to bits 1, 2, 4, 8,
            // 0x10, 0x20 and 0x80; bit 0x40 is never set. For example, a row with only columns 3
            // and 9 checked gives 0x81.
            for (int row = 0; row < rowCount; row++)
            {
                int flags = 0;
                isChecked = crz(dpm(dpl(dqa((CGUIPGridCtrl*)((byte*)dialog + 356), row), 3)));
                if (isChecked)
                {
                    flags |= 1;
                }
                isChecked = crz(dpm(dpl(dqa((CGUIPGridCtrl*)((byte*)dialog + 356), row), 4)));
                if (isChecked)
                {
                    flags |= 2;
                }
                isChecked = crz(dpm(dpl(dqa((CGUIPGridCtrl*)((byte*)dialog + 356), row), 5)));
                if (isChecked)
                {
                    flags |= 4;
                }
                isChecked = crz(dpm(dpl(dqa((CGUIPGridCtrl*)((byte*)dialog + 356), row), 6)));
                if (isChecked)
                {
                    flags |= 8;
                }
                isChecked = crz(dpm(dpl(dqa((CGUIPGridCtrl*)((byte*)dialog + 356), row), 7)));
                if (isChecked)
                {
                    flags |= 0x10;
                }
                isChecked = crz(dpm(dpl(dqa((CGUIPGridCtrl*)((byte*)dialog + 356), row), 8)));
                if (isChecked)
                {
                    flags |= 0x20;
                }
                isChecked = crz(dpm(dpl(dqa((CGUIPGridCtrl*)((byte*)dialog + 356), row), 9)));
                if (isChecked)
                {
                    flags |= 0x80;
                }
                // The mask is passed to CMSetProp together with the first int stored in the row's
                // buffer element. The first failing row stops the loop with 0, and rows before it
                // have already been applied.
                if (CMSetProp(*(int*)GetElementPointer((ElementBuffer*)((byte*)dialog + 2008), row), flags) == 0)
                {
                    return 0;
                }
            }
            result = 1;
        }
        return result;
    }

    internal unsafe static int InitDialogControls(CDlgWSMetaApp* dialog)
    {
        // The same dpw call is made for control IDs 1 and 2 with 15, and for ID 202 and the grid
        // window at offset 356 with 10. The method always returns 1.
        dpw((CGarnebexExtendDialog*)dialog, 1u, 15u, 1u, 1u);
        dpw((CGarnebexExtendDialog*)dialog, 2u, 15u, 1u, 1u);
        dpw((CGarnebexExtendDialog*)dialog, 202u, 10u, 1u, 1u);
        dpw((CGarnebexExtendDialog*)dialog, (CWnd*)((byte*)dialog + 356), 10u, 1u, 1u);
        return 1;
    }

    internal unsafe static int RemoveRange(ElementBuffer* buffer, int nIndex, int nCount)
    {
        int result;
        // The buffer header holds the element size at int offset 1 and the element count at int
        // offset 2. A negative argument, or a range that runs past the count, returns -1 and
        // changes nothing.
        if (nIndex < 0 || nCount < 0 || nIndex + nCount > *((int*)buffer + 2))
        {
            result = -1;
        }
        else
        {
            // Each element is reached by calling dke with the byte offset index times element
            // size, then taking the pointer that dka returns for the element size. Elements are
            // copied byte by byte. In this branch every element after nIndex moves back one slot,
            // and the previous source becomes the next target.
            if (nCount == 1)
            {
                dke(*((int*)buffer), nIndex * *((int*)buffer + 1), 0u);
                sbyte* target = (sbyte*)dka(*((int*)buffer), (uint)(*((int*)buffer + 1)));
                for (int index = nIndex + 1; index < *((int*)buffer + 2); index++)
                {
                    dke(*((int*)buffer), index * *((int*)buffer + 1), 0u);
                    sbyte* source = (sbyte*)dka(*((int*)buffer), (uint)(*((int*)buffer + 1)));
                    for (int i = 0; i < *((int*)buffer + 1); i++)
                    {
                        target[i] = source[i];
                    }
                    target = source;
                }
            }
            else
            {
                // Elements from nIndex + nCount onward are copied down to nIndex. For example,
                // with 5 elements and nIndex 1, nCount 2, element 3 goes to 1 and element 4 goes
                // to 2, and the count becomes 3. When nCount is 0, each element is copied onto
                // itself and the count stays the same.
                int sourceIndex = nIndex + nCount;
                for (int targetIndex = nIndex; sourceIndex < *((int*)buffer + 2); targetIndex++)
                {
                    dke(*((int*)buffer), targetIndex * *((int*)buffer + 1), 0u);
                    sbyte* target = (sbyte*)dka(*((int*)buffer), (uint)(*((int*)buffer + 1)));
                    dke(*((int*)buffer), sourceIndex * *((int*)buffer + 1), 0u);
                    sbyte* source = (sbyte*)dka(*((int*)buffer), (uint)(*((int*)buffer + 1)));
                    for (int i = 0; i < *((int*)buffer + 1); i++)
                    {
                        target[i] = source[i];
                    }
                    sourceIndex++;
                }
            }
            *((int*)buffer + 2) = *((int*)buffer + 2) - nCount;
            result = 1;
        }
        return result;
    }

    internal unsafe static CSFeatureCls** GetElementPointer(ElementBuffer* buffer, int nIndex)
    {
        // This forwards to TryGetElementPointer, so an out-of-range index also yields null here.
        return TryGetElementPointer(buffer, nIndex);
    }

    internal unsafe static CSFeatureCls** TryGetElementPointer(ElementBuffer* buffer, int nIndex)
    {
        // Indexes outside 0 to count minus 1 return null instead of a pointer.
        if (nIndex < 0 || nIndex >= *((int*)buffer + 2))
        {
            return null;
        }
        int offset = nIndex * *((int*)buffer + 1);
        dke(*((int*)buffer), offset, 0u);
        return (CSFeatureCls**)dka(*((int*)buffer), (uint)(*((int*)buffer + 1)));
    }

    internal unsafe static CGarnebexLabelParser* InitLabelText(CGarnebexLabelParser* parser, sbyte* lpszContent)
    {
        // The parser is a 130-byte text buffer. It is zeroed first, so bytes after the copied
        // string stay 0. A null content pointer leaves an empty label.
        memset((void*)parser, 0, 130u);
        if (lpszContent != null)
        {
            lstrcpyA((sbyte*)parser, lpszContent);
        }
        return parser;
    }

    internal unsafe static void DisposeLabelParser(CGarnebexLabelParser* parser)
    {
    }

    /// <summary>
    /// The text is stored at the start of the parser, so the parser address is the string itself.
    /// </summary>
    internal unsafe static sbyte* GetLabelText(CGarnebexLabelParser* parser)
    {
        return (sbyte*)parser;
    }

    internal unsafe static void SetLabelText(CGarnebexLabelParser* parser, sbyte* lpszContent)
    {
        // This works the same way as InitLabelText, but on an existing parser and with no return
        // value.
        memset((void*)parser, 0, 130u);
        if (lpszContent != null)
        {
            lstrcpyA((sbyte*)parser, lpszContent);
        }
    }

    internal unsafe static int HasValidLabelBraces(CGarnebexLabelParser* parser)
    {
        // An empty label counts as valid and returns 1.
        if (lstrlenA((sbyte*)parser) < 1)
        {
            return 1;
        }
        short braceCount = 0;
        // Only the first 128 bytes are scanned. Each of the two loops adds at most 1: one for the
        // first '{' (code 123) and one for the first '}' (code 125). The order of the two
        // characters does not matter.
        for (int i = 0; i < 128; i++)
        {
            if (((sbyte*)parser)[i] == 123)
            {
                braceCount = (short)(braceCount + 1);
                break;
            }
        }
        for (int j = 0; j < 128; j++)
        {
            if (((sbyte*)parser)[j] == 125)
            {
                braceCount = (short)(braceCount + 1);
                break;
            }
        }
        // The return value is inverted: 0 means both a '{' and a '}' were found, and 1 means at
        // least one is missing. For example, "a{b}" returns 0 and "ab}" returns 1.
        if (braceCount >= 2)
        {
            return 0;
        }
        return 1;
    }

    internal unsafe static short CountLabelFields(CGarnebexLabelParser* parser)
    {
        // An empty label has 0 fields.
        if (lstrlenA((sbyte*)parser) < 1)
        {
            return 0;
        }
        // A label without both braces is treated as a single field.
        if (HasValidLabelBraces(parser) == 1)
        {
            return 1;
        }
        // With braces present, the field count is 1 plus the number of '|' characters (code 124)
        // in the first 128 bytes. For example, "{a|b|c}" gives 3.
        short result = 1;
        for (int i = 0; i < 128; i++)
        {
            if (((sbyte*)parser)[i] == 124)
            {
                result = (short)(result + 1);
            }
        }
        return result;
    }

    internal unsafe static void ReleaseDocumentRef(ATL.DocumentRef* reference)
    {
        cul((ATL.DocumentHolder*)reference);
    }

    /// <summary>
    /// ClearDocumentRef only zeroes the stored pointer; no release call is made here.
    /// </summary>
    internal unsafe static ATL.DocumentRef* ResetDocumentRef(ATL.DocumentRef* reference)
    {
        ClearDocumentRef((ATL.DocumentHolder*)reference);
        return reference;
    }

    internal unsafe static IGisDocument* GetDocument(ATL.DocumentHolder* holder)
    {
        return *(IGisDocument**)holder;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsDocumentNull(ATL.DocumentHolder* holder)
    {
        // The holder is null when its first int, the stored interface pointer, is 0.
        return *((int*)holder) == 0;
    }

    internal unsafe static ATL.DocumentHolder* ClearDocumentRef(ATL.DocumentHolder* holder)
    {
        *((int*)holder) = 0;
        return holder;
    }

    internal unsafe static char* GetBstrPointer(ATL.CComBSTR* bstr)
    {
        // The first field of the BSTR wrapper is the string pointer itself.
        return *(char**)bstr;
    }

    internal unsafe static char** GetBstrAddress(ATL.CComBSTR* bstr)
    {
        return (char**)bstr;
    }

    internal unsafe static void FreeBstr(ATL.CComBSTR* bstr)
    {
        // The pointer is freed but left in the wrapper. ClearBstr zeroes it when the wrapper must
        // be reused.
        SysFreeString(*(char**)bstr);
    }

    internal unsafe static ATL.CComBSTR* ClearBstr(ATL.CComBSTR* bstr)
    {
        *((int*)bstr) = 0;
        return bstr;
    }

    internal unsafe static char* AtlA2WHelper(char* lpw, sbyte* lpa, int nChars, uint acp)
    {
        // A null output or input buffer returns null before anything is written.
        if (lpw == null || lpa == null)
        {
            return null;
        }
        *lpw = '\0';
        // A source length of -1 converts up to and including the terminating null, within nChars
        // wide characters. A 0 result means failure and returns null.
        if (MultiByteToWideChar(acp, 0u, lpa, -1, lpw, nChars) == 0)
        {
            return null;
        }
        return lpw;
    }

    internal unsafe static void ReleaseLayerHolder(ATL.LayerHolder* holder)
    {
        cva((ATL.LayerRef*)holder);
    }

    internal unsafe static void ReleaseGroupHolder(ATL.GroupLayerHolder* holder)
    {
        cvf((ATL.GroupLayerRef*)holder);
    }

    internal unsafe static void ReleaseLayerHolderRef(ATL.LayerHolderRef* reference)
    {
        // These wrappers cast the ref to its holder type and forward, so both paths reach the same
        // release call.
        ReleaseLayerHolder((ATL.LayerHolder*)reference);
    }

    internal unsafe static void ReleaseGroupHolderRef(ATL.GroupLayerHolderRef* reference)
    {
        ReleaseGroupHolder((ATL.GroupLayerHolder*)reference);
    }

    internal unsafe static ATL.LayerHolder* ResetLayerHolder(ATL.LayerHolder* holder)
    {
        // This only zeroes the stored layer pointer, and it returns the same holder so calls can
        // be chained.
        ClearLayerRef((ATL.LayerRef*)holder);
        return holder;
    }

    internal unsafe static IMapLayer* GetLayerPointer(ATL.LayerRef* reference)
    {
        return *(IMapLayer**)reference;
    }

    internal unsafe static IMapLayer** GetLayerPointerAddress(ATL.LayerRef* reference)
    {
        return (IMapLayer**)reference;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsLayerEqual(ATL.LayerRef* reference, IMapLayer* pT)
    {
        // The stored pointer and pT are compared as ints, the holder's first field against the
        // address.
        return *((int*)reference) == (int)pT;
    }

    internal unsafe static ATL.GroupLayerHolder* ResetGroupHolder(ATL.GroupLayerHolder* holder)
    {
        ClearGroupLayerRef((ATL.GroupLayerRef*)holder);
        return holder;
    }

    internal unsafe static IGroupLayer* GetGroupLayerPointer(ATL.GroupLayerRef* reference)
    {
        return *(IGroupLayer**)reference;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsGroupLayerNull(ATL.GroupLayerRef* reference)
    {
        return *((int*)reference) == 0;
    }

    internal unsafe static ATL.LayerHolderRef* ResetLayerHolderRef(ATL.LayerHolderRef* reference)
    {
        // This chains to ResetLayerHolder and then ClearLayerRef, so the net effect is zeroing the
        // first int.
        ResetLayerHolder((ATL.LayerHolder*)reference);
        return reference;
    }

    internal unsafe static ATL.LayerRef* ClearLayerRef(ATL.LayerRef* reference)
    {
        *((int*)reference) = 0;
        return reference;
    }

    internal unsafe static ATL.GroupLayerRef* ClearGroupLayerRef(ATL.GroupLayerRef* reference)
    {
        *((int*)reference) = 0;
        return reference;
    }

    internal unsafe static int GetLayerArrayCount(LayerArray* array)
    {
        // The element count is at int offset 2 of the array header.
        return *((int*)array + 2);
    }

    internal unsafe static int AddLayer(LayerArray* array, IMapLayer** newElement)
    {
        // The current count is used as the insertion index, so the new element goes one past the
        // last one, and that index is returned.
        int index = *((int*)array + 2);
        cvw(array, index, newElement);
        return index;
    }

    internal unsafe static IMapLayer** GetLayerAt(LayerArray* array, int nIndex)
    {
        // This is the bounds-checked access from GetLayerSlot, which throws on a bad index.
        return GetLayerSlot(array, nIndex);
    }

    internal unsafe static void SerializeLayerArray(LayerArray* array, CArchive* archive)
    {
        // When cmy reports nonzero, the current count is passed to dkk. Otherwise the count from
        // dkj resizes the array first, so the element pass that follows has room for every
        // element.
        cnd((CObject*)array, archive);
        if (cmy(archive) != 0)
        {
            dkk(archive, (uint)(*((int*)array + 2)));
        }
        else
        {
            uint count = dkj(archive);
            SetLayerArraySize(array, (int)count, -1);
        }
        // The data pointer at int offset 1 and the possibly new count at int offset 2 are read
        // after resizing.
        WriteLayerElements(archive, *(IMapLayer***)((int*)array + 1), *((int*)array + 2));
    }

    internal unsafe static void SetLayerArraySize(LayerArray* array, int nNewSize, int nGrowBy)
    {
        // A negative size throws. A non-negative nGrowBy replaces the stored grow step at int
        // offset 4, and -1 keeps the existing one.
        if (nNewSize < 0)
        {
            AfxThrowInvalidArgException();
        }
        if (nGrowBy >= 0)
        {
            *((int*)array + 4) = nGrowBy;
        }
        // Size 0 frees the data block through djq and resets the pointer, size and capacity to 0.
        if (nNewSize == 0)
        {
            if (*((int*)array + 1) != 0)
            {
                djq(*((int*)array + 1));
                *((int*)array + 1) = 0;
            }
            *((int*)array + 3) = 0;
            *((int*)array + 2) = 0;
            return;
        }
        // On first allocation, the capacity is the larger of the new size and the grow step. For
        // example, size 3 with grow step 10 allocates 10 four-byte slots but sets the size to 3.
        // Each new slot is zeroed and its address passed to @new.
        if (*((int*)array + 1) == 0)
        {
            uint allocSize = (uint)((nNewSize > *((int*)array + 4)) ? nNewSize : (*((int*)array + 4)));
            byte* data = (byte*)dmy(allocSize * 4);
            *(byte**)((int*)array + 1) = data;
            memset((void*)data, 0, allocSize * 4);
            for (int i = 0; i < nNewSize; i++)
            {
                @new(4u, (void*)(data + i * 4));
            }
            *((int*)array + 2) = nNewSize;
            *((int*)array + 3) = (int)allocSize;
            return;
        }
        // If the new size fits within the capacity, no reallocation happens. Only the slots
        // between the old and new size are zeroed and passed to @new, and shrinking just lowers
        // the size.
        if (nNewSize <= *((int*)array + 3))
        {
            if (nNewSize > *((int*)array + 2))
            {
                byte* tail = *(byte**)((int*)array + 1) + *((int*)array + 2) * 4;
                memset((void*)tail, 0, (uint)((nNewSize - *((int*)array + 2)) * 4));
                for (int i = 0; i < nNewSize - *((int*)array + 2); i++)
                {
                    @new(4u, (void*)(tail + i * 4));
                }
            }
            *((int*)array + 2) = nNewSize;
            return;
        }
        nGrowBy = *((int*)array + 4);
        // A grow step of 0 is replaced by one eighth of the current size, clamped to the range 4
        // to 1024. For example, size 100 gives 12, size 16 gives 4 and size 20000 gives 1024.
        if (nGrowBy == 0)
        {
            nGrowBy = *((int*)array + 2) / 8;
            nGrowBy = ((nGrowBy >= 4) ? ((nGrowBy <= 1024) ? nGrowBy : 1024) : 4);
        }
        int newMaxSize;
        // The new capacity is the old capacity plus the grow step, or the requested size if that
        // is larger. For example, capacity 100, step 12 and a request for 101 gives 112.
        if (nNewSize < *((int*)array + 3) + nGrowBy)
        {
            newMaxSize = *((int*)array + 3) + nGrowBy;
        }
        else
        {
            newMaxSize = nNewSize;
        }
        // This check throws if the capacity arithmetic produced a value below the old capacity.
        if (newMaxSize < *((int*)array + 3))
        {
            AfxThrowInvalidArgException();
        }
        byte* newData = (byte*)dmy((uint)(newMaxSize * 4));
        // The old elements are copied into the new block. Only the added tail is zeroed and passed
        // to @new. The old block is then freed with djq, and the pointer, size and capacity are
        // updated together.
        cmw((void*)newData, (uint)(newMaxSize * 4), *(void**)((int*)array + 1), (uint)(*((int*)array + 2) * 4));
        memset((void*)(newData + *((int*)array + 2) * 4), 0, (uint)((nNewSize - *((int*)array + 2)) * 4));
        for (int i = 0; i < nNewSize - *((int*)array + 2); i++)
        {
            @new(4u, (void*)(newData + *((int*)array + 2) * 4 + i * 4));
        }
        djq(*((int*)array + 1));
        *(byte**)((int*)array + 1) = newData;
        *((int*)array + 2) = nNewSize;
        *((int*)array + 3) = newMaxSize;
    }

    internal unsafe static IMapLayer** GetLayerSlot(LayerArray* array, int nIndex)
    {
        // An index outside 0 to size minus 1 calls AfxThrowInvalidArgException, and the null
        // return follows that throw call.
        if (nIndex < 0 || nIndex >= *((int*)array + 2))
        {
            AfxThrowInvalidArgException();
            return null;
        }
        return (IMapLayer**)(*(byte**)((int*)array + 1) + nIndex * 4);
    }

    internal unsafe static void WriteLayerElements(CArchive* ar, IMapLayer** pElements, int nCount)
    {
        uint chunk;
        // A null element pointer is accepted only when nCount is 0.
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if (cmy(ar) != 0)
        {
            // Elements move in chunks of at most 536870911 pointers, so that chunk times 4 bytes
            // still fits in a uint (2147483644). The pointer advances by the bytes handled. When
            // cmy is nonzero the bytes go through dkh.
            uint remaining = (uint)nCount;
            IMapLayer** ptr = pElements;
            while (remaining > 0)
            {
                chunk = ((remaining >= 536870911u) ? 536870911u : remaining);
                dkh(ar, (void*)ptr, chunk * 4u);
                remaining -= chunk;
                ptr = (IMapLayer**)((byte*)ptr + chunk * 4u);
            }
        }
        else
        {
            // When cmy returns 0, the same chunking is used with cmx.
            uint remaining = (uint)nCount;
            IMapLayer** ptr = pElements;
            while (remaining > 0)
            {
                chunk = ((remaining >= 536870911u) ? 536870911u : remaining);
                cmx(ar, (void*)ptr, chunk * 4u);
                remaining -= chunk;
                ptr = (IMapLayer**)((byte*)ptr + chunk * 4u);
            }
        }
    }

    internal unsafe static Gdiplus.SizeF* CopySizeF(Gdiplus.SizeF* target, Gdiplus.SizeF* size)
    {
        *(int*)target = *(int*)size;
        *((int*)target + 1) = *((int*)size + 1);
        return target;
    }

    internal unsafe static Gdiplus.Size* CopySize(Gdiplus.Size* target, Gdiplus.Size* size)
    {
        *(int*)target = *(int*)size;
        *((int*)target + 1) = *((int*)size + 1);
        return target;
    }

    internal unsafe static Gdiplus.PointF* CopyPointF(Gdiplus.PointF* target, Gdiplus.PointF* point)
    {
        *(int*)target = *(int*)point;
        *((int*)target + 1) = *((int*)point + 1);
        return target;
    }

    internal unsafe static Gdiplus.Point* CopyPoint(Gdiplus.Point* target, Gdiplus.Point* point)
    {
        *(int*)target = *(int*)point;
        *((int*)target + 1) = *((int*)point + 1);
        return target;
    }

    internal unsafe static Gdiplus.StringFormat* CopyStringFormat(Gdiplus.StringFormat* target, Gdiplus.StringFormat* source)
    {
        *(int*)target = 0;
        *((int*)target + 1) = (int)GdipCloneStringFormat(*(Gdiplus.GpStringFormat**)source, (Gdiplus.GpStringFormat**)target);
        return target;
    }

    internal unsafe static void SetGraphicsPathNative(Gdiplus.GraphicsPath* path, Gdiplus.GpPath* nativePath)
    {
        *((int*)path) = (int)nativePath;
    }

    internal unsafe static Gdiplus.Status SetGraphicsPathStatus(Gdiplus.GraphicsPath* path, Gdiplus.Status status)
    {
        // An Ok status is returned without being stored, so it never clears an earlier error
        // status held at int offset 1 of the path.
        if (status == Gdiplus.Status.Ok)
        {
            return status;
        }
        *((int*)path + 1) = (int)status;
        return status;
    }

    internal static int ComputeBitmapStride(int nWidth, int nBPP)
    {
        // Rows are padded to a multiple of 4 bytes. For example, width 10 at 24 bits per pixel
        // gives 240 bits, (240 + 31) / 32 = 8, and 8 times 4 = 32 bytes.
        return (nWidth * nBPP + 31) / 32 * 4;
    }

    internal unsafe static void ShutdownGdiplus(ATL.CImage.CInitGDIPlus* init)
    {
        // The token at int offset 0 is shut down only if it is nonzero, and it is then zeroed
        // under the critical section at byte offset 4, so repeated calls are harmless.
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)init + 4));
        if (*((int*)init) != 0)
        {
            GdiplusShutdown((uint)(*((int*)init)));
        }
        *((int*)init) = 0;
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)init + 4));
    }

    internal unsafe static void IncrementGdiplusRef(ATL.CImage.CInitGDIPlus* init)
    {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)init + 4));
        (*((int*)init + 7))++;
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)init + 4));
    }

    internal unsafe static void DecrementGdiplusRef(ATL.CImage.CInitGDIPlus* init)
    {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)init + 4));
        (*((int*)init + 7))--;
        // When the count reaches 0, shutdown runs while the critical section is still held. Win32
        // critical sections allow the same thread to enter again, so the nested enter in
        // ShutdownGdiplus does not block.
        if (*((int*)init + 7) == 0)
        {
            ShutdownGdiplus(init);
        }
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)init + 4));
    }

    internal unsafe static HDC__* AcquireCachedDC(ATL.CImage.CDCCache* cache)
    {
        // The cache has 4 pointer slots. Each one is atomically swapped with null, and the first
        // non-null DC found is handed to the caller. If all slots are empty, a new memory DC
        // compatible with the screen is created.
        for (int i = 0; i < 4; i++)
        {
            HDC__* hdc = (HDC__*)InterlockedExchangePointer((void**)((byte*)cache + i * 4), null);
            if (hdc != null)
            {
                return hdc;
            }
        }
        return CreateCompatibleDC(null);
    }

    internal unsafe static void ReleaseCachedDC(ATL.CImage.CDCCache* cache, HDC__* hdc)
    {
        for (int i = 0; i < 4; i++)
        {
            // The DC is swapped into slot 0. If that slot held a DC, the displaced one is carried
            // to the next slot, and so on. For example, with all 4 slots full, the DC displaced
            // from slot 3 is deleted instead of being kept.
            HDC__* previous = (HDC__*)InterlockedExchangePointer((void**)((byte*)cache + i * 4), (void*)hdc);
            if (previous == null)
            {
                return;
            }
            hdc = previous;
        }
        if (hdc != null)
        {
            DeleteDC(hdc);
        }
    }

    internal unsafe static void AttachBitmap(ATL.CImage* image, HBITMAP__* hBitmap, ATL.CImage.DIBOrientation eOrientation)
    {
        *((int*)image + 1) = (int)hBitmap;
        cxa(image, eOrientation);
    }

    internal unsafe static int CreateImage(ATL.CImage* image, int nWidth, int nHeight, int nBPP, uint dwFlags)
    {
        // The two fixed arguments, 0u and 0, are passed straight to cwr together with the caller's
        // size, bit depth and flags.
        return cwr(image, nWidth, nHeight, nBPP, 0u, 0, dwFlags);
    }

    internal unsafe static void DestroyImage(ATL.CImage* image)
    {
        // Only a nonzero bitmap handle is detached and deleted, so calling this on an empty image
        // does nothing.
        if (*((int*)image + 1) != 0)
        {
            DeleteObject((void*)DetachBitmap(image));
        }
    }

    internal unsafe static HBITMAP__* DetachBitmap(ATL.CImage* image)
    {
        // The handle is returned to the caller, and the image fields are reset: the handle, bits,
        // width, height, pitch and the field at int offset 6 become 0, int offset 8 becomes -1,
        // and bytes 28 and 29 become 0.
        HBITMAP__* result = *(HBITMAP__**)((int*)image + 1);
        *((int*)image + 1) = 0;
        *((int*)image + 2) = 0;
        *((int*)image + 3) = 0;
        *((int*)image + 4) = 0;
        *((int*)image + 6) = 0;
        *((int*)image + 5) = 0;
        *((int*)image + 8) = -1;
        *((sbyte*)image + 29) = 0;
        *((sbyte*)image + 28) = 0;
        return result;
    }

    internal unsafe static void* GetImageBits(ATL.CImage* image)
    {
        // The bits pointer is at int offset 2, width at offset 3, height at offset 4 and pitch at
        // offset 5. These are the same fields that DetachBitmap zeroes.
        return *(void**)((int*)image + 2);
    }

    internal unsafe static int GetImageHeight(ATL.CImage* image)
    {
        return *((int*)image + 4);
    }

    internal unsafe static int GetImagePitch(ATL.CImage* image)
    {
        return *((int*)image + 5);
    }

    internal unsafe static int GetImageWidth(ATL.CImage* image)
    {
        return *((int*)image + 3);
    }

    internal unsafe static void ResetDisplayHolder(ATL.DisplayHolder* holder)
    {
        cxs((ATL.DisplayRef*)holder);
    }

    internal unsafe static void ResetTransformHolder(ATL.TransformHolder* holder)
    {
        cxx((ATL.TransformRef*)holder);
    }

    internal unsafe static void ResetDisplayDrvHolder(ATL.DisplayDrvHolder* holder)
    {
        // Each of these holder resets casts to its ref type and forwards to the matching ref reset
        // below.
        ResetDisplayDrvRef((ATL.DisplayDrvRef*)holder);
    }

    internal unsafe static void ResetScreenDisplayHolder(ATL.ScreenDisplayHolder* holder)
    {
        ResetScreenDisplayRef((ATL.ScreenDisplayRef*)holder);
    }

    internal unsafe static void ResetDisplayDrv2Holder(ATL.DisplayDrv2Holder* holder)
    {
        ResetDisplayDrv2Ref((ATL.DisplayDrv2Ref*)holder);
    }

    internal unsafe static void ResetDisplayPropertyHolder(ATL.DisplayPropertyHolder* holder)
    {
        ResetDisplayPropertyRef((ATL.DisplayPropertyRef*)holder);
    }

    internal unsafe static void ResetDisplayOptionHolder(ATL.DisplayOptionHolder* holder)
    {
        cyu((ATL.DisplayOptionRef*)holder);
    }

    internal unsafe static void ResetDisplayDrvRef(ATL.DisplayDrvRef* reference)
    {
        cyd((ATL.ScreenDisplayPtr*)reference);
    }

    internal unsafe static void ResetScreenDisplayRef(ATL.ScreenDisplayRef* reference)
    {
        cyi((ATL.DisplayDrvPtr*)reference);
    }

    internal unsafe static void ResetDisplayDrv2Ref(ATL.DisplayDrv2Ref* reference)
    {
        cym((ATL.DisplayDrv2Ptr*)reference);
    }

    internal unsafe static void ResetDisplayPropertyRef(ATL.DisplayPropertyRef* reference)
    {
        cyq((ATL.DisplayPropertyPtr*)reference);
    }

    internal unsafe static ATL.MapHolder* AttachMap(ATL.MapHolder* holder, IMap* lp)
    {
        // cnv receives the holder as a map ref together with the new map pointer, and the holder
        // is returned for chaining.
        cnv((ATL.MapRef*)holder, lp);
        return holder;
    }

    internal unsafe static ATL.DisplayRefData* GetMapRefPointer(ATL.MapRef* reference)
    {
        return *(ATL.DisplayRefData**)reference;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsLayerRefNull(ATL.LayerRef* reference)
    {
        return *((int*)reference) == 0;
    }

    internal unsafe static ATL.DisplayHolder* ResetDisplayRef(ATL.DisplayHolder* holder)
    {
        // This only zeroes the stored display pointer; no release call is made here.
        ClearDisplayRef((ATL.DisplayRef*)holder);
        return holder;
    }

    internal unsafe static IDisplay* GetDisplayPointer(ATL.DisplayRef* reference)
    {
        return *(IDisplay**)reference;
    }

    internal unsafe static IDisplay** GetDisplayPointerAddress(ATL.DisplayRef* reference)
    {
        return (IDisplay**)reference;
    }

    internal unsafe static ATL.DisplayData* GetDisplayData(ATL.DisplayRef* reference)
    {
        return *(ATL.DisplayData**)reference;
    }

    internal unsafe static ATL.TransformHolder* ResetTransformRef(ATL.TransformHolder* holder)
    {
        ClearTransformRef((ATL.TransformRef*)holder);
        return holder;
    }

    internal unsafe static ITransformation* GetTransformationPointer(ATL.TransformRef* reference)
    {
        return *(ITransformation**)reference;
    }

    internal unsafe static ITransformation** GetTransformationPointerAddress(ATL.TransformRef* reference)
    {
        return (ITransformation**)reference;
    }

    internal unsafe static ATL.TransformData* GetTransformData(ATL.TransformRef* reference)
    {
        return *(ATL.TransformData**)reference;
    }

    internal unsafe static ATL.DisplayDrvHolder* ResetDisplayDrvHolderRef(ATL.DisplayDrvHolder* holder)
    {
        // The DisplayDrv holder reset ends in ClearScreenDisplayRef, and the ScreenDisplay holder
        // reset ends in ClearDisplayDrvRef. Both only zero the first int.
        ResetScreenDisplayRefHolder((ATL.DisplayDrvRef*)holder);
        return holder;
    }

    internal unsafe static ATL.ScreenDisplayData* GetScreenDisplayData(ATL.ScreenDisplayPtr* pointer)
    {
        return *(ATL.ScreenDisplayData**)pointer;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsScreenDisplayNull(ATL.ScreenDisplayPtr* pointer)
    {
        return *((int*)pointer) == 0;
    }

    internal unsafe static ATL.ScreenDisplayHolder* ResetScreenDisplayHolderRef(ATL.ScreenDisplayHolder* holder)
    {
        ResetDisplayDrvRefHolder((ATL.ScreenDisplayRef*)holder);
        return holder;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsDisplayDrvNull(ATL.DisplayDrvPtr* pointer)
    {
        return *((int*)pointer) == 0;
    }

    internal unsafe static ATL.DisplayDrv2Holder* ResetDisplayDrv2HolderRef(ATL.DisplayDrv2Holder* holder)
    {
        ResetDisplayDrv2RefHolder((ATL.DisplayDrv2Ref*)holder);
        return holder;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsDisplayDrv2Null(ATL.DisplayDrv2Ptr* pointer)
    {
        return *((int*)pointer) == 0;
    }

    internal unsafe static ATL.DisplayPropertyHolder* ResetDisplayPropertyHolderRef(ATL.DisplayPropertyHolder* holder)
    {
        ResetDisplayPropertyRefHolder((ATL.DisplayPropertyRef*)holder);
        return holder;
    }

    internal unsafe static ATL.DisplayPropertyData* GetDisplayPropertyData(ATL.DisplayPropertyPtr* pointer)
    {
        return *(ATL.DisplayPropertyData**)pointer;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsDisplayPropertyNull(ATL.DisplayPropertyPtr* pointer)
    {
        return *((int*)pointer) == 0;
    }

    internal unsafe static ATL.DisplayOptionHolder* ResetDisplayOptionHolderRef(ATL.DisplayOptionHolder* holder)
    {
        // Like the other Clear helpers, this writes 0 over the stored pointer and returns the same
        // address.
        ClearDisplayOptionRef((ATL.DisplayOptionRef*)holder);
        return holder;
    }

    internal unsafe static IDisplayOption** GetDisplayOptionAddress(ATL.DisplayOptionRef* reference)
    {
        return (IDisplayOption**)reference;
    }

    internal unsafe static ATL.DisplayOptionData* GetDisplayOptionData(ATL.DisplayOptionRef* reference)
    {
        return *(ATL.DisplayOptionData**)reference;
    }

    internal unsafe static ATL.DisplayRef* ClearDisplayRef(ATL.DisplayRef* reference)
    {
        *((int*)reference) = 0;
        return reference;
    }

    internal unsafe static ATL.TransformRef* ClearTransformRef(ATL.TransformRef* reference)
    {
        *((int*)reference) = 0;
        return reference;
    }

    internal unsafe static ATL.DisplayDrvRef* ResetScreenDisplayRefHolder(ATL.DisplayDrvRef* reference)
    {
        ClearScreenDisplayRef((ATL.ScreenDisplayPtr*)reference);
        return reference;
    }

    internal unsafe static IScreenDisplay* GetScreenDisplayPointer(ATL.ScreenDisplayPtr* pointer)
    {
        return *(IScreenDisplay**)pointer;
    }

    internal unsafe static ATL.ScreenDisplayRef* ResetDisplayDrvRefHolder(ATL.ScreenDisplayRef* reference)
    {
        ClearDisplayDrvRef((ATL.DisplayDrvPtr*)reference);
        return reference;
    }

    internal unsafe static IDisplayDrv* GetDisplayDrvPointer(ATL.DisplayDrvPtr* pointer)
    {
        return *(IDisplayDrv**)pointer;
    }

    internal unsafe static ATL.DisplayDrv2Ref* ResetDisplayDrv2RefHolder(ATL.DisplayDrv2Ref* reference)
    {
        ClearDisplayDrv2Ref((ATL.DisplayDrv2Ptr*)reference);
        return reference;
    }

    internal unsafe static IDisplayDrv2* GetDisplayDrv2Pointer(ATL.DisplayDrv2Ptr* pointer)
    {
        return *(IDisplayDrv2**)pointer;
    }

    internal unsafe static ATL.DisplayPropertyRef* ResetDisplayPropertyRefHolder(ATL.DisplayPropertyRef* reference)
    {
        ClearDisplayPropertyRef((ATL.DisplayPropertyPtr*)reference);
        return reference;
    }

    internal unsafe static IDisplayProperty* GetDisplayPropertyPointer(ATL.DisplayPropertyPtr* pointer)
    {
        return *(IDisplayProperty**)pointer;
    }

    internal unsafe static ATL.DisplayOptionRef* ClearDisplayOptionRef(ATL.DisplayOptionRef* reference)
    {
        *((int*)reference) = 0;
        return reference;
    }

    internal unsafe static ATL.ScreenDisplayPtr* ClearScreenDisplayRef(ATL.ScreenDisplayPtr* pointer)
    {
        *((int*)pointer) = 0;
        return pointer;
    }

    internal unsafe static ATL.DisplayDrvPtr* ClearDisplayDrvRef(ATL.DisplayDrvPtr* pointer)
    {
        *((int*)pointer) = 0;
        return pointer;
    }

    internal unsafe static ATL.DisplayDrv2Ptr* ClearDisplayDrv2Ref(ATL.DisplayDrv2Ptr* pointer)
    {
        *((int*)pointer) = 0;
        return pointer;
    }

    internal unsafe static ATL.DisplayPropertyPtr* ClearDisplayPropertyRef(ATL.DisplayPropertyPtr* pointer)
    {
        *((int*)pointer) = 0;
        return pointer;
    }

    internal static void ReportLastWin32Error()
    {
        uint errorCode = GetLastError();
        // A positive Win32 code is turned into an HRESULT by keeping its low 16 bits and adding
        // the Win32 facility (7) and the failure bit. For example, 5 becomes 0x80070005. A code of
        // 0, or one with the high bit already set, passes through unchanged.
        uint dwErr = (((int)errorCode > 0) ? (errorCode & 0xFFFFu | 0x70000u | 0x80000000u) : errorCode);
        cez((int)dwErr);
    }

    internal unsafe static ATL.CComVariant* InitVariantValue(ATL.CComVariant* variant, int nSrc, ushort vtSrc)
    {
        *(ushort*)variant = vtSrc;
        *((int*)variant + 2) = nSrc;
        return variant;
    }

    internal unsafe static void ClearVariant(ATL.CComVariant* variant)
    {
        ClearVariantValue(variant);
    }

    internal unsafe static int ClearVariantValue(ATL.CComVariant* variant)
    {
        // The VariantClear result is returned to the caller, but ClearVariant discards it.
        return VariantClear((tagVARIANT*)variant);
    }
}
