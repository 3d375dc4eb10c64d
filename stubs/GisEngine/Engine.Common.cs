// Part of the stand-in for the native GIS engine: the functions City.Common.dll
// calls. Documents, maps and layers are the counted objects of EngineDocument.cs; native windows
// and dialogs keep the state the library sets and reads and show nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Clipper2Lib;

public unsafe partial class Engine
{
	// objects the engine knows at an address it did not allocate (a grid inside a dialog block)
	static readonly Dictionary<IntPtr, object> attached = new Dictionary<IntPtr, object>();

	static T At<T>(void* p) where T : class, new()
	{
		T o = Unwrap<T>(p);
		if (o != null) return o;
		lock (attached)
		{
			object a;
			if (!attached.TryGetValue((IntPtr)p, out a) || !(a is T)) attached[(IntPtr)p] = a = new T();
			return (T)a;
		}
	}

	static string Str(char* s) { return s == null ? "" : new string(s); }

	// ---- documents, maps and layers ----

	public static IGisDocument* CreateGisDocument() { return (IGisDocument*)new EngineDocument().Block; }
	public static void GisDoc_Release(IGisDocument* doc) { if (doc != null) EngineObject.Of<EngineDocument>(doc).Release(); }
	public static char* GisDoc_GetFileName(IGisDocument* doc) { EngineDocument d = EngineObject.Of<EngineDocument>(doc); return d.Text(d.FileName); }

	/// <summary>The current map, or null when the document has none.</summary>
	public static IMap* GisDoc_GetCurrentMap(IGisDocument* doc)
	{
		EngineDocument d = EngineObject.Of<EngineDocument>(doc);
		return d.Current < d.Maps.Count ? (IMap*)d.Maps[d.Current].Block : null;
	}

	/// <summary>Reads a *.map document file into the document; 0 when there is no such file.</summary>
	public static int GisDoc_Open(IGisDocument* doc, char* fileName)
	{
		string path = Str(fileName);
		if (!File.Exists(path)) return 0;
		EngineObject.Of<EngineDocument>(doc).Open(Path.GetFullPath(path));
		return 1;
	}

	/// <summary>Drops the document's maps and file; it is left with one new empty map.</summary>
	public static void GisDoc_Close(IGisDocument* doc)
	{
		EngineDocument d = EngineObject.Of<EngineDocument>(doc);
		d.Clear();
		d.Maps.Add(new EngineMap { Name = "Map" });
	}

	/// <summary>A class layer showing the class at url.</summary>
	public static IMapLayer* CreateClassLayer(char* url)
	{
		EngineLayer layer = new EngineLayer();
		layer.SetUrl(Str(url));
		return (IMapLayer*)layer.Block;
	}

	public static IGroupLayer* CreateGroupLayer() { return (IGroupLayer*)new EngineGroupLayer().Block; }
	public static IMap* CreateMap() { return (IMap*)new EngineMap { Name = "Map" }.Block; }
	public static void LayerAddRef(IMapLayer* layer) { EngineObject.Of<EngineLayer>(layer).AddRef(); }
	public static void LayerRelease(IMapLayer* layer) { EngineObject.Of<EngineLayer>(layer).Release(); }
	public static char* GetLayerName(IMapLayer* layer) { EngineLayer l = EngineObject.Of<EngineLayer>(layer); return l.Text(l.Name); }
	public static void SetLayerName(IMapLayer* layer, char* name) { EngineObject.Of<EngineLayer>(layer).Name = Str(name); }
	public static char* GetLayerUrl(IMapLayer* layer) { EngineLayer l = EngineObject.Of<EngineLayer>(layer); return l.Text(l.Url); }

	/// <summary>A group has no source: its url stays empty and 0 is returned.</summary>
	public static int SetLayerUrl(IMapLayer* layer, char* url)
	{
		EngineLayer l = EngineObject.Of<EngineLayer>(layer);
		if (l is EngineGroupLayer) return 0;
		l.SetUrl(Str(url));
		return 1;
	}

	public static uint GetLayerState(IMapLayer* layer) { return EngineObject.Of<EngineLayer>(layer).State; }

	/// <summary>Only the state bits 0..3 are kept.</summary>
	public static void SetLayerState(IMapLayer* layer, uint state) { EngineObject.Of<EngineLayer>(layer).State = state & 15u; }

	/// <summary>A MapLayerType number: 1 map, 2 group, a class layer its class's SpaceType (0 when the
	/// class can't be read).</summary>
	public static int GetLayerType(IMapLayer* layer) { return EngineObject.Of<EngineLayer>(layer).Type; }

	/// <summary>The class's CObjectSpace block, or null.</summary>
	public static void* GetLayerXCls(IMapLayer* layer)
	{
		EngineClass cls = EngineObject.Of<EngineLayer>(layer).Class;
		return cls == null ? null : cls.Space;
	}

	public static int IsLayerValid(IMapLayer* layer)
	{
		EngineLayer l = EngineObject.Of<EngineLayer>(layer);
		return l is EngineGroupLayer || l.Class != null ? 1 : 0;
	}

	public static double GetLayerMinScale(IMapLayer* layer) { return EngineObject.Of<EngineLayer>(layer).MinScale; }
	public static void SetLayerMinScale(IMapLayer* layer, double v) { EngineObject.Of<EngineLayer>(layer).MinScale = v; }
	public static double GetLayerMaxScale(IMapLayer* layer) { return EngineObject.Of<EngineLayer>(layer).MaxScale; }
	public static void SetLayerMaxScale(IMapLayer* layer, double v) { EngineObject.Of<EngineLayer>(layer).MaxScale = v; }
	public static double GetLayerSymbolScale(IMapLayer* layer) { return EngineObject.Of<EngineLayer>(layer).SymbolScale; }
	public static void SetLayerSymbolScale(IMapLayer* layer, double v) { EngineObject.Of<EngineLayer>(layer).SymbolScale = v; }
	public static int GetLayerDynamicLabel(IMapLayer* layer) { return EngineObject.Of<EngineLayer>(layer).DynamicLabel ? 1 : 0; }
	public static void SetLayerDynamicLabel(IMapLayer* layer, int on) { EngineObject.Of<EngineLayer>(layer).DynamicLabel = on != 0; }

	/// <summary>The layer's label settings, made on first use; the caller owns one reference.</summary>
	public static ILabelInfo* GetLayerLabelInfo(IMapLayer* layer)
	{
		EngineLayer l = EngineObject.Of<EngineLayer>(layer);
		if (l.Labels == null) l.Labels = new EngineLabelInfo();
		l.Labels.AddRef();
		return (ILabelInfo*)l.Labels.Block;
	}

	public static int GroupLayer_GetCount(IGroupLayer* group) { return EngineObject.Of<EngineGroupLayer>(group).Children.Count; }
	public static IMapLayer* GroupLayer_GetItem(IGroupLayer* group, int i) { return (IMapLayer*)EngineObject.Of<EngineGroupLayer>(group).Children[i].Block; }
	public static void GroupLayer_RemoveAll(IGroupLayer* group) { EngineObject.Of<EngineGroupLayer>(group).RemoveAll(); }

