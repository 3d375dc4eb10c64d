using System;
using System.IO;
using System.Linq;
using City.Data;
using Xunit;

public class FieldTests
{
    // Hands out at most 16 bytes a Read, as pipes and sockets may.
    class Trickle : MemoryStream
    {
        public Trickle(byte[] bytes) : base(bytes) { }
        public override int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, Math.Min(count, 16)); }
    }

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

        // A field saved after other bytes reads back from where the stream stands.
        MemoryStream saved = new MemoryStream();
        saved.WriteByte(0);
        fields[1].Save(saved);
        Field back = Field.FromStream(new Trickle(saved.ToArray()) { Position = 1 });
        Assert.Equal(("管径", FieldType.Double, 12), (back.Name, back.Type, back.Length));
        File.Delete(path);
    }
}
