// Part of the stand-in for the native GIS engine: the functions City.dll calls. Native
// char strings are UTF-8 throughout the stand-in (MarshalString, UnmarshalAndCopyString, field
// names, annotation text, class files).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

public unsafe partial class Engine
{
	/// <summary>Points a block made by Wrap at another object (null: at nothing).</summary>
	static void Rebind(void* p, object o)
	{
		lock (objects) objects[(IntPtr)p] = o;
	}

	public static CObjectSpace* OpenClass(string path)
	{
		return EngineClass.Get(path).Space;
	}

	// maths
	public static double fmod(double x, double y) { return x % y; }
	public static double cos(double x) { return Math.Cos(x); }
	public static double sin(double x) { return Math.Sin(x); }
	public static double abs(double x) { return Math.Abs(x); }
	public static double CTRound(double x) { return Math.Round(x, MidpointRounding.AwayFromZero); }

	// strings
	public static string MarshalString(sbyte* s)
	{
		if (s == null)
			return null;
		int n = 0;
		while (s[n] != 0) n++;
		return Encoding.UTF8.GetString((byte*)s, n);
	}

	/// <summary>Copies value as UTF-8 into a buffer of size bytes, cut at a whole character, with a
	/// closing NUL.</summary>
	public static void UnmarshalAndCopyString(sbyte* dst, string value, int size)
	{
		if (dst == null || size <= 0)
			return;
		byte[] b = Encoding.UTF8.GetBytes(value ?? "");
		int n = Math.Min(b.Length, size - 1);
		while (n > 0 && n < b.Length && (b[n] & 0xC0) == 0x80) n--;
		for (int i = 0; i < n; i++) dst[i] = (sbyte)b[i];
		dst[n] = 0;
	}

	static sbyte* CopyString(sbyte* s)
	{
		if (s == null)
			return null;
		uint n = 0;
		while (s[n] != 0) n++;
		sbyte* d = (sbyte*)csz(n + 1);
		memcpy(d, s, n + 1);
		return d;
	}

	// small native objects of City.dll: ATL (4 bytes), std (1 byte), tab info (24 bytes)
	public static void csq(void* target, void* source) { memcpy(target, source, 4); }
	public static void crg(void* target) { memset(target, 0, 4); }
	public static void crc(void* target, void* source) { memcpy(target, source, 1); }
	public static void _GUIPRestoredTabInfo__operator_equal(void* target, void* source) { memcpy(target, source, 24); }
	public static void _GUIPRestoredTabInfo__scalar_deleting_destructor_(void* p) { crm(p); }

	// CVarLine
	static int DimOf(CVarLine* l) { return l->Dim == 3 ? 3 : 2; }

	static void CopyDots(void* dst, int dstDim, void* src, int srcDim, int n)
	{
		if (dstDim == srcDim)
		{
			memcpy(dst, src, (uint)(n * dstDim * 8));
			return;
		}
		double* d = (double*)dst, s = (double*)src;
		for (int i = 0; i < n; i++, d += dstDim, s += srcDim)
		{
			d[0] = s[0];
			d[1] = s[1];
			if (dstDim == 3) d[2] = 0;
		}
	}

	/// <summary>Replaces the points of l by n points of srcDim, stored with dim.</summary>
	static void SetDots(CVarLine* l, void* dots, int n, int srcDim, int dim)
	{
		n = Math.Max(n, 0);
		void* d = n > 0 ? csz((uint)(n * dim * 8)) : null;
		if (n > 0) CopyDots(d, dim, dots, srcDim, n);
		if (l->Dots != null) crm(l->Dots);
		l->Dots = d;
		l->Count = n;
		l->Capacity = n;
		l->Dim = dim;
	}

	public static int cxa(CVarLine* line) { return line->Count; }
	public static void* cxb(CVarLine* line) { return line->Dots; }