	/// <summary>Appends a child; a group can't hold itself or one of its ancestors.</summary>
	public static void GroupLayer_Append(IGroupLayer* group, IMapLayer* layer)
	{
		EngineGroupLayer g = EngineObject.Of<EngineGroupLayer>(group);
		EngineLayer l = EngineObject.Of<EngineLayer>(layer);
		if (l == g || (l is EngineGroupLayer && Contains((EngineGroupLayer)l, g)))
			throw new InvalidOperationException("A group layer can't contain itself.");
		g.Add(l);
	}

	static bool Contains(EngineGroupLayer group, EngineLayer layer)
	{
		foreach (EngineLayer child in group.Children)
			if (child == layer || (child is EngineGroupLayer && Contains((EngineGroupLayer)child, layer))) return true;
		return false;
	}

	/// <summary>The extent the map's document gives, else the union of the extents of the classes
	/// the map's layers show; 0 and an empty envelope when none has a point.</summary>
	public static int GetMapBound(IMap* map, RectEnvelope* env)
	{
		EngineMap m = EngineObject.Of<EngineMap>(map);
		if (m.Extent != null)
		{
			env->MinX = m.Extent[0]; env->MinY = m.Extent[1]; env->MaxX = m.Extent[2]; env->MaxY = m.Extent[3];
			return 1;
		}
		bool any = false;
		double minX = 0, minY = 0, maxX = 0, maxY = 0;
		foreach (EngineLayer leaf in m.Leaves())
		{
			EngineClass cls = leaf.Class;
			if (cls == null) continue;
			foreach (EngineRecord r in cls.Records)
				foreach (D_3DOT[] part in r.Parts)
					foreach (D_3DOT d in part)
					{
						if (!any) { minX = maxX = d.dX; minY = maxY = d.dY; any = true; continue; }
						minX = Math.Min(minX, d.dX); maxX = Math.Max(maxX, d.dX);
						minY = Math.Min(minY, d.dY); maxY = Math.Max(maxY, d.dY);
					}
		}
		env->MinX = minX; env->MinY = minY; env->MaxX = maxX; env->MaxY = maxY;
		return any ? 1 : 0;
	}

	public static void LabelInfo_Release(ILabelInfo* info) { EngineObject.Of<EngineLabelInfo>(info).Release(); }
	public static LABEL_STR_INFO* LabelInfo_GetTextInfo(ILabelInfo* info) { return EngineObject.Of<EngineLabelInfo>(info).Text; }
	public static REG_LABEL_INFO* LabelInfo_GetRegInfo(ILabelInfo* info) { return EngineObject.Of<EngineLabelInfo>(info).Reg; }
	public static LIN_LABEL_INFO* LabelInfo_GetLinInfo(ILabelInfo* info) { return EngineObject.Of<EngineLabelInfo>(info).Lin; }
	public static PNT_LABEL_INFO* LabelInfo_GetPntInfo(ILabelInfo* info) { return EngineObject.Of<EngineLabelInfo>(info).Pnt; }

	/// <summary>The setters copy a record into the label settings (nothing to do when it is their
	/// own).</summary>
	public static void LabelInfo_SetTextInfo(ILabelInfo* info, LABEL_STR_INFO* src) { Copy(LabelInfo_GetTextInfo(info), src, sizeof(LABEL_STR_INFO)); }
	public static void LabelInfo_SetRegInfo(ILabelInfo* info, REG_LABEL_INFO* src) { Copy(LabelInfo_GetRegInfo(info), src, sizeof(REG_LABEL_INFO)); }
	public static void LabelInfo_SetLinInfo(ILabelInfo* info, LIN_LABEL_INFO* src) { Copy(LabelInfo_GetLinInfo(info), src, sizeof(LIN_LABEL_INFO)); }
	public static void LabelInfo_SetPntInfo(ILabelInfo* info, PNT_LABEL_INFO* src) { Copy(LabelInfo_GetPntInfo(info), src, sizeof(PNT_LABEL_INFO)); }

	static void Copy(void* dst, void* src, int n) { if (src != null && src != dst) memcpy(dst, src, (uint)n); }

	// ---- projects ----

	public static CGarnebexProject* CXCreateGarnebexData(int reserved) { return (CGarnebexProject*)new EngineProject().Block; }
	public static void CXDestoryGarnebexData(CGarnebexProject* p) { if (p != null) EngineObject.Of<EngineProject>(p).Release(); }
	public static int CXIsOpened(CGarnebexProject* p) { return EngineObject.Of<EngineProject>(p).Opened ? 1 : 0; }
	public static int CXIsDirty(CGarnebexProject* p) { return EngineObject.Of<EngineProject>(p).Dirty ? 1 : 0; }
	public static void CXSetDirty(CGarnebexProject* p, int dirty) { EngineObject.Of<EngineProject>(p).Dirty = dirty != 0; }
	public static int CXGetItemCount(CGarnebexProject* p) { return EngineObject.Of<EngineProject>(p).Items.Count; }

	/// <summary>Starts a new, empty project; fileName null leaves it unnamed.</summary>
	public static int CXCreateProject(CGarnebexProject* p, char* fileName, int flags)
	{
		EngineProject pr = EngineObject.Of<EngineProject>(p);
		pr.Items.Clear();
		pr.FileName = fileName == null ? null : new string(fileName);
		pr.Opened = true;
		pr.Dirty = false;
		return 1;
	}

	/// <summary>An open project is kept in memory; saving marks it clean.</summary>
	public static int CXSaveProject(CGarnebexProject* p)
	{
		EngineProject pr = EngineObject.Of<EngineProject>(p);
		if (!pr.Opened) return 0;
		pr.Dirty = false;
		return 1;
	}

	public static int CXCloseProject(CGarnebexProject* p, int save)
	{
		EngineProject pr = EngineObject.Of<EngineProject>(p);
		if (save != 0) CXSaveProject(p);
		pr.Items.Clear();
		pr.Opened = pr.Dirty = false;
		return 1;
	}

	public static void CXOnAddLayer(CGarnebexProject* p, IMapLayer* layer)
	{
		EngineProject pr = EngineObject.Of<EngineProject>(p);
		pr.Items.Add((IntPtr)layer);
		pr.Dirty = true;
	}

	public static void CXOnDelLayer(CGarnebexProject* p, IMapLayer* layer)
	{
		EngineProject pr = EngineObject.Of<EngineProject>(p);
		if (pr.Items.Remove((IntPtr)layer)) pr.Dirty = true;
	}

	// ---- windows and dialogs: state only ----

	public static CGarnebexGisView* GisView_Create(IGisDocument* doc) { return (CGarnebexGisView*)new EngineWindow().Block; }
	/// <summary>The view's map control, made with the view and released with it.</summary>
	public static CGarnebexMapCtrl* GisView_GetMapCtrl(CGarnebexGisView* view)
	{
		EngineWindow v = EngineObject.Of<EngineWindow>(view);
		if (v.Child == null) v.Child = new EngineWindow();
		return (CGarnebexMapCtrl*)v.Child.Block;
	}

	public static void GisView_SetViewType(CGarnebexGisView* view, ViewType type) { EngineObject.Of<EngineWindow>(view).Flags["viewtype"] = (int)type; }
	public static int MapCtrl_GetRulerVisible(CGarnebexMapCtrl* c) { return EngineObject.Of<EngineWindow>(c).Flag("ruler"); }
	public static void MapCtrl_SetRulerVisible(CGarnebexMapCtrl* c, int v) { EngineObject.Of<EngineWindow>(c).Flags["ruler"] = v != 0 ? 1 : 0; }
	public static int MapCtrl_GetScrollBarVisible(CGarnebexMapCtrl* c) { return EngineObject.Of<EngineWindow>(c).Flag("scrollbar"); }
	public static void MapCtrl_SetScrollBarVisible(CGarnebexMapCtrl* c, int v) { EngineObject.Of<EngineWindow>(c).Flags["scrollbar"] = v != 0 ? 1 : 0; }
	public static void MapCtrl_Invalidate(CGarnebexMapCtrl* c) { EngineObject.Of<EngineWindow>(c).Flags["invalidated"] = EngineObject.Of<EngineWindow>(c).Flag("invalidated") + 1; }

