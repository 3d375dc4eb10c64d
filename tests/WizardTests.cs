/*
 * Drives FormWizard on screen, reading its private controls by reflection and clicking buttons
 * found by visible text, with Application.DoEvents pumping messages between steps. The tests check
 * that Next is refused for a map path naming no file and that a document fills the layer tree.
 * They also check that a full conversion writes the .mapx file and that the log link writes the
 * log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using City.Data.Convert.Mobile;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraWizard;
using Xunit;

// WinForms forms of two test classes shown at once hang under Mono: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class WizardTests
{
    static T Field<T>(object owner, string name)
    {
        // GetField returns null for a name it doesn't find, and GetValue then throws.
        return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
    }

    static Button FindButton(Control parent, string text)
    {
        // Searches nested controls depth first and skips hidden buttons, so only a visible button
        // with that text is returned.
        foreach (Control c in parent.Controls)
        {
            if (c is Button b && b.Text == text && b.Visible)
                return b;
            Button found = FindButton(c, text);
            if (found != null)
                return found;
        }
        return null;
    }

    [Fact]
    public void WizardOpensOnWelcomeAndRefusesNextWhileTheMapPathNamesNoFile()
    {
        string saveDir = Path.Combine(Path.GetTempPath(), "wizard-test-" + Guid.NewGuid().ToString("N"));
        using (FormWizard form = new FormWizard())
        {
            form.Show();
            // DoEvents lets the showing finish before the pages are inspected.
            Application.DoEvents();

            WizardControl wizard = Field<WizardControl>(form, "wizardControl");
            WizardPage pageWelcome = Field<WizardPage>(form, "pageWelcome");
            WizardPage pageOption = Field<WizardPage>(form, "pageOption");
            ButtonEdit editMapPath = Field<ButtonEdit>(form, "editMapPath");
            ButtonEdit editSavePath = Field<ButtonEdit>(form, "editSavePath");
            Assert.True(pageWelcome.Visible);
            Assert.False(pageOption.Visible);

            // The page's own handler runs first; this one, added after it, sees what it decided.
            bool? valid = null;
            pageWelcome.PageValidating += (s, e) => valid = e.Valid;

            editMapPath.Text = Path.Combine(saveDir, "no such map.map");
            editSavePath.Text = saveDir;
            FindButton(wizard, wizard.NextText).PerformClick();
            Application.DoEvents();

            // The page's own check leaves e.Valid false and puts its message on the map box, so
            // the wizard stays on the welcome page.
            Assert.False(valid);
            Assert.Equal("文件不存在。", editMapPath.ErrorText);
            Assert.True(pageWelcome.Visible);
            Assert.False(pageOption.Visible);
        }
        if (Directory.Exists(saveDir))
            Directory.Delete(saveDir, true);
    }

    [Fact]
    public void WelcomeNextOnADocumentFillsTheLayerTreeOneNodeALayer()
    {
        string path = MapDocumentTests.WriteDocument();
        using (FormWizard form = new FormWizard())
        {
            form.Show();
            WizardControl wizard = Field<WizardControl>(form, "wizardControl");
            // Typed into the box, as a user does: that marks the document as changed.
            Field<ButtonEdit>(form, "editMapPath").Controls[0].Text = path;
            Field<ButtonEdit>(form, "editSavePath").Text = Path.Combine(Path.GetDirectoryName(path), "out");
            FindButton(wizard, wizard.NextText).PerformClick();
            Application.DoEvents();

            Assert.True(Field<WizardPage>(form, "pageOption").Visible);
            Func<TreeListNode, string> tree = null;
            // tree is declared first so the lambda can call itself for child nodes; each node's
            // Tag holds the layer option whose MapLayer name is printed.
            tree = n => ((MobileConvertLayerOption)n.Tag).MapLayer.Name + (n.HasChildren ? "[" + string.Join(",", n.Nodes.Select(tree)) + "]" : "");
            List<TreeListNode> roots = Field<List<TreeListNode>>(Field<TreeList>(form, "treeListLayers"), "roots");
            // The shape matches WriteDocument, including the layer whose class file is never
            // written.
            Assert.Equal("G1[管线,G2[缺失]],点", string.Join(",", roots.Select(tree)));
        }
        Directory.Delete(Path.GetDirectoryName(path), true);
    }

    [Fact]
    public void TheWizardConvertsADocumentAndItsLogLinkWritesTheLog()
    {
        string dir = Path.Combine(Path.GetTempPath(), "wizard-test-" + Guid.NewGuid().ToString("N"));
        ConvertTests.WriteClasses(dir);
        File.WriteAllText(Path.Combine(dir, "城.map"), "map\t城\nlayer\t无\t无.cls\ngroup\t组\n\tlayer\t线\t线.cls\nend\n");
        // Puts a folder four levels above the test binaries first on PATH, joined with ':' as on
        // Unix, so executables are found there before the existing entries.
        Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/bin")) + ":" + Environment.GetEnvironmentVariable("PATH"));
        using (FormWizard form = new FormWizard())
        {
            form.Show();
            WizardControl wizard = Field<WizardControl>(form, "wizardControl");
            Field<ButtonEdit>(form, "editMapPath").Controls[0].Text = Path.Combine(dir, "城.map");
            Field<ButtonEdit>(form, "editSavePath").Text = dir;
            FindButton(wizard, wizard.NextText).PerformClick();
            Field<TrackBarControl>(form, "trackLevel").Value = 5;
            // The group ticked, as a click on its check cell does: its layer's attributes go along.
            TreeList treeList = Field<TreeList>(form, "treeListLayers");
            // roots[1] is the group 组, the top-level node after 无.
            typeof(TreeList).GetMethod("SetCellValue", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(treeList,
                new object[] { Field<List<TreeListNode>>(treeList, "roots")[1], Field<TreeListColumn>(form, "treeListColumnNeedAtt"), true });
            FindButton(wizard, "开始裁剪(&N)>").PerformClick();
            Assert.True(Field<WizardPage>(form, "pageProgress").Visible);
            // Pumps messages for up to 60 seconds until the finish button's caption changes, which
            // marks the conversion as done; the next assert then reports a timeout.
            for (DateTime end = DateTime.Now.AddSeconds(60); wizard.FinishText != "查看文件(&V)" && DateTime.Now < end; )
                Application.DoEvents();
            Assert.Equal("查看文件(&V)", wizard.FinishText);
            // The .mapx goes into a folder named after the map inside the save path, with nested
            // layers indented two spaces under their group.
            Assert.Equal("map 城\nextent 0 0 99 99\nlayer 无\ngroup 组\n  layer 线\n", File.ReadAllText(Path.Combine(dir, "城", "城.mapx")));

            // The protected OnLinkClicked is called by reflection with a null event argument; that
            // click writes the log file.
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field<HyperLinkEdit>(form, "hyperLinkLog"), new object[] { null });
            string log = File.ReadAllText(Path.Combine(dir, "城", "城.log"));
            // InRange from 0 to the failure's index proves that the warnings heading is present
            // and comes before the message about 无.
            Assert.InRange(log.IndexOf("裁剪过程中曾产生以下警告信息:\n\n  "), 0, log.IndexOf("打开图层失败: 无"));
            Assert.True(log.IndexOf("打开图层失败: 无") < log.IndexOf("裁剪日志:"));
            // The group itself gets no line of its own in the log.
            Assert.DoesNotContain("图层 组", log);
        }
    }
}