	/// <summary>Appends n points of dimension dim (2 or 3); an empty line takes their dimension.</summary>
	public static int ctr(CVarLine* line, void* dots, int n, int dim, int flag)
	{
		if (n <= 0)
			return line->Count;
		int srcDim = dim == 3 ? 3 : 2;
		int d = line->Count == 0 ? srcDim : DimOf(line);
		int cap = line->Count == 0 && d != DimOf(line) ? 0 : line->Capacity;
		int total = line->Count + n;
		void* old = line->Dots, buf = old;
		if (buf == null || total > cap)
		{
			cap = Math.Max(total, Math.Max(cap * 2, 8));
			buf = csz((uint)(cap * d * 8));
			if (line->Count > 0) memcpy(buf, old, (uint)(line->Count * d * 8));
		}
		CopyDots((byte*)buf + line->Count * d * 8, d, dots, srcDim, n);
		if (buf != old && old != null) crm(old);
		line->Dots = buf;
		line->Capacity = cap;
		line->Dim = d;
		line->Count = total;
		return total;
	}

	/// <summary>Replaces all points by n points of dimension dim.</summary>
	public static int cwz(CVarLine* line, void* dots, int n, int dim, int flag)
	{
		int d = dim == 3 ? 3 : 2;
		SetDots(line, dots, n, d, d);
		return line->Count;
	}

	/// <summary>The points of source as a line of the target's dimension (a zeroed target is 2D).</summary>
	public static void ctu(CVarLine* target, CVarLine* source)
	{
		if (target != source)
			SetDots(target, source->Dots, source->Count, DimOf(source), DimOf(target));
	}

	/// <summary>The points as a line of the target's dimension (a zeroed target is 2D).</summary>
	public static void ctu(CVarLine* target, CPoints* source)
	{
		SetDots(target, source->Dots, source->Count, 3, DimOf(target));
	}

	// CPoints
	public static int cyz(CPoints* points) { return points->Count; }
	public static D_3DOT* cza(CPoints* points) { return points->Dots; }

	public static void czb(CPoints* points, D_3DOT* dot)
	{
		D_3DOT value = *dot;
		if (points->Dots == null || points->Count >= points->Capacity)
		{
			int cap = Math.Max(8, points->Capacity * 2);
			D_3DOT* buf = (D_3DOT*)csz((uint)(cap * sizeof(D_3DOT)));
			if (points->Count > 0) memcpy(buf, points->Dots, (uint)(points->Count * sizeof(D_3DOT)));
			if (points->Dots != null) crm(points->Dots);
			points->Dots = buf;
			points->Capacity = cap;
		}
		points->Dots[points->Count++] = value;
	}

	public static void cyx(CPoints* target, CPoints* source)
	{
		if (target == source)
			return;
		int n = source->Count;
		D_3DOT* buf = n > 0 ? (D_3DOT*)csz((uint)(n * sizeof(D_3DOT))) : null;
		if (n > 0) memcpy(buf, source->Dots, (uint)(n * sizeof(D_3DOT)));
		if (target->Dots != null) crm(target->Dots);
		target->Dots = buf;
		target->Count = n;
		target->Capacity = n;
	}

	// CPolygon
	public static int czf(CPolygon* polygon) { return polygon->GroupNum; }
	public static int* cze(CPolygon* polygon) { return polygon->Groups; }
	public static D_DOT* czd(CPolygon* polygon) { return polygon->Dots; }
	public static int PolygonK9_GetCount(CPolygon* polygon) { return polygon->GroupNum; }
	public static int* PolygonK9_GetGroups(CPolygon* polygon) { return polygon->Groups; }
	public static D_DOT* PolygonK9_GetPoints(CPolygon* polygon) { return polygon->Dots; }