	public static void Wnd_MoveWindow(CWnd* wnd, int x, int y, int width, int height)
	{
		EngineWindow w = EngineObject.Of<EngineWindow>(wnd);
		w.X = x; w.Y = y; w.Width = width; w.Height = height;
	}

	public static void Wnd_Destroy(CWnd* wnd) { if (wnd != null) EngineObject.Of<EngineWindow>(wnd).Release(); }

	public static IMPIEmbedView* EmbedView_Create(char* progId)
	{
		return (IMPIEmbedView*)new EngineWindow { Title = Str(progId) }.Block;
	}

	public static CGarnebexDataGridCtrl* DataGrid_Create() { return (CGarnebexDataGridCtrl*)new EngineGrid().Block; }

	/// <summary>No class is shown in the grid, so there is nothing to highlight.</summary>
	public static int DataGrid_IsHighLightAble(CGarnebexDataGridCtrl* g) { return 0; }
	public static int DataGrid_IsAnythingHighLighted(CGarnebexDataGridCtrl* g) { return 0; }
	public static int DataGrid_GetLinkGraphAble(CGarnebexDataGridCtrl* g) { return EngineObject.Of<EngineGrid>(g).Flag("linkgraph"); }
	public static void DataGrid_SetLinkGraphAble(CGarnebexDataGridCtrl* g, int v) { EngineObject.Of<EngineGrid>(g).Flags["linkgraph"] = v != 0 ? 1 : 0; }
	public static void DataGrid_Clear(CGarnebexDataGridCtrl* g) { EngineObject.Of<EngineGrid>(g).Rows.Clear(); }
	public static void DataGrid_Refresh(CGarnebexDataGridCtrl* g) { EngineObject.Of<EngineGrid>(g).Flags["refreshed"] = 1; }

	/// <summary>Moves to a row; 0 when there is no such row.</summary>
	public static int DataGrid_Goto(CGarnebexDataGridCtrl* g, int row)
	{
		EngineGrid grid = EngineObject.Of<EngineGrid>(g);
		if (row < 0 || row >= grid.Rows.Count) return 0;
		grid.Flags["row"] = row;
		return 1;
	}

	/// <summary>Cut, copy and paste work on the grid's rows; an empty grid has nothing for them.</summary>
	public static int DataGrid_Cut(CGarnebexDataGridCtrl* g) { return EngineObject.Of<EngineGrid>(g).Rows.Count > 0 && GridCtrl_GetReadOnly((CGUIPGridCtrl*)g) == 0 ? 1 : 0; }
	public static int DataGrid_Copy(CGarnebexDataGridCtrl* g, int withHeader) { return EngineObject.Of<EngineGrid>(g).Rows.Count > 0 ? 1 : 0; }
	public static int DataGrid_Paste(CGarnebexDataGridCtrl* g) { return EngineObject.Of<EngineGrid>(g).Rows.Count > 0 && GridCtrl_GetReadOnly((CGUIPGridCtrl*)g) == 0 ? 1 : 0; }

	public static int GridCtrl_GetReadOnly(CGUIPGridCtrl* g) { return At<EngineGrid>(g).Flag("readonly"); }
	public static void GridCtrl_SetReadOnly(CGUIPGridCtrl* g, int v) { At<EngineGrid>(g).Flags["readonly"] = v != 0 ? 1 : 0; }
	public static int GridCtrl_GetSingleSelect(CGUIPGridCtrl* g) { return At<EngineGrid>(g).Flag("singleselect"); }
	public static void GridCtrl_SetSingleSelect(CGUIPGridCtrl* g, int v) { At<EngineGrid>(g).Flags["singleselect"] = v != 0 ? 1 : 0; }
	public static int GridCtrl_GetWholeRowSelect(CGUIPGridCtrl* g) { return At<EngineGrid>(g).Flag("wholerow"); }
	public static void GridCtrl_SetWholeRowSelect(CGUIPGridCtrl* g, int v) { At<EngineGrid>(g).Flags["wholerow"] = v != 0 ? 1 : 0; }
	public static int GridCtrl_GetRowMarkerVisible(CGUIPGridCtrl* g) { return At<EngineGrid>(g).Flag("rowmarker"); }
	public static void GridCtrl_SetRowMarkerVisible(CGUIPGridCtrl* g, int v) { At<EngineGrid>(g).Flags["rowmarker"] = v != 0 ? 1 : 0; }
	public static int GridCtrl_GetDragHeaderItemsEnabled(CGUIPGridCtrl* g) { return At<EngineGrid>(g).Flag("dragheader"); }
	public static void GridCtrl_SetDragHeaderItemsEnabled(CGUIPGridCtrl* g, int v) { At<EngineGrid>(g).Flags["dragheader"] = v != 0 ? 1 : 0; }

	/// <summary>Grid rows and cells: dpq the row count, dqa a row, dpl a cell of it, dpm its check
	/// state, crz a BOOL as bool.</summary>
	public static int dpq(CGUIPGridCtrl* g) { return At<EngineGrid>(g).Rows.Count; }
	public static CGUIPGridRow* dqa(CGUIPGridCtrl* g, int row) { return (CGUIPGridRow*)Part(At<EngineGrid>(g), row, -1); }
	public static CGUIPGridItem* dpl(CGUIPGridRow* row, int col)
	{
		EngineGridPart r = EngineObject.Of<EngineGridPart>(row);
		return (CGUIPGridItem*)Part(r.Grid, r.Row, col);
	}
	public static int dpm(CGUIPGridItem* item)
	{
		EngineGridPart c = EngineObject.Of<EngineGridPart>(item);
		List<int> cells = c.Grid.Rows[c.Row];
		return c.Col < cells.Count ? cells[c.Col] : 0;
	}
	public static bool crz(int value) { return value != 0; }

	sealed class EngineGridPart : EngineObject { public EngineGrid Grid; public int Row, Col; }

	static void* Part(EngineGrid grid, int row, int col)
	{
		if (row < 0 || row >= grid.Rows.Count) return null;
		long key = ((long)row << 32) | (uint)col;
		IntPtr p;
		if (!grid.Parts.TryGetValue(key, out p))
			grid.Parts[key] = p = (IntPtr)new EngineGridPart { Grid = grid, Row = row, Col = col }.Block;
		return (void*)p;
	}

	/// <summary>Anchors a dialog control (by id or window) to the dialog's sides for resizing.</summary>
	public static void dpw(CGarnebexExtendDialog* dlg, uint id, uint anchor, uint moveX, uint moveY) { At<EngineWindow>(dlg).Flags["anchor" + id] = (int)(anchor | moveX << 8 | moveY << 9); }
	public static void dpw(CGarnebexExtendDialog* dlg, CWnd* wnd, uint anchor, uint moveX, uint moveY) { At<EngineWindow>(dlg).Flags["anchor@" + ((IntPtr)wnd).ToString()] = (int)(anchor | moveX << 8 | moveY << 9); }

