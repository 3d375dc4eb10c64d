/*
 * Exercises the data classes against class files written to fresh temp folders. A geometry network
 * over two classes is closed, reopened, trimmed and handed to a PipeNet. A catalogue, a pipe
 * template and a device library are then read, the last two found through the process-wide
 * GISENGINE_LOCAL variable.
 */
using System;
using System.IO;
using System.Linq;
using City.Data;
using Xunit;
using Path = System.IO.Path;

public class NetworkTests
{
    static string NewFolder()
    {
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
    }

    // A class file name.cls of the given id and SpaceType in dir.
    static string WriteClass(string dir, string name, int id, int type)
    {
        string path = Path.Combine(dir, name + ".cls");
        // Each file has a class line with name and SpaceType, an id line and one 编号 field; the
        // catalogue test reads 30 back as SFeatureCls and 5 as AnnotationCls.
        File.WriteAllText(path, "class " + name + " " + type + " 2\nid " + id + "\nfield 编号 0 21 0\n");
        return path;
    }

    [Fact]
    public unsafe void NetworkCreatedOverTwoClassesIsReopenedListedAndLosesOne()
    {
        string dir = NewFolder();
        SpaceClass pipes = new SpaceClass(WriteClass(dir, "管线", 1, 30)), valves = new SpaceClass(WriteClass(dir, "阀门", 2, 30));
        GDataBase gdb = pipes.GDataBase;
        GeometryNetClass net = GeometryNetClass.Create(gdb, "给水网", 0, new[] { pipes, valves });
        // A second network under a name already in the database is refused with null, not an
        // exception.
        Assert.Null(GeometryNetClass.Create(gdb, "给水网", 0, new[] { pipes }));
        int id = pipes.NetId;
        // Creating the network leaves it open and writes a positive id into pipes.NetId, which is
        // kept for reopening.
        Assert.True(id > 0 && net.HasOpend && net.Close());
        Assert.False(net.HasOpend || net.AddSpaceClass(2));
        Assert.False(net.Open(gdb, id + 1));

        Assert.True(net.Open(gdb, id));
        Assert.Equal(new[] { "管线", "阀门" }, net.Items.Select(c => c.Name).ToArray());
        SpaceClass[] copies = new SpaceClass[3];
        net.Items.CopyTo(copies, 1);
        Assert.Equal(new[] { null, "管线", "阀门" }, copies.Select(c => c?.Name).ToArray());
        Assert.True(net.Items.Remove(valves));
        // Removing a class through Items also resets that class's NetId to 0.
        Assert.Equal(0, valves.NetId);
        // Joining twice, and a class the database lacks, are refused.
        Assert.False(net.AddSpaceClass(1) || net.AddSpaceClass(9) || net.RemoveSpaceClass(2));

        // A pipe network over the network read anew hands out its classes by name.
        net.Close();
        net.Open(gdb, id);
        PipeNet pipeNet = new PipeNet();
        // DetachHandle hands the open native network to PipeNet, and ClsList shows one class
        // because the removal of 阀门 was kept across the close.
        pipeNet.Initalize((CGeomNetCls*)net.DetachHandle());
        Assert.Equal(("给水网", 1), (pipeNet.Name, pipeNet.ClsList.Count));
        Assert.Equal(pipes.Url, pipeNet.get_SFClass("管线").Url);
        pipeNet.Dispose();
    }

    [Fact]
    public void CatalogueOfADatabaseUrlHandsOutItsClassesByName()
    {
        string dir = NewFolder();
        WriteClass(dir, "管线", 1, 30);
        WriteClass(dir, "注记", 2, 5);
        TempData data = TempData.GetInstance(dir);
        Assert.Same(data, TempData.GetInstance(dir));
        Assert.Equal(2, data.ClsList.Count);
        Assert.Equal(SpaceType.SFeatureCls, data.get_SFClass("管线").Type);
        Assert.Equal(SpaceType.AnnotationCls, data["注记"].Type);
        // get_SFClass returns null for the annotation class, while the indexer returns a class of
        // any type by name.
        Assert.Null(data.get_SFClass("注记"));
    }

    [Fact]
    public void DeviceAddedToAPipeTemplateIsFoundAgainAfterReloading()
    {
        string root = NewFolder(), name = Guid.NewGuid().ToString("N");
        Environment.SetEnvironmentVariable("GISENGINE_LOCAL", root);
        Directory.CreateDirectory(Path.Combine(root, "CIVTEMPLATES", name));
        PipeTemplate template = PipeTemplate.GetInstance(name);
        FieldCollection fields = new FieldCollection();
        Field size = new Field();
        size.Name = "口径";
        size.Type = FieldType.Int32;
        fields.Add(size);
        string url = template.NewDevice("阀门", ClassGeomType.Point, fields).Url;
        // Assert.Throws matches the exact type, so a duplicate device name must throw Exception
        // itself, not a subclass.
        Assert.Throws<Exception>(() => template.NewDevice("阀门", ClassGeomType.Point, fields));

        template.Reload();
        Device found = template.GetDevice("阀门");
        Assert.Equal((name, url, "口径"), (template.Name, found.Url, found.GetFields().Single().Name));
        // Equals is false for null, for a string equal to the name, and for a SpaceClass opened on
        // the same file.
        Assert.False(found.Equals(null) || found.Equals("阀门") || found.Equals((object)new SpaceClass(url)));
    }

    [Fact]
    public void DeviceLibraryListsADeviceGroupForEachDataSetAndSeesANewOneAfterReload()
    {
        string root = NewFolder(), lib = Path.Combine(root, "CIVDEVICELIB");
        Environment.SetEnvironmentVariable("GISENGINE_LOCAL", root);
        WriteClass(Directory.CreateDirectory(Path.Combine(lib, "阀门")).FullName, "闸阀", 1, 30);
        WriteClass(Directory.CreateDirectory(Path.Combine(lib, "管件")).FullName, "弯头", 1, 30);
        DeviceLibManager manager = DeviceLibManager.GetInstance();
        Assert.Same(manager, DeviceLibManager.GetInstance());
        // Formats each group as name, DsUrl from /CIVDEVICELIB on, and its class name; a group
        // with zero or several classes fails at Single.
        Func<string> groups = () => string.Join(" ", manager.DeviceGroups.Select(g => g.Name + ":" + g.DsUrl.Substring(g.DsUrl.IndexOf("/CIVDEVICELIB")) + ":" + g.ClsList.Single().Name));
        // One group per subfolder; the expected order agrees with ordinal order of the names, so a
        // new group 仪表 lands first.
        Assert.Equal("管件:/CIVDEVICELIB/ds/管件:弯头 阀门:/CIVDEVICELIB/ds/阀门:闸阀", groups());

        WriteClass(Directory.CreateDirectory(Path.Combine(lib, "仪表")).FullName, "水表", 1, 30);
        manager.Reload();
        Assert.Equal("仪表:/CIVDEVICELIB/ds/仪表:水表 管件:/CIVDEVICELIB/ds/管件:弯头 阀门:/CIVDEVICELIB/ds/阀门:闸阀", groups());
        Assert.IsType<Device>(manager.DeviceGroups[0].ClsList[0]);
    }
}