	/// <summary>Replaces the groups by groupNum groups of the given sizes, their points in dots.</summary>
	public static void czg(CPolygon* polygon, D_DOT* dots, int* groups, int groupNum)
	{
		groupNum = Math.Max(groupNum, 0);
		int total = 0;
		for (int i = 0; i < groupNum; i++) total += groups[i];
		int* g = groupNum > 0 ? (int*)csz((uint)(groupNum * 4)) : null;
		D_DOT* d = total > 0 ? (D_DOT*)csz((uint)(total * sizeof(D_DOT))) : null;
		if (groupNum > 0) memcpy(g, groups, (uint)(groupNum * 4));
		if (total > 0) memcpy(d, dots, (uint)(total * sizeof(D_DOT)));
		if (polygon->Groups != null) crm(polygon->Groups);
		if (polygon->Dots != null) crm(polygon->Dots);
		polygon->Groups = g;
		polygon->Dots = d;
		polygon->GroupNum = groupNum;
		polygon->DotNum = total;
	}

	public static void cuf(CPolygon* target, CPolygon* source)
	{
		if (target != source)
			czg(target, source->Dots, source->Groups, source->GroupNum);
	}

	// CPolyLine
	public static int LY_getPartNum(CPolyLine* line) { return line->PartNum; }
	public static int* LY_getDotNumPtr(CPolyLine* line) { return line->DotNums; }
	public static void* LY_getDotPtr(CPolyLine* line) { return line->Dots; }
	public static int LY_getDim(CPolyLine* line) { return line->Dim == 3 ? 3 : 2; }

	// curves, annotations, symbol items

	/// <summary>Makes the curve a polyline (kind 0) holding a copy of line.</summary>
	public static void dbd(CAnyLine* curve, CVarLine* line)
	{
		curve->Kind = 0;
		ctu(&curve->Line, line);
	}

	public static sbyte* cre(CAnnDat* ann) { return ann->Text; }

	public static void dfd(CAnnDat* target, CAnnDat* source)
	{
		if (target == source)
			return;
		sbyte* text = CopyString(source->Text);
		ANN_STR_INFO* info = null;
		if (source->Info != null)
		{
			info = (ANN_STR_INFO*)csz((uint)sizeof(ANN_STR_INFO));
			*info = *source->Info;
		}
		if (target->Text != null) crm(target->Text);
		if (target->Info != null) crm(target->Info);
		target->Text = text;
		target->Info = info;
	}

	/// <summary>Frees what the item holds and, with bit 1 of flags, the item itself.</summary>
	public static void cnz(CGarnebexSymbolItem* item, int flags)
	{
		crm(item->Line.Dots);
		crm(item->Curve.Line.Dots);
		crm(item->Polygon.Groups);
		crm(item->Polygon.Dots);
		crm(item->Annotation.Text);
		crm(item->Annotation.Info);
		if ((flags & 1) != 0)
			crm(item);
		else
			memset(item, 0, (uint)sizeof(CGarnebexSymbolItem));
	}

	// field heads
	public static int CSGetFieldAllowNull(CFIELD_HEAD* head) { return (head->Flags & CFIELD_HEAD.NotNullFlag) == 0 ? 1 : 0; }

	public static void CSSetFieldAllowNull(CFIELD_HEAD* head, int allow)
	{
		head->Flags = (short)(allow != 0 ? head->Flags & ~CFIELD_HEAD.NotNullFlag : head->Flags | CFIELD_HEAD.NotNullFlag);
	}

	public static int CSGetFieldDmnID(CFIELD_HEAD* head) { return head->DmnId; }
	public static void CSSetFieldDmnID(CFIELD_HEAD* head, int id) { head->DmnId = id; }
	public static void ctk(CFIELD_HEAD* target, CFIELD_HEAD* source) { *target = *source; }

	/// <summary>The serialised size of a head: its 52 bytes.</summary>
	public static int ctm(CFIELD_HEAD* head) { return sizeof(CFIELD_HEAD); }

	/// <summary>Writes the head into buffer; the bytes written, 0 when it is too small.</summary>
	public static int ctl(CFIELD_HEAD* head, sbyte* buffer, uint size, int flag)
	{
		if (size < (uint)sizeof(CFIELD_HEAD))
			return 0;
		*(CFIELD_HEAD*)buffer = *head;
		return sizeof(CFIELD_HEAD);
	}