	public static CGarnebexGeomInfoGrid* GeomGrid_Create() { return (CGarnebexGeomInfoGrid*)new EngineGrid().Block; }
	public static void GeomGrid_Clear(CGarnebexGeomInfoGrid* g) { EngineGrid grid = EngineObject.Of<EngineGrid>(g); grid.Info = null; grid.InfoKind = 0; }
	public static void GeomGrid_ShowPointInfo(CGarnebexGeomInfoGrid* g, nint info, int readOnly) { ShowInfo(g, info, 1, sizeof(PNTSYMBOL_INFOstruct)); }
	public static void GeomGrid_ShowLineInfo(CGarnebexGeomInfoGrid* g, nint info, int readOnly) { ShowInfo(g, info, 2, sizeof(LINSTYLE_INFOstruct)); }
	public static void GeomGrid_ShowRegionInfo(CGarnebexGeomInfoGrid* g, nint info, int readOnly) { ShowInfo(g, info, 3, sizeof(PATTERN_INFOstruct)); }

	static void ShowInfo(CGarnebexGeomInfoGrid* g, nint info, int kind, int size)
	{
		EngineGrid grid = EngineObject.Of<EngineGrid>(g);
		grid.Info = new byte[size];
		Marshal.Copy(info, grid.Info, 0, size);
		grid.InfoKind = kind;
	}

	public static CGDBShellDlgEx* GdbShellDlg_Create() { return (CGDBShellDlgEx*)new EngineWindow().Block; }

	/// <summary>The browser is not shown, so nothing is chosen: IDCANCEL.</summary>
	public static int GdbShellDlg_Open(CGDBShellDlgEx* dlg) { return 2; }
	public static int GdbShellDlg_SetMultiSelect(CGDBShellDlgEx* dlg, int multi) { EngineObject.Of<EngineWindow>(dlg).Flags["multiselect"] = multi != 0 ? 1 : 0; return 1; }

	/// <summary>The progress dialog is not shown; the engine keeps its style, texts and total.</summary>
	public static void _CUIStartProgress(void* hwnd, uint style, char* caption, char* comment, long total)
	{
		progress = new EngineWindow();
		progress.Flags["style"] = (int)style;
		progress.Flags["total"] = (int)Math.Min(total, int.MaxValue);
		progress.Title = Str(caption) + "\n" + Str(comment);
	}
	static EngineWindow progress;

	public static void _CUIEndProgress(int closeImmediately, void* reserved)
	{
		if (progress != null) progress.Release();
		progress = null;
	}

	// ---- utilities ----

	static int afxStates;
	static readonly HashSet<int> liveAfxStates = new HashSet<int>();
	public static int _uiAllocAfxManagedState() { lock (liveAfxStates) { liveAfxStates.Add(++afxStates); return afxStates; } }
	public static void _uiFreeAfxManagedState(int state) { lock (liveAfxStates) liveAfxStates.Remove(state); }

	/// <summary>The colour picker is not shown, so the initial colour stays chosen.</summary>
	public static int _uiShowColorPicker(int initColor, int x, int y, int flags) { return initColor; }

	/// <summary>Frees the drawing driver bound to a device context; none is bound until symbols are
	/// drawn.</summary>
	public static void _uiFreeKerdrv(nint hdc) { lock (kerdrv) kerdrv.Remove(hdc); }
	static readonly HashSet<nint> kerdrv = new HashSet<nint>();

	/// <summary>Draws a symbol into a device context.</summary>
	public static void _uiDrawSymbol(nint hdc, void* symbol, int kind, int left, int top, int width, int height)
	{
		lock (kerdrv) kerdrv.Add(hdc);
		DrawRecord(kind, symbol, hdc, left, top, width, height);
	}

	/// <summary>The stand-in's colour numbers are COLORREF values (red low byte, blue high).</summary>
	public static int ColorNoFromRGB(int r, int g, int b) { return (r & 255) | (g & 255) << 8 | (b & 255) << 16; }
	public static void ColorNoToRGB(int colorNo, int* r, int* g, int* b) { *r = colorNo & 255; *g = colorNo >> 8 & 255; *b = colorNo >> 16 & 255; }

	/// <summary>A font library of a FontLibType number (1 MapCAD, 2 Windows TrueType).</summary>
	public static CMapFontLib* FontLib_Create(int type)
	{
		EngineWindow lib = new EngineWindow();
		lib.Flags["type"] = type;
		return (CMapFontLib*)lib.Block;
	}

	public static void FontLib_Release(CMapFontLib* lib) { if (lib != null) EngineObject.Of<EngineWindow>(lib).Release(); }
	/// <summary>Opens and closes the font library; the stand-in's fonts are the system's.</summary>
	public static void dnu(CMapFontLib* lib) { EngineObject.Of<EngineWindow>(lib).Flags["open"] = 1; }
	public static void dnt(CMapFontLib* lib) { EngineObject.Of<EngineWindow>(lib).Flags["open"] = 0; }

	// ---- rectangles: X, Y the top-left corner, Right = X + Width, Bottom = Y + Height ----

	public static double dth(CRectD* r) { return r->X; }
	public static double dtf(CRectD* r) { return r->Y; }
	public static double dtg(CRectD* r) { return r->X + r->Width; }
	public static double dti(CRectD* r) { return r->Y + r->Height; }
	public static int dte(CRectD* r, double x, double y) { return r->X <= x && x < r->X + r->Width && r->Y <= y && y < r->Y + r->Height ? 1 : 0; }
	public static int dte(CRectD* r, CRectD* o) { return r->X <= o->X && o->X + o->Width <= r->X + r->Width && r->Y <= o->Y && o->Y + o->Height <= r->Y + r->Height ? 1 : 0; }
	public static int dte(CRectD* r, CPointD* p) { return dte(r, p->X, p->Y); }
	public static int dtd(CRectD* a, CRectD* b) { return a->X == b->X && a->Y == b->Y && a->Width == b->Width && a->Height == b->Height ? 1 : 0; }
	public static void dtc(CRectD* r, double x, double y) { r->X -= x; r->Y -= y; r->Width += 2 * x; r->Height += 2 * y; }
	public static int dta(CRectD* a, CRectD* b) { return b->X < a->X + a->Width && a->X < b->X + b->Width && b->Y < a->Y + a->Height && a->Y < b->Y + b->Height ? 1 : 0; }

	/// <summary>Intersects in place; rectangles that don't overlap give the empty rectangle.</summary>
	public static void dtb(CRectD* a, CRectD* b)
	{
		double x1 = Math.Max(a->X, b->X), x2 = Math.Min(a->X + a->Width, b->X + b->Width);
		double y1 = Math.Max(a->Y, b->Y), y2 = Math.Min(a->Y + a->Height, b->Y + b->Height);
		if (x2 >= x1 && y2 >= y1) { a->X = x1; a->Y = y1; a->Width = x2 - x1; a->Height = y2 - y1; }
		else { a->X = a->Y = a->Width = a->Height = 0; }
	}

	public static void dsz(CRectD* dst, CRectD* a, CRectD* b)
	{
		double x1 = Math.Min(a->X, b->X), x2 = Math.Max(a->X + a->Width, b->X + b->Width);
		double y1 = Math.Min(a->Y, b->Y), y2 = Math.Max(a->Y + a->Height, b->Y + b->Height);
		dst->X = x1; dst->Y = y1; dst->Width = x2 - x1; dst->Height = y2 - y1;
	}

