/*
 * Each test writes a class text file into a new folder and opens it as a SpaceClass, and most
 * tests close and reopen it to check that changes persist. The tests cover preset values of a
 * field, field codes and class metadata through the shared MetaDataMng, the default spatial index
 * of a class, and AddRange batch writes. The AddRange tests also cover the step, warning and log
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using City.Data;
using Xunit;

public class ClassExtrasTests
{
    // A class file 井.cls in a new database folder.
    static string WriteClass(string text)
    {
        // Each call gets its own GUID-named folder under the temp path, so no two tests share a
        // class file; nothing here deletes the folders.
        string dir = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        string path = System.IO.Path.Combine(dir, "井.cls");
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void PresetValuesRefuseAnEqualValueAndComeBackAfterReopening()
    {
        string path = WriteClass("class 井 30 1\nfield 口径 4 0 0\n");
        SpaceClass cls = new SpaceClass(path);
        FieldCollection fields = cls.GetFields();
        fields[0].PresetValues.Add(new FieldPresetValue("小", 100));
        fields[0].PresetValues.Add(new FieldPresetValue("大", 300));
        // The value 300 is already held by "大", so Add throws although the title is new, and the
        // collection keeps its two items.
        Assert.Throws<InvalidOperationException>(() => fields[0].PresetValues.Add(new FieldPresetValue("中", 300)));
        Assert.True(cls.UpdateFields(fields));
        cls.Close();

        FieldPresetValueCollection back = new SpaceClass(path).GetFields()[0].PresetValues;
        // Flattening title and value pairs checks both the content and the order after
        // UpdateFields, Close and reopening.
        Assert.Equal(new object[] { "小", 100, "大", 300 }, back.SelectMany(p => new[] { p.Title, p.Value }).ToArray());

        // The indexer refuses an equal value too, and the item it puts in is checked from then on.
        Assert.Throws<InvalidOperationException>(() => back[1] = new FieldPresetValue("中", 100));
        FieldPresetValue middle = new FieldPresetValue("中", 200);
        back[1] = middle;
        // The title already held by item 0 is refused as well, so titles must also stay distinct
        // within the collection.
        Assert.Throws<InvalidOperationException>(() => middle.Title = "小");
    }

    [Fact]
    public void FieldCodesMetadataAndCharactersThroughMetaDataMng()
    {
        string path = WriteClass("class 井 30 1\nfield 编号 0 21 0\nfieldcode 编号 2 1 0 =ObjID()\n");
        SpaceClass cls = new SpaceClass(path);
        MetaDataMng mng = MetaDataMng.GetInstance();
        FieldCodeItem code = mng.GetFieldCodeItem(cls, "编号");
        Assert.Equal(("实体号", FieldCodeType.Expression, true, false), (code.Code, code.Type, code.Unique, code.Auto));

        Assert.True(mng.AddCharacter(cls, Character.CheckWell));
        Assert.True(mng.AddCharacter(cls, Character.Pump));
        // Pump comes back first although it was added second, so GetCharacter does not return the
        // order of adding.
        Assert.Equal(new[] { Character.Pump, Character.CheckWell }, mng.GetCharacter(cls));

        mng.SetDataType(cls, "给水", "阀门");
        cls.Close();
        cls = new SpaceClass(path);
        // These values are read from a newly opened instance of the same file, so they outlived
        // Close.
        Assert.Equal(("给水", "阀门", "实体号"), (mng.GetCategory(cls), mng.GetDataType(cls), mng.GetFieldCodeItem(cls, "编号").Code));
        mng.Dispose();
        // After Dispose, GetInstance hands out a new manager instead of the disposed one.
        Assert.NotSame(mng, MetaDataMng.GetInstance());
    }

    [Fact]
    public void DefaultSpatialIndexOfAnAnnotationClassIsCreatedKeptAndDropped()
    {
        string path = WriteClass("class 井 5 0\n");
        SpaceClass cls = new SpaceClass(path);
        // With no index yet, UpdateSpaceIndex returns false.
        Assert.False(cls.UpdateSpaceIndex());
        Assert.True(cls.CreateSpaceIndex(SpaceIndexType.Default));
        cls.Close();

        cls = new SpaceClass(path);
        // The index created as Default reports itself as UnionRect after reopening.
        Assert.Equal((true, SpaceIndexType.UnionRect, true), (cls.HasSpaceIndex(SpaceIndexType.Default), cls.SpaceIndex, cls.UpdateSpaceIndex()));
        Assert.True(cls.DropSpaceIndex(SpaceIndexType.UnionRect));
        // A second drop returns false, and the index type is then Null.
        Assert.Equal((false, SpaceIndexType.Null), (cls.DropSpaceIndex(SpaceIndexType.UnionRect), cls.SpaceIndex));
    }

    static DataTable Table(int columns)
    {
        DataTable table = new DataTable();
        for (int i = 0; i < columns; i++)
            table.Columns.Add("c" + i, typeof(double));
        return table;
    }

    [Fact]
    public void AddRangeWritesAThousandPointsThroughTheBackgroundQueue()
    {
        SpaceClass cls = new SpaceClass(WriteClass("class 井 30 1\nfield 编号 0 21 0\n1\tpoint:0 0\t\tJ-1\n"));
        DataTable table = Table(2);
        for (int i = 0; i < 1000; i++)
            table.Rows.Add(i, i * 2);
        int steps = 0;
        // The handler counts its calls and returns true only while the step it gets matches that
        // count, so a skipped or repeated step would stop the batch.
        cls.StepHandler = step => ++steps == step;
        Assert.Equal(1000, cls.AddRange(table.CreateDataReader()));
        Point last = (Point)cls.GetGeometryFeature(1001).Shape;
        // The class file already holds feature 1, so the thousand rows take ids 2 to 1001. The
        // last row, i = 999, gives the point (999, 1998).
        Assert.Equal((1000, 1001, 999.0, 1998.0), (steps, cls.ObjectCount, last.X, last.Y));
    }

    [Fact]
    public void AddRangeOfLinesSkipsShortRowsWithAWarningAndStopsWhenStepSaysSo()
    {
        SpaceClass cls = new SpaceClass(WriteClass("class 井 30 2\n"));
        DataTable table = Table(6);
        table.Rows.Add(0, 0, 10, 0, 10, 5);
        table.Rows.Add(1, 1, DBNull.Value, DBNull.Value, 3, 3);
        table.Rows.Add(2, 2, 4, 4, DBNull.Value, DBNull.Value);
        table.Rows.Add(5, 5, 6, 6, 7, 7);
        List<string> said = new List<string>();
        cls.WarningHandler = said.Add;
        cls.LogHandler = said.Add;
        // Row 2 keeps one coordinate pair and is skipped with a warning. Row 3 keeps two pairs and
        // becomes a two-vertex line. After that the handler says stop, so row 4 is never written.
        cls.StepHandler = step => step < 2;
        Assert.Equal(2, cls.AddRange(table.CreateDataReader()));
        Assert.Equal(new[] { "第 2 行的坐标不足，已跳过", "已写入 2 个要素" }, said);
        Assert.Equal(new[] { 3, 2 }, new long[] { 1, 2 }.Select(id => ((VarLine)cls.GetGeometryFeature(id).Shape).Vertices.Count));
    }
}