	/// <summary>Reads the head from buffer; the bytes read, 0 when it is too small.</summary>
	public static int ctn(CFIELD_HEAD* head, sbyte* buffer, uint size, int flag)
	{
		if (size < (uint)sizeof(CFIELD_HEAD))
			return 0;
		*head = *(CFIELD_HEAD*)buffer;
		return sizeof(CFIELD_HEAD);
	}

	// feature classes: a CGarnebexDataCls block leads to the EngineClass it is attached to
	public static int dbs(CGarnebexDataCls* cls, CObjectSpace* space)
	{
		EngineClass c = Unwrap<EngineClass>(space);
		if (cls == null || c == null)
			return 0;
		return Bind(cls, c, true);
	}

	public static CObjectSpace* dbr(CGarnebexDataCls* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		if (c == null)
			return null;
		Bind(cls, null, false);
		return c.Space;
	}

	public static int dao(CGarnebexDataCls* cls, CObjectSpace* space) { return dbs(cls, space); }

	/// <summary>Opens the class of the database whose id line gives clsId.</summary>
	public static int dao(CGarnebexDataCls* cls, CGDataBase* gdb, int clsId, int flag)
	{
		foreach (string path in Directory.GetFiles(FolderOf(gdb), "*.cls"))
			if (EngineClass.IdOf(path) == clsId)
				return CGarnebexDataCls_OpenUrl(cls, path);
		return 0;
	}

