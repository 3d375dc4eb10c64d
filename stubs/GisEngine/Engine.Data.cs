// Part of the stand-in for the native GIS engine: the functions City.Data's own classes call
// beyond those of the first commit (creating and freeing the native objects they wrap, and the
// class, query, data set and network properties they read).
using System;
using System.Runtime.InteropServices;

/// <summary>A rectangle as the engine passes it: minimum and maximum corner.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct RectEnvelope
{
	public double MinX, MinY, MaxX, MaxY;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct CGDBServer { }

public unsafe partial class Engine
{
	// point runs, field structures and records: real memory
	public static CVarLine* CVarLine_New() { return (CVarLine*)@new((uint)sizeof(CVarLine)); }
	public static void CVarLine_Delete(CVarLine* line) { crm(line->Dots); delete(line); }

	public static CATT_STRU* CATT_STRU_New() { return (CATT_STRU*)@new((uint)sizeof(CATT_STRU)); }
	public static void CATT_STRU_Delete(CATT_STRU* stru) { crm(stru->Heads); delete(stru); }
	public static int CATT_STRU_GetCount(CATT_STRU* stru) { return stru->FieldNum; }

	public static CRecord* CRecord_New() { return (CRecord*)@new((uint)sizeof(CRecord)); }
	public static void CRecord_Delete(CRecord* rcd) { crm(rcd->Buffer); delete(rcd); }
	public static CATT_STRU* CRecord_GetStru(CRecord* rcd) { return rcd->Stru; }

	/// <summary>Lays the record out by stru; its values are cleared.</summary>
	public static void CRecord_SetStru(CRecord* rcd, CATT_STRU* stru)
	{
		crm(rcd->Buffer);
		rcd->Buffer = null;
		rcd->Length = 0;
		rcd->Stru = stru;
	}

	public static object CRecord_GetValue(CRecord* rcd, int index) { throw new NotImplementedException(Later); }

	// feature classes: a CGarnebexDataCls block leads to the EngineClass it is attached to
	public static CGarnebexDataCls* CGarnebexDataCls_New() { return (CGarnebexDataCls*)Wrap(null, sizeof(CGarnebexDataCls)); }
	public static void CGarnebexDataCls_Delete(CGarnebexDataCls* cls) { Unwrap(cls); }

	public static string CGarnebexDataCls_GetName(CGarnebexDataCls* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		return c == null ? null : c.Name;
	}

	public static void CGarnebexDataCls_SetName(CGarnebexDataCls* cls, string name)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		if (c != null)
			c.Name = name;
	}

	public static string CGarnebexDataCls_GetUrl(CGarnebexDataCls* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		return c == null ? null : c.Path;
	}

	public static int CGarnebexDataCls_GetDsId(CGarnebexDataCls* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		return c == null ? 0 : c.DsId;
	}

	public static int CGarnebexDataCls_GetObjectCount(CGarnebexDataCls* cls)
	{
		EngineClass c = Unwrap<EngineClass>(cls);
		return c == null ? 0 : c.Records.Count;
	}

	public static string CGarnebexDataCls_GetAlias(CGarnebexDataCls* cls) { throw new NotImplementedException(Later); }
	public static void CGarnebexDataCls_SetAlias(CGarnebexDataCls* cls, string alias) { throw new NotImplementedException(Later); }
	public static int CGarnebexDataCls_GetId(CGarnebexDataCls* cls) { throw new NotImplementedException(Later); }
	public static string CGarnebexDataCls_GetDsName(CGarnebexDataCls* cls) { throw new NotImplementedException(Later); }
	public static CGDataBase* CGarnebexDataCls_GetGDataBase(CGarnebexDataCls* cls) { throw new NotImplementedException(Later); }
	public static int CGarnebexDataCls_GetOccupied(CGarnebexDataCls* cls) { throw new NotImplementedException(Later); }
	public static string CGarnebexDataCls_GetTime(CGarnebexDataCls* cls, int which) { throw new NotImplementedException(Later); }
	public static int CGarnebexDataCls_GetNetId(CGarnebexDataCls* cls) { throw new NotImplementedException(Later); }
	public static int CGarnebexDataCls_GetPermission(CGarnebexDataCls* cls) { throw new NotImplementedException(Later); }
	public static string CGarnebexDataCls_GetSymbolLibGuid(CGarnebexDataCls* cls) { throw new NotImplementedException(Later); }
	public static void CGarnebexDataCls_SetSymbolLibGuid(CGarnebexDataCls* cls, string guid) { throw new NotImplementedException(Later); }
	public static double CGarnebexDataCls_GetScale(CGarnebexDataCls* cls, int axis) { throw new NotImplementedException(Later); }
	public static void CGarnebexDataCls_SetScale(CGarnebexDataCls* cls, int axis, double scale) { throw new NotImplementedException(Later); }
	public static int CGarnebexDataCls_OpenUrl(CGarnebexDataCls* cls, string url) { throw new NotImplementedException(Later); }
	public static int CGarnebexDataCls_OpenName(CGarnebexDataCls* cls, CGDataBase* gdb, int type, string name) { throw new NotImplementedException(Later); }
	public static long CGarnebexDataCls_AddPolygon(CGarnebexDataCls* cls, CPolygon* polygon, CRecord* rcd, PATTERN_INFOstruct* info) { throw new NotImplementedException(Later); }
	public static long CGarnebexDataCls_AddAnnotation(CGarnebexDataCls* cls, CGeomBase* position, CRecord* rcd, CAnnDat* ann, long linkedId) { throw new NotImplementedException(Later); }
	public static CGeomBase* CGarnebexDataCls_GetGeometry(CGarnebexDataCls* cls, long oid, void** info) { throw new NotImplementedException(Later); }
	public static long CGarnebexDataCls_GetLinkedId(CGarnebexDataCls* cls, long oid) { throw new NotImplementedException(Later); }

	public static CGDBServer* CGDataBase_GetServer(CGDataBase* gdb) { throw new NotImplementedException(Later); }
	public static int CGDBServer_GetType(CGDBServer* server) { throw new NotImplementedException(Later); }

	// query conditions: a where clause, a box and a spatial relation
	sealed class Query
	{
		public string Where;
		public RectEnvelope? Rect;
		public int Rel;
	}

	public static CGarnebexQueryCondition* CGarnebexQueryCondition_New() { return (CGarnebexQueryCondition*)Wrap(new Query(), sizeof(CGarnebexQueryCondition)); }
	public static void CGarnebexQueryCondition_Delete(CGarnebexQueryCondition* cond) { Unwrap(cond); }
	public static string CGarnebexQueryCondition_GetWhere(CGarnebexQueryCondition* cond) { return Unwrap<Query>(cond).Where; }
	public static void CGarnebexQueryCondition_SetWhere(CGarnebexQueryCondition* cond, string where) { Unwrap<Query>(cond).Where = where; }
	public static int CGarnebexQueryCondition_GetRel(CGarnebexQueryCondition* cond) { return Unwrap<Query>(cond).Rel; }
	public static void CGarnebexQueryCondition_SetRel(CGarnebexQueryCondition* cond, int rel) { Unwrap<Query>(cond).Rel = rel; }
	public static void CGarnebexQueryCondition_SetRect(CGarnebexQueryCondition* cond, RectEnvelope* rect) { Unwrap<Query>(cond).Rect = rect == null ? (RectEnvelope?)null : *rect; }

	// data sets: the ids a query selected, and a cursor over them
	public static CGarnebexDataSet* CGarnebexDataSet_New() { throw new NotImplementedException(Later); }
	public static void CGarnebexDataSet_Delete(CGarnebexDataSet* ds) { throw new NotImplementedException(Later); }
	public static void CGarnebexDataSet_Select(CGarnebexDataSet* ds, CGarnebexDataCls* cls, CGarnebexQueryCondition* cond) { throw new NotImplementedException(Later); }
	public static long CGarnebexDataSet_GetCurrent(CGarnebexDataSet* ds) { throw new NotImplementedException(Later); }
	public static int CGarnebexDataSet_MoveFirst(CGarnebexDataSet* ds) { throw new NotImplementedException(Later); }
	public static int CGarnebexDataSet_MoveNext(CGarnebexDataSet* ds) { throw new NotImplementedException(Later); }
	public static long CGarnebexDataSet_GetCount(CGarnebexDataSet* ds) { throw new NotImplementedException(Later); }
	public static long CGarnebexDataSet_GetId(CGarnebexDataSet* ds, int index) { throw new NotImplementedException(Later); }

	// geometric networks
	public static CGeomNetCls* CGeomNetCls_New() { return (CGeomNetCls*)Wrap(null, sizeof(CGeomNetCls)); }
	public static void CGeomNetCls_Delete(CGeomNetCls* net) { Unwrap(net); }
	public static void CGeomNetCls_AddClass(CGeomNetCls* net, CObjectSpace* cls) { throw new NotImplementedException(Later); }
	public static int CGeomNetCls_Create(CGeomNetCls* net, CGDataBase* gdb, string name, int dsId, double tolerance) { throw new NotImplementedException(Later); }
	public static string CGeomNetCls_GetName(CGeomNetCls* net) { throw new NotImplementedException(Later); }
	public static int CGeomNetCls_GetClassCount(CGeomNetCls* net) { throw new NotImplementedException(Later); }
	public static CObjectSpace* CGeomNetCls_GetClass(CGeomNetCls* net, int index) { throw new NotImplementedException(Later); }
}