	// ---- module start-up and exit (the C++ runtime of the library) ----

	/// <summary>The count of module start-ups under way, and the exit list: its capacity, begin and
	/// end.</summary>
	public static int cea;
	public static uint ceo;
	public static delegate*<void>* cep;
	public static delegate*<void>* ceq;
	static bool exitReady;
	static readonly List<IntPtr> exitFuncs = new List<IntPtr>();

	/// <summary>Runs the module's native start-up: the exit list is made ready.</summary>
	public static void dhs(f.LanguageSupport* languageSupport) { if (!dih()) dig(); }

	/// <summary>Undoes a start-up that failed after it was counted.</summary>
	public static void dhx(f.LanguageSupport* languageSupport, Exception error) { Interlocked.Decrement(ref cea); }

	public static bool dih() { return exitReady; }

	/// <summary>Makes the exit list ready; its functions run when the process exits.</summary>
	public static void dig()
	{
		if (exitReady) return;
		exitReady = true;
		AppDomain.CurrentDomain.ProcessExit += delegate
		{
			IntPtr[] funcs;
			lock (exitFuncs) { funcs = exitFuncs.ToArray(); exitFuncs.Clear(); }
			for (int i = funcs.Length - 1; i >= 0; i--) ((delegate*<void>)funcs[i])();
		};
	}

	/// <summary>Registers a function to run at exit, last registered first; 0 on success.</summary>
	public static int _atexit_m_appdomain(delegate*<void> func)
	{
		if (!dih()) dig();
		lock (exitFuncs) exitFuncs.Add((IntPtr)func);
		return 0;
	}

	/// <summary>The module's exit function: frees the exit list.</summary>
	public static void dil()
	{
		if (cep != null) Marshal.FreeHGlobal((IntPtr)cep);
		cep = ceq = null;
		ceo = 0;
	}

	/// <summary>Stores a handle of value in the 4-byte slot.</summary>
	public static void dit(NativeObjectSlot* slot, object value)
	{
		*(int*)slot = (int)GCHandle.ToIntPtr(GCHandle.Alloc(value));
	}

	// copy and destroy hooks of the library's native cells: a handle cell holds a GCHandle, the
	// others are one byte, the tab info 24
	public static void dnc(void* target, void* source)
	{
		int h = *(int*)source;
		*(int*)target = h == 0 ? 0 : (int)GCHandle.ToIntPtr(GCHandle.Alloc(GCHandle.FromIntPtr((IntPtr)h).Target));
	}

	public static void djo(void* cell)
	{
		int h = *(int*)cell;
		if (h != 0) GCHandle.FromIntPtr((IntPtr)h).Free();
		*(int*)cell = 0;
	}

	public static void diw(void* target, void* source) { *(byte*)target = *(byte*)source; }
	public static void cih(void* target, void* source) { *(byte*)target = *(byte*)source; }
	public static void cim(void* target, void* source) { *(byte*)target = *(byte*)source; }
	public static void cin(void* target, void* source) { *(byte*)target = *(byte*)source; }
	public static void cio(void* target, void* source) { *(byte*)target = *(byte*)source; }
	public static void djz(void* target, void* source) { *(byte*)target = *(byte*)source; }
	public static void cjk(void* target, void* source) { *(byte*)target = *(byte*)source; }
	public static void clj(void* target, void* source) { memcpy(target, source, 24u); }
	public static void cli(void* info) { memset(info, 0, 24u); }

	// ---- element storage: an int handle, a position and a growing block ----

	sealed class Storage { public IntPtr Mem; public int Size, Pos; }
	static readonly Dictionary<int, Storage> storages = new Dictionary<int, Storage>();

	static Storage StorageOf(int handle)
	{
		Storage s;
		lock (storages) if (!storages.TryGetValue(handle, out s)) storages[handle] = s = new Storage();
		return s;
	}

	/// <summary>The element count of a buffer (int 2).</summary>
	public static int cle(ElementBuffer* buffer) { return buffer->count; }

	/// <summary>Seeks the storage: origin 0 from its start, 1 from the position, 2 from its end.</summary>
	public static int dke(int storage, int offset, uint origin)
	{
		Storage s = StorageOf(storage);
		s.Pos = (origin == 1 ? s.Pos : origin == 2 ? s.Size : 0) + offset;
		return s.Pos;
	}

	/// <summary>The size bytes at the position, the storage grown (zeroed) to hold them.</summary>
	public static void* dka(int storage, uint size)
	{
		Storage s = StorageOf(storage);
		int need = s.Pos + (int)size;
		if (need > s.Size)
		{
			IntPtr mem = Marshal.AllocHGlobal(Math.Max(need, 1));
			memset((void*)mem, 0, (uint)need);
			if (s.Mem != IntPtr.Zero) { memcpy((void*)mem, (void*)s.Mem, (uint)s.Size); Marshal.FreeHGlobal(s.Mem); }
			s.Mem = mem;
			s.Size = need;
		}
		return (byte*)s.Mem + s.Pos;
	}

	// ---- C runtime, Win32 and COM ----

	public static sbyte* lstrcpyA(sbyte* dst, sbyte* src)
	{
		int i = 0;
		do dst[i] = src[i]; while (src[i++] != 0);
		return dst;
	}

	public static int lstrlenA(sbyte* s)
	{
		if (s == null) return 0;
		int n = 0;
		while (s[n] != 0) n++;
		return n;
	}

	public static void* dmy(uint size) { return csz(size); }
	public static void djq(int block) { crm((void*)(nint)block); }
	/// <summary>Placement new: the object is built in place.</summary>
	public static void* @new(uint size, void* place) { return place; }

	/// <summary>memcpy_s: 0, or 34 (ERANGE) with the target zeroed when it is too small.</summary>
	public static int cmw(void* dst, uint dstSize, void* src, uint count)
	{
		if (count > dstSize) { memset(dst, 0, dstSize); return 34; }
		memcpy(dst, src, count);
		return 0;
	}

	public static void AfxThrowInvalidArgException() { throw new ArgumentException(); }
	public static uint GetLastError() { return (uint)Marshal.GetLastWin32Error(); }
	public static void cez(int hr) { throw Marshal.GetExceptionForHR(hr) ?? new COMException("", hr); }
	public static void SysFreeString(char* bstr) { if (bstr != null) Marshal.FreeBSTR((IntPtr)bstr); }

	/// <summary>A VARIANT left empty (VT_EMPTY).</summary>
	public static int VariantClear(tagVARIANT* v) { memset(v, 0, (uint)sizeof(tagVARIANT)); return 0; }

	/// <summary>Converts text of code page cp (0, the stand-in's, is UTF-8) to UTF-16; srcLen -1 includes the
	/// terminator. Returns the characters written, or the characters needed when dstLen is 0.</summary>
	public static int MultiByteToWideChar(uint cp, uint flags, sbyte* src, int srcLen, char* dst, int dstLen)
	{
		if (srcLen < 0) srcLen = lstrlenA(src) + 1;
		Encoding enc;
		try { enc = cp == 0 || cp == 65001 ? Encoding.UTF8 : Encoding.GetEncoding((int)cp); }
		catch (Exception) { return 0; }
		int n = enc.GetCharCount((byte*)src, srcLen);
		if (dstLen == 0) return n;
		if (n > dstLen) return 0;
		return enc.GetChars((byte*)src, srcLen, dst, dstLen);
	}