	/// <summary>0 closes the class, writing it back when it changed; 1 deletes it and its file.</summary>
	public static void dbq(CGarnebexDataCls* cls, int delete)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		if (c == null)
			return;
		Bind(cls, null, false);
		if (delete != 0)
			c.Delete();
		else
			c.Close();
	}

	public static CObjectSpace* cup(CGarnebexDataCls* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		return c == null ? null : c.Space;
	}

	public static int dbi(CGarnebexDataCls* cls) { return Unwrap<EngineClass>(cls) != null ? 1 : 0; }

	public static int dap(CGarnebexDataCls* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		return c == null ? 0 : c.SpaceType;
	}

	public static int daq(CGarnebexDataCls* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		return c == null ? 0 : c.GeomType;
	}

	public static void dbk(CGarnebexDataCls* cls, int dsId)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		if (c != null)
			c.DsId = dsId;
	}

	/// <summary>Fills stru with a copy of the class's field heads; 0 when no class is attached.</summary>
	public static int cyo(CGarnebexDataCls* cls, CATT_STRU* stru)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		if (c == null || stru == null)
			return 0;
		int n = c.Fields.Count;
		CFIELD_HEAD* heads = n > 0 ? (CFIELD_HEAD*)csz((uint)(n * sizeof(CFIELD_HEAD))) : null;
		for (int i = 0; i < n; i++)
			heads[i] = c.Fields[i];
		if (stru->Heads != null) crm(stru->Heads);
		stru->Heads = heads;
		stru->FieldNum = (short)n;
		return 1;
	}

	/// <summary>Replaces the class's fields by those of stru; 1 on success, 0 when no class is
	/// attached.</summary>
	public static int dbp(CGarnebexDataCls* cls, CATT_STRU* stru)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		if (c == null || stru == null)
			return 0;
		c.Fields.Clear();
		for (int i = 0; i < stru->FieldNum; i++)
			c.Fields.Add(stru->Heads[i]);
		c.FieldsChanged();
		return 1;
	}

	// class characteristics (City.Data.Character bits); a CSFeatureCls is a CObjectSpace block
	public static int CMGetProp(CSFeatureCls* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		return c == null ? 0 : c.Characters;
	}

	public static int CMAttachProp(CSFeatureCls* cls, int bits)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		if (c == null)
			return 0;
		c.Characters |= bits;
		return 1;
	}

	public static int CMSetProp(CSFeatureCls* cls, int bits)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		if (c == null)
			return 0;
		c.Characters = bits;
		return 1;
	}

	/// <summary>Frees a class block of the given SpaceType number; an EngineClass keeps its own
	/// CObjectSpace block. 0 for an unknown block.</summary>
	public static int CSFreeXClsPtr(void* cls, int type)
	{
		object o = Unwrap<object>(cls);
		if (o == null)
			return 0;
		if (!(o is EngineClass))
			Unwrap(cls);
		return 1;
	}

	/// <summary>The metadata manager keeps no global state in the stand-in.</summary>
	public static void AptGlobalInit() { }
	public static void AptGlobalRelease() { }

	// feature classes: extent, features, spatial index, batch writing
	/// <summary>The box of all the class's points; zero for a class without any.</summary>
	public static void dbj(CGarnebexDataCls* cls, RectEnvelope* rect)
	{
		D_3DOT[] dots = ClassOf(cls).Records.SelectMany(r => r.Parts).SelectMany(p => p).ToArray();
		*rect = new RectEnvelope();
		if (dots.Length == 0)
			return;
		rect->MinX = dots.Min(d => d.dX);
		rect->MinY = dots.Min(d => d.dY);
		rect->MaxX = dots.Max(d => d.dX);
		rect->MaxY = dots.Max(d => d.dY);
	}

	/// <summary>Removes all features.</summary>
	public static int day(CGarnebexDataCls* cls)
	{
		EngineClass c = ClassOf(cls);
		c.Records.Clear();
		c.Dirty = true;
		return 1;
	}

	/// <summary>1 when the accessor took over an open object space (attach mode).</summary>
	public static int dbh(CGarnebexDataCls* cls) { lock (attachMode) return attachMode.Contains((IntPtr)cls) ? 1 : 0; }
	/// <summary>The number of the class's features (which is -1, all of them, in every call).</summary>
	public static int dax(CGarnebexDataCls* cls, int which) { return ClassOf(cls).Records.Count; }

	// spatial indexes: the class keeps the SpaceIndexType numbers of those it has (RTree 8,
	// UnionRect 11, Frame 17, the kinds the engine builds); its features are searched alike either way
	static readonly int[] indexKinds = { 8, 11, 17 };

	/// <summary>Gives the class a spatial index of the kind; 0 for a kind the engine doesn't build.</summary>
	public static int daw(CGarnebexDataCls* cls, short indexType)
	{
		EngineClass c = ClassOf(cls);
		if (Array.IndexOf(indexKinds, (int)indexType) < 0)
			return 0;
		c.SpaceIndexes.Add(indexType);
		c.Dirty = true;
		return 1;
	}

	public static int dat(CGarnebexDataCls* cls, short indexType) { return ClassOf(cls).SpaceIndexes.Contains(indexType) ? 1 : 0; }

	/// <summary>Drops the class's spatial index of the kind; 0 when it has none.</summary>
	public static int dau(CGarnebexDataCls* cls, short indexType)
	{
		EngineClass c = ClassOf(cls);
		if (!c.SpaceIndexes.Remove(indexType))
			return 0;
		c.Dirty = true;
		return 1;
	}

	/// <summary>Brings the class's indexes up to date; as they hold no copy of the features, there
	/// is nothing to redo: 1 when the class has one, 0 when it has none.</summary>
	public static int dav(CGarnebexDataCls* cls) { return ClassOf(cls).SpaceIndexes.Count > 0 ? 1 : 0; }

	/// <summary>Starts batch writing of batch features at a time; 0 when no class is open. Features
	/// are kept in memory as they are added, so a batch needs no buffer of its own.</summary>
	public static int daj(CGarnebexDataCls* cls, int batch) { return Unwrap<EngineClass>(cls) == null ? 0 : 1; }

	/// <summary>Ends batch writing: the class is written back to its file when it changed.</summary>
	public static void dac(CGarnebexDataCls* cls)
	{
		EngineClass c = ClassOf(cls);
		if (c.Dirty)
			c.Save();
	}

	/// <summary>Deletes a feature; 0 when there is none of that id.</summary>
	public static int cur(CGarnebexDataCls* cls, long oid, int flag)
	{
		EngineClass c = ClassOf(cls);
		EngineRecord r = c.Find(oid);
		if (r == null)
			return 0;
		c.Records.Remove(r);
		c.Dirty = true;
		return 1;
	}

	/// <summary>Fills rcd with a feature's values, laid out by the class's fields (onlyValue: by
	/// the record's own structure); 0 when there is no feature of that id.</summary>
	public static int daz(CGarnebexDataCls* cls, long oid, CRecord* rcd, int onlyValue)
	{
		EngineClass c = ClassOf(cls);
		EngineRecord r = c.Find(oid);
		if (r == null || rcd == null)
			return 0;
		if (onlyValue == 0)
			CRecord_SetStru(rcd, c.Stru);
		SetRecordValues(rcd, r.Values);
		return 1;
	}

	/// <summary>Adds a point or multipoint feature (geom is a CPoints); its new id.</summary>
	public static long dah(CGarnebexDataCls* cls, CGeomBase* geom, CRecord* rcd, PNTSYMBOL_INFOstruct* symbol, int flag)
	{
		return Add(cls, NewRecord("point", (CPoints*)geom), rcd, symbol, EngineRecord.PntLayout);
	}

	/// <summary>Adds a line feature (geom is a CVarLine); its new id.</summary>
	public static long daf(CGarnebexDataCls* cls, CGeomBase* geom, CRecord* rcd, LINSTYLE_INFOstruct* symbol, int flag)
	{
		CVarLine* line = (CVarLine*)geom;
		int dim = DimOf(line);
		D_3DOT[] dots = new D_3DOT[line->Count];
		double* d = (double*)line->Dots;
		for (int i = 0; i < dots.Length; i++, d += dim)
		{
			dots[i].dX = d[0];
			dots[i].dY = d[1];
			if (dim == 3) dots[i].dZ = d[2];
		}
		return Add(cls, NewRecord("line", dots, dim), rcd, symbol, EngineRecord.LinLayout);
	}

	// the batch write queue: point (kind 1) or line (kind 2) buffers handed from the caller to the
	// worker that writes them; it holds at most Capacity of them
	sealed class BlockedQueue
	{
		public int Kind, Capacity;
		public readonly System.Collections.Generic.Queue<IntPtr> Items = new System.Collections.Generic.Queue<IntPtr>();
		public bool Closed, Done;
	}

	public static CBlockedQueue* CBlockedQueue_New(int kind, int capacity)
	{
		return (CBlockedQueue*)Wrap(new BlockedQueue { Kind = kind, Capacity = capacity }, sizeof(CBlockedQueue));
	}

	/// <summary>Hands a buffer to the worker, waiting while the queue is full; the queue owns it then.</summary>
	public static void CBlockedQueue_Add(CBlockedQueue* queue, PNT_BUFFER* buffer) { Enqueue(queue, buffer); }
	public static void CBlockedQueue_Add(CBlockedQueue* queue, LIN_BUFFER* buffer) { Enqueue(queue, buffer); }

	static void Enqueue(CBlockedQueue* queue, void* buffer)
	{
		BlockedQueue q = Unwrap<BlockedQueue>(queue);
		lock (q)
		{
			while (q.Items.Count >= q.Capacity)
				System.Threading.Monitor.Wait(q);
			q.Items.Enqueue((IntPtr)buffer);
			System.Threading.Monitor.PulseAll(q);
		}
	}

	/// <summary>The next buffer, waiting while the queue is empty and open; null once it is closed
	/// and empty.</summary>
	static void* Dequeue(CBlockedQueue* queue)
	{
		BlockedQueue q = Unwrap<BlockedQueue>(queue);
		lock (q)
		{
			while (q.Items.Count == 0 && !q.Closed)
				System.Threading.Monitor.Wait(q);
			if (q.Items.Count == 0)
				return null;
			IntPtr buffer = q.Items.Dequeue();
			System.Threading.Monitor.PulseAll(q);
			return (void*)buffer;
		}
	}

	/// <summary>The worker starts draining; the queue needs no preparing.</summary>
	public static void cfx(CBlockedQueue* queue) { }

	/// <summary>The worker has drained the queue: wakes the caller waiting in cft.</summary>
	public static void cfy(CBlockedQueue* queue)
	{
		BlockedQueue q = Unwrap<BlockedQueue>(queue);
		lock (q)
		{
			q.Done = true;
			System.Threading.Monitor.PulseAll(q);
		}
	}

	/// <summary>Closes the queue to new buffers and waits until the worker has drained it (cfy).</summary>
	public static void cft(CBlockedQueue* queue)
	{
		BlockedQueue q = Unwrap<BlockedQueue>(queue);
		lock (q)
		{
			q.Closed = true;
			System.Threading.Monitor.PulseAll(q);
			while (!q.Done)
				System.Threading.Monitor.Wait(q);
		}
	}

	public static int cfr(CBlockedQueue* queue) { return Unwrap<BlockedQueue>(queue).Kind; }
	public static PNT_BUFFER* cfz(CBlockedQueue* queue) { return (PNT_BUFFER*)Dequeue(queue); }
	public static LIN_BUFFER* cga(CBlockedQueue* queue) { return (LIN_BUFFER*)Dequeue(queue); }

	/// <summary>Frees the buffers left in the queue and, with bit 1 of flags, the queue itself.</summary>
	public static void cge(CBlockedQueue* queue, int flags)
	{
		BlockedQueue q = Unwrap<BlockedQueue>(queue);
		lock (q)
			while (q.Items.Count > 0)
			{
				void* buffer = (void*)q.Items.Dequeue();
				if (q.Kind == 1) cgg((PNT_BUFFER*)buffer, 1);
				else cgi((LIN_BUFFER*)buffer, 1);
			}
		if ((flags & 1) != 0)
			Unwrap(queue);
	}

	/// <summary>Frees what the buffer holds and, with bit 1 of flags, the buffer itself.</summary>
	public static void cgg(PNT_BUFFER* buffer, int flags)
	{
		crm(buffer->points.Dots);
		crm(buffer->rcd.Buffer);
		if ((flags & 1) != 0)
			crm(buffer);
		else
			memset(buffer, 0, (uint)sizeof(PNT_BUFFER));
	}

	public static void cgi(LIN_BUFFER* buffer, int flags)
	{
		crm(buffer->line.Dots);
		crm(buffer->rcd.Buffer);
		if ((flags & 1) != 0)
			crm(buffer);
		else
			memset(buffer, 0, (uint)sizeof(LIN_BUFFER));
	}

	// geometry networks (EngineNetwork)
	public static int cxi(CGeomNetCls* net) { return NetOf(net).Opened ? 1 : 0; }
	/// <summary>Opens the database's network of that id; 0 when there is none.</summary>
	public static int cxm(CGeomNetCls* net, CGDataBase* gdb, int id, int flag) { return NetOf(net).Open(FolderOf(gdb), id); }

	public static int cxl(CGeomNetCls* net)
	{
		EngineNetwork n = NetOf(net);
		int was = n.Opened ? 1 : 0;
		n.Opened = false;
		return was;
	}

	/// <summary>Adds the database's class of that id to the open network; 0 when it can't.</summary>
	public static int cxk(CGeomNetCls* net, int clsId, int flag) { return NetOf(net).Add(clsId); }
	public static int cxj(CGeomNetCls* net, int clsId) { return NetOf(net).Remove(clsId); }
}
