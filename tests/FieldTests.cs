using System;
using System.IO;
using System.Linq;
using City.Data;
using Xunit;

public class FieldTests
{
    [Fact]
    public unsafe void ClassFieldsReadBackThroughFieldCollection()
    {
        string path = System.IO.Path.GetTempFileName();
        File.WriteAllText(path, "class 管线 30 2\nfield 编号 0 21 0\nfield 管径 7 12 2\nfield 年份 3 0 0\n");
        SpaceClass cls = new SpaceClass();
        cls.AttachHandle(new IntPtr(Engine.OpenClass(path)));

        FieldCollection fields = cls.GetFields();
        Assert.Equal(new[] { "编号", "管径", "年份" }, fields.Select(f => f.Name).ToArray());
        Assert.Equal(new[] { FieldType.String, FieldType.Double, FieldType.Int16 }, fields.Select(f => f.Type).ToArray());
        // A string reports its own length; a double reports its display width.
        Assert.Equal(new[] { 21, 12 }, new[] { fields[0].Length, fields[1].Length });
        File.Delete(path);
    }
}