	static readonly Dictionary<IntPtr, object> sections = new Dictionary<IntPtr, object>();
	static object Section(_RTL_CRITICAL_SECTION* cs)
	{
		object o;
		lock (sections) if (!sections.TryGetValue((IntPtr)cs, out o)) sections[(IntPtr)cs] = o = new object();
		return o;
	}
	public static void EnterCriticalSection(_RTL_CRITICAL_SECTION* cs) { Monitor.Enter(Section(cs)); }
	public static void LeaveCriticalSection(_RTL_CRITICAL_SECTION* cs) { Monitor.Exit(Section(cs)); }
	public static void* InterlockedExchangePointer(void** target, void* value) { return (void*)Interlocked.Exchange(ref *(IntPtr*)target, (IntPtr)value); }

	// device contexts and bitmaps: engine objects of their own
	public static HDC__* CreateCompatibleDC(HDC__* dc) { return (HDC__*)new EngineWindow().Block; }
	public static int DeleteDC(HDC__* dc) { if (dc == null) return 0; EngineObject.Of<EngineWindow>(dc).Release(); return 1; }
	public static int DeleteObject(void* obj) { if (obj == null) return 0; EngineObject.Of<EngineObject>(obj).Release(); return 1; }

	/// <summary>Creates a DIB section for the image: ints 1 the bitmap, 2 the bits, 3 width, 4
	/// height, 5 pitch (negative bottom-up), 6 bits per pixel.</summary>
	public static int cwr(ATL.CImage* image, int width, int height, int bpp, uint compression, int bitfields, uint flags)
	{
		if (width <= 0 || height == 0 || bpp <= 0) return 0;
		int stride = (width * bpp + 31) / 32 * 4;
		EngineBitmap bmp = new EngineBitmap(stride * Math.Abs(height));
		int* p = (int*)image;
		p[1] = (int)(nint)bmp.Block;
		p[2] = (int)(nint)bmp.Bits;
		p[3] = width;
		p[4] = Math.Abs(height);
		p[6] = bpp;
		cxa(image, height < 0 ? ATL.CImage.DIBOrientation.DIBOR_TOPDOWN : ATL.CImage.DIBOrientation.DIBOR_BOTTOMUP);
		return 1;
	}

	/// <summary>Sets the pitch from the orientation: bottom-up rows run backwards.</summary>
	public static void cxa(ATL.CImage* image, ATL.CImage.DIBOrientation orientation)
	{
		int* p = (int*)image;
		int stride = (p[3] * p[6] + 31) / 32 * 4;
		p[5] = orientation == ATL.CImage.DIBOrientation.DIBOR_TOPDOWN ? stride : -stride;
	}

	sealed class EngineBitmap : EngineObject
	{
		public readonly IntPtr Bits;
		public EngineBitmap(int size) { Bits = Marshal.AllocHGlobal(Math.Max(size, 1)); memset((void*)Bits, 0, (uint)size); }
		protected override void Free() { Marshal.FreeHGlobal(Bits); }
	}

	static readonly HashSet<uint> gdiplusTokens = new HashSet<uint>();
	public static void GdiplusShutdown(uint token) { lock (gdiplusTokens) gdiplusTokens.Remove(token); }

	public static Gdiplus.Status GdipCloneStringFormat(Gdiplus.GpStringFormat* format, Gdiplus.GpStringFormat** clone)
	{
		if (format == null || clone == null) return Gdiplus.Status.InvalidParameter;
		System.Drawing.StringFormat f = Unwrap<System.Drawing.StringFormat>(format);
		if (f == null) return Gdiplus.Status.InvalidParameter;
		*clone = (Gdiplus.GpStringFormat*)Wrap(f.Clone());
		return Gdiplus.Status.Ok;
	}

	// ---- smart-pointer slots: each releases or attaches the engine object it holds ----

	static void Release(void** slot)
	{
		void* p = *slot;
		*slot = null;
		if (p != null) EngineObject.Of<EngineObject>(p).Release();
	}

	public static void cul(ATL.DocumentHolder* h) { Release(&h->p); }
	public static void cva(ATL.LayerRef* r) { Release(&r->p); }
	public static void cvf(ATL.GroupLayerRef* r) { Release(&r->p); }
	public static void cxs(ATL.DisplayRef* r) { Release(&r->p); }
	public static void cxx(ATL.TransformRef* r) { Release(&r->p); }
	public static void cyu(ATL.DisplayOptionRef* r) { Release(&r->p); }
	public static void cyd(ATL.ScreenDisplayPtr* r) { Release(&r->p); }
	public static void cyi(ATL.DisplayDrvPtr* r) { Release(&r->p); }
	public static void cym(ATL.DisplayDrv2Ptr* r) { Release(&r->p); }
	public static void cyq(ATL.DisplayPropertyPtr* r) { Release(&r->p); }

	/// <summary>Attaches a map to the slot: the map gains a reference, the old one is released.</summary>
	public static void cnv(ATL.MapRef* r, IMap* map)
	{
		if (map != null) EngineObject.Of<EngineObject>(map).AddRef();
		Release(&r->p);
		r->p = map;
	}

	// ---- the layer array (CArray of IMapLayer*, 4-byte slots) and archives ----

	/// <summary>Sets the element at index, growing the array (int 1 data, 2 size, 3 capacity, 4
	/// grow step) when index is past its end.</summary>
	public static void cvw(LayerArray* array, int index, IMapLayer** element)
	{
		if (index < 0) AfxThrowInvalidArgException();
		if (index >= array->size)
		{
			int newSize = index + 1;
			if (newSize > array->capacity)
			{
				int grow = array->growBy > 0 ? array->growBy : Math.Min(1024, Math.Max(4, array->size / 8));
				int cap = Math.Max(newSize, array->capacity + grow);
				byte* data = (byte*)dmy((uint)(cap * 4));
				memset(data, 0, (uint)(cap * 4));
				if (array->data != 0) { memcpy(data, (void*)(nint)array->data, (uint)(array->size * 4)); djq(array->data); }
				array->data = (int)(nint)data;
				array->capacity = cap;
			}
			array->size = newSize;
		}
		((int*)(nint)array->data)[index] = (int)(nint)(*element);
	}

	/// <summary>An archive: a stream and its direction.</summary>
	public sealed class EngineArchive : EngineObject
	{
		public Stream Stream;
		public bool Storing;
	}

	/// <summary>CObject's own Serialize writes nothing.</summary>
	public static void cnd(CObject* obj, CArchive* ar) { }
	public static int cmy(CArchive* ar) { return EngineObject.Of<EngineArchive>(ar).Storing ? 1 : 0; }
	public static void dkh(CArchive* ar, void* buf, uint n) { Stream s = EngineObject.Of<EngineArchive>(ar).Stream; for (uint i = 0; i < n; i++) s.WriteByte(((byte*)buf)[i]); }

	public static uint cmx(CArchive* ar, void* buf, uint n)
	{
		Stream s = EngineObject.Of<EngineArchive>(ar).Stream;
		uint i = 0;
		for (int b; i < n && (b = s.ReadByte()) >= 0; i++) ((byte*)buf)[i] = (byte)b;
		return i;
	}

