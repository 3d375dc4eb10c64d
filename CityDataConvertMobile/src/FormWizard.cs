/*
 * Drives a three-page wizard: pick a map document and an output folder, choose attribute and field
 * options per layer, then run a MobileConverter and report its progress. Validating the first page
 * opens the document only when its path changed, builds a fresh MobileConvertOption and fills the
 * layer tree. Each tree node carries a MobileConvertLayerOption in its Tag, and every column value
 * is computed from it on display. Moving forward from the option page fills in level, name and
 * save path, writes a .mapx file and starts the converter, whose Log and Done events are
 * marshalled to the UI thread to update labels, colors and buttons. Two timers poll the converter
 * for the progress bar and the remaining-time estimate, while the Finish, Cancel and closing
 * handlers minimize, abort, or ask before aborting a running conversion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using DevExpress.XtraTreeList.Nodes;
using City.Common;
using DevExpress.XtraTreeList;
using DevExpress.XtraEditors.Repository;
using City.Data.Mobile;
using DevExpress.XtraLayout.Utils;

namespace City.Data.Convert.Mobile
{
    public partial class FormWizard : XtraForm
    {
        public FormWizard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Mirrors the track bar into the large label beside it; the designer limits the value to
        /// 5..20 and starts both at 15, and this value becomes convertOptions.Level when conversion
        /// starts.
        /// </summary>
        private void trackLevel_Properties_ValueChanged(object sender, EventArgs e)
        {
            labelLevel.Text = trackLevel.Value + "";
        }

        /// <summary>
        /// 文档路径发生了改变的标志位。
        /// </summary>
        private bool documentChanged = false;

        /// <summary>
        /// Lets the user pick a .map file, seeding the dialog with the current text. Choosing the
        /// same path again (compared case-insensitively) returns early, so documentChanged stays as
        /// it was and the layer tree is not rebuilt; a different path raises the flag so the next
        /// forward validation reopens the document.
        /// </summary>
        private void editMapPath_Properties_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            OpenFileDialog open = new OpenFileDialog();
            open.Filter = "MapGIS K9 地图文档 (*.map)|*.map";
            open.FileName = editMapPath.Text;

            if (open.ShowDialog() != DialogResult.OK)
                return;
            if (string.Compare(editMapPath.Text, open.FileName, true) == 0)   // 选择的文件与原先重复
                return;

            editMapPath.Text = open.FileName;

            documentChanged = true;
        }

        /// <summary>
        /// Typing in the path box also marks the document as changed, so an edited path is reopened
        /// on the next forward step just like a browsed one.
        /// </summary>
        private void editMapPath_Modified(object sender, EventArgs e)
        {
            documentChanged = true;
        }

        /// <summary>
        /// Folder picker for the output root. It leaves documentChanged alone: the save path is
        /// only read when validation creates the folder and when conversion starts, so changing it
        /// needs no reload.
        /// </summary>
        private void editSavePath_Properties_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.SelectedPath = editSavePath.Text;

            if (fbd.ShowDialog() != DialogResult.OK)
                return;
            if (string.Compare(editSavePath.Text, fbd.SelectedPath, true) == 0)   // 选择的文件与原先重复
                return;

            editSavePath.Text = fbd.SelectedPath;
        }


        #region pageWelcome


        /// <summary>
        /// 打开GIS文档，初始化图层列表。
        /// </summary>
        private GisDocument gisDocment = null;

        /// <summary>
        /// Conversion settings for the open document, replaced whenever the document is reopened,
        /// so layer options from an earlier document never carry over. insertToMapLayerTreeList
        /// adds one entry per class layer and pageOption_PageValidating completes the rest.
        /// </summary>
        private MobileConvertOption convertOptions = null;

        /// <summary>
        /// Only forward moves are checked. Both path checks run even after the first fails, so each
        /// field can show its own error text; a missing save folder is created here, and a failure
        /// to create it blocks the page with the exception message.
        /// </summary>
        private void pageWelcome_PageValidating(object sender, WizardPageValidatingEventArgs e)
        {
            if (e.Direction != Direction.Forward)
                return;

            this.UseWaitCursor = true;

            // 检查在界面上输入的路径是否合法
            if (!File.Exists(editMapPath.Text))
            {
                e.Valid = false;
                editMapPath.ErrorText = "文件不存在。";
            }
            if (!Directory.Exists(editSavePath.Text))
            {
                try
                {
                    Directory.CreateDirectory(editSavePath.Text);
                }
                catch (Exception ex)
                {
                    e.Valid = false;
                    editSavePath.ErrorText = ex.Message;
                }
            }

            // The document is reopened only when the paths are valid and the map path changed
            // since the last load; otherwise the existing tree and any options already edited are
            // kept, and an invalid attempt leaves the flag set for the next try.
            if (e.Valid && documentChanged)
            {
                documentChanged = false;
                // The previous document is closed and disposed before a new one is opened, so only
                // one document is held at a time.
                if (gisDocment != null)
                {
                    gisDocment.Close();
                    gisDocment.Dispose();
                    gisDocment = null;
                }

                gisDocment = new GisDocument();
                gisDocment.Open(editMapPath.Text);
                // The options must exist before the tree is filled, because
                // insertToMapLayerTreeList appends each class layer's option to
                // convertOptions.LayerOptions.
                convertOptions = new MobileConvertOption(gisDocment.CurrentMap);
                convertOptions.MapPath = editMapPath.Text;

                // 初始化图层列表
                treeListLayers.ClearNodes();
                // Each top-level layer is inserted recursively and its node expanded, so group
                // layers show their children at once.
                foreach (MapLayer mapLayer in gisDocment.CurrentMap)
                {
                    TreeListNode node = insertToMapLayerTreeList(mapLayer, null);
                    node.Expanded = true;
                }
            }

            if (e.Valid)
            {
                // The next click on the option page starts the conversion, so the Next button is
                // relabelled here; pageOption_PageValidating restores the label when the user goes
                // back.
                wizardControl.NextText = "开始裁剪(&N)>";
            }

            this.UseWaitCursor = false;
        }

        /// <summary>
        /// 把图层 (组图层连同它的所有子图层) 加入图层列表，并为每个图层建立转换配置。
        /// </summary>
        /// <param name="mapLayer">地图图层。</param>
        /// <param name="parentNode">父节点，为 null 时加在根上。</param>
        /// <returns>图层的节点。</returns>
        private TreeListNode insertToMapLayerTreeList(MapLayer mapLayer, TreeListNode parentNode)
        {
            // Every node, group or not, gets its own option object; the tree reads names, check
            // states and fields from this Tag rather than from node data.
            MobileConvertLayerOption mapLayerItem = new MobileConvertLayerOption(mapLayer);
            // Only class layers go to the converter; a group node keeps its option as its Tag alone.
            if (!mapLayer.IsGroupLayer)
                convertOptions.LayerOptions.Add(mapLayerItem);

            // All visible fields are selected at first, so the fields column reads (所有字段)
            // until the user narrows the list.
            if (!mapLayer.IsGroupLayer && mapLayer.XClsHandle != IntPtr.Zero)
            {
                // Example: a class with visible fields ID and Name plus one hidden field yields
                // IncludeFields "ID, Name"; the ", " separator must match the Split in
                // treeListLayers_GetNodeDisplayValue.
                SpaceClass xcls = new SpaceClass();
                xcls.AttachHandle(mapLayer.XClsHandle);
                List<string> fieldNames = new List<string>();
                foreach (Field f in xcls.GetFields())
                {
                    if (f.Hidden)
                        continue;
                    fieldNames.Add(f.Name);
                }
                mapLayerItem.IncludeFields = string.Join(", ", fieldNames.ToArray());
            }

            // The node is appended with no data; all three columns are filled through
            // GetNodeDisplayValue from the Tag set next.
            TreeListNode node = treeListLayers.AppendNode(null, parentNode);
            node.Tag = mapLayerItem;

            if (mapLayer.IsGroupLayer)
            {
                // Children are inserted depth first under the group node, so the tree mirrors the
                // layer hierarchy at any depth.
                foreach (MapLayer child in (GroupLayer)mapLayer)
                {
                    insertToMapLayerTreeList(child, node);
                }
            }

            // The node is returned so the caller can expand top-level entries.
            return node;
        }

        private void changeWizardButtons_Running(CustomizeCommandButtonsEventArgs args)
        {
            args.FinishButton.Visible = false;
        }

        #endregion pageWelcome


        #region pageOption


        /// <summary>
        /// 选择页校验
        /// </summary>
        private void pageOption_PageValidating(object sender, WizardPageValidatingEventArgs e)
        {
            // (关键步骤) 开始裁剪
            switch (e.Direction)
            {
                // Going back from the option page undoes the relabel made in
                // pageWelcome_PageValidating.
                case Direction.Backward:
                    wizardControl.NextText = "下一步(&N)>";
                    break;
                // Forward means start: the options are completed, the .mapx written and the
                // converter started before the page changes.
                case Direction.Forward:
                    // 根据界面信息，生成一个配置好的裁剪参数类
                    convertOptions.Level = (short)trackLevel.Value;
                    // The output name is the map file name without extension; e.g.
                    // D:\maps\city.map with save path D:\Edb\ gives the folder D:\Edb\city and the
                    // file D:\Edb\city\city.mapx.
                    convertOptions.Name = System.IO.Path.GetFileNameWithoutExtension(editMapPath.Text);
                    convertOptions.SavePath = editSavePath.Text;

                    // 生成 GIS 专用 mapx 文档
                    string mapxFileName = System.IO.Path.Combine(convertOptions.SavePath, convertOptions.Name + "\\" + convertOptions.Name + ".mapx");
                    // The per-map subfolder is created before saving because the .mapx goes inside
                    // it; the log written by hyperLinkLog_OpenLink lands in the same folder.
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(mapxFileName));
                    MobileMapx mapx = new MobileMapx(gisDocment);
                    mapx.SaveAs(mapxFileName);

                    // 创建裁剪实例
                    converter = new MobileConverter(convertOptions);
                    // Both handlers are attached before Begin, so no log entry or completion is
                    // raised with nobody listening; the Async wrappers forward each event to the
                    // UI thread.
                    converter.Log += new MobileConverterLog(converter_LogAsync);
                    converter.Done += new MobileConverterDone(converter_DoneAsync);

                    converter.Begin();

                    // Taken after Begin; timerLeftTime_Tick extrapolates the elapsed time since
                    // this moment by the reported progress.
                    startTime = DateTime.Now;

                    // While running, the Finish button minimizes the window instead of finishing
                    // (see wizardControl_FinishClick).
                    wizardControl.FinishText = "最小化";
                    pageProgress.AllowBack = false;
                    break;
                default:
                    break;
            }

            return;
        }


        /// <summary>
        /// Runs on the UI thread via converter_DoneAsync. On success the buttons become view-files
        /// and quit and back navigation is allowed; on failure Finish becomes a way back to the
        /// options. The green background is applied only when no warning or error has already set a
        /// page color, so those colors stay visible.
        /// </summary>
        private void converter_Done(bool succeed)
        {
            if (succeed)
            {
                wizardControl.FinishText = "查看文件(&V)";
                wizardControl.CancelText = "退出(&Q)";
                if (!wizardControl.Appearance.Page.Options.UseBackColor)
                {
                    wizardControl.Appearance.Page.Options.UseBackColor = true;
                    wizardControl.Appearance.Page.BackColor = Color.FromArgb(230, 255, 220);
                }
                pageProgress.AllowBack = true;
            }
            else
            {
                wizardControl.FinishText = "< 调整选项(&O)";
                wizardControl.CancelText = "退出(&Q)";
            }

            // The log link is shown for either outcome and the remaining-time row hidden, since
            // the run is over.
            lciLinkLog.Visibility = LayoutVisibility.Always;
            lciLeftTime.Visibility = LayoutVisibility.Never;

            // A minimized window is restored so the user sees the result.
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;
        }


        /// <summary>
        /// Posts the completion to the form's thread with BeginInvoke and returns at once, so the
        /// thread raising Done never touches the controls itself.
        /// </summary>
        private void converter_DoneAsync(bool succeed)
        {
            BeginInvoke(new MobileConverterDone(converter_Done), succeed);
        }


        /// <summary>
        /// Last status caption from the converter; timerProgress_Tick appends it to the percentage
        /// shown in the page and window titles.
        /// </summary>
        private string statusText = "";


        /// <summary>
        /// Runs on the UI thread. Status entries only update statusText; warnings and errors reveal
        /// their rows and the log link and recolor the page, an error overriding a warning's color.
        /// Entries of the Log level change nothing on screen and appear only in the file written by
        /// hyperLinkLog_OpenLink.
        /// </summary>
        private void converter_Log(MobileConverterLogItem logItem)
        {
            switch (logItem.Level)
            {
                case MobileConverterLogLevel.Status:
                    statusText = logItem.Caption;
                    break;
                case MobileConverterLogLevel.Warning:
                    lciWarning.Visibility = LayoutVisibility.Always;
                    lciLinkLog.Visibility = LayoutVisibility.Always;
                    labelWarning.Text = logItem.Caption;
                    wizardControl.Appearance.Page.Options.UseBackColor = true;
                    wizardControl.Appearance.Page.BackColor = Color.FromKnownColor(KnownColor.Info);
                    break;
                case MobileConverterLogLevel.Error:
                    lciError.Visibility = LayoutVisibility.Always;
                    lciLinkLog.Visibility = LayoutVisibility.Always;
                    statusText = logItem.Caption;
                    labelError.Text = logItem.Message;
                    wizardControl.Appearance.Page.Options.UseBackColor = true;
                    wizardControl.Appearance.Page.BackColor = Color.FromKnownColor(KnownColor.LavenderBlush);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Same marshalling as converter_DoneAsync, for each log entry.
        /// </summary>
        private void converter_LogAsync(MobileConverterLogItem logItem)
        {
            BeginInvoke(new MobileConverterLog(converter_Log), logItem);
        }


        /// <summary>
        /// 得到子节点的检查状态。
        /// <para>-1 = 混合, 0 = 都不选, 1 = 都选(包括子节点没有子节点的情况)</para>
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private int getChildrenNodeCheckState(TreeListNode node)
        {
            // A node without children (a class layer or an empty group) reports its own NeedAtt.
            // For a group, only the children count and the group's own NeedAtt is ignored.
            // Example: children true then false set hasTrue and hasFalse and return -1 at once; a
            // child already at -1 also returns -1 without visiting the rest.
            if (!node.HasChildren)
            {
                MobileConvertLayerOption mapLayerItem = (MobileConvertLayerOption)node.Tag;
                return mapLayerItem.NeedAtt ? 1 : 0;
            }
            else
            {
                bool hasTrue = false, hasFalse = false;
                foreach (TreeListNode child in node.Nodes)
                {
                    switch (getChildrenNodeCheckState(child))
                    {
                        case -1:
                            return -1;
                        case 0:
                            hasFalse = true;
                            break;
                        case 1:
                            hasTrue = true;
                            break;
                        default:
                            break;
                    }
                    if (hasTrue && hasFalse)
                        return -1;
                }

                // Only reached when all children agree: all 1 gives 1, all 0 gives 0.
                if (hasTrue)
                    return 1;

                return 0;
            }
        }


        /// <summary>
        /// 设置所有的子节点的检查状态，包括它自己、所有的子节点、所有的子子子节点
        /// </summary>
        /// <param name="node"></param>
        /// <param name="checkState"></param>
        private void setChildrenNodeCheckState(TreeListNode node, bool checkState)
        {
            // Both the option and the node's cell are set so the converter and the tree agree;
            // recursion then applies the same value to every descendant, groups included.
            MobileConvertLayerOption mapLayerItem = (MobileConvertLayerOption)node.Tag;
            mapLayerItem.NeedAtt = checkState;
            node[treeListColumnNeedAtt] = checkState;

            if (!node.HasChildren)
                return;

            foreach (TreeListNode child in node.Nodes)
            {
                setChildrenNodeCheckState(child, checkState);
            }
        }


        /// <summary>
        /// 翻转子节点的检查状态。
        /// <para>若为 -1 或 false, 则全变为 true; 若为 true, 则全变为 false</para>
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool toggleChidlrenNodeCheckState(TreeListNode node)
        {
            // A mixed or unchecked subtree becomes fully checked, and a fully checked one fully
            // unchecked; the return value is the new state.
            switch (getChildrenNodeCheckState(node))
            {
                case -1:
                case 0:
                    setChildrenNodeCheckState(node, true);
                    return true;
                case 1:
                    setChildrenNodeCheckState(node, false);
                    return false;
                default:
                    return false;
            }
        }


        /// <summary>
        /// Supplies every displayed cell, since nodes carry no data of their own. Values are
        /// recomputed on each paint, so option changes show once the node is refreshed.
        /// </summary>
        private void treeListLayers_GetNodeDisplayValue(object sender, GetNodeDisplayValueEventArgs e)
        {
            MobileConvertLayerOption mapLayerItem = (MobileConvertLayerOption)e.Node.Tag;

            if (e.Column == treeListColumnLayerName)
            {
                e.Value = mapLayerItem.MapLayer.Name;
                return;
            }

            if (e.Column == treeListColumnNeedAtt)
            {
                // Groups show the combined state of their subtree; a mixed subtree yields null
                // instead of true or false.
                switch (getChildrenNodeCheckState(e.Node))
                {
                    case -1:
                        e.Value = null;
                        break;
                    case 0:
                        e.Value = false;
                        break;
                    case 1:
                        e.Value = true;
                        break;
                    default:
                        break;
                }
                return;
            }

            // Checked in this order: attributes off shows "-", an invalid layer or one without a
            // class handle shows "<数据无效>", and a group shows "-".
            if (e.Column == treeListColumnFields)
            {
                if (!mapLayerItem.NeedAtt)
                {
                    e.Value = "-";
                    return;
                }
                else if (!mapLayerItem.MapLayer.IsValid)
                {
                    e.Value = "<数据无效>";
                }
                else if (mapLayerItem.MapLayer.IsGroupLayer)
                {
                    e.Value = "-";
                    return;
                }
                else if (mapLayerItem.MapLayer.XClsHandle != IntPtr.Zero)
                {
                    SpaceClass xcls = new SpaceClass();
                    xcls.AttachHandle(mapLayerItem.MapLayer.XClsHandle);
                    // The stored list is split on the same ", " used when it was built. If every
                    // visible field of the class is in it, the cell shows "(所有字段)", the combo's
                    // select-all caption; otherwise the raw list is shown. Example: fields ID and
                    // Name with IncludeFields "ID" find Name missing and show "ID".
                    List<string> selectedFields = new List<string>(mapLayerItem.IncludeFields.Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries));
                    bool anyVisibleFieldUnselected = false;
                    foreach (Field f in xcls.GetFields())
                    {
                        if (f.Hidden)
                            continue;
                        if (selectedFields.IndexOf(f.Name) < 0)
                        {
                            anyVisibleFieldUnselected = true;
                            break;
                        }
                    }
                    if (anyVisibleFieldUnselected)
                        e.Value = mapLayerItem.IncludeFields;
                    else
                        e.Value = "(所有字段)";
                }
                else
                {
                    e.Value = "<数据无效>";
                }
            }
        }

        /// <summary>
        /// For the check column the new cell value is not used: the subtree is toggled from its
        /// current combined state, inside BeginUpdate/EndUpdate so the tree repaints once after all
        /// descendants change.
        /// </summary>
        private void treeListLayers_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            MobileConvertLayerOption mapLayerItem = (MobileConvertLayerOption)e.Node.Tag;
            if (e.Column == treeListColumnNeedAtt)
            {
                treeListLayers.BeginUpdate();
                toggleChidlrenNodeCheckState(e.Node);
                treeListLayers.EndUpdate();
            }
            else if (e.Column == treeListColumnFields)
            {
                // The checked combo's value becomes the layer's field list, and the node is
                // refreshed so the display logic reruns.
                mapLayerItem.IncludeFields = (string)e.Value;
                treeListLayers.RefreshNode(e.Node);
            }
        }

        /// <summary>
        /// One checked-combo repository item is shared by all rows, so its items are cleared and
        /// refilled with the focused layer's visible fields each time an editor is requested.
        /// </summary>
        private void treeListLayers_CustomNodeCellEditForEditing(object sender, GetCustomNodeCellEditEventArgs e)
        {
            MobileConvertLayerOption mapLayerItem = (MobileConvertLayerOption)e.Node.Tag;

            // 创建当前可用字段列表
            if (e.Column == treeListColumnFields)
            {
                SpaceClass xcls = new SpaceClass();
                xcls.AttachHandle(mapLayerItem.MapLayer.XClsHandle);
                repositoryItemCheckedComboBoxFields.Items.Clear();
                foreach (Field f in xcls.GetFields())
                {
                    if (f.Hidden)
                        continue;
                    repositoryItemCheckedComboBoxFields.Items.Add(f.Name);
                }
            }
        }

        private void treeListLayers_ShowingEditor(object sender, CancelEventArgs e)
        {
            // Blocks the field editor when attributes are off or the layer has no class handle;
            // other columns are not restricted here, and the layer-name column is read-only in the
            // designer.
            MobileConvertLayerOption mapLayerItem = (MobileConvertLayerOption)treeListLayers.FocusedNode.Tag;
            if (treeListLayers.FocusedColumn == treeListColumnFields)
            {
                // 如果图层不需要转换属性，则住字段选择设为不可编辑
                if (!mapLayerItem.NeedAtt)
                    e.Cancel = true;
                // 如果图层属性无效，则住字段选择设为不可选
                if (mapLayerItem.MapLayer.XClsHandle == IntPtr.Zero)
                    e.Cancel = true;
            }
        }


        #endregion pageOption


        #region pageProgress


        /// <summary>
        /// 处理线程类。
        /// </summary>
        private MobileConverter converter = null;

        /// <summary>
        /// 裁剪开始的时间，用于估算剩余时间。
        /// </summary>
        private DateTime startTime;


        /// <summary>
        /// Polls the converter on a form timer that is enabled from the start and has the default
        /// 100 ms interval. Progress runs from 0 to 1 and is scaled to the bar's 0..1000 range;
        /// e.g. 0.4567 gives position 456. The title shows a rounded percentage plus the status, or
        /// a nearly-done text above 0.995 while still running.
        /// </summary>
        private void timerProgress_Tick(object sender, EventArgs e)
        {
            if (converter != null)
            {
                double progress = converter.Progress;
                progressBarControl.Position = (int)(progress * 1000);

                string text;
                if (progress > 0.995 && converter.IsRunning)
                    text = string.Format("({0:P0}) ", progress) + "即将完成...";
                else
                    text = string.Format("({0:P0}) ", progress) + statusText;

                // Titles are assigned only when the text differs, avoiding a repaint on every
                // tick.
                if (pageProgress.Text != text)
                    pageProgress.Text = text;
                if (this.Text != text)
                    this.Text = text;
            }
            else
            {
                // Before a run starts or after a rollback, the window title is kept empty.
                this.Text = "";
            }
        }


        /// <summary>
        /// Runs every 5 seconds and extrapolates linearly from the elapsed time. At or below 2%
        /// progress no estimate is made, which also keeps the divisor away from zero. Example: 60 s
        /// elapsed at 0.25 gives 60000 × 0.75 / 0.25 = 180000 ms, shown as "3 分钟".
        /// </summary>
        private void timerLeftTime_Tick(object sender, EventArgs e)
        {
            if (converter == null || !converter.IsRunning)
                return;

            double progress = converter.Progress;
            if (progress <= 0.02)
                return;

            TimeSpan elapsed = DateTime.Now - startTime;
            TimeSpan left = TimeSpan.FromMilliseconds(elapsed.TotalMilliseconds * (1.0 - progress) / progress);

            string text;
            // Above three hours only whole hours are shown, and one to three hours add minutes.
            // Under a minute, a fixed text shows only while more than 5 seconds remain; an empty
            // text hides the row.
            if (left.Hours > 0)
            {
                if (left.Hours > 3)
                    text = string.Format("{0} 小时", left.Hours);
                else
                    text = string.Format("{0} 小时 {1} 分钟", left.Hours, left.Minutes);
            }
            else if (left.Minutes > 0)
            {
                text = string.Format("{0} 分钟", left.Minutes);
            }
            else if (left.Seconds > 5)
            {
                text = "少于 1 分钟";
            }
            else
            {
                text = "";
            }

            if (labelLeftTime.Text != text)
                labelLeftTime.Text = text;

            if (!string.IsNullOrEmpty(text))
            {
                if (lciLeftTime.Visibility != LayoutVisibility.Always)
                    lciLeftTime.Visibility = LayoutVisibility.Always;
            }
            else
            {
                if (lciLeftTime.Visibility != LayoutVisibility.Never)
                    lciLeftTime.Visibility = LayoutVisibility.Never;
            }
        }


        /// <summary>
        /// Duration in milliseconds of each resize animation.
        /// </summary>
        private int resizeInterval = 100;

        /// <summary>
        /// Window size before the progress page shrinks it; resize_Restore returns to it.
        /// </summary>
        private Size normalSize;

        /// <summary>
        /// Same width as normalSize, with a fixed height of 230.
        /// </summary>
        private Size progressSize;

        /// <summary>
        /// Animates the window to 230 pixels tall over resizeInterval milliseconds, moving it by
        /// half the change so its center stays put. Example: height 400 at 50 ms gives r 0.5, incH
        /// -85, height 315, and the top moves down 42. The loop blocks the UI thread and calls
        /// Refresh on every pass; the last pass uses r exactly 1.0, so the target is reached.
        /// </summary>
        private void resize_Inprogress()
        {
            normalSize = this.DesktopBounds.Size;
            progressSize = new Size(normalSize.Width, 230);
            System.Drawing.Point orgPoint = this.DesktopBounds.Location;
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                long ms = sw.ElapsedMilliseconds;
                double r = ms * 1.0 / resizeInterval;
                if (r >= 1.0)
                    r = 1.0;
                double incW, incH;
                incW = (progressSize.Width - normalSize.Width) * r;
                incH = (progressSize.Height - normalSize.Height) * r;
                Size targetSize = new Size(normalSize.Width + (int)incW, normalSize.Height + (int)incH);
                System.Drawing.Point targetLoc = new System.Drawing.Point(orgPoint.X - (int)(incW / 2), orgPoint.Y - (int)(incH / 2));
                this.DesktopBounds = new Rectangle(targetLoc, targetSize);
                this.Refresh();
                if (r == 1.0)
                    break;
            }
        }


        /// <summary>
        /// Reverse animation from progressSize back to normalSize, relying on both sizes recorded
        /// by resize_Inprogress; the location again moves by half the change to stay centered.
        /// </summary>
        private void resize_Restore()
        {
            System.Drawing.Point orgPoint = this.DesktopBounds.Location;
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                long ms = sw.ElapsedMilliseconds;
                double r = ms * 1.0 / resizeInterval;
                if (r >= 1.0)
                    r = 1.0;
                double incW, incH;
                incW = (normalSize.Width - progressSize.Width) * r;
                incH = (normalSize.Height - progressSize.Height) * r;
                Size targetSize = new Size(progressSize.Width + (int)incW, progressSize.Height + (int)incH);
                System.Drawing.Point targetLoc = new System.Drawing.Point(orgPoint.X - (int)(incW / 2), orgPoint.Y - (int)(incH / 2));
                this.DesktopBounds = new Rectangle(targetLoc, targetSize);
                this.Refresh();
                if (r == 1.0)
                    break;
            }
        }


        /// <summary>
        /// Committing the option page shrinks the window for the compact progress page.
        /// </summary>
        private void pageOption_PageCommit(object sender, EventArgs e)
        {
            resize_Inprogress();
        }


        /// <summary>
        /// Three cases. While running, Finish is cancelled and the window minimized. After success,
        /// it opens the output folder SavePath\Name in Explorer. Otherwise it steps back to the
        /// option page, which triggers pageProgress_PageRollback.
        /// </summary>
        private void wizardControl_FinishClick(object sender, CancelEventArgs e)
        {
            // 如果正在运行，则最小化，禁止关闭
            if (converter != null && converter.IsRunning)
            {
                e.Cancel = true;
                WindowState = FormWindowState.Minimized;
                return;
            }

            // 如果成功完成了，则打开目标文件夹
            if (converter != null && converter.IsSucceed)
            {
                System.Diagnostics.Process.Start("explorer", System.IO.Path.Combine(convertOptions.SavePath, convertOptions.Name));
                return;
            }

            wizardControl.SetPreviousPage();
        }

        /// <summary>
        /// While running, a cancel click never closes the wizard: the user is asked, and the
        /// converter is aborted only on OK. When nothing is running, the form closes through
        /// FormWizard_FormClosing.
        /// </summary>
        private void wizardControl_CancelClick(object sender, CancelEventArgs e)
        {
            // 如果正在运行，则停止
            if (converter != null && converter.IsRunning)
            {
                e.Cancel = true;
                if (MessageBox.Show(this, "裁剪取消后的目标文件不可使用，确认取消？", "取消裁剪", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    converter.Abort();
                }
                return;
            }

            this.Close();
        }

        /// <summary>
        /// Closes forced by the system or by a parent or owner form abort any converter without
        /// asking, running or not; closes by the user or Application.Exit ask first while a run is
        /// active.
        /// </summary>
        private void FormWizard_FormClosing(object sender, FormClosingEventArgs e)
        {
            switch (e.CloseReason)
            {
                case CloseReason.WindowsShutDown:         // Windows 操作系统正在关闭     
                case CloseReason.MdiFormClosing:          // 父窗体正在关闭     
                case CloseReason.TaskManagerClosing:      // Windows 任务管理器正在关闭     
                case CloseReason.FormOwnerClosing:        // 窗体的所有者窗体正在关闭 
                    if (converter != null)
                        converter.Abort();
                    break;
                case CloseReason.UserClosing:             // 用户通过 UI 控件正在关闭窗体      
                case CloseReason.ApplicationExitCall:     // 调用了 Application.Exit 方法关闭窗体   
                    // 如果正在运行，则停止
                    if (converter != null && converter.IsRunning)
                    {
                        // Abort happens only after confirmation. When the user declines, the close is
                        // cancelled and the run goes on.
                        if (MessageBox.Show(this, "裁剪取消后的目标文件不可使用，确认取消？", "取消裁剪", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                        {
                            converter.Abort();
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                        return;
                    }
                    break;
                default:
                    break;
            }
        }

        private void pageProgress_PageValidating(object sender, WizardPageValidatingEventArgs e)
        {

        }

        /// <summary>
        /// Leaving the progress page backwards undoes what the run changed: page color, window
        /// size, button texts, row visibility, progress and labels. Setting converter to null idles
        /// both timers and lets the next forward step create a fresh converter.
        /// </summary>
        private void pageProgress_PageRollback(object sender, EventArgs e)
        {
            wizardControl.Appearance.Page.Options.UseBackColor = false;
            resize_Restore();
            wizardControl.FinishText = "完成(&F)";
            wizardControl.CancelText = "取消(&C)";
            lciError.Visibility = LayoutVisibility.Never;
            lciWarning.Visibility = LayoutVisibility.Never;
            lciLinkLog.Visibility = LayoutVisibility.Never;
            lciLeftTime.Visibility = LayoutVisibility.Never;
            pageProgress.Text = "准备裁剪";
            progressBarControl.Position = 0;
            labelError.Text = "";
            labelWarning.Text = "";
            converter = null;
        }


        /// <summary>
        /// Rebuilds the log file from converter.Logs on every click, overwriting
        /// SavePath\Name\Name.log. Entries are written in three passes (errors, then warnings, then
        /// plain log entries); each section has a one-time heading and two blank lines before it
        /// when an earlier section was written. Status entries are never written, and any message
        /// goes on an indented line under its caption.
        /// </summary>
        private void hyperLinkLog_OpenLink(object sender, DevExpress.XtraEditors.Controls.OpenLinkEventArgs e)
        {
            string logFullName = System.IO.Path.Combine(convertOptions.SavePath, convertOptions.Name + "\\" + convertOptions.Name + ".log");
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(logFullName));
            using (FileStream fs = new FileStream(logFullName, FileMode.Create, FileAccess.Write))
            using (StreamWriter st = new StreamWriter(fs))
            {
                MobileConverterLogItem[] logs = converter.Logs;

                bool errored = false;
                bool warned = false;
                bool logged = false;

                foreach (MobileConverterLogItem item in logs)
                {
                    if (item.Level == MobileConverterLogLevel.Error)
                    {
                        if (!errored)
                        {
                            errored = true;
                            st.WriteLine("裁剪过程中发生错误, 裁剪已中断:");
                            st.WriteLine();
                        }
                        st.WriteLine("  {0} - {1}", item.Time, item.Caption);
                        if (!string.IsNullOrEmpty(item.Message))
                            st.WriteLine("            {0}", item.Message);
                    }
                }

                foreach (MobileConverterLogItem item in logs)
                {
                    if (item.Level == MobileConverterLogLevel.Warning)
                    {
                        if (!warned)
                        {
                            warned = true;
                            if (errored)
                            {
                                st.WriteLine();
                                st.WriteLine();
                            }
                            st.WriteLine("裁剪过程中曾产生以下警告信息:");
                            st.WriteLine();
                        }
                        st.WriteLine("  {0} - {1}", item.Time, item.Caption);
                        if (!string.IsNullOrEmpty(item.Message))
                            st.WriteLine("            {0}", item.Message);
                    }
                }

                foreach (MobileConverterLogItem item in logs)
                {
                    if (item.Level == MobileConverterLogLevel.Log)
                    {
                        if (!logged)
                        {
                            logged = true;
                            if (errored || warned)
                            {
                                st.WriteLine();
                                st.WriteLine();
                            }
                            st.WriteLine("裁剪日志:");
                            st.WriteLine();
                        }
                        st.WriteLine("  {0} - {1}", item.Time, item.Caption);
                        if (!string.IsNullOrEmpty(item.Message))
                            st.WriteLine("            {0}", item.Message);
                    }
                }
            }

            // The log is opened in Notepad after the writers are disposed, so the file is complete
            // on disk. The path is quoted so that spaces and backslashes in it reach Notepad whole.
            System.Diagnostics.Process.Start("notepad.exe", "\"" + logFullName + "\"");
        }


        #endregion
    }
}
