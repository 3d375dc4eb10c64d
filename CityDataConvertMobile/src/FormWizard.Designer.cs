namespace City.Data.Convert.Mobile
{
    partial class FormWizard
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormWizard));
            this.wizardControl = new DevExpress.XtraWizard.WizardControl();
            this.pageWelcome = new DevExpress.XtraWizard.WizardPage();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.checkCompress = new DevExpress.XtraEditors.CheckEdit();
            this.labelLevel = new DevExpress.XtraEditors.LabelControl();
            this.editSavePath = new DevExpress.XtraEditors.ButtonEdit();
            this.trackLevel = new DevExpress.XtraEditors.TrackBarControl();
            this.editMapPath = new DevExpress.XtraEditors.ButtonEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.lciMapPath = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciLevel = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciSavePath = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.lciLevelLabel = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.pageOption = new DevExpress.XtraWizard.WizardPage();
            this.layoutControl2 = new DevExpress.XtraLayout.LayoutControl();
            this.treeListLayers = new DevExpress.XtraTreeList.TreeList();
            this.treeListColumnLayerName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.treeListColumnNeedAtt = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.repositoryItemCheckEditNeedAtt = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.treeListColumnFields = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.repositoryItemCheckedComboBoxFields = new DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit();
            this.repositoryItemTextEditLayerName = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.pageProgress = new DevExpress.XtraWizard.WizardPage();
            this.layoutControl3 = new DevExpress.XtraLayout.LayoutControl();
            this.labelLeftTime = new DevExpress.XtraEditors.LabelControl();
            this.hyperLinkLog = new DevExpress.XtraEditors.HyperLinkEdit();
            this.labelWarning = new DevExpress.XtraEditors.LabelControl();
            this.progressBarControl = new DevExpress.XtraEditors.ProgressBarControl();
            this.labelError = new DevExpress.XtraEditors.LabelControl();
            this.imageCollection = new DevExpress.Utils.ImageCollection(this.components);
            this.layoutControlGroup3 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciError = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciWarning = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciLinkLog = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciLeftTime = new DevExpress.XtraLayout.LayoutControlItem();
            this.timerProgress = new System.Windows.Forms.Timer(this.components);
            this.timerLeftTime = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).BeginInit();
            this.wizardControl.SuspendLayout();
            this.pageWelcome.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkCompress.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.editSavePath.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackLevel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackLevel.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.editMapPath.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciMapPath)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciLevel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciSavePath)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciLevelLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            this.pageOption.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl2)).BeginInit();
            this.layoutControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListLayers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEditNeedAtt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckedComboBoxFields)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEditLayerName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            this.pageProgress.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl3)).BeginInit();
            this.layoutControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.hyperLinkLog.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarControl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciWarning)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciLinkLog)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciLeftTime)).BeginInit();
            this.SuspendLayout();
            // 
            // wizardControl
            // 
            this.wizardControl.AnimationInterval = 50;
            this.wizardControl.CancelText = "取消(&C)";
            this.wizardControl.Controls.Add(this.pageWelcome);
            this.wizardControl.Controls.Add(this.pageOption);
            this.wizardControl.Controls.Add(this.pageProgress);
            this.wizardControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardControl.FinishText = "完成(&F)";
            this.wizardControl.HelpText = "帮助(&H)";
            this.wizardControl.Location = new System.Drawing.Point(0, 0);
            this.wizardControl.Name = "wizardControl";
            this.wizardControl.NextText = "下一步(&N) >";
            this.wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
            this.pageWelcome,
            this.pageOption,
            this.pageProgress});
            this.wizardControl.PreviousText = "< 上一步(&B)";
            this.wizardControl.Size = new System.Drawing.Size(654, 355);
            this.wizardControl.Text = "MapGIS 手机/平板 数据裁剪工具 (DB 格式)";
            this.wizardControl.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
            this.wizardControl.FinishClick += new System.ComponentModel.CancelEventHandler(this.wizardControl_FinishClick);
            this.wizardControl.CancelClick += new System.ComponentModel.CancelEventHandler(this.wizardControl_CancelClick);
            // 
            // pageWelcome
            // 
            this.pageWelcome.AllowBack = false;
            this.pageWelcome.Controls.Add(this.layoutControl1);
            this.pageWelcome.Name = "pageWelcome";
            this.pageWelcome.Size = new System.Drawing.Size(594, 198);
            this.pageWelcome.Text = "请选择 MapGIS K9 文档和 DB 文件保存位置";
            this.pageWelcome.PageValidating += new DevExpress.XtraWizard.WizardPageValidatingEventHandler(this.pageWelcome_PageValidating);
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.checkCompress);
            this.layoutControl1.Controls.Add(this.labelLevel);
            this.layoutControl1.Controls.Add(this.editSavePath);
            this.layoutControl1.Controls.Add(this.trackLevel);
            this.layoutControl1.Controls.Add(this.editMapPath);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(812, 79, 450, 350);
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(594, 198);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // checkCompress
            // 
            this.checkCompress.Location = new System.Drawing.Point(497, 48);
            this.checkCompress.Name = "checkCompress";
            this.checkCompress.Properties.Caption = "生成压缩包";
            this.checkCompress.Size = new System.Drawing.Size(85, 19);
            this.checkCompress.StyleController = this.layoutControl1;
            this.checkCompress.TabIndex = 2;
            // 
            // labelLevel
            // 
            this.labelLevel.Appearance.Font = new System.Drawing.Font("Tahoma", 18F);
            this.labelLevel.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
            this.labelLevel.Location = new System.Drawing.Point(76, 84);
            this.labelLevel.Name = "labelLevel";
            this.labelLevel.Size = new System.Drawing.Size(44, 27);
            this.labelLevel.StyleController = this.layoutControl1;
            this.labelLevel.TabIndex = 3;
            this.labelLevel.Text = "15";
            // 
            // editSavePath
            // 
            this.editSavePath.EditValue = "D:\\Edb\\";
            this.editSavePath.Location = new System.Drawing.Point(76, 48);
            this.editSavePath.Name = "editSavePath";
            this.editSavePath.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.editSavePath.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.editSavePath_Properties_ButtonClick);
            this.editSavePath.Size = new System.Drawing.Size(417, 21);
            this.editSavePath.StyleController = this.layoutControl1;
            this.editSavePath.TabIndex = 1;
            // 
            // trackLevel
            // 
            this.trackLevel.EditValue = 15;
            this.trackLevel.Location = new System.Drawing.Point(124, 84);
            this.trackLevel.Name = "trackLevel";
            this.trackLevel.Properties.AutoSize = false;
            this.trackLevel.Properties.Maximum = 20;
            this.trackLevel.Properties.Minimum = 5;
            this.trackLevel.Properties.ValueChanged += new System.EventHandler(this.trackLevel_Properties_ValueChanged);
            this.trackLevel.Size = new System.Drawing.Size(458, 27);
            this.trackLevel.StyleController = this.layoutControl1;
            this.trackLevel.TabIndex = 4;
            this.trackLevel.Value = 15;
            // 
            // editMapPath
            // 
            this.editMapPath.Location = new System.Drawing.Point(76, 12);
            this.editMapPath.Name = "editMapPath";
            this.editMapPath.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.editMapPath.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.editMapPath_Properties_ButtonClick);
            this.editMapPath.Size = new System.Drawing.Size(506, 21);
            this.editMapPath.StyleController = this.layoutControl1;
            this.editMapPath.TabIndex = 0;
            this.editMapPath.Modified += new System.EventHandler(this.editMapPath_Modified);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.CustomizationFormText = "layoutControlGroup1";
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lciMapPath,
            this.lciLevel,
            this.lciSavePath,
            this.emptySpaceItem2,
            this.emptySpaceItem1,
            this.emptySpaceItem3,
            this.lciLevelLabel,
            this.layoutControlItem6});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(594, 198);
            this.layoutControlGroup1.Text = "layoutControlGroup1";
            this.layoutControlGroup1.TextVisible = false;
            // 
            // lciMapPath
            // 
            this.lciMapPath.Control = this.editMapPath;
            this.lciMapPath.CustomizationFormText = "文档路径";
            this.lciMapPath.Location = new System.Drawing.Point(0, 0);
            this.lciMapPath.Name = "lciMapPath";
            this.lciMapPath.Size = new System.Drawing.Size(574, 25);
            this.lciMapPath.Text = "文档路径：";
            this.lciMapPath.TextSize = new System.Drawing.Size(60, 14);
            // 
            // lciLevel
            // 
            this.lciLevel.Control = this.trackLevel;
            this.lciLevel.CustomizationFormText = "lciLevel";
            this.lciLevel.Location = new System.Drawing.Point(112, 72);
            this.lciLevel.MaxSize = new System.Drawing.Size(0, 31);
            this.lciLevel.MinSize = new System.Drawing.Size(46, 31);
            this.lciLevel.Name = "lciLevel";
            this.lciLevel.Size = new System.Drawing.Size(462, 31);
            this.lciLevel.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.lciLevel.Text = "lciLevel";
            this.lciLevel.TextSize = new System.Drawing.Size(0, 0);
            this.lciLevel.TextToControlDistance = 0;
            this.lciLevel.TextVisible = false;
            // 
            // lciSavePath
            // 
            this.lciSavePath.Control = this.editSavePath;
            this.lciSavePath.CustomizationFormText = "保存目录";
            this.lciSavePath.Location = new System.Drawing.Point(0, 36);
            this.lciSavePath.Name = "lciSavePath";
            this.lciSavePath.Size = new System.Drawing.Size(485, 25);
            this.lciSavePath.Text = "保存目录：";
            this.lciSavePath.TextSize = new System.Drawing.Size(60, 14);
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.CustomizationFormText = "emptySpaceItem2";
            this.emptySpaceItem2.Location = new System.Drawing.Point(0, 103);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(574, 75);
            this.emptySpaceItem2.Text = "emptySpaceItem2";
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.CustomizationFormText = "emptySpaceItem1";
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 25);
            this.emptySpaceItem1.MaxSize = new System.Drawing.Size(0, 11);
            this.emptySpaceItem1.MinSize = new System.Drawing.Size(10, 11);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(574, 11);
            this.emptySpaceItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.emptySpaceItem1.Text = "emptySpaceItem1";
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.CustomizationFormText = "emptySpaceItem3";
            this.emptySpaceItem3.Location = new System.Drawing.Point(0, 61);
            this.emptySpaceItem3.MaxSize = new System.Drawing.Size(0, 11);
            this.emptySpaceItem3.MinSize = new System.Drawing.Size(10, 11);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new System.Drawing.Size(574, 11);
            this.emptySpaceItem3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.emptySpaceItem3.Text = "emptySpaceItem3";
            this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // lciLevelLabel
            // 
            this.lciLevelLabel.Control = this.labelLevel;
            this.lciLevelLabel.CustomizationFormText = "裁剪级数：";
            this.lciLevelLabel.Location = new System.Drawing.Point(0, 72);
            this.lciLevelLabel.MinSize = new System.Drawing.Size(34, 18);
            this.lciLevelLabel.Name = "lciLevelLabel";
            this.lciLevelLabel.Size = new System.Drawing.Size(112, 31);
            this.lciLevelLabel.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.lciLevelLabel.Text = "裁剪级数：";
            this.lciLevelLabel.TextSize = new System.Drawing.Size(60, 14);
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.checkCompress;
            this.layoutControlItem6.CustomizationFormText = "layoutControlItem6";
            this.layoutControlItem6.Location = new System.Drawing.Point(485, 36);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Size = new System.Drawing.Size(89, 25);
            this.layoutControlItem6.Text = "layoutControlItem6";
            this.layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem6.TextToControlDistance = 0;
            this.layoutControlItem6.TextVisible = false;
            this.layoutControlItem6.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // pageOption
            // 
            this.pageOption.Controls.Add(this.layoutControl2);
            this.pageOption.Name = "pageOption";
            this.pageOption.Size = new System.Drawing.Size(594, 198);
            this.pageOption.Text = "属性选项";
            this.pageOption.PageCommit += new System.EventHandler(this.pageOption_PageCommit);
            this.pageOption.PageValidating += new DevExpress.XtraWizard.WizardPageValidatingEventHandler(this.pageOption_PageValidating);
            // 
            // layoutControl2
            // 
            this.layoutControl2.Controls.Add(this.treeListLayers);
            this.layoutControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl2.Location = new System.Drawing.Point(0, 0);
            this.layoutControl2.Name = "layoutControl2";
            this.layoutControl2.Root = this.layoutControlGroup2;
            this.layoutControl2.Size = new System.Drawing.Size(594, 198);
            this.layoutControl2.TabIndex = 1;
            this.layoutControl2.Text = "layoutControl2";
            // 
            // treeListLayers
            // 
            this.treeListLayers.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumnLayerName,
            this.treeListColumnNeedAtt,
            this.treeListColumnFields});
            this.treeListLayers.DataMember = "TableLayerOptions";
            this.treeListLayers.KeyFieldName = "LayerID";
            this.treeListLayers.Location = new System.Drawing.Point(2, 2);
            this.treeListLayers.Name = "treeListLayers";
            this.treeListLayers.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.treeListLayers.OptionsView.ShowFocusedFrame = false;
            this.treeListLayers.OptionsView.ShowIndicator = false;
            this.treeListLayers.OptionsView.ShowVertLines = false;
            this.treeListLayers.ParentFieldName = "ParentLayerID";
            this.treeListLayers.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEditNeedAtt,
            this.repositoryItemCheckedComboBoxFields,
            this.repositoryItemTextEditLayerName});
            this.treeListLayers.ShowButtonMode = DevExpress.XtraTreeList.ShowButtonModeEnum.ShowAlways;
            this.treeListLayers.Size = new System.Drawing.Size(590, 194);
            this.treeListLayers.TabIndex = 4;
            this.treeListLayers.TreeLevelWidth = 12;
            this.treeListLayers.CustomNodeCellEditForEditing += new DevExpress.XtraTreeList.GetCustomNodeCellEditEventHandler(this.treeListLayers_CustomNodeCellEditForEditing);
            this.treeListLayers.CellValueChanging += new DevExpress.XtraTreeList.CellValueChangedEventHandler(this.treeListLayers_CellValueChanging);
            this.treeListLayers.GetNodeDisplayValue += new DevExpress.XtraTreeList.GetNodeDisplayValueEventHandler(this.treeListLayers_GetNodeDisplayValue);
            this.treeListLayers.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.treeListLayers_ShowingEditor);
            // 
            // treeListColumnLayerName
            // 
            this.treeListColumnLayerName.Caption = "图层名";
            this.treeListColumnLayerName.FieldName = "LayerName";
            this.treeListColumnLayerName.MinWidth = 70;
            this.treeListColumnLayerName.Name = "treeListColumnLayerName";
            this.treeListColumnLayerName.OptionsColumn.AllowEdit = false;
            this.treeListColumnLayerName.UnboundType = DevExpress.XtraTreeList.Data.UnboundColumnType.String;
            this.treeListColumnLayerName.Visible = true;
            this.treeListColumnLayerName.VisibleIndex = 0;
            this.treeListColumnLayerName.Width = 126;
            // 
            // treeListColumnNeedAtt
            // 
            this.treeListColumnNeedAtt.Caption = "转换属性";
            this.treeListColumnNeedAtt.ColumnEdit = this.repositoryItemCheckEditNeedAtt;
            this.treeListColumnNeedAtt.FieldName = "NeedAtt";
            this.treeListColumnNeedAtt.Name = "treeListColumnNeedAtt";
            this.treeListColumnNeedAtt.UnboundType = DevExpress.XtraTreeList.Data.UnboundColumnType.Boolean;
            this.treeListColumnNeedAtt.Visible = true;
            this.treeListColumnNeedAtt.VisibleIndex = 1;
            this.treeListColumnNeedAtt.Width = 70;
            // 
            // repositoryItemCheckEditNeedAtt
            // 
            this.repositoryItemCheckEditNeedAtt.Name = "repositoryItemCheckEditNeedAtt";
            // 
            // treeListColumnFields
            // 
            this.treeListColumnFields.Caption = "转换字段";
            this.treeListColumnFields.ColumnEdit = this.repositoryItemCheckedComboBoxFields;
            this.treeListColumnFields.FieldName = "IncludeFields";
            this.treeListColumnFields.Name = "treeListColumnFields";
            this.treeListColumnFields.Visible = true;
            this.treeListColumnFields.VisibleIndex = 2;
            this.treeListColumnFields.Width = 338;
            // 
            // repositoryItemCheckedComboBoxFields
            // 
            this.repositoryItemCheckedComboBoxFields.AutoHeight = false;
            this.repositoryItemCheckedComboBoxFields.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemCheckedComboBoxFields.ForceUpdateEditValue = DevExpress.Utils.DefaultBoolean.True;
            this.repositoryItemCheckedComboBoxFields.Name = "repositoryItemCheckedComboBoxFields";
            this.repositoryItemCheckedComboBoxFields.SelectAllItemCaption = "(所有字段)";
            this.repositoryItemCheckedComboBoxFields.ShowButtons = false;
            // 
            // repositoryItemTextEditLayerName
            // 
            this.repositoryItemTextEditLayerName.AutoHeight = false;
            this.repositoryItemTextEditLayerName.Name = "repositoryItemTextEditLayerName";
            // 
            // layoutControlGroup2
            // 
            this.layoutControlGroup2.CustomizationFormText = "layoutControlGroup2";
            this.layoutControlGroup2.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup2.GroupBordersVisible = false;
            this.layoutControlGroup2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem5});
            this.layoutControlGroup2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup2.Name = "layoutControlGroup2";
            this.layoutControlGroup2.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup2.Size = new System.Drawing.Size(594, 198);
            this.layoutControlGroup2.Text = "layoutControlGroup2";
            this.layoutControlGroup2.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.treeListLayers;
            this.layoutControlItem5.CustomizationFormText = "layoutControlItem5";
            this.layoutControlItem5.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(594, 198);
            this.layoutControlItem5.Text = "layoutControlItem5";
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextToControlDistance = 0;
            this.layoutControlItem5.TextVisible = false;
            // 
            // pageProgress
            // 
            this.pageProgress.AllowBack = false;
            this.pageProgress.AllowNext = false;
            this.pageProgress.Controls.Add(this.layoutControl3);
            this.pageProgress.Name = "pageProgress";
            this.pageProgress.Size = new System.Drawing.Size(594, 198);
            this.pageProgress.Text = "正在裁剪";
            this.pageProgress.PageRollback += new System.EventHandler(this.pageProgress_PageRollback);
            this.pageProgress.PageValidating += new DevExpress.XtraWizard.WizardPageValidatingEventHandler(this.pageProgress_PageValidating);
            // 
            // layoutControl3
            // 
            this.layoutControl3.Controls.Add(this.labelLeftTime);
            this.layoutControl3.Controls.Add(this.hyperLinkLog);
            this.layoutControl3.Controls.Add(this.labelWarning);
            this.layoutControl3.Controls.Add(this.progressBarControl);
            this.layoutControl3.Controls.Add(this.labelError);
            this.layoutControl3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl3.Images = this.imageCollection;
            this.layoutControl3.Location = new System.Drawing.Point(0, 0);
            this.layoutControl3.Name = "layoutControl3";
            this.layoutControl3.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(846, 90, 450, 350);
            this.layoutControl3.Root = this.layoutControlGroup3;
            this.layoutControl3.Size = new System.Drawing.Size(594, 198);
            this.layoutControl3.TabIndex = 0;
            this.layoutControl3.Text = "layoutControl3";
            // 
            // labelLeftTime
            // 
            this.labelLeftTime.Appearance.ForeColor = System.Drawing.SystemColors.GrayText;
            this.labelLeftTime.Location = new System.Drawing.Point(532, 18);
            this.labelLeftTime.Name = "labelLeftTime";
            this.labelLeftTime.Size = new System.Drawing.Size(60, 14);
            this.labelLeftTime.StyleController = this.layoutControl3;
            this.labelLeftTime.TabIndex = 7;
            this.labelLeftTime.Text = "<10 分钟>";
            // 
            // hyperLinkLog
            // 
            this.hyperLinkLog.Cursor = System.Windows.Forms.Cursors.Hand;
            this.hyperLinkLog.EditValue = "查看日志";
            this.hyperLinkLog.Location = new System.Drawing.Point(133, 18);
            this.hyperLinkLog.Name = "hyperLinkLog";
            this.hyperLinkLog.Properties.AllowFocused = false;
            this.hyperLinkLog.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.hyperLinkLog.Properties.Appearance.Options.UseBackColor = true;
            this.hyperLinkLog.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.hyperLinkLog.Size = new System.Drawing.Size(306, 19);
            this.hyperLinkLog.StyleController = this.layoutControl3;
            this.hyperLinkLog.TabIndex = 6;
            this.hyperLinkLog.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(this.hyperLinkLog_OpenLink);
            // 
            // labelWarning
            // 
            this.labelWarning.Location = new System.Drawing.Point(63, 38);
            this.labelWarning.Name = "labelWarning";
            this.labelWarning.Size = new System.Drawing.Size(66, 16);
            this.labelWarning.StyleController = this.layoutControl3;
            this.labelWarning.TabIndex = 5;
            this.labelWarning.Text = "<警告内容>";
            // 
            // progressBarControl
            // 
            this.progressBarControl.Location = new System.Drawing.Point(2, 2);
            this.progressBarControl.Name = "progressBarControl";
            this.progressBarControl.Properties.Maximum = 1000;
            this.progressBarControl.Size = new System.Drawing.Size(590, 12);
            this.progressBarControl.StyleController = this.layoutControl3;
            this.progressBarControl.TabIndex = 4;
            // 
            // labelError
            // 
            this.labelError.Location = new System.Drawing.Point(63, 18);
            this.labelError.Name = "labelError";
            this.labelError.Size = new System.Drawing.Size(66, 16);
            this.labelError.StyleController = this.layoutControl3;
            this.labelError.TabIndex = 5;
            this.labelError.Text = "<错误内容>";
            // 
            // imageCollection
            // 
            this.imageCollection.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection.ImageStream")));
            this.imageCollection.Images.SetKeyName(0, "Message");
            this.imageCollection.Images.SetKeyName(1, "Succeed");
            this.imageCollection.Images.SetKeyName(2, "Warning");
            this.imageCollection.Images.SetKeyName(3, "Error");
            this.imageCollection.Images.SetKeyName(4, "Waiting");
            this.imageCollection.Images.SetKeyName(5, "Executing");
            // 
            // layoutControlGroup3
            // 
            this.layoutControlGroup3.CustomizationFormText = "layoutControlGroup3";
            this.layoutControlGroup3.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup3.GroupBordersVisible = false;
            this.layoutControlGroup3.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.lciError,
            this.lciWarning,
            this.lciLinkLog,
            this.lciLeftTime});
            this.layoutControlGroup3.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup3.Name = "layoutControlGroup3";
            this.layoutControlGroup3.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup3.Size = new System.Drawing.Size(594, 198);
            this.layoutControlGroup3.Text = "layoutControlGroup3";
            this.layoutControlGroup3.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.progressBarControl;
            this.layoutControlItem1.CustomizationFormText = "layoutControlItem1";
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.MaxSize = new System.Drawing.Size(0, 16);
            this.layoutControlItem1.MinSize = new System.Drawing.Size(54, 10);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(594, 16);
            this.layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem1.Text = "layoutControlItem1";
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextToControlDistance = 0;
            this.layoutControlItem1.TextVisible = false;
            // 
            // lciError
            // 
            this.lciError.Control = this.labelError;
            this.lciError.CustomizationFormText = "错误：";
            this.lciError.ImageIndex = 3;
            this.lciError.Location = new System.Drawing.Point(0, 16);
            this.lciError.Name = "lciError";
            this.lciError.Size = new System.Drawing.Size(131, 20);
            this.lciError.Text = "错误：";
            this.lciError.TextSize = new System.Drawing.Size(57, 16);
            this.lciError.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // lciWarning
            // 
            this.lciWarning.Control = this.labelWarning;
            this.lciWarning.CustomizationFormText = "警告：";
            this.lciWarning.ImageIndex = 2;
            this.lciWarning.Location = new System.Drawing.Point(0, 36);
            this.lciWarning.Name = "lciWarning";
            this.lciWarning.Size = new System.Drawing.Size(131, 162);
            this.lciWarning.Text = "警告：";
            this.lciWarning.TextSize = new System.Drawing.Size(57, 16);
            this.lciWarning.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // lciLinkLog
            // 
            this.lciLinkLog.Control = this.hyperLinkLog;
            this.lciLinkLog.CustomizationFormText = "layoutControlItem6";
            this.lciLinkLog.Location = new System.Drawing.Point(131, 16);
            this.lciLinkLog.Name = "lciLinkLog";
            this.lciLinkLog.Size = new System.Drawing.Size(310, 182);
            this.lciLinkLog.Text = "lciLinkLog";
            this.lciLinkLog.TextSize = new System.Drawing.Size(0, 0);
            this.lciLinkLog.TextToControlDistance = 0;
            this.lciLinkLog.TextVisible = false;
            this.lciLinkLog.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // lciLeftTime
            // 
            this.lciLeftTime.AppearanceItemCaption.ForeColor = System.Drawing.SystemColors.GrayText;
            this.lciLeftTime.AppearanceItemCaption.Options.UseForeColor = true;
            this.lciLeftTime.Control = this.labelLeftTime;
            this.lciLeftTime.CustomizationFormText = "预计剩余时间：";
            this.lciLeftTime.Location = new System.Drawing.Point(441, 16);
            this.lciLeftTime.Name = "lciLeftTime";
            this.lciLeftTime.Size = new System.Drawing.Size(153, 182);
            this.lciLeftTime.Text = "预计剩余时间：";
            this.lciLeftTime.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
            this.lciLeftTime.TextSize = new System.Drawing.Size(84, 14);
            this.lciLeftTime.TextToControlDistance = 5;
            this.lciLeftTime.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // timerProgress
            // 
            this.timerProgress.Enabled = true;
            this.timerProgress.Tick += new System.EventHandler(this.timerProgress_Tick);
            // 
            // timerLeftTime
            // 
            this.timerLeftTime.Enabled = true;
            this.timerLeftTime.Interval = 5000;
            this.timerLeftTime.Tick += new System.EventHandler(this.timerLeftTime_Tick);
            // 
            // FormWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(654, 355);
            this.Controls.Add(this.wizardControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FormWizard";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormWizard_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).EndInit();
            this.wizardControl.ResumeLayout(false);
            this.pageWelcome.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.checkCompress.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.editSavePath.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackLevel.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackLevel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.editMapPath.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciMapPath)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciLevel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciSavePath)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciLevelLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            this.pageOption.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl2)).EndInit();
            this.layoutControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeListLayers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEditNeedAtt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckedComboBoxFields)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEditLayerName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            this.pageProgress.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl3)).EndInit();
            this.layoutControl3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.hyperLinkLog.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarControl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciWarning)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciLinkLog)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciLeftTime)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraWizard.WizardControl wizardControl;
        private DevExpress.XtraWizard.WizardPage pageWelcome;
        private DevExpress.XtraWizard.WizardPage pageOption;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraEditors.ButtonEdit editMapPath;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem lciMapPath;
        private DevExpress.XtraEditors.LabelControl labelLevel;
        private DevExpress.XtraEditors.ButtonEdit editSavePath;
        private DevExpress.XtraEditors.TrackBarControl trackLevel;
        private DevExpress.XtraLayout.LayoutControlItem lciLevel;
        private DevExpress.XtraLayout.LayoutControlItem lciSavePath;
        private DevExpress.XtraLayout.LayoutControlItem lciLevelLabel;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.LayoutControl layoutControl2;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private DevExpress.XtraTreeList.TreeList treeListLayers;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnLayerName;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnNeedAtt;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEditNeedAtt;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnFields;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit repositoryItemCheckedComboBoxFields;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEditLayerName;
        private DevExpress.XtraWizard.WizardPage pageProgress;
        private DevExpress.XtraLayout.LayoutControl layoutControl3;
        private DevExpress.XtraEditors.ProgressBarControl progressBarControl;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private System.Windows.Forms.Timer timerProgress;
        private DevExpress.Utils.ImageCollection imageCollection;
        private DevExpress.XtraEditors.HyperLinkEdit hyperLinkLog;
        private DevExpress.XtraEditors.LabelControl labelWarning;
        private DevExpress.XtraEditors.LabelControl labelError;
        private DevExpress.XtraLayout.LayoutControlItem lciError;
        private DevExpress.XtraLayout.LayoutControlItem lciWarning;
        private DevExpress.XtraLayout.LayoutControlItem lciLinkLog;
        private DevExpress.XtraEditors.CheckEdit checkCompress;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraEditors.LabelControl labelLeftTime;
        private DevExpress.XtraLayout.LayoutControlItem lciLeftTime;
        private System.Windows.Forms.Timer timerLeftTime;
    }
}
