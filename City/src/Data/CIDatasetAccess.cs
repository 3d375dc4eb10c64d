/*
 * Interfaces for reading and editing feature datasets. A feature class is opened by URL, by
 * database with type and name, or by database with class id, and then yields features by object
 * id, a FeatureCursor from Search or a SelectionSet from Select. Features expose their shape,
 * record, extent and owning class; geometry features add a symbol and annotation features add
 * text. Geometry feature classes also create, update, test and drop spatial indexes by
 * SpaceIndexType.
 */
#pragma warning disable 1591

namespace City.Data
{
    using System;

    public interface IAnnotationFeature : IFeature
    {
        TextAnnotation Annotation { get; }
    }

    public interface IAnnotationFeatureClass : IFeatureClass
    {
        /// <summary>
        /// The two overloads differ only in the type of the position; linkedFID ties the annotation
        /// to another feature's id.
        /// </summary>
        long AddTextAnnotation(Point2D position, Record rcd, TextAnnotation annotation,
                               long linkedFID);

        long AddTextAnnotation(Point position, Record rcd, TextAnnotation annotation, long linkedFID);
    }

    public interface IFeature
    {
        Envelope Extent { get; }

        FeatureType FeatureType { get; }

        long OID { get; }

        IGeometry Shape { get; }

        IFeatureClass FeatureClass { get; }

        Record Record { get; }

        bool Delete();
    }
    
    public interface IFeatureClass : IHandleWrapper {
        string Name { get; set; }
        string Alias { get; set; }
        string Url { get; }
        int Id { get; }
        SpaceType Type { get; }
        /// <summary>
        /// DsId is writable, unlike Id.
        /// </summary>
        int DsId { get; set; }
        Envelope Envelope { get; }
        string DsName { get; }
        GDataBase GDataBase { get; }
        bool IsOpened { get; }
        bool Occupied { get; }
        int ObjectCount { get; }
        string CreateTime { get; }
        string ModifyTime { get; }

        FieldCollection GetFields();
        bool UpdateFields(FieldCollection fieldHeads);
        /// <summary>
        /// Each Open overload returns false on failure instead of throwing, and IsOpened reports
        /// the result.
        /// </summary>
        bool Open(string url);
        bool Open(GDataBase gdb, SpaceType clstype, string name);
        bool Open(GDataBase gdb, int clsID);
        void Close();
        void Delete();
        bool Clear();
        FeatureCursor Search(IQueryFilter filter);
        SelectionSet Select(IQueryFilter filter);
        IFeature GetFeature(long oid);
        long AddFeature(IFeature feature);
        bool DeleteFeature(long oid);
    }
    
    public interface IFeatureCursor : IHandleWrapper {
        
        IFeatureClass FeatureClass { get; }
        IFeature Current { get; }
        /// <summary>
        /// MoveFirst and MoveNext return false when there is no feature to move to; Current is read
        /// after a successful move.
        /// </summary>
        bool MoveFirst();
        bool MoveNext();
        bool DeleteFeature();
        bool UpdateFeature(IFeature Object);
    }
    
    public interface IGeometryFeature : IFeature {
        IGeometrySymbol Symbol { get; }
    }
    
    public interface IGeometryFeatureClass : IFeatureClass {
        ClassGeomType GeomType { get; }
        int NetId { get; }
        int Permission { get; }
        string SymbolLibGuid { get; set; }
        double ScaleX { get; set; }
        double ScaleY { get; set; }

        /// <summary>
        /// Every index method names the index kind; SpaceIndex reports the one in use.
        /// </summary>
        bool CreateSpaceIndex(SpaceIndexType indexType);
        bool UpdateSpaceIndex();
        bool DropSpaceIndex(SpaceIndexType indexType);
        bool HasSpaceIndex(SpaceIndexType indexType);
        SpaceIndexType SpaceIndex { get; }
    }
}