	/// <summary>MFC's count: a word, or 0xFFFF and a dword.</summary>
	public static void dkk(CArchive* ar, uint count)
	{
		ushort w = count < 0xFFFF ? (ushort)count : (ushort)0xFFFF;
		dkh(ar, &w, 2);
		if (w == 0xFFFF) dkh(ar, &count, 4);
	}

	public static uint dkj(CArchive* ar)
	{
		ushort w = 0;
		uint count = 0;
		cmx(ar, &w, 2);
		if (w != 0xFFFF) return w;
		cmx(ar, &count, 4);
		return count;
	}

	// ---- feature classes as City.Common uses them ----

	/// <summary>A class's id within its database (its file's id line); 0 for an unknown block.</summary>
	public static int CSGetXClsIDByPtr(void* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		return c == null ? 0 : c.Id;
	}

	/// <summary>CMSetProp for a class pointer carried in an int.</summary>
	public static int CMSetProp(int cls, int bits) { return CMSetProp((CSFeatureCls*)(nint)cls, bits); }

	/// <summary>Updates the kept characters (GUID, times, topology, ...) of an object; the stand-in
	/// keeps none, so this checks the object exists: 1, or 0.</summary>
	public static int EHUpdateCharacters(CSFeatureCls* cls, long objId, uint what)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		if (c == null) return 0;
		foreach (EngineRecord r in c.Records) if (r.Id == objId) return 1;
		return 0;
	}

	public static int EHUpdateCharacters(CSFeatureCls* cls, long objId, CRecord* rcd, uint what) { return rcd == null ? 0 : EHUpdateCharacters(cls, objId, what); }

	/// <summary>The network a feature class belongs to (its NetId), opened in a new block; null
	/// for a class in no network.</summary>
	public static CGeomNetCls* dkv(CSFeatureCls* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		if (c == null || c.NetId == 0) return null;
		CGeomNetCls* net = CGeomNetCls_New();
		if (NetOf(net).Open(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(c.Path)), c.NetId) != 0) return net;
		CGeomNetCls_Delete(net);
		return null;
	}

	// network edits: the stand-in keeps no topology and no pending network edits, so ending an
	// attribute or tolerance session (dky, dkw) and a network's edit mode (dkz) have nothing to
	// write. Updating a network's characters needs it open; pushing its topology to its classes
	// reaches each member class: their count.
	public static int EHUpdateCharacters(CGeomNetCls* net, int what) { EngineNetwork n = NetOf(net); return n != null && n.Opened ? 1 : 0; }
	public static int dky(int reserved) { return 1; }
	public static int dkw(int reserved) { return 1; }
	public static void dkz(CGeomNetCls* net, sbyte mode) { }

	public static int dkm(nint net)
	{
		EngineNetwork n = NetOf((CGeomNetCls*)net);
		if (n == null || !n.Opened) return 0;
		int reached = 0;
		for (int i = 0; i < n.Members.Count; i++) if (n.Member(i) != null) reached++;
		return reached;
	}

	/// <summary>The name of the field the engine keeps edit flags in.</summary>
	public static char* dku() { return (char*)flagFieldName; }
	static readonly IntPtr flagFieldName = Marshal.StringToHGlobalUni("_EditFlag");

	// batch writing: a handle per class being written, through an accessor of its own; the class is
	// written to its file every interval appends and when the batch ends
	sealed class Batch { public EngineClass Class; public short Interval; public int Count; public CGarnebexDataCls* Accessor; }
	static readonly Dictionary<int, Batch> batches = new Dictionary<int, Batch>();
	static int lastBatch;

	/// <summary>Begins batch writing into a class; 0 for an unknown class.</summary>
	public static long dkt(CObjectSpace* space, short interval)
	{
		EngineClass c = Unwrap<EngineClass>(space);
		if (c == null) return 0;
		CGarnebexDataCls* accessor = CGarnebexDataCls_New();
		dbs(accessor, space);
		lock (batches) { batches[++lastBatch] = new Batch { Class = c, Interval = interval, Accessor = accessor }; return lastBatch; }
	}

	public static int dks(int batch)
	{
		Batch b;
		lock (batches) { if (!batches.TryGetValue(batch, out b)) return 0; batches.Remove(batch); }
		if (b.Class.Dirty) b.Class.Save();
		CGarnebexDataCls_Delete(b.Accessor);
		return 1;
	}

	static Batch BatchOf(int batch) { Batch b; lock (batches) return batches.TryGetValue(batch, out b) ? b : null; }

	static long Appended(Batch b, long id)
	{
		if (b.Interval > 0 && ++b.Count % b.Interval == 0) b.Class.Save();
		return id;
	}

	/// <summary>Appends a region (geom is a CPolygon) with its attributes and fill; its new id, 0
	/// for an unknown batch.</summary>
	public static long dkp(int batch, CGeomBase* geom, CRecord* rcd, PATTERN_INFOstruct* info)
	{
		Batch b = BatchOf(batch);
		return b == null ? 0 : Appended(b, CGarnebexDataCls_AddPolygon(b.Accessor, (CPolygon*)geom, rcd, info));
	}

	/// <summary>Appends a record of attributes only (an empty geometry); its new id, 0 for an
	/// unknown batch.</summary>
	public static long dkn(int batch, CRecord* rcd)
	{
		Batch b = BatchOf(batch);
		return b == null ? 0 : Appended(b, Add(b.Accessor, new EngineRecord { Kind = "" }, rcd, null, null));
	}

	/// <summary>Merges the regions of a polygon class into its first region, which becomes their
	/// union (Clipper2), its outer rings first; the others are removed. 1, or 0 when the class has
	/// no regions. City.Common passes no query condition, result class or progress.</summary>
	public static int sf_MergeRegion0(CSFeatureCls* cls, void* condition, void* result, int flag, void* progress)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		if (c == null || c.GeomType != 3 || c.Records.Count == 0) return 0;
		// each region by itself first (even-odd), so that regions of either orientation add up
		PathsD regions = new PathsD();
		foreach (EngineRecord r in c.Records)
			regions.AddRange(Clipper.Union(new PathsD(r.Parts.Select(p => new PathD(p.Select(d => new PointD(d.dX, d.dY))))), null, FillRule.EvenOdd, 8));
		EngineRecord first = c.Records[0];
		first.Parts.Clear();
		first.Parts.AddRange(Clipper.Union(regions, null, FillRule.NonZero, 8).OrderByDescending(p => Clipper.Area(p))
			.Select(p => p.Select(d => new D_3DOT { dX = d.x, dY = d.y }).ToArray()));
		c.Records.RemoveRange(1, c.Records.Count - 1);
		first.Geometry = null;
		c.Dirty = true;
		return 1;
	}

	// ---- data urls: eight text slots (int handles of engine texts) and a class type; the url
	// text as README.md "Data URLs" writes it down ----

	static readonly Dictionary<int, IntPtr> texts = new Dictionary<int, IntPtr>();
	static int lastText;

	static void SetText(UrlText* slot, string s)
	{
		lock (texts)
		{
			IntPtr old;
			if (slot->text != 0 && texts.TryGetValue(slot->text, out old)) { Marshal.FreeHGlobal(old); texts.Remove(slot->text); }
			slot->text = 0;
			if (s == null) return;
			texts[++lastText] = Marshal.StringToHGlobalUni(s);
			slot->text = lastText;
		}
	}

	static readonly IntPtr emptyText = Marshal.StringToHGlobalUni("");

	/// <summary>The text of a slot; empty for an empty slot.</summary>
	public static char* djn(UrlText* slot)
	{
		IntPtr p;
		lock (texts) return (char*)(slot->text != 0 && texts.TryGetValue(slot->text, out p) ? p : emptyText);
	}

	/// <summary>A url's parts; Level 0 empty, 1 server, 2 database, 3 data set, 4 class.</summary>
	sealed class UrlParts { public string User = "", Password = "", Server, Gdb, Ds, Cls; public int Level; }

	const string UrlScheme = "GDBP://";

	/// <summary>The parts of the url's text; null when it is not well formed.</summary>
	static UrlParts Parse(CGarnebexDataUrl* url)
	{
		string u = new string(djn(&url->url)).Trim();
		UrlParts r = new UrlParts();
		if (u.Length == 0) return r;
		if (!u.StartsWith(UrlScheme, StringComparison.OrdinalIgnoreCase)) return null;
		u = u.Substring(UrlScheme.Length);
		int at = u.IndexOf('@');
		if (at >= 0)
		{
			string cred = u.Substring(0, at);
			int colon = cred.IndexOf(':');
			r.User = colon < 0 ? cred : cred.Substring(0, colon);
			r.Password = colon < 0 ? "" : cred.Substring(colon + 1);
			u = u.Substring(at + 1);
		}
		string[] p = u.Split('/');
		int i = 0;
		r.Server = p[i++];
		r.Level = 1;
		if (i < p.Length) { r.Gdb = p[i++]; r.Level = 2; }
		if (i + 1 < p.Length && p[i] == "ds") { r.Ds = p[i + 1]; i += 2; r.Level = 3; }
		if (i < p.Length) { r.Cls = p[i++]; r.Level = 4; }
		return i < p.Length || Array.IndexOf(p, "") >= 0 ? null : r;
	}

	static int UrlLevel(CGarnebexDataUrl* url) { UrlParts u = Parse(url); return u == null ? -1 : u.Level; }

	/// <summary>The url up to a level (1 server, 2 database, 3 data set if any, 4 class if any),
	/// without the password when noPsw is set.</summary>
	static string Compose(UrlParts u, int noPsw, int upTo)
	{
		StringBuilder b = new StringBuilder(UrlScheme);
		if (u.User.Length > 0) b.Append(u.User).Append(noPsw == 0 && u.Password.Length > 0 ? ":" + u.Password : "").Append('@');
		b.Append(u.Server);
		if (upTo >= 2 && u.Gdb != null) b.Append('/').Append(u.Gdb);
		if (upTo >= 3 && u.Ds != null) b.Append("/ds/").Append(u.Ds);
		if (upTo >= 4 && u.Cls != null) b.Append('/').Append(u.Cls);
		return b.ToString();
	}

	/// <summary>A new url block holding the text (null: an empty url).</summary>
	public static CGarnebexDataUrl* DataUrl_Create(char* text)
	{
		CGarnebexDataUrl* url = (CGarnebexDataUrl*)@new((uint)sizeof(CGarnebexDataUrl));
		SetText(&url->url, text == null ? null : new string(text));
		return url;
	}

	/// <summary>Destroys a url's texts; flags bit 1 also frees its block.</summary>
	public static void cni(CGarnebexDataUrl* url, int flags)
	{
		UrlText* slot = &url->url;
		for (int i = 0; i < 8; i++) SetText(slot + i, null);
		if ((flags & 1) != 0) crm(url);
	}

	/// <summary>1 when the url is well formed.</summary>
	public static int dmu(CGarnebexDataUrl* url) { return UrlLevel(url) > 0 ? 1 : 0; }

	/// <summary>Splits the url into its server, user, password, database, data set, class name and
	/// class type slots (the parts it lacks empty); 0 when it is not well formed.</summary>
	public static int dmv(CGarnebexDataUrl* url)
	{
		UrlParts u = Parse(url);
		if (u == null || u.Level == 0) return 0;
		SetText(&url->server, u.Server);
		SetText(&url->user, u.User);
		SetText(&url->password, u.Password);
		SetText(&url->gdb, u.Gdb ?? "");
		SetText(&url->ds, u.Ds ?? "");
		SetText(&url->xcls, u.Cls ?? "");
		SetText(&url->xclsType, u.Cls != null ? url->type.ToString() : "");
		return 1;
	}

	public static int dnm(CGarnebexDataUrl* url) { return UrlLevel(url) == 1 ? 1 : 0; }
	public static int dnl(CGarnebexDataUrl* url) { return UrlLevel(url) == 2 ? 1 : 0; }
	public static int dnk(CGarnebexDataUrl* url) { int l = UrlLevel(url); return l == 2 || l == 3 ? 1 : 0; }
	public static int dnj(CGarnebexDataUrl* url) { return UrlLevel(url) == 3 ? 1 : 0; }
	public static int dni(CGarnebexDataUrl* url) { return UrlLevel(url) == 4 ? 1 : 0; }

	/// <summary>1 when the folder of the server, database or data set, or the class file, the url
	/// names is there.</summary>
	public static int dnh(CGarnebexDataUrl* url)
	{
		UrlParts u = Parse(url);
		if (u == null || u.Level == 0) return 0;
		string folder = FolderOfUrl(Compose(u, 1, 3) + (u.Gdb == null ? "/" : ""));
		return (u.Cls != null ? File.Exists(System.IO.Path.Combine(folder, u.Cls + ".cls")) : Directory.Exists(folder)) ? 1 : 0;
	}

	public static int dng(CGarnebexDataUrl* url) { return UrlLevel(url) == 0 ? 1 : 0; }
	public static int dnf(CGarnebexDataUrl* url) { return dmu(url); }
	public static int dne(CGarnebexDataUrl* url) { return url->type; }
	public static void dnd(CGarnebexDataUrl* url, int type) { url->type = type; }

	/// <summary>The url up to a level (Compose), empty when it lacks the part of level need; the
	/// text is valid until the next call.</summary>
	static char* FormatUrl(CGarnebexDataUrl* url, int noPsw, int upTo, int need)
	{
		UrlParts u = Parse(url);
		bool has = u != null && (need == 3 ? u.Ds != null : need == 4 ? u.Cls != null : u.Level >= need);
		return FormatText(has ? Compose(u, noPsw, upTo) : "");
	}

	static char* FormatText(string s)
	{
		lock (texts)
		{
			IntPtr old;
			if (texts.TryGetValue(0, out old)) Marshal.FreeHGlobal(old);
			texts[0] = Marshal.StringToHGlobalUni(s);
			return (char*)texts[0];
		}
	}

	public static char* dns(CGarnebexDataUrl* url, int noPsw) { return FormatUrl(url, noPsw, 1, 1); }
	public static char* dnr(CGarnebexDataUrl* url, int noPsw) { return FormatUrl(url, noPsw, 2, 2); }
	public static char* dnq(CGarnebexDataUrl* url, int noPsw) { return FormatUrl(url, noPsw, 3, 2); }
	public static char* dnp(CGarnebexDataUrl* url, int noPsw) { return FormatUrl(url, noPsw, 3, 3); }
	public static char* dno(CGarnebexDataUrl* url, int noPsw) { return FormatUrl(url, noPsw, 4, 4); }
	public static char* dnn(CGarnebexDataUrl* url, int noPsw) { return FormatUrl(url, noPsw, 4, 1); }
}
