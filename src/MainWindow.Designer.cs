using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Security;
using System.Windows.Forms;
using App.Strings;

namespace WelneLix
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Builds the window layout; layout stays suspended until every child is configured, then
        /// resumes.
        /// </summary>
        private void InitializeComponent()
        {
            this.hideDetailsCheckBox = new CheckBox();
            this.components = new Container();
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(MainWindow));
            this.aboutTab = new TabPage();
            this.purchaseCaptionLabel = new Label();
            this.purchaseLinkLabel = new LinkLabel();
            this.supportCaptionLabel = new Label();
            this.supportLinkLabel = new LinkLabel();
            this.productCaptionLabel = new Label();
            this.productLinkLabel = new LinkLabel();
            this.aboutDescriptionLabel = new Label();
            this.aboutVersionLabel = new Label();
            this.aboutTitleLabel = new Label();
            this.headerPanel = new Panel();
            this.headerSubtitleLabel = new Label();
            this.headerTitleLabel = new Label();
            this.reportTab = new TabPage();
            this.reportPanel = new Panel();
            this.reportButtonPanel = new Panel();
            this.validateButton = new Button();
            this.reportBackButton = new Button();
            this.reportGroupBox = new GroupBox();
            this.reportGrid = new DataGridView();
            this.filterTab = new TabPage();
            this.filterEnabledCheck = new CheckBox();
            this.filterPanel = new Panel();
            this.filterOptionCheck = new CheckBox();
            this.exportSettingsButton = new Button();
            this.loadSettingsButton = new Button();
            this.customNameBox = new TextBox();
            this.customNameCheck = new CheckBox();
            this.customNameHintLabel = new Label();
            this.dateFilterBox = new TextBox();
            this.dateFilterCheck = new CheckBox();
            this.passwordHintLabel = new Label();
            this.clearPasswordButton = new Button();
            this.passwordTextBox = new TextBox();
            this.passwordCheckBox = new CheckBox();
            this.websiteLabel = new Label();
            this.senderFilterCheck = new CheckBox();
            this.dateSeparatorLabel = new Label();
            this.senderFilterBox = new TextBox();
            this.dateFilterCheck2 = new CheckBox();
            this.ccFilterBox = new TextBox();
            this.toDatePicker = new DateTimePicker();
            this.fromFilterBox = new TextBox();
            this.fromDatePicker = new DateTimePicker();
            this.fromFilterCheck = new CheckBox();
            this.ccFilterCheck = new CheckBox();
            this.helpLinkLabel = new LinkLabel();
            this.encodingLabel = new Label();
            this.encodingComboBox = new ComboBox();
            this.progressDetailLabel = new Label();
            this.impersonationNoteLabel = new Label();
            this.ImpersonateUsersCheckBox = new CheckBox();
            this.fileNamingComboBox = new ComboBox();
            this.sanitizeNamesCheck = new CheckBox();
            this.detailsCheckBox = new CheckBox();
            this.MergeIntoSingleFolderCheckBox = new CheckBox();
            this.secondaryValueBox = new TextBox();
            this.secondaryValueLabel = new Label();
            this.primaryValueBox = new TextBox();
            this.primaryValueLabel = new Label();
            this.AppendSuffixCheckBox = new CheckBox();
            this.extraOptionCheck = new CheckBox();
            this.suffixComboBox = new ComboBox();
            this.CreatePstPerFileCheckBox = new CheckBox();
            this.sourceFolderOption = new CheckBox();
            this.folderComboBox = new ComboBox();
            this.folderLabel = new Label();
            this.userNameLabel = new Label();
            this.userNameBox = new TextBox();
            this.statusLabel = new Label();
            this.passwordBox = new TextBox();
            this.browseButton = new Button();
            this.outputPathLabel = new Label();
            this.formatLabel = new Label();
            this.formatComboBox = new ComboBox();
            this.outputPathBox = new TextBox();
            this.progressLabel = new Label();
            this.progressBar = new ProgressBar();
            this.orLabel = new Label();
            this.browseFilesButton = new Button();
            this.browseFolderButton = new Button();
            this.sourcePathBox = new TextBox();
            this.sourceHintLabel = new Label();
            this.sourceTreeView = new TreeView();
            this.treeImages = new ImageList(this.components);
            this.infoTextBox = new RichTextBox();
            this.helpButton = new Button();
            this.legendPanel = new Panel();
            this.legendLabel3 = new Label();
            this.legendColor3 = new Panel();
            this.legendDivider = new Panel();
            this.legendLabel2 = new Label();
            this.legendColor2 = new Panel();
            this.legendLabel1 = new Label();
            this.legendColor1 = new Panel();
            this.legendTitleLabel = new Label();
            this.placeholderLabel = new Label();
            this.sourceButtonPanel = new Panel();
            this.installButton = new Button();
            this.sourceHelpButton = new Button();
            this.menuItem1 = new ToolStripMenuItem();
            this.menuSeparator1 = new ToolStripSeparator();
            this.menuItem2 = new ToolStripMenuItem();
            this.menuSeparator2 = new ToolStripSeparator();
            this.menuItem3 = new ToolStripMenuItem();
            this.menuItem4 = new ToolStripMenuItem();
            this.menuSeparator3 = new ToolStripSeparator();
            this.menuItem5 = new ToolStripMenuItem();
            this.menuItem6 = new ToolStripMenuItem();
            this.treeContextMenu = new ContextMenuStrip(this.components);
            this.mainTabs = new TabControl();
            this.wizardTab = new TabPage();
            this.actionButton = new Button();
            this.buttonImages = new ImageList(this.components);
            this.backButton = new Button();
            this.sourcePanel = new Panel();
            this.optionsGroup = new GroupBox();
            this.optionsButton = new Button();
            this.statusLabel2 = new Label();
            this.optionsProgressBar = new ProgressBar();
            this.optionsPanel = new Panel();
            this.folderDialog = new FolderBrowserDialog();
            this.SaveDialog = new SaveFileDialog();
            this.openDialog = new OpenFileDialog();
            this.exchangeWorker = new BackgroundWorker();
            this.scanWorker = new BackgroundWorker();
            this.filesDialog = new OpenFileDialog();
            this.statusColumn = new DataGridViewTextBoxColumn();
            this.detailColumn = new DataGridViewTextBoxColumn();
            this.actionColumn = new DataGridViewButtonColumn();
            this.gridContextMenu = new ContextMenuStrip(this.components);
            this.folderImages = new ImageList(this.components);
            this.settingsOpenDialog = new OpenFileDialog();
            this.saveDialog = new SaveFileDialog();
            this.chxAdvanceSetting = new CheckBox();
            this.loginOptionsGroup = new GroupBox();
            this.accountOptionsGroup = new GroupBox();
            this.filterSenderLabel = new Label();
            this.aboutTab.SuspendLayout();
            this.headerPanel.SuspendLayout();
            this.reportTab.SuspendLayout();
            this.reportPanel.SuspendLayout();
            this.reportButtonPanel.SuspendLayout();
            this.reportGroupBox.SuspendLayout();
            ((ISupportInitialize)this.reportGrid).BeginInit();
            this.filterTab.SuspendLayout();
            this.filterPanel.SuspendLayout();
            this.mainTabs.SuspendLayout();
            this.wizardTab.SuspendLayout();
            this.sourcePanel.SuspendLayout();
            this.optionsGroup.SuspendLayout();
            this.optionsPanel.SuspendLayout();
            this.legendPanel.SuspendLayout();
            this.sourceButtonPanel.SuspendLayout();
            base.SuspendLayout();
            this.hideDetailsCheckBox.AutoSize = true;
            this.hideDetailsCheckBox.Font = new Font(StringTable.StringAt170(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.hideDetailsCheckBox.ForeColor = Color.Black;
            this.hideDetailsCheckBox.Location = new Point(36, 284);
            this.hideDetailsCheckBox.Name = StringTable.StringAt189();
            this.hideDetailsCheckBox.Size = new Size(368, 24);
            this.hideDetailsCheckBox.TabIndex = 227;
            this.hideDetailsCheckBox.Text = StringTable.StringAt190();
            this.hideDetailsCheckBox.UseVisualStyleBackColor = true;
            this.hideDetailsCheckBox.Visible = false;
            this.hideDetailsCheckBox.CheckedChanged += this.OnHideDetailsChanged;
            //
            // aboutTab
            //
            this.aboutTab.Controls.Add(this.purchaseCaptionLabel);
            this.aboutTab.Controls.Add(this.purchaseLinkLabel);
            this.aboutTab.Controls.Add(this.supportCaptionLabel);
            this.aboutTab.Controls.Add(this.supportLinkLabel);
            this.aboutTab.Controls.Add(this.productCaptionLabel);
            this.aboutTab.Controls.Add(this.productLinkLabel);
            this.aboutTab.Controls.Add(this.aboutDescriptionLabel);
            this.aboutTab.Controls.Add(this.aboutVersionLabel);
            this.aboutTab.Controls.Add(this.aboutTitleLabel);
            this.aboutTab.ImageKey = StringTable.StringAt423();
            this.aboutTab.Location = new Point(4, 25);
            this.aboutTab.Margin = new Padding(4);
            this.aboutTab.Name = StringTable.StringAt424();
            this.aboutTab.Size = new Size(902, 582);
            this.aboutTab.TabIndex = 2;
            this.aboutTab.Text = StringTable.StringAt425();
            this.aboutTab.ToolTipText = StringTable.StringAt426();
            this.aboutTab.UseVisualStyleBackColor = true;
            this.aboutTab.Click += this.OnAboutTabClick;
            //
            // purchaseCaptionLabel
            //
            this.purchaseCaptionLabel.AutoSize = true;
            this.purchaseCaptionLabel.Font = new Font(StringTable.StringAt170(), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.purchaseCaptionLabel.Location = new Point(39, 176);
            this.purchaseCaptionLabel.Margin = new Padding(4, 0, 4, 0);
            this.purchaseCaptionLabel.Name = StringTable.StringAt427();
            this.purchaseCaptionLabel.Size = new Size(68, 17);
            this.purchaseCaptionLabel.TabIndex = 22;
            this.purchaseCaptionLabel.Text = StringTable.StringAt428();
            //
            // purchaseLinkLabel
            //
            this.purchaseLinkLabel.AutoSize = true;
            this.purchaseLinkLabel.Font = new Font(StringTable.StringAt170(), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.purchaseLinkLabel.Location = new Point(141, 175);
            this.purchaseLinkLabel.Margin = new Padding(4, 0, 4, 0);
            this.purchaseLinkLabel.Name = StringTable.StringAt429();
            this.purchaseLinkLabel.Size = new Size(432, 18);
            this.purchaseLinkLabel.TabIndex = 21;
            this.purchaseLinkLabel.TabStop = true;
            this.purchaseLinkLabel.Text = StringTable.StringAt165();
            this.purchaseLinkLabel.LinkClicked += this.OpenPurchaseSite;
            //
            // supportCaptionLabel
            //
            this.supportCaptionLabel.AutoSize = true;
            this.supportCaptionLabel.Font = new Font(StringTable.StringAt170(), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.supportCaptionLabel.Location = new Point(39, 218);
            this.supportCaptionLabel.Margin = new Padding(4, 0, 4, 0);
            this.supportCaptionLabel.Name = StringTable.StringAt430();
            this.supportCaptionLabel.Size = new Size(87, 17);
            this.supportCaptionLabel.TabIndex = 20;
            this.supportCaptionLabel.Text = StringTable.StringAt431();
            //
            // supportLinkLabel
            //
            this.supportLinkLabel.AutoSize = true;
            this.supportLinkLabel.Font = new Font(StringTable.StringAt170(), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.supportLinkLabel.Location = new Point(141, 217);
            this.supportLinkLabel.Margin = new Padding(4, 0, 4, 0);
            this.supportLinkLabel.Name = StringTable.StringAt432();
            this.supportLinkLabel.Size = new Size(221, 18);
            this.supportLinkLabel.TabIndex = 19;
            this.supportLinkLabel.TabStop = true;
            this.supportLinkLabel.Text = StringTable.StringAt433();
            this.supportLinkLabel.LinkClicked += this.OpenSupportSite;
            //
            // productCaptionLabel
            //
            this.productCaptionLabel.AutoSize = true;
            this.productCaptionLabel.Font = new Font(StringTable.StringAt170(), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.productCaptionLabel.Location = new Point(39, 197);
            this.productCaptionLabel.Margin = new Padding(4, 0, 4, 0);
            this.productCaptionLabel.Name = StringTable.StringAt434();
            this.productCaptionLabel.Size = new Size(86, 17);
            this.productCaptionLabel.TabIndex = 18;
            this.productCaptionLabel.Text = StringTable.StringAt435();
            //
            // productLinkLabel
            //
            this.productLinkLabel.AutoSize = true;
            this.productLinkLabel.Font = new Font(StringTable.StringAt170(), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.productLinkLabel.Location = new Point(141, 196);
            this.productLinkLabel.Margin = new Padding(4, 0, 4, 0);
            this.productLinkLabel.Name = StringTable.StringAt436();
            this.productLinkLabel.Size = new Size(243, 18);
            this.productLinkLabel.TabIndex = 15;
            this.productLinkLabel.TabStop = true;
            this.productLinkLabel.Text = StringTable.StringAt437();
            this.productLinkLabel.LinkClicked += this.OpenProductSite;
            //
            // aboutDescriptionLabel
            //
            this.aboutDescriptionLabel.AutoSize = true;
            this.aboutDescriptionLabel.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.aboutDescriptionLabel.Location = new Point(36, 127);
            this.aboutDescriptionLabel.Margin = new Padding(4, 0, 4, 0);
            this.aboutDescriptionLabel.Name = StringTable.StringAt438();
            this.aboutDescriptionLabel.Size = new Size(373, 20);
            this.aboutDescriptionLabel.TabIndex = 17;
            this.aboutDescriptionLabel.Text = StringTable.StringAt439();
            //
            // aboutVersionLabel
            //
            this.aboutVersionLabel.AutoSize = true;
            this.aboutVersionLabel.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.aboutVersionLabel.Location = new Point(37, 101);
            this.aboutVersionLabel.Margin = new Padding(4, 0, 4, 0);
            this.aboutVersionLabel.Name = StringTable.StringAt440();
            this.aboutVersionLabel.Size = new Size(120, 20);
            this.aboutVersionLabel.TabIndex = 16;
            this.aboutVersionLabel.Text = StringTable.StringAt441();
            this.aboutVersionLabel.Click += this.OnAboutVersionLabelClick;
            //
            // aboutTitleLabel
            //
            this.aboutTitleLabel.AutoSize = true;
            this.aboutTitleLabel.Font = new Font(StringTable.StringAt170(), 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.aboutTitleLabel.ForeColor = Color.FromArgb(56, 79, 117);
            this.aboutTitleLabel.Location = new Point(37, 74);
            this.aboutTitleLabel.Margin = new Padding(4, 0, 4, 0);
            this.aboutTitleLabel.Name = StringTable.StringAt442();
            this.aboutTitleLabel.Size = new Size(453, 25);
            this.aboutTitleLabel.TabIndex = 14;
            this.aboutTitleLabel.Text = StringTable.StringAt91();
            //
            // headerPanel
            //
            this.headerPanel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.headerPanel.AutoSize = true;
            this.headerPanel.BackColor = Color.DodgerBlue;
            this.headerPanel.Controls.Add(this.headerSubtitleLabel);
            this.headerPanel.Controls.Add(this.headerTitleLabel);
            this.headerPanel.Location = new Point(1, 2);
            this.headerPanel.Margin = new Padding(4);
            this.headerPanel.Name = StringTable.StringAt443();
            this.headerPanel.Size = new Size(932, 112);
            this.headerPanel.TabIndex = 19;
            this.headerPanel.Paint += this.OnHeaderPanelPaint;
            //
            // headerSubtitleLabel
            //
            this.headerSubtitleLabel.AutoSize = true;
            this.headerSubtitleLabel.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.headerSubtitleLabel.ForeColor = Color.White;
            this.headerSubtitleLabel.Location = new Point(23, 64);
            this.headerSubtitleLabel.Margin = new Padding(4, 0, 4, 0);
            this.headerSubtitleLabel.Name = StringTable.StringAt444();
            this.headerSubtitleLabel.Size = new Size(360, 20);
            this.headerSubtitleLabel.TabIndex = 1;
            this.headerSubtitleLabel.Text = StringTable.StringAt445();
            //
            // headerTitleLabel
            //
            this.headerTitleLabel.AutoSize = true;
            this.headerTitleLabel.Font = new Font(StringTable.StringAt170(), 20.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.headerTitleLabel.ForeColor = Color.White;
            this.headerTitleLabel.Location = new Point(17, 25);
            this.headerTitleLabel.Margin = new Padding(4, 0, 4, 0);
            this.headerTitleLabel.Name = StringTable.StringAt446();
            this.headerTitleLabel.Size = new Size(680, 41);
            this.headerTitleLabel.TabIndex = 0;
            this.headerTitleLabel.Text = StringTable.StringAt91();
            //
            // reportTab
            //
            this.reportTab.Controls.Add(this.reportPanel);
            this.reportTab.Location = new Point(4, 25);
            this.reportTab.Name = StringTable.StringAt413();
            this.reportTab.Padding = new Padding(3);
            this.reportTab.Size = new Size(902, 582);
            this.reportTab.TabIndex = 3;
            this.reportTab.Text = StringTable.StringAt414();
            this.reportTab.UseVisualStyleBackColor = true;
            //
            // reportPanel
            //
            this.reportPanel.Controls.Add(this.reportButtonPanel);
            this.reportPanel.Controls.Add(this.reportGroupBox);
            this.reportPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportPanel.Location = new Point(3, 3);
            this.reportPanel.Margin = new Padding(4);
            this.reportPanel.Name = StringTable.StringAt415();
            this.reportPanel.Size = new Size(896, 576);
            this.reportPanel.TabIndex = 30;
            //
            // reportButtonPanel
            //
            this.reportButtonPanel.BackColor = Color.OldLace;
            this.reportButtonPanel.Controls.Add(this.validateButton);
            this.reportButtonPanel.Controls.Add(this.reportBackButton);
            this.reportButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.reportButtonPanel.Location = new Point(0, 500);
            this.reportButtonPanel.Margin = new Padding(4);
            this.reportButtonPanel.Name = StringTable.StringAt416();
            this.reportButtonPanel.Size = new Size(896, 76);
            this.reportButtonPanel.TabIndex = 31;
            //
            // validateButton
            //
            this.validateButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.validateButton.BackColor = Color.Transparent;
            this.validateButton.Enabled = false;
            this.validateButton.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Bold);
            this.validateButton.ImageKey = StringTable.StringAt175();
            this.validateButton.ImageList = this.buttonImages;
            this.validateButton.Location = new Point(750, 17);
            this.validateButton.Margin = new Padding(4);
            this.validateButton.Name = StringTable.StringAt417();
            this.validateButton.Size = new Size(131, 39);
            this.validateButton.TabIndex = 31;
            this.validateButton.Text = StringTable.StringAt418();
            this.validateButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.validateButton.UseVisualStyleBackColor = false;
            this.validateButton.Click += this.ValidateGridRows;
            //
            // reportBackButton
            //
            this.reportBackButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.reportBackButton.BackColor = Color.Transparent;
            this.reportBackButton.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.reportBackButton.ForeColor = Color.Black;
            this.reportBackButton.ImageKey = StringTable.StringAt175();
            this.reportBackButton.ImageList = this.buttonImages;
            this.reportBackButton.Location = new Point(607, 17);
            this.reportBackButton.Margin = new Padding(4);
            this.reportBackButton.Name = StringTable.StringAt419();
            this.reportBackButton.Size = new Size(131, 39);
            this.reportBackButton.TabIndex = 32;
            this.reportBackButton.Text = StringTable.StringAt178();
            this.reportBackButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.reportBackButton.UseVisualStyleBackColor = false;
            this.reportBackButton.Click += this.ResetPanelLayout;
            //
            // reportGroupBox
            //
            this.reportGroupBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.reportGroupBox.Controls.Add(this.reportGrid);
            this.reportGroupBox.Location = new Point(6, 36);
            this.reportGroupBox.Margin = new Padding(4, 3, 4, 3);
            this.reportGroupBox.Name = StringTable.StringAt420();
            this.reportGroupBox.Padding = new Padding(4, 3, 4, 3);
            this.reportGroupBox.Size = new Size(885, 360);
            this.reportGroupBox.TabIndex = 7;
            this.reportGroupBox.TabStop = false;
            this.reportGroupBox.Text = StringTable.StringAt421();
            //
            // reportGrid
            //
            this.reportGrid.AllowUserToAddRows = false;
            this.reportGrid.AllowUserToDeleteRows = false;
            this.reportGrid.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.reportGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.reportGrid.BackgroundColor = SystemColors.Control;
            this.reportGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.reportGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.reportGrid.Columns.AddRange(new DataGridViewColumn[]
            {
                this.statusColumn,
                this.detailColumn,
                this.actionColumn
            });
            this.reportGrid.Location = new Point(19, 27);
            this.reportGrid.Margin = new Padding(4, 3, 4, 3);
            this.reportGrid.MultiSelect = false;
            this.reportGrid.Name = StringTable.StringAt422();
            this.reportGrid.ReadOnly = true;
            this.reportGrid.RowHeadersVisible = false;
            this.reportGrid.RowHeadersWidth = 51;
            this.reportGrid.RowTemplate.Height = 23;
            this.reportGrid.RowTemplate.Resizable = DataGridViewTriState.False;
            this.reportGrid.Size = new Size(846, 318);
            this.reportGrid.TabIndex = 1;
            this.reportGrid.CellContentClick += new DataGridViewCellEventHandler(this.OnResultCellClick);
            //
            // filterTab
            //
            this.filterTab.Controls.Add(this.filterEnabledCheck);
            this.filterTab.Controls.Add(this.filterPanel);
            this.filterTab.Location = new Point(4, 25);
            this.filterTab.Name = StringTable.StringAt368();
            this.filterTab.Size = new Size(902, 582);
            this.filterTab.TabIndex = 4;
            this.filterTab.Text = StringTable.StringAt369();
            this.filterTab.UseVisualStyleBackColor = true;
            //
            // filterEnabledCheck
            //
            this.filterEnabledCheck.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.filterEnabledCheck.AutoSize = true;
            this.filterEnabledCheck.Font = new Font(StringTable.StringAt170(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.filterEnabledCheck.ForeColor = Color.FromArgb(0, 0, 192);
            this.filterEnabledCheck.Location = new Point(10, 3);
            this.filterEnabledCheck.Margin = new Padding(4);
            this.filterEnabledCheck.Name = StringTable.StringAt370();
            this.filterEnabledCheck.Size = new Size(396, 24);
            this.filterEnabledCheck.TabIndex = 184;
            this.filterEnabledCheck.Text = StringTable.StringAt371();
            this.filterEnabledCheck.UseVisualStyleBackColor = true;
            this.filterEnabledCheck.CheckedChanged += this.OnAdvancedOptionsToggled;
            //
            // filterPanel
            //
            this.filterPanel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.filterPanel.BackColor = Color.LightCyan;
            this.filterPanel.Controls.Add(this.filterOptionCheck);
            this.filterPanel.Controls.Add(this.exportSettingsButton);
            this.filterPanel.Controls.Add(this.loadSettingsButton);
            this.filterPanel.Controls.Add(this.customNameBox);
            this.filterPanel.Controls.Add(this.customNameCheck);
            this.filterPanel.Controls.Add(this.customNameHintLabel);
            this.filterPanel.Controls.Add(this.dateFilterBox);
            this.filterPanel.Controls.Add(this.dateFilterCheck);
            this.filterPanel.Controls.Add(this.passwordHintLabel);
            this.filterPanel.Controls.Add(this.clearPasswordButton);
            this.filterPanel.Controls.Add(this.passwordTextBox);
            this.filterPanel.Controls.Add(this.passwordCheckBox);
            this.filterPanel.Controls.Add(this.websiteLabel);
            this.filterPanel.Controls.Add(this.senderFilterCheck);
            this.filterPanel.Controls.Add(this.dateSeparatorLabel);
            this.filterPanel.Controls.Add(this.senderFilterBox);
            this.filterPanel.Controls.Add(this.dateFilterCheck2);
            this.filterPanel.Controls.Add(this.ccFilterBox);
            this.filterPanel.Controls.Add(this.toDatePicker);
            this.filterPanel.Controls.Add(this.fromFilterBox);
            this.filterPanel.Controls.Add(this.fromDatePicker);
            this.filterPanel.Controls.Add(this.fromFilterCheck);
            this.filterPanel.Controls.Add(this.ccFilterCheck);
            this.filterPanel.Controls.Add(this.filterSenderLabel);
            this.filterPanel.Location = new Point(10, 28);
            this.filterPanel.Margin = new Padding(4);
            this.filterPanel.Name = StringTable.StringAt372();
            this.filterPanel.Size = new Size(883, 524);
            this.filterPanel.TabIndex = 183;
            this.filterPanel.Visible = false;
            //
            // filterOptionCheck
            //
            this.filterOptionCheck.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.filterOptionCheck.AutoSize = true;
            this.filterOptionCheck.Checked = true;
            this.filterOptionCheck.CheckState = CheckState.Checked;
            this.filterOptionCheck.Font = new Font(StringTable.StringAt170(), 10.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.filterOptionCheck.Location = new Point(14, 413);
            this.filterOptionCheck.Margin = new Padding(4);
            this.filterOptionCheck.Name = StringTable.StringAt373();
            this.filterOptionCheck.Size = new Size(222, 26);
            this.filterOptionCheck.TabIndex = 172;
            this.filterOptionCheck.Text = StringTable.StringAt374();
            this.filterOptionCheck.UseVisualStyleBackColor = true;
            //
            // exportSettingsButton
            //
            this.exportSettingsButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.exportSettingsButton.BackColor = Color.Transparent;
            this.exportSettingsButton.Font = new Font(StringTable.StringAt170(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.exportSettingsButton.ImageKey = StringTable.StringAt175();
            this.exportSettingsButton.ImageList = this.buttonImages;
            this.exportSettingsButton.Location = new Point(688, 455);
            this.exportSettingsButton.Margin = new Padding(4);
            this.exportSettingsButton.Name = StringTable.StringAt375();
            this.exportSettingsButton.Size = new Size(178, 39);
            this.exportSettingsButton.TabIndex = 161;
            this.exportSettingsButton.Text = StringTable.StringAt376();
            this.exportSettingsButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.exportSettingsButton.UseVisualStyleBackColor = false;
            this.exportSettingsButton.Click += this.OnExportClick;
            //
            // loadSettingsButton
            //
            this.loadSettingsButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.loadSettingsButton.BackColor = Color.Transparent;
            this.loadSettingsButton.Font = new Font(StringTable.StringAt170(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.loadSettingsButton.ImageKey = StringTable.StringAt175();
            this.loadSettingsButton.ImageList = this.buttonImages;
            this.loadSettingsButton.Location = new Point(470, 455);
            this.loadSettingsButton.Margin = new Padding(4);
            this.loadSettingsButton.Name = StringTable.StringAt377();
            this.loadSettingsButton.Size = new Size(178, 39);
            this.loadSettingsButton.TabIndex = 160;
            this.loadSettingsButton.Text = StringTable.StringAt378();
            this.loadSettingsButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.loadSettingsButton.UseVisualStyleBackColor = false;
            this.loadSettingsButton.Click += this.OnLoadSettingsClick;
            //
            // customNameBox
            //
            this.customNameBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.customNameBox.BackColor = Color.White;
            this.customNameBox.Font = new Font(StringTable.StringAt170(), 10.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.customNameBox.Location = new Point(175, 367);
            this.customNameBox.Margin = new Padding(4);
            this.customNameBox.Name = StringTable.StringAt379();
            this.customNameBox.Size = new Size(691, 29);
            this.customNameBox.TabIndex = 159;
            this.customNameBox.Text = StringTable.StringAt64();
            //
            // customNameCheck
            //
            this.customNameCheck.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.customNameCheck.AutoSize = true;
            this.customNameCheck.Font = new Font(StringTable.StringAt170(), 10.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.customNameCheck.Location = new Point(14, 370);
            this.customNameCheck.Margin = new Padding(4);
            this.customNameCheck.Name = StringTable.StringAt380();
            this.customNameCheck.Size = new Size(136, 26);
            this.customNameCheck.TabIndex = 158;
            this.customNameCheck.Text = StringTable.StringAt381();
            this.customNameCheck.UseVisualStyleBackColor = true;
            //
            // customNameHintLabel
            //
            this.customNameHintLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.customNameHintLabel.AutoSize = true;
            this.customNameHintLabel.BackColor = Color.Transparent;
            this.customNameHintLabel.Cursor = Cursors.Hand;
            this.customNameHintLabel.Font = new Font(StringTable.StringAt170(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.customNameHintLabel.ForeColor = Color.Black;
            this.customNameHintLabel.Location = new Point(144, 343);
            this.customNameHintLabel.Margin = new Padding(4, 0, 4, 0);
            this.customNameHintLabel.Name = StringTable.StringAt382();
            this.customNameHintLabel.Size = new Size(586, 20);
            this.customNameHintLabel.TabIndex = 157;
            this.customNameHintLabel.Text = StringTable.StringAt383();
            //
            // dateFilterBox
            //
            this.dateFilterBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.dateFilterBox.BackColor = Color.White;
            this.dateFilterBox.Font = new Font(StringTable.StringAt170(), 10.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.dateFilterBox.Location = new Point(175, 311);
            this.dateFilterBox.Margin = new Padding(4);
            this.dateFilterBox.Name = StringTable.StringAt384();
            this.dateFilterBox.Size = new Size(691, 29);
            this.dateFilterBox.TabIndex = 156;
            this.dateFilterBox.Text = StringTable.StringAt385();
            //
            // dateFilterCheck
            //
            this.dateFilterCheck.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.dateFilterCheck.AutoSize = true;
            this.dateFilterCheck.Font = new Font(StringTable.StringAt170(), 10.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.dateFilterCheck.Location = new Point(14, 312);
            this.dateFilterCheck.Margin = new Padding(4);
            this.dateFilterCheck.Name = StringTable.StringAt386();
            this.dateFilterCheck.Size = new Size(120, 26);
            this.dateFilterCheck.TabIndex = 155;
            this.dateFilterCheck.Text = StringTable.StringAt387();
            this.dateFilterCheck.UseVisualStyleBackColor = true;
            //
            // passwordHintLabel
            //
            this.passwordHintLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.passwordHintLabel.AutoSize = true;
            this.passwordHintLabel.BackColor = Color.Transparent;
            this.passwordHintLabel.Cursor = Cursors.Hand;
            this.passwordHintLabel.Font = new Font(StringTable.StringAt170(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.passwordHintLabel.ForeColor = Color.Black;
            this.passwordHintLabel.Location = new Point(252, 282);
            this.passwordHintLabel.Margin = new Padding(4, 0, 4, 0);
            this.passwordHintLabel.Name = StringTable.StringAt388();
            this.passwordHintLabel.Size = new Size(248, 20);
            this.passwordHintLabel.TabIndex = 154;
            this.passwordHintLabel.Text = StringTable.StringAt389();
            //
            // clearPasswordButton
            //
            this.clearPasswordButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.clearPasswordButton.BackColor = Color.Transparent;
            this.clearPasswordButton.Font = new Font(StringTable.StringAt170(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.clearPasswordButton.ImageKey = StringTable.StringAt175();
            this.clearPasswordButton.ImageList = this.buttonImages;
            this.clearPasswordButton.Location = new Point(755, 210);
            this.clearPasswordButton.Margin = new Padding(4);
            this.clearPasswordButton.Name = StringTable.StringAt390();
            this.clearPasswordButton.Size = new Size(111, 39);
            this.clearPasswordButton.TabIndex = 153;
            this.clearPasswordButton.Text = StringTable.StringAt391();
            this.clearPasswordButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.clearPasswordButton.UseVisualStyleBackColor = false;
            this.clearPasswordButton.Click += this.OnClearPasswordClick;
            //
            // passwordTextBox
            //
            this.passwordTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.passwordTextBox.BackColor = Color.White;
            this.passwordTextBox.Font = new Font(StringTable.StringAt170(), 10.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.passwordTextBox.Location = new Point(211, 183);
            this.passwordTextBox.Margin = new Padding(4);
            this.passwordTextBox.Multiline = true;
            this.passwordTextBox.Name = StringTable.StringAt392();
            this.passwordTextBox.Size = new Size(538, 95);
            this.passwordTextBox.TabIndex = 152;
            this.passwordTextBox.Text = StringTable.StringAt393();
            //
            // passwordCheckBox
            //
            this.passwordCheckBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.passwordCheckBox.AutoSize = true;
            this.passwordCheckBox.Font = new Font(StringTable.StringAt170(), 10.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.passwordCheckBox.Location = new Point(14, 187);
            this.passwordCheckBox.Margin = new Padding(4);
            this.passwordCheckBox.Name = StringTable.StringAt394();
            this.passwordCheckBox.Size = new Size(172, 26);
            this.passwordCheckBox.TabIndex = 151;
            this.passwordCheckBox.Text = StringTable.StringAt395();
            this.passwordCheckBox.UseVisualStyleBackColor = true;
            //
            // websiteLabel
            //
            this.websiteLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.websiteLabel.AutoSize = true;
            this.websiteLabel.BackColor = Color.Transparent;
            this.websiteLabel.Cursor = Cursors.Hand;
            this.websiteLabel.Font = new Font(StringTable.StringAt170(), 10.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.websiteLabel.ForeColor = Color.FromArgb(0, 0, 192);
            this.websiteLabel.Location = new Point(24, 470);
            this.websiteLabel.Margin = new Padding(4, 0, 4, 0);
            this.websiteLabel.Name = StringTable.StringAt396();
            this.websiteLabel.Size = new Size(269, 22);
            this.websiteLabel.TabIndex = 145;
            this.websiteLabel.Text = StringTable.StringAt397();
            this.websiteLabel.Click += this.OnWebsiteLinkClicked;
            //
            // senderFilterCheck
            //
            this.senderFilterCheck.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.senderFilterCheck.AutoSize = true;
            this.senderFilterCheck.Font = new Font(StringTable.StringAt170(), 10.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.senderFilterCheck.Location = new Point(16, 61);
            this.senderFilterCheck.Margin = new Padding(4);
            this.senderFilterCheck.Name = StringTable.StringAt398();
            this.senderFilterCheck.Size = new Size(79, 26);
            this.senderFilterCheck.TabIndex = 3;
            this.senderFilterCheck.Text = StringTable.StringAt399();
            this.senderFilterCheck.UseVisualStyleBackColor = true;
            //
            // dateSeparatorLabel
            //
            this.dateSeparatorLabel.AutoSize = true;
            this.dateSeparatorLabel.BackColor = Color.Transparent;
            this.dateSeparatorLabel.Font = new Font(StringTable.StringAt170(), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.dateSeparatorLabel.ForeColor = Color.Black;
            this.dateSeparatorLabel.Location = new Point(515, 22);
            this.dateSeparatorLabel.Margin = new Padding(4, 0, 4, 0);
            this.dateSeparatorLabel.Name = StringTable.StringAt400();
            this.dateSeparatorLabel.Size = new Size(15, 18);
            this.dateSeparatorLabel.TabIndex = 2;
            this.dateSeparatorLabel.Text = StringTable.StringAt401();
            //
            // senderFilterBox
            //
            this.senderFilterBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.senderFilterBox.BackColor = Color.White;
            this.senderFilterBox.Font = new Font(StringTable.StringAt170(), 10.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.senderFilterBox.Location = new Point(166, 59);
            this.senderFilterBox.Margin = new Padding(4);
            this.senderFilterBox.Name = StringTable.StringAt402();
            this.senderFilterBox.Size = new Size(710, 29);
            this.senderFilterBox.TabIndex = 5;
            //
            // dateFilterCheck2
            //
            this.dateFilterCheck2.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.dateFilterCheck2.AutoSize = true;
            this.dateFilterCheck2.Font = new Font(StringTable.StringAt170(), 10.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.dateFilterCheck2.Location = new Point(16, 19);
            this.dateFilterCheck2.Margin = new Padding(4);
            this.dateFilterCheck2.Name = StringTable.StringAt403();
            this.dateFilterCheck2.Size = new Size(138, 26);
            this.dateFilterCheck2.TabIndex = 0;
            this.dateFilterCheck2.Text = StringTable.StringAt404();
            this.dateFilterCheck2.UseVisualStyleBackColor = true;
            //
            // ccFilterBox
            //
            this.ccFilterBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.ccFilterBox.BackColor = Color.White;
            this.ccFilterBox.Font = new Font(StringTable.StringAt170(), 10.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ccFilterBox.Location = new Point(166, 98);
            this.ccFilterBox.Margin = new Padding(4);
            this.ccFilterBox.Name = StringTable.StringAt405();
            this.ccFilterBox.Size = new Size(710, 29);
            this.ccFilterBox.TabIndex = 7;
            //
            // toDatePicker
            //
            this.toDatePicker.Font = new Font(StringTable.StringAt170(), 10.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.toDatePicker.Location = new Point(535, 18);
            this.toDatePicker.Margin = new Padding(4);
            this.toDatePicker.Name = StringTable.StringAt406();
            this.toDatePicker.Size = new Size(343, 29);
            this.toDatePicker.TabIndex = 136;
            //
            // fromFilterBox
            //
            this.fromFilterBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.fromFilterBox.BackColor = Color.White;
            this.fromFilterBox.Font = new Font(StringTable.StringAt170(), 10.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.fromFilterBox.Location = new Point(166, 140);
            this.fromFilterBox.Margin = new Padding(4);
            this.fromFilterBox.Name = StringTable.StringAt407();
            this.fromFilterBox.Size = new Size(710, 29);
            this.fromFilterBox.TabIndex = 9;
            //
            // fromDatePicker
            //
            this.fromDatePicker.Font = new Font(StringTable.StringAt170(), 10.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.fromDatePicker.Location = new Point(168, 18);
            this.fromDatePicker.Margin = new Padding(4);
            this.fromDatePicker.Name = StringTable.StringAt408();
            this.fromDatePicker.Size = new Size(343, 29);
            this.fromDatePicker.TabIndex = 1;
            //
            // fromFilterCheck
            //
            this.fromFilterCheck.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.fromFilterCheck.AutoSize = true;
            this.fromFilterCheck.Font = new Font(StringTable.StringAt170(), 10.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.fromFilterCheck.Location = new Point(16, 141);
            this.fromFilterCheck.Margin = new Padding(4);
            this.fromFilterCheck.Name = StringTable.StringAt409();
            this.fromFilterCheck.Size = new Size(99, 26);
            this.fromFilterCheck.TabIndex = 8;
            this.fromFilterCheck.Text = StringTable.StringAt410();
            this.fromFilterCheck.UseVisualStyleBackColor = true;
            //
            // ccFilterCheck
            //
            this.ccFilterCheck.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.ccFilterCheck.AutoSize = true;
            this.ccFilterCheck.Font = new Font(StringTable.StringAt170(), 10.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ccFilterCheck.Location = new Point(16, 100);
            this.ccFilterCheck.Margin = new Padding(4);
            this.ccFilterCheck.Name = StringTable.StringAt411();
            this.ccFilterCheck.Size = new Size(52, 26);
            this.ccFilterCheck.TabIndex = 6;
            this.ccFilterCheck.Text = StringTable.StringAt412();
            this.ccFilterCheck.UseVisualStyleBackColor = true;
            //
            // helpLinkLabel
            //
            this.helpLinkLabel.AutoSize = true;
            this.helpLinkLabel.Font = new Font(StringTable.StringAt170(), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.helpLinkLabel.Location = new Point(248, 57);
            this.helpLinkLabel.Margin = new Padding(4, 0, 4, 0);
            this.helpLinkLabel.Name = StringTable.StringAt191();
            this.helpLinkLabel.Size = new Size(418, 18);
            this.helpLinkLabel.TabIndex = 202;
            this.helpLinkLabel.TabStop = true;
            this.helpLinkLabel.Text = StringTable.StringAt192();
            this.helpLinkLabel.Visible = false;
            this.helpLinkLabel.LinkClicked += this.OnHelpLinkClicked;
            //
            // encodingLabel
            //
            this.encodingLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.encodingLabel.AutoSize = true;
            this.encodingLabel.BackColor = Color.Transparent;
            this.encodingLabel.Font = new Font(StringTable.StringAt170(), 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.encodingLabel.ForeColor = Color.Black;
            this.encodingLabel.Location = new Point(8, 81);
            this.encodingLabel.Margin = new Padding(4, 0, 4, 0);
            this.encodingLabel.Name = StringTable.StringAt193();
            this.encodingLabel.Size = new Size(228, 23);
            this.encodingLabel.TabIndex = 200;
            this.encodingLabel.Text = StringTable.StringAt194();
            this.encodingLabel.Visible = false;
            //
            // encodingComboBox
            //
            this.encodingComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.encodingComboBox.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.encodingComboBox.FormattingEnabled = true;
            this.encodingComboBox.Items.AddRange(new object[]
            {
                StringTable.StringAt195(),
                StringTable.StringAt196(),
                StringTable.StringAt197(),
                StringTable.StringAt198(),
                StringTable.StringAt199()
            });
            this.encodingComboBox.Location = new Point(251, 80);
            this.encodingComboBox.Margin = new Padding(4);
            this.encodingComboBox.Name = StringTable.StringAt200();
            this.encodingComboBox.Size = new Size(302, 26);
            this.encodingComboBox.TabIndex = 199;
            this.encodingComboBox.Visible = false;
            this.encodingComboBox.SelectedIndexChanged += this.OnEncodingIndexChanged;
            //
            // progressDetailLabel
            //
            this.progressDetailLabel.AutoSize = true;
            this.progressDetailLabel.BackColor = Color.Transparent;
            this.progressDetailLabel.Font = new Font(StringTable.StringAt170(), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.progressDetailLabel.ForeColor = Color.Black;
            this.progressDetailLabel.Location = new Point(44, 435);
            this.progressDetailLabel.Margin = new Padding(4, 0, 4, 0);
            this.progressDetailLabel.Name = StringTable.StringAt201();
            this.progressDetailLabel.Size = new Size(423, 18);
            this.progressDetailLabel.TabIndex = 198;
            this.progressDetailLabel.Text = StringTable.StringAt202();
            this.progressDetailLabel.Visible = false;
            //
            // impersonationNoteLabel
            //
            this.impersonationNoteLabel.Font = new Font(StringTable.StringAt203(), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.impersonationNoteLabel.ForeColor = Color.Black;
            this.impersonationNoteLabel.Location = new Point(246, 144);
            this.impersonationNoteLabel.Margin = new Padding(4, 0, 4, 0);
            this.impersonationNoteLabel.Name = StringTable.StringAt204();
            this.impersonationNoteLabel.Size = new Size(561, 22);
            this.impersonationNoteLabel.TabIndex = 197;
            this.impersonationNoteLabel.Text = StringTable.StringAt205();
            this.impersonationNoteLabel.Visible = false;
            //
            // ImpersonateUsersCheckBox
            //
            this.ImpersonateUsersCheckBox.AutoSize = true;
            this.ImpersonateUsersCheckBox.Enabled = false;
            this.ImpersonateUsersCheckBox.Font = new Font(StringTable.StringAt170(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.ImpersonateUsersCheckBox.ForeColor = Color.Blue;
            this.ImpersonateUsersCheckBox.Location = new Point(251, 122);
            this.ImpersonateUsersCheckBox.Margin = new Padding(3, 2, 3, 2);
            this.ImpersonateUsersCheckBox.Name = StringTable.StringAt206();
            this.ImpersonateUsersCheckBox.Size = new Size(142, 24);
            this.ImpersonateUsersCheckBox.TabIndex = 196;
            this.ImpersonateUsersCheckBox.Text = StringTable.StringAt207();
            this.ImpersonateUsersCheckBox.UseVisualStyleBackColor = true;
            this.ImpersonateUsersCheckBox.Visible = false;
            this.ImpersonateUsersCheckBox.CheckedChanged += this.OnImpersonateUsersChanged;
            //
            // fileNamingComboBox
            //
            this.fileNamingComboBox.DisplayMember = StringTable.StringAt208();
            this.fileNamingComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.fileNamingComboBox.Enabled = false;
            this.fileNamingComboBox.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.fileNamingComboBox.FormattingEnabled = true;
            this.fileNamingComboBox.Items.AddRange(new object[]
            {
                StringTable.StringAt209(),
                StringTable.StringAt210(),
                StringTable.StringAt211(),
                StringTable.StringAt212(),
                StringTable.StringAt213(),
                StringTable.StringAt214(),
                StringTable.StringAt215(),
                StringTable.StringAt216(),
                StringTable.StringAt217()
            });
            this.fileNamingComboBox.Location = new Point(462, 94);
            this.fileNamingComboBox.Name = StringTable.StringAt218();
            this.fileNamingComboBox.Size = new Size(215, 26);
            this.fileNamingComboBox.TabIndex = 195;
            this.fileNamingComboBox.SelectedIndexChanged += this.OnFileNamingChanged;
            //
            // sanitizeNamesCheck
            //
            this.sanitizeNamesCheck.AutoSize = true;
            this.sanitizeNamesCheck.Checked = true;
            this.sanitizeNamesCheck.CheckState = CheckState.Checked;
            this.sanitizeNamesCheck.Font = new Font(StringTable.StringAt170(), 9.75f);
            this.sanitizeNamesCheck.Location = new Point(251, 96);
            this.sanitizeNamesCheck.Name = StringTable.StringAt219();
            this.sanitizeNamesCheck.Size = new Size(185, 24);
            this.sanitizeNamesCheck.TabIndex = 194;
            this.sanitizeNamesCheck.Text = StringTable.StringAt220();
            this.sanitizeNamesCheck.UseVisualStyleBackColor = true;
            this.sanitizeNamesCheck.CheckedChanged += this.OnSanitizeNamesChanged;
            //
            // detailsCheckBox
            //
            this.detailsCheckBox.AutoSize = true;
            this.detailsCheckBox.Location = new Point(672, 10);
            this.detailsCheckBox.Name = StringTable.StringAt221();
            this.detailsCheckBox.Size = new Size(192, 24);
            this.detailsCheckBox.TabIndex = 187;
            this.detailsCheckBox.Text = StringTable.StringAt222();
            this.detailsCheckBox.UseVisualStyleBackColor = true;
            this.detailsCheckBox.Visible = false;
            //
            // MergeIntoSingleFolderCheckBox
            //
            this.MergeIntoSingleFolderCheckBox.AutoSize = true;
            this.MergeIntoSingleFolderCheckBox.Font = new Font(StringTable.StringAt170(), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.MergeIntoSingleFolderCheckBox.ForeColor = Color.DarkGreen;
            this.MergeIntoSingleFolderCheckBox.Location = new Point(251, 257);
            this.MergeIntoSingleFolderCheckBox.Name = StringTable.StringAt223();
            this.MergeIntoSingleFolderCheckBox.Size = new Size(200, 22);
            this.MergeIntoSingleFolderCheckBox.TabIndex = 147;
            this.MergeIntoSingleFolderCheckBox.Text = StringTable.StringAt224();
            this.MergeIntoSingleFolderCheckBox.UseVisualStyleBackColor = true;
            this.MergeIntoSingleFolderCheckBox.Visible = false;
            //
            // secondaryValueBox
            //
            this.secondaryValueBox.BackColor = Color.White;
            this.secondaryValueBox.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.secondaryValueBox.Location = new Point(753, 280);
            this.secondaryValueBox.Margin = new Padding(4);
            this.secondaryValueBox.Name = StringTable.StringAt225();
            this.secondaryValueBox.Size = new Size(86, 27);
            this.secondaryValueBox.TabIndex = 144;
            this.secondaryValueBox.Text = StringTable.StringAt226();
            this.secondaryValueBox.Visible = false;
            //
            // secondaryValueLabel
            //
            this.secondaryValueLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.secondaryValueLabel.AutoSize = true;
            this.secondaryValueLabel.BackColor = Color.Transparent;
            this.secondaryValueLabel.Font = new Font(StringTable.StringAt170(), 11.25f);
            this.secondaryValueLabel.ForeColor = Color.Black;
            this.secondaryValueLabel.Location = new Point(590, 284);
            this.secondaryValueLabel.Margin = new Padding(4, 0, 4, 0);
            this.secondaryValueLabel.Name = StringTable.StringAt227();
            this.secondaryValueLabel.Size = new Size(152, 23);
            this.secondaryValueLabel.TabIndex = 146;
            this.secondaryValueLabel.Text = StringTable.StringAt228();
            this.secondaryValueLabel.Visible = false;
            //
            // primaryValueBox
            //
            this.primaryValueBox.BackColor = Color.White;
            this.primaryValueBox.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.primaryValueBox.Location = new Point(251, 280);
            this.primaryValueBox.Margin = new Padding(4);
            this.primaryValueBox.Name = StringTable.StringAt229();
            this.primaryValueBox.Size = new Size(315, 27);
            this.primaryValueBox.TabIndex = 143;
            this.primaryValueBox.Visible = false;
            //
            // primaryValueLabel
            //
            this.primaryValueLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.primaryValueLabel.AutoSize = true;
            this.primaryValueLabel.BackColor = Color.Transparent;
            this.primaryValueLabel.Font = new Font(StringTable.StringAt170(), 11.25f);
            this.primaryValueLabel.ForeColor = Color.Black;
            this.primaryValueLabel.Location = new Point(79, 284);
            this.primaryValueLabel.Margin = new Padding(4, 0, 4, 0);
            this.primaryValueLabel.Name = StringTable.StringAt230();
            this.primaryValueLabel.Size = new Size(124, 23);
            this.primaryValueLabel.TabIndex = 145;
            this.primaryValueLabel.Text = StringTable.StringAt231();
            this.primaryValueLabel.Visible = false;
            //
            // AppendSuffixCheckBox
            //
            this.AppendSuffixCheckBox.AutoSize = true;
            this.AppendSuffixCheckBox.Location = new Point(557, 39);
            this.AppendSuffixCheckBox.Margin = new Padding(3, 2, 3, 2);
            this.AppendSuffixCheckBox.Name = StringTable.StringAt232();
            this.AppendSuffixCheckBox.Size = new Size(109, 24);
            this.AppendSuffixCheckBox.TabIndex = 127;
            this.AppendSuffixCheckBox.Text = StringTable.StringAt233();
            this.AppendSuffixCheckBox.UseVisualStyleBackColor = true;
            this.AppendSuffixCheckBox.Visible = false;
            this.AppendSuffixCheckBox.CheckedChanged += this.OnAppendSuffixChanged;
            //
            // extraOptionCheck
            //
            this.extraOptionCheck.AutoSize = true;
            this.extraOptionCheck.Enabled = false;
            this.extraOptionCheck.Location = new Point(251, 68);
            this.extraOptionCheck.Margin = new Padding(3, 2, 3, 2);
            this.extraOptionCheck.Name = StringTable.StringAt234();
            this.extraOptionCheck.Size = new Size(315, 24);
            this.extraOptionCheck.TabIndex = 126;
            this.extraOptionCheck.Text = StringTable.StringAt235();
            this.extraOptionCheck.UseVisualStyleBackColor = true;
            this.extraOptionCheck.Visible = false;
            //
            // suffixComboBox
            //
            this.suffixComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.suffixComboBox.Enabled = false;
            this.suffixComboBox.FormattingEnabled = true;
            this.suffixComboBox.Items.AddRange(new object[]
            {
                StringTable.StringAt236(),
                StringTable.StringAt237(),
                StringTable.StringAt238()
            });
            this.suffixComboBox.Location = new Point(675, 36);
            this.suffixComboBox.Margin = new Padding(3, 2, 3, 2);
            this.suffixComboBox.Name = StringTable.StringAt239();
            this.suffixComboBox.Size = new Size(80, 26);
            this.suffixComboBox.TabIndex = 125;
            this.suffixComboBox.Visible = false;
            this.suffixComboBox.SelectedIndexChanged += this.OnSuffixTypeChanged;
            //
            // CreatePstPerFileCheckBox
            //
            this.CreatePstPerFileCheckBox.AutoSize = true;
            this.CreatePstPerFileCheckBox.Location = new Point(251, 39);
            this.CreatePstPerFileCheckBox.Margin = new Padding(3, 2, 3, 2);
            this.CreatePstPerFileCheckBox.Name = StringTable.StringAt240();
            this.CreatePstPerFileCheckBox.Size = new Size(224, 24);
            this.CreatePstPerFileCheckBox.TabIndex = 124;
            this.CreatePstPerFileCheckBox.Text = StringTable.StringAt241();
            this.CreatePstPerFileCheckBox.UseVisualStyleBackColor = true;
            this.CreatePstPerFileCheckBox.CheckedChanged += this.OnCreatePstPerFileChanged;
            //
            // sourceFolderOption
            //
            this.sourceFolderOption.AutoSize = true;
            this.sourceFolderOption.Cursor = Cursors.Hand;
            this.sourceFolderOption.Font = new Font(StringTable.StringAt170(), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.sourceFolderOption.ForeColor = Color.DarkGreen;
            this.sourceFolderOption.Location = new Point(251, 216);
            this.sourceFolderOption.Margin = new Padding(3, 2, 3, 2);
            this.sourceFolderOption.Name = StringTable.StringAt242();
            this.sourceFolderOption.Size = new Size(401, 22);
            this.sourceFolderOption.TabIndex = 123;
            this.sourceFolderOption.Text = StringTable.StringAt243();
            this.sourceFolderOption.UseVisualStyleBackColor = true;
            this.sourceFolderOption.Visible = false;
            this.sourceFolderOption.CheckedChanged += this.OnSourceOptionChanged;
            //
            // folderComboBox
            //
            this.folderComboBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.folderComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.folderComboBox.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.folderComboBox.FormattingEnabled = true;
            this.folderComboBox.Items.AddRange(new object[]
            {
                StringTable.StringAt244(),
                StringTable.StringAt245(),
                StringTable.StringAt246(),
                StringTable.StringAt247(),
                StringTable.StringAt248(),
                StringTable.StringAt249(),
                StringTable.StringAt250(),
                StringTable.StringAt251(),
                StringTable.StringAt252(),
                StringTable.StringAt253()
            });
            this.folderComboBox.Location = new Point(251, 276);
            this.folderComboBox.Margin = new Padding(4);
            this.folderComboBox.Name = StringTable.StringAt254();
            this.folderComboBox.Size = new Size(587, 26);
            this.folderComboBox.TabIndex = 122;
            this.folderComboBox.SelectedIndexChanged += this.StoreSelectedIndex;
            //
            // folderLabel
            //
            this.folderLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.folderLabel.AutoSize = true;
            this.folderLabel.BackColor = Color.Transparent;
            this.folderLabel.Font = new Font(StringTable.StringAt170(), 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.folderLabel.ForeColor = Color.Black;
            this.folderLabel.Location = new Point(24, 279);
            this.folderLabel.Margin = new Padding(4, 0, 4, 0);
            this.folderLabel.Name = StringTable.StringAt255();
            this.folderLabel.Size = new Size(211, 23);
            this.folderLabel.TabIndex = 121;
            this.folderLabel.Text = StringTable.StringAt256();
            //
            // userNameLabel
            //
            this.userNameLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.userNameLabel.AutoSize = true;
            this.userNameLabel.BackColor = Color.Transparent;
            this.userNameLabel.Font = new Font(StringTable.StringAt170(), 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.userNameLabel.ForeColor = Color.Black;
            this.userNameLabel.Location = new Point(21, 167);
            this.userNameLabel.Margin = new Padding(4, 0, 4, 0);
            this.userNameLabel.Name = StringTable.StringAt257();
            this.userNameLabel.Size = new Size(208, 23);
            this.userNameLabel.TabIndex = 120;
            this.userNameLabel.Text = StringTable.StringAt258();
            this.userNameLabel.Visible = false;
            //
            // userNameBox
            //
            this.userNameBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.userNameBox.BackColor = Color.White;
            this.userNameBox.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.userNameBox.Location = new Point(251, 169);
            this.userNameBox.Margin = new Padding(4);
            this.userNameBox.Name = StringTable.StringAt259();
            this.userNameBox.Size = new Size(587, 27);
            this.userNameBox.TabIndex = 117;
            this.userNameBox.Visible = false;
            //
            // statusLabel
            //
            this.statusLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.statusLabel.AutoSize = true;
            this.statusLabel.BackColor = Color.Transparent;
            this.statusLabel.Font = new Font(StringTable.StringAt170(), 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.statusLabel.ForeColor = Color.Black;
            this.statusLabel.Location = new Point(113, 224);
            this.statusLabel.Margin = new Padding(4, 0, 4, 0);
            this.statusLabel.Name = StringTable.StringAt260();
            this.statusLabel.Size = new Size(116, 23);
            this.statusLabel.TabIndex = 118;
            this.statusLabel.Text = StringTable.StringAt261();
            this.statusLabel.Visible = false;
            //
            // passwordBox
            //
            this.passwordBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.passwordBox.BackColor = Color.White;
            this.passwordBox.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.passwordBox.Location = new Point(251, 223);
            this.passwordBox.Margin = new Padding(4);
            this.passwordBox.Name = StringTable.StringAt262();
            this.passwordBox.Size = new Size(587, 27);
            this.passwordBox.TabIndex = 119;
            this.passwordBox.UseSystemPasswordChar = true;
            this.passwordBox.Visible = false;
            //
            // browseButton
            //
            this.browseButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.browseButton.BackColor = Color.Transparent;
            this.browseButton.FlatAppearance.BorderColor = Color.Black;
            this.browseButton.FlatAppearance.BorderSize = 0;
            this.browseButton.FlatStyle = FlatStyle.Flat;
            this.browseButton.Font = new Font(StringTable.StringAt182(), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.browseButton.ForeColor = Color.White;
            this.browseButton.Image = (Image)componentResourceManager.GetObject(StringTable.StringAt263());
            this.browseButton.Location = new Point(850, 178);
            this.browseButton.Margin = new Padding(4);
            this.browseButton.Name = StringTable.StringAt264();
            this.browseButton.Size = new Size(37, 36);
            this.browseButton.TabIndex = 116;
            this.browseButton.UseVisualStyleBackColor = false;
            this.browseButton.Click += this.SelectOutputLocation;
            //
            // outputPathLabel
            //
            this.outputPathLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.outputPathLabel.AutoSize = true;
            this.outputPathLabel.BackColor = Color.Transparent;
            this.outputPathLabel.Font = new Font(StringTable.StringAt170(), 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.outputPathLabel.ForeColor = Color.Black;
            this.outputPathLabel.Location = new Point(48, 185);
            this.outputPathLabel.Margin = new Padding(4, 0, 4, 0);
            this.outputPathLabel.Name = StringTable.StringAt265();
            this.outputPathLabel.Size = new Size(183, 23);
            this.outputPathLabel.TabIndex = 115;
            this.outputPathLabel.Text = StringTable.StringAt266();
            //
            // formatLabel
            //
            this.formatLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.formatLabel.AutoSize = true;
            this.formatLabel.BackColor = Color.Transparent;
            this.formatLabel.Font = new Font(StringTable.StringAt170(), 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.formatLabel.ForeColor = Color.Black;
            this.formatLabel.Location = new Point(4, 9);
            this.formatLabel.Margin = new Padding(4, 0, 4, 0);
            this.formatLabel.Name = StringTable.StringAt267();
            this.formatLabel.Size = new Size(234, 23);
            this.formatLabel.TabIndex = 114;
            this.formatLabel.Text = StringTable.StringAt268();
            //
            // formatComboBox
            //
            this.formatComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.formatComboBox.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.formatComboBox.FormattingEnabled = true;
            this.formatComboBox.Items.AddRange(new object[]
            {
                StringTable.StringAt269(),
                StringTable.StringAt270(),
                StringTable.StringAt271(),
                StringTable.StringAt272(),
                StringTable.StringAt273(),
                StringTable.StringAt274(),
                StringTable.StringAt275(),
                StringTable.StringAt276(),
                StringTable.StringAt277(),
                StringTable.StringAt278(),
                StringTable.StringAt279(),
                StringTable.StringAt280(),
                StringTable.StringAt281(),
                StringTable.StringAt282(),
                StringTable.StringAt283(),
                StringTable.StringAt284(),
                StringTable.StringAt285(),
                StringTable.StringAt286(),
                StringTable.StringAt287(),
                StringTable.StringAt288(),
                StringTable.StringAt289(),
                StringTable.StringAt290(),
                StringTable.StringAt291(),
                StringTable.StringAt292(),
                StringTable.StringAt293(),
                StringTable.StringAt294(),
                StringTable.StringAt295(),
                StringTable.StringAt296(),
                StringTable.StringAt297(),
                StringTable.StringAt298(),
                StringTable.StringAt299(),
                StringTable.StringAt300(),
                StringTable.StringAt301(),
                StringTable.StringAt302(),
                StringTable.StringAt303()
            });
            this.formatComboBox.Location = new Point(251, 8);
            this.formatComboBox.Margin = new Padding(4);
            this.formatComboBox.Name = StringTable.StringAt304();
            this.formatComboBox.Size = new Size(414, 26);
            this.formatComboBox.TabIndex = 113;
            this.formatComboBox.SelectedIndexChanged += this.RefreshOptionLayout;
            //
            // outputPathBox
            //
            this.outputPathBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.outputPathBox.BackColor = Color.White;
            this.outputPathBox.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.outputPathBox.Location = new Point(251, 183);
            this.outputPathBox.Margin = new Padding(4);
            this.outputPathBox.Name = StringTable.StringAt305();
            this.outputPathBox.ReadOnly = true;
            this.outputPathBox.Size = new Size(587, 27);
            this.outputPathBox.TabIndex = 110;
            //
            // progressLabel
            //
            this.progressLabel.AutoSize = true;
            this.progressLabel.BackColor = Color.Transparent;
            this.progressLabel.Font = new Font(StringTable.StringAt170(), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.progressLabel.ForeColor = Color.Black;
            this.progressLabel.Location = new Point(44, 400);
            this.progressLabel.Margin = new Padding(4, 0, 4, 0);
            this.progressLabel.Name = StringTable.StringAt306();
            this.progressLabel.Size = new Size(262, 18);
            this.progressLabel.TabIndex = 112;
            this.progressLabel.Text = StringTable.StringAt307();
            this.progressLabel.Visible = false;
            //
            // progressBar
            //
            this.progressBar.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.progressBar.BackColor = Color.Red;
            this.progressBar.ForeColor = Color.Red;
            this.progressBar.Location = new Point(45, 421);
            this.progressBar.Margin = new Padding(4);
            this.progressBar.Name = StringTable.StringAt308();
            this.progressBar.Size = new Size(798, 10);
            this.progressBar.Step = 1;
            this.progressBar.Style = ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 111;
            this.progressBar.Visible = false;
            //
            // orLabel
            //
            this.orLabel.AutoSize = true;
            this.orLabel.Location = new Point(249, 164);
            this.orLabel.Name = StringTable.StringAt309();
            this.orLabel.Size = new Size(26, 20);
            this.orLabel.TabIndex = 90;
            this.orLabel.Text = StringTable.StringAt310();
            //
            // browseFilesButton
            //
            this.browseFilesButton.Font = new Font(StringTable.StringAt170(), 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.browseFilesButton.Image = (Image)componentResourceManager.GetObject(StringTable.StringAt311());
            this.browseFilesButton.Location = new Point(286, 159);
            this.browseFilesButton.Margin = new Padding(3, 2, 3, 2);
            this.browseFilesButton.Name = StringTable.StringAt312();
            this.browseFilesButton.Size = new Size(176, 34);
            this.browseFilesButton.TabIndex = 28;
            this.browseFilesButton.Text = StringTable.StringAt313();
            this.browseFilesButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.browseFilesButton.UseVisualStyleBackColor = true;
            this.browseFilesButton.Click += this.OnBrowseFilesClick;
            //
            // browseFolderButton
            //
            this.browseFolderButton.Font = new Font(StringTable.StringAt170(), 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.browseFolderButton.Image = (Image)componentResourceManager.GetObject(StringTable.StringAt314());
            this.browseFolderButton.Location = new Point(34, 159);
            this.browseFolderButton.Margin = new Padding(3, 2, 3, 2);
            this.browseFolderButton.Name = StringTable.StringAt315();
            this.browseFolderButton.Size = new Size(205, 34);
            this.browseFolderButton.TabIndex = 27;
            this.browseFolderButton.Text = StringTable.StringAt316();
            this.browseFolderButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.browseFolderButton.UseVisualStyleBackColor = true;
            this.browseFolderButton.Click += this.BrowseSourceFolder;
            //
            // sourcePathBox
            //
            this.sourcePathBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.sourcePathBox.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.sourcePathBox.Location = new Point(35, 203);
            this.sourcePathBox.Margin = new Padding(4);
            this.sourcePathBox.Multiline = true;
            this.sourcePathBox.Name = StringTable.StringAt317();
            this.sourcePathBox.ReadOnly = true;
            this.sourcePathBox.Size = new Size(830, 32);
            this.sourcePathBox.TabIndex = 25;
            //
            // sourceHintLabel
            //
            this.sourceHintLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.sourceHintLabel.AutoSize = true;
            this.sourceHintLabel.Font = new Font(StringTable.StringAt170(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.sourceHintLabel.Location = new Point(34, 123);
            this.sourceHintLabel.Margin = new Padding(4, 0, 4, 0);
            this.sourceHintLabel.Name = StringTable.StringAt318();
            this.sourceHintLabel.Size = new Size(451, 20);
            this.sourceHintLabel.TabIndex = 20;
            this.sourceHintLabel.Text = StringTable.StringAt319();
            this.sourceHintLabel.Click += this.OnSourceHintLabelClick;
            //
            // sourceTreeView
            //
            this.sourceTreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.sourceTreeView.CheckBoxes = true;
            this.sourceTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sourceTreeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
            this.sourceTreeView.Font = new Font(StringTable.StringAt170(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.sourceTreeView.FullRowSelect = true;
            this.sourceTreeView.ImageIndex = 0;
            this.sourceTreeView.ImageList = this.treeImages;
            this.sourceTreeView.ImeMode = ImeMode.On;
            this.sourceTreeView.Indent = 15;
            this.sourceTreeView.Location = new Point(0, 0);
            this.sourceTreeView.Margin = new Padding(4);
            this.sourceTreeView.Name = StringTable.StringAt320();
            this.sourceTreeView.SelectedImageIndex = 0;
            this.sourceTreeView.Size = new Size(894, 498);
            this.sourceTreeView.TabIndex = 24;
            this.sourceTreeView.AfterCheck += new TreeViewEventHandler(this.ExpandAndCascadeCheck);
            this.sourceTreeView.DrawNode += new DrawTreeNodeEventHandler(this.DrawTreeNodeHideCheckBox);
            this.sourceTreeView.AfterSelect += new TreeViewEventHandler(this.OnTreeAfterSelect);
            //
            // treeImages
            //
            this.treeImages.ImageStream = (ImageListStreamer)componentResourceManager.GetObject(StringTable.StringAt321());
            this.treeImages.TransparentColor = Color.Transparent;
            this.treeImages.Images.SetKeyName(0, StringTable.StringAt322());
            this.treeImages.Images.SetKeyName(1, StringTable.StringAt323());
            this.treeImages.Images.SetKeyName(2, StringTable.StringAt324());
            this.treeImages.Images.SetKeyName(3, StringTable.StringAt325());
            this.treeImages.Images.SetKeyName(4, StringTable.StringAt326());
            this.treeImages.Images.SetKeyName(5, StringTable.StringAt327());
            this.treeImages.Images.SetKeyName(6, StringTable.StringAt328());
            this.treeImages.Images.SetKeyName(7, StringTable.StringAt329());
            this.treeImages.Images.SetKeyName(8, StringTable.StringAt330());
            this.treeImages.Images.SetKeyName(9, StringTable.StringAt331());
            this.treeImages.Images.SetKeyName(10, StringTable.StringAt332());
            this.treeImages.Images.SetKeyName(11, StringTable.StringAt333());
            this.treeImages.Images.SetKeyName(12, StringTable.StringAt334());
            this.treeImages.Images.SetKeyName(13, StringTable.StringAt335());
            this.treeImages.Images.SetKeyName(14, StringTable.StringAt336());
            this.treeImages.Images.SetKeyName(15, StringTable.StringAt337());
            this.treeImages.Images.SetKeyName(16, StringTable.StringAt338());
            this.treeImages.Images.SetKeyName(17, StringTable.StringAt339());
            this.treeImages.Images.SetKeyName(18, StringTable.StringAt340());
            this.treeImages.Images.SetKeyName(19, StringTable.StringAt341());
            this.treeImages.Images.SetKeyName(20, StringTable.StringAt342());
            this.treeImages.Images.SetKeyName(21, StringTable.StringAt343());
            this.treeImages.Images.SetKeyName(22, StringTable.StringAt344());
            //
            // infoTextBox
            //
            this.infoTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.infoTextBox.BackColor = SystemColors.Info;
            this.infoTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.infoTextBox.Font = new Font(StringTable.StringAt170(), 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.infoTextBox.Location = new Point(21, 16);
            this.infoTextBox.Margin = new Padding(4);
            this.infoTextBox.Name = StringTable.StringAt345();
            this.infoTextBox.ReadOnly = true;
            this.infoTextBox.Size = new Size(862, 319);
            this.infoTextBox.TabIndex = 21;
            this.infoTextBox.Text = StringTable.StringAt71();
            this.infoTextBox.TextChanged += this.OnInfoTextChanged;
            //
            // helpButton
            //
            this.helpButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.helpButton.BackColor = Color.Transparent;
            this.helpButton.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.helpButton.ImageKey = StringTable.StringAt172();
            this.helpButton.ImageList = this.buttonImages;
            this.helpButton.Location = new Point(19, 521);
            this.helpButton.Margin = new Padding(4);
            this.helpButton.Name = StringTable.StringAt346();
            this.helpButton.Size = new Size(56, 39);
            this.helpButton.TabIndex = 4;
            this.helpButton.Text = StringTable.StringAt347();
            this.helpButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.helpButton.UseVisualStyleBackColor = false;
            this.helpButton.Click += this.OnHelpClicked;
            //
            // legendPanel
            //
            this.legendPanel.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right);
            this.legendPanel.BackColor = SystemColors.Info;
            this.legendPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.legendPanel.Controls.Add(this.legendLabel3);
            this.legendPanel.Controls.Add(this.legendColor3);
            this.legendPanel.Controls.Add(this.legendDivider);
            this.legendPanel.Controls.Add(this.legendLabel2);
            this.legendPanel.Controls.Add(this.legendColor2);
            this.legendPanel.Controls.Add(this.legendLabel1);
            this.legendPanel.Controls.Add(this.legendColor1);
            this.legendPanel.Controls.Add(this.legendTitleLabel);
            this.legendPanel.Location = new Point(875, 71);
            this.legendPanel.Margin = new Padding(4);
            this.legendPanel.Name = StringTable.StringAt348();
            this.legendPanel.Size = new Size(13, 410);
            this.legendPanel.TabIndex = 16;
            this.legendPanel.Visible = false;
            this.legendPanel.Paint += this.OnLegendPanelPaint;
            //
            // legendLabel3
            //
            this.legendLabel3.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.legendLabel3.AutoSize = true;
            this.legendLabel3.Location = new Point(33, 381);
            this.legendLabel3.Margin = new Padding(4, 0, 4, 0);
            this.legendLabel3.Name = StringTable.StringAt349();
            this.legendLabel3.Size = new Size(90, 20);
            this.legendLabel3.TabIndex = 22;
            this.legendLabel3.Text = StringTable.StringAt350();
            this.legendLabel3.Click += this.OnLegendLabel3Click;
            //
            // legendColor3
            //
            this.legendColor3.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.legendColor3.BackColor = Color.Blue;
            this.legendColor3.Location = new Point(11, 380);
            this.legendColor3.Margin = new Padding(4);
            this.legendColor3.Name = StringTable.StringAt351();
            this.legendColor3.Size = new Size(20, 18);
            this.legendColor3.TabIndex = 21;
            this.legendColor3.Paint += this.OnLegendColor3Paint;
            //
            // legendDivider
            //
            this.legendDivider.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.legendDivider.BackColor = SystemColors.Control;
            this.legendDivider.Location = new Point(11, 311);
            this.legendDivider.Margin = new Padding(4);
            this.legendDivider.Name = StringTable.StringAt352();
            this.legendDivider.Size = new Size(5, 2);
            this.legendDivider.TabIndex = 18;
            this.legendDivider.Paint += this.OnLegendDividerPaint;
            //
            // legendLabel2
            //
            this.legendLabel2.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.legendLabel2.AutoSize = true;
            this.legendLabel2.Location = new Point(33, 353);
            this.legendLabel2.Margin = new Padding(4, 0, 4, 0);
            this.legendLabel2.Name = StringTable.StringAt353();
            this.legendLabel2.Size = new Size(138, 20);
            this.legendLabel2.TabIndex = 20;
            this.legendLabel2.Text = StringTable.StringAt354();
            this.legendLabel2.Click += this.OnLegendLabel2Click;
            //
            // legendColor2
            //
            this.legendColor2.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.legendColor2.BackColor = Color.Red;
            this.legendColor2.Location = new Point(11, 352);
            this.legendColor2.Margin = new Padding(4);
            this.legendColor2.Name = StringTable.StringAt355();
            this.legendColor2.Size = new Size(20, 18);
            this.legendColor2.TabIndex = 19;
            this.legendColor2.Paint += this.OnLegendColor2Paint;
            //
            // legendLabel1
            //
            this.legendLabel1.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.legendLabel1.AutoSize = true;
            this.legendLabel1.Location = new Point(32, 323);
            this.legendLabel1.Margin = new Padding(4, 0, 4, 0);
            this.legendLabel1.Name = StringTable.StringAt356();
            this.legendLabel1.Size = new Size(177, 20);
            this.legendLabel1.TabIndex = 18;
            this.legendLabel1.Text = StringTable.StringAt357();
            this.legendLabel1.Click += this.OnLegendLabel1Click;
            //
            // legendColor1
            //
            this.legendColor1.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.legendColor1.BackColor = Color.Gray;
            this.legendColor1.Location = new Point(11, 323);
            this.legendColor1.Margin = new Padding(4);
            this.legendColor1.Name = StringTable.StringAt358();
            this.legendColor1.Size = new Size(20, 18);
            this.legendColor1.TabIndex = 17;
            this.legendColor1.Paint += this.OnLegendColor1Paint;
            //
            // legendTitleLabel
            //
            this.legendTitleLabel.AutoSize = true;
            this.legendTitleLabel.Font = new Font(StringTable.StringAt184(), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.legendTitleLabel.Location = new Point(5, 7);
            this.legendTitleLabel.Margin = new Padding(4, 0, 4, 0);
            this.legendTitleLabel.Name = StringTable.StringAt359();
            this.legendTitleLabel.Size = new Size(123, 17);
            this.legendTitleLabel.TabIndex = 0;
            this.legendTitleLabel.Text = StringTable.StringAt360();
            this.legendTitleLabel.Click += this.OnLegendTitleLabelClick;
            //
            // placeholderLabel
            //
            this.placeholderLabel.AutoSize = true;
            this.placeholderLabel.Location = new Point(13, 16);
            this.placeholderLabel.Margin = new Padding(4, 0, 4, 0);
            this.placeholderLabel.Name = StringTable.StringAt361();
            this.placeholderLabel.Size = new Size(0, 20);
            this.placeholderLabel.TabIndex = 3;
            this.placeholderLabel.Click += this.OnPlaceholderLabelClick;
            //
            // sourceButtonPanel
            //
            this.sourceButtonPanel.BackColor = Color.OldLace;
            this.sourceButtonPanel.Controls.Add(this.installButton);
            this.sourceButtonPanel.Controls.Add(this.sourceHelpButton);
            this.sourceButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.sourceButtonPanel.Location = new Point(4, 502);
            this.sourceButtonPanel.Margin = new Padding(4);
            this.sourceButtonPanel.Name = StringTable.StringAt362();
            this.sourceButtonPanel.Size = new Size(894, 76);
            this.sourceButtonPanel.TabIndex = 27;
            //
            // installButton
            //
            this.installButton.Image = (Image)componentResourceManager.GetObject(StringTable.StringAt363());
            this.installButton.Location = new Point(195, 20);
            this.installButton.Margin = new Padding(3, 2, 3, 2);
            this.installButton.Name = StringTable.StringAt364();
            this.installButton.Size = new Size(196, 38);
            this.installButton.TabIndex = 29;
            this.installButton.Text = StringTable.StringAt365();
            this.installButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.installButton.UseVisualStyleBackColor = true;
            this.installButton.Click += this.OnInstallClicked;
            //
            // sourceHelpButton
            //
            this.sourceHelpButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.sourceHelpButton.BackColor = Color.Transparent;
            this.sourceHelpButton.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.sourceHelpButton.ImageKey = StringTable.StringAt172();
            this.sourceHelpButton.Location = new Point(79, 20);
            this.sourceHelpButton.Margin = new Padding(4);
            this.sourceHelpButton.Name = StringTable.StringAt366();
            this.sourceHelpButton.Size = new Size(104, 39);
            this.sourceHelpButton.TabIndex = 28;
            this.sourceHelpButton.Text = StringTable.StringAt367();
            this.sourceHelpButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.sourceHelpButton.UseVisualStyleBackColor = false;
            this.sourceHelpButton.Click += this.OnSourceHelpClicked;
            //
            // menuItem1
            //
            this.menuItem1.Name = StringTable.StringAt447();
            this.menuItem1.Size = new Size(32, 19);
            this.menuItem1.Click += this.OnMenuItem1Click;
            //
            // menuSeparator1
            //
            this.menuSeparator1.Name = StringTable.StringAt448();
            this.menuSeparator1.Size = new Size(210, 6);
            this.menuSeparator1.Click += this.OnMenuSeparator1Click;
            //
            // menuItem2
            //
            this.menuItem2.Name = StringTable.StringAt449();
            this.menuItem2.Size = new Size(32, 19);
            this.menuItem2.Click += this.OnMenuItem2Click;
            //
            // menuSeparator2
            //
            this.menuSeparator2.Name = StringTable.StringAt450();
            this.menuSeparator2.Size = new Size(210, 6);
            this.menuSeparator2.Click += this.OnMenuSeparator2Click;
            //
            // menuItem3
            //
            this.menuItem3.Name = StringTable.StringAt451();
            this.menuItem3.Size = new Size(32, 19);
            this.menuItem3.Click += this.OnMenuItem3Click;
            //
            // menuItem4
            //
            this.menuItem4.Name = StringTable.StringAt452();
            this.menuItem4.Size = new Size(32, 19);
            this.menuItem4.Click += this.OnMenuItem4Click;
            //
            // menuSeparator3
            //
            this.menuSeparator3.Name = StringTable.StringAt453();
            this.menuSeparator3.Size = new Size(210, 6);
            this.menuSeparator3.Click += this.OnMenuSeparator3Click;
            //
            // menuItem5
            //
            this.menuItem5.Name = StringTable.StringAt454();
            this.menuItem5.Size = new Size(32, 19);
            this.menuItem5.Click += this.OnMenuItem5Click;
            //
            // menuItem6
            //
            this.menuItem6.Name = StringTable.StringAt455();
            this.menuItem6.Size = new Size(32, 19);
            this.menuItem6.Click += this.OnMenuItem6Click;
            //
            // treeContextMenu
            //
            this.treeContextMenu.ImageScalingSize = new Size(20, 20);
            this.treeContextMenu.Name = StringTable.StringAt456();
            this.treeContextMenu.RenderMode = ToolStripRenderMode.System;
            this.treeContextMenu.ShowImageMargin = false;
            this.treeContextMenu.Size = new Size(36, 4);
            this.treeContextMenu.Opening += new CancelEventHandler(this.OnTreeContextMenuOpening);
            //
            // mainTabs
            //
            this.mainTabs.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.mainTabs.Controls.Add(this.wizardTab);
            this.mainTabs.Controls.Add(this.filterTab);
            this.mainTabs.Controls.Add(this.reportTab);
            this.mainTabs.Controls.Add(this.aboutTab);
            this.mainTabs.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.mainTabs.ImageList = this.buttonImages;
            this.mainTabs.ItemSize = new Size(94, 21);
            this.mainTabs.Location = new Point(9, 122);
            this.mainTabs.Margin = new Padding(4);
            this.mainTabs.Multiline = true;
            this.mainTabs.Name = StringTable.StringAt171();
            this.mainTabs.RightToLeft = RightToLeft.No;
            this.mainTabs.SelectedIndex = 0;
            this.mainTabs.ShowToolTips = true;
            this.mainTabs.Size = new Size(910, 611);
            this.mainTabs.TabIndex = 18;
            this.mainTabs.SelectedIndexChanged += this.OnMainTabsSelectedIndexChanged;
            this.mainTabs.Click += this.OnMainTabsClick;
            //
            // wizardTab
            //
            this.wizardTab.Controls.Add(this.actionButton);
            this.wizardTab.Controls.Add(this.backButton);
            this.wizardTab.Controls.Add(this.sourcePanel);
            this.wizardTab.Controls.Add(this.infoTextBox);
            this.wizardTab.Controls.Add(this.helpButton);
            this.wizardTab.Controls.Add(this.legendPanel);
            this.wizardTab.Controls.Add(this.placeholderLabel);
            this.wizardTab.Controls.Add(this.sourceButtonPanel);
            this.wizardTab.ImageKey = StringTable.StringAt172();
            this.wizardTab.Location = new Point(4, 25);
            this.wizardTab.Margin = new Padding(4);
            this.wizardTab.Name = StringTable.StringAt173();
            this.wizardTab.Padding = new Padding(4);
            this.wizardTab.Size = new Size(902, 582);
            this.wizardTab.TabIndex = 0;
            this.wizardTab.Text = StringTable.StringAt96();
            this.wizardTab.ToolTipText = StringTable.StringAt174();
            this.wizardTab.UseVisualStyleBackColor = true;
            this.wizardTab.Click += this.OnWizardTabClick;
            //
            // actionButton
            //
            this.actionButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.actionButton.BackColor = Color.Transparent;
            this.actionButton.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Bold);
            this.actionButton.ImageKey = StringTable.StringAt175();
            this.actionButton.ImageList = this.buttonImages;
            this.actionButton.Location = new Point(754, 521);
            this.actionButton.Margin = new Padding(4);
            this.actionButton.Name = StringTable.StringAt176();
            this.actionButton.Size = new Size(131, 39);
            this.actionButton.TabIndex = 7;
            this.actionButton.Text = StringTable.StringAt99();
            this.actionButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.actionButton.UseVisualStyleBackColor = false;
            this.actionButton.Click += this.OnNextClicked;
            //
            // buttonImages
            //
            this.buttonImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.buttonImages.ImageSize = new Size(16, 16);
            this.buttonImages.TransparentColor = Color.White;
            //
            // backButton
            //
            this.backButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.backButton.BackColor = Color.Transparent;
            this.backButton.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.backButton.ForeColor = Color.Black;
            this.backButton.ImageKey = StringTable.StringAt175();
            this.backButton.ImageList = this.buttonImages;
            this.backButton.Location = new Point(611, 521);
            this.backButton.Margin = new Padding(4);
            this.backButton.Name = StringTable.StringAt177();
            this.backButton.Size = new Size(131, 39);
            this.backButton.TabIndex = 23;
            this.backButton.Text = StringTable.StringAt178();
            this.backButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.backButton.UseVisualStyleBackColor = false;
            this.backButton.Click += this.OnBackClicked;
            //
            // sourcePanel
            //
            this.sourcePanel.BackColor = Color.White;
            this.sourcePanel.Controls.Add(this.optionsGroup);
            this.sourcePanel.Controls.Add(this.optionsPanel);
            this.sourcePanel.Controls.Add(this.orLabel);
            this.sourcePanel.Controls.Add(this.browseFilesButton);
            this.sourcePanel.Controls.Add(this.browseFolderButton);
            this.sourcePanel.Controls.Add(this.sourcePathBox);
            this.sourcePanel.Controls.Add(this.sourceHintLabel);
            this.sourcePanel.Controls.Add(this.sourceTreeView);
            this.sourcePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sourcePanel.Location = new Point(4, 4);
            this.sourcePanel.Margin = new Padding(4);
            this.sourcePanel.Name = StringTable.StringAt179();
            this.sourcePanel.Size = new Size(894, 498);
            this.sourcePanel.TabIndex = 22;
            this.sourcePanel.Paint += this.OnSourcePanelPaint;
            //
            // optionsGroup
            //
            this.optionsGroup.BackColor = Color.OldLace;
            this.optionsGroup.Controls.Add(this.optionsButton);
            this.optionsGroup.Controls.Add(this.statusLabel2);
            this.optionsGroup.Controls.Add(this.optionsProgressBar);
            this.optionsGroup.FlatStyle = FlatStyle.Popup;
            this.optionsGroup.Font = new Font(StringTable.StringAt170(), 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.optionsGroup.Location = new Point(145, 148);
            this.optionsGroup.Margin = new Padding(4);
            this.optionsGroup.Name = StringTable.StringAt180();
            this.optionsGroup.Padding = new Padding(4);
            this.optionsGroup.Size = new Size(605, 139);
            this.optionsGroup.TabIndex = 136;
            this.optionsGroup.TabStop = false;
            this.optionsGroup.Text = StringTable.StringAt181();
            this.optionsGroup.Visible = false;
            //
            // optionsButton
            //
            this.optionsButton.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.optionsButton.BackColor = Color.FromArgb(56, 79, 117);
            this.optionsButton.Cursor = Cursors.Hand;
            this.optionsButton.FlatAppearance.BorderSize = 0;
            this.optionsButton.FlatStyle = FlatStyle.Flat;
            this.optionsButton.Font = new Font(StringTable.StringAt182(), 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.optionsButton.ForeColor = Color.White;
            this.optionsButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.optionsButton.Location = new Point(240, 94);
            this.optionsButton.Margin = new Padding(5);
            this.optionsButton.Name = StringTable.StringAt183();
            this.optionsButton.Size = new Size(125, 37);
            this.optionsButton.TabIndex = 84;
            this.optionsButton.Text = StringTable.StringAt107();
            this.optionsButton.UseVisualStyleBackColor = false;
            this.optionsButton.Visible = false;
            this.optionsButton.Click += this.OnOptionsButtonClick;
            //
            // statusLabel2
            //
            this.statusLabel2.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.statusLabel2.AutoSize = true;
            this.statusLabel2.Font = new Font(StringTable.StringAt184(), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.statusLabel2.Location = new Point(30, 31);
            this.statusLabel2.Margin = new Padding(4, 0, 4, 0);
            this.statusLabel2.Name = StringTable.StringAt185();
            this.statusLabel2.Size = new Size(73, 17);
            this.statusLabel2.TabIndex = 83;
            this.statusLabel2.Text = StringTable.StringAt186();
            //
            // optionsProgressBar
            //
            this.optionsProgressBar.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.optionsProgressBar.BackColor = Color.Red;
            this.optionsProgressBar.ForeColor = Color.Red;
            this.optionsProgressBar.Location = new Point(45, 58);
            this.optionsProgressBar.Margin = new Padding(4);
            this.optionsProgressBar.Name = StringTable.StringAt187();
            this.optionsProgressBar.Size = new Size(504, 12);
            this.optionsProgressBar.Step = 1;
            this.optionsProgressBar.Style = ProgressBarStyle.Marquee;
            this.optionsProgressBar.TabIndex = 60;
            //
            // optionsPanel
            //
            this.optionsPanel.BackColor = Color.White;
            this.optionsPanel.Controls.Add(this.hideDetailsCheckBox);
            this.optionsPanel.Controls.Add(this.helpLinkLabel);
            this.optionsPanel.Controls.Add(this.encodingLabel);
            this.optionsPanel.Controls.Add(this.encodingComboBox);
            this.optionsPanel.Controls.Add(this.progressDetailLabel);
            this.optionsPanel.Controls.Add(this.impersonationNoteLabel);
            this.optionsPanel.Controls.Add(this.ImpersonateUsersCheckBox);
            this.optionsPanel.Controls.Add(this.fileNamingComboBox);
            this.optionsPanel.Controls.Add(this.sanitizeNamesCheck);
            this.optionsPanel.Controls.Add(this.detailsCheckBox);
            this.optionsPanel.Controls.Add(this.MergeIntoSingleFolderCheckBox);
            this.optionsPanel.Controls.Add(this.secondaryValueBox);
            this.optionsPanel.Controls.Add(this.secondaryValueLabel);
            this.optionsPanel.Controls.Add(this.primaryValueBox);
            this.optionsPanel.Controls.Add(this.primaryValueLabel);
            this.optionsPanel.Controls.Add(this.AppendSuffixCheckBox);
            this.optionsPanel.Controls.Add(this.extraOptionCheck);
            this.optionsPanel.Controls.Add(this.suffixComboBox);
            this.optionsPanel.Controls.Add(this.CreatePstPerFileCheckBox);
            this.optionsPanel.Controls.Add(this.sourceFolderOption);
            this.optionsPanel.Controls.Add(this.folderComboBox);
            this.optionsPanel.Controls.Add(this.folderLabel);
            this.optionsPanel.Controls.Add(this.userNameLabel);
            this.optionsPanel.Controls.Add(this.userNameBox);
            this.optionsPanel.Controls.Add(this.statusLabel);
            this.optionsPanel.Controls.Add(this.passwordBox);
            this.optionsPanel.Controls.Add(this.browseButton);
            this.optionsPanel.Controls.Add(this.outputPathLabel);
            this.optionsPanel.Controls.Add(this.formatLabel);
            this.optionsPanel.Controls.Add(this.formatComboBox);
            this.optionsPanel.Controls.Add(this.outputPathBox);
            this.optionsPanel.Controls.Add(this.progressLabel);
            this.optionsPanel.Controls.Add(this.progressBar);
            this.optionsPanel.Controls.Add(this.chxAdvanceSetting);
            this.optionsPanel.Controls.Add(this.loginOptionsGroup);
            this.optionsPanel.Controls.Add(this.accountOptionsGroup);
            this.optionsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.optionsPanel.Location = new Point(0, 0);
            this.optionsPanel.Margin = new Padding(4);
            this.optionsPanel.Name = StringTable.StringAt188();
            this.optionsPanel.Size = new Size(894, 498);
            this.optionsPanel.TabIndex = 91;
            //
            // SaveDialog
            //
            this.SaveDialog.Filter = StringTable.StringAt457();
            //
            // openDialog
            //
            this.openDialog.FileName = StringTable.StringAt458();
            //
            // exchangeWorker
            //
            this.exchangeWorker.DoWork += this.RunConversion;
            //
            // scanWorker
            //
            this.scanWorker.DoWork += this.OnScanWork;
            //
            // filesDialog
            //
            this.filesDialog.Filter = StringTable.StringAt459();
            this.filesDialog.Multiselect = true;
            //
            // statusColumn
            //
            this.statusColumn.HeaderText = StringTable.StringAt460();
            this.statusColumn.MinimumWidth = 6;
            this.statusColumn.Name = StringTable.StringAt461();
            this.statusColumn.ReadOnly = true;
            this.statusColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            this.statusColumn.Width = 180;
            //
            // detailColumn
            //
            this.detailColumn.HeaderText = StringTable.StringAt462();
            this.detailColumn.MinimumWidth = 6;
            this.detailColumn.Name = StringTable.StringAt463();
            this.detailColumn.ReadOnly = true;
            this.detailColumn.Resizable = DataGridViewTriState.True;
            this.detailColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            this.detailColumn.Width = 450;
            //
            // actionColumn
            //
            this.actionColumn.HeaderText = StringTable.StringAt464();
            this.actionColumn.MinimumWidth = 6;
            this.actionColumn.Name = StringTable.StringAt465();
            this.actionColumn.ReadOnly = true;
            this.actionColumn.Resizable = DataGridViewTriState.True;
            this.actionColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            this.actionColumn.Width = 125;
            //
            // gridContextMenu
            //
            this.gridContextMenu.ImageScalingSize = new Size(20, 20);
            this.gridContextMenu.Name = StringTable.StringAt466();
            this.gridContextMenu.Size = new Size(61, 4);
            //
            // folderImages
            //
            this.folderImages.ImageStream = (ImageListStreamer)componentResourceManager.GetObject(StringTable.StringAt467());
            this.folderImages.TransparentColor = Color.Transparent;
            this.folderImages.Images.SetKeyName(0, StringTable.StringAt343());
            this.folderImages.Images.SetKeyName(1, StringTable.StringAt323());
            this.folderImages.Images.SetKeyName(2, StringTable.StringAt468());
            this.folderImages.Images.SetKeyName(3, StringTable.StringAt325());
            this.folderImages.Images.SetKeyName(4, StringTable.StringAt326());
            this.folderImages.Images.SetKeyName(5, StringTable.StringAt327());
            this.folderImages.Images.SetKeyName(6, StringTable.StringAt328());
            this.folderImages.Images.SetKeyName(7, StringTable.StringAt329());
            this.folderImages.Images.SetKeyName(8, StringTable.StringAt330());
            this.folderImages.Images.SetKeyName(9, StringTable.StringAt331());
            this.folderImages.Images.SetKeyName(10, StringTable.StringAt332());
            this.folderImages.Images.SetKeyName(11, StringTable.StringAt333());
            this.folderImages.Images.SetKeyName(12, StringTable.StringAt334());
            this.folderImages.Images.SetKeyName(13, StringTable.StringAt335());
            this.folderImages.Images.SetKeyName(14, StringTable.StringAt336());
            this.folderImages.Images.SetKeyName(15, StringTable.StringAt337());
            this.folderImages.Images.SetKeyName(16, StringTable.StringAt338());
            this.folderImages.Images.SetKeyName(17, StringTable.StringAt339());
            this.folderImages.Images.SetKeyName(18, StringTable.StringAt340());
            this.folderImages.Images.SetKeyName(19, StringTable.StringAt341());
            this.folderImages.Images.SetKeyName(20, StringTable.StringAt342());
            this.folderImages.Images.SetKeyName(21, StringTable.StringAt71());
            this.folderImages.Images.SetKeyName(22, StringTable.StringAt71());
            this.folderImages.Images.SetKeyName(23, StringTable.StringAt344());
            //
            // settingsOpenDialog
            //
            this.settingsOpenDialog.Filter = StringTable.StringAt469();
            //
            // saveDialog
            //
            this.saveDialog.Filter = StringTable.StringAt470();
            //
            // chxAdvanceSetting
            //
            this.chxAdvanceSetting.AutoSize = true;
            this.chxAdvanceSetting.Location = new Point(420, 124);
            this.chxAdvanceSetting.Name = "chxAdvanceSetting";
            this.chxAdvanceSetting.Text = "Advanced settings (Microsoft Graph)";
            this.chxAdvanceSetting.UseVisualStyleBackColor = true;
            this.chxAdvanceSetting.Visible = false;
            //
            // loginOptionsGroup
            //
            this.loginOptionsGroup.Name = "loginOptionsGroup";
            this.loginOptionsGroup.TabStop = false;
            this.loginOptionsGroup.Visible = false;
            //
            // accountOptionsGroup
            //
            this.accountOptionsGroup.Name = "accountOptionsGroup";
            this.accountOptionsGroup.TabStop = false;
            this.accountOptionsGroup.Visible = false;
            //
            // filterSenderLabel
            //
            this.filterSenderLabel.AutoSize = true;
            this.filterSenderLabel.Name = "filterSenderLabel";
            //
            // MainWindow
            //
            this.AllowDrop = true;
            this.AutoScaleDimensions = new SizeF(8f, 16f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(928, 737);
            this.Controls.Add(this.headerPanel);
            this.Controls.Add(this.mainTabs);
            this.Icon = (Icon)componentResourceManager.GetObject(StringTable.StringAt471());
            this.Margin = new Padding(4);
            this.MinimumSize = new Size(861, 701);
            this.Name = StringTable.StringAt472();
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = StringTable.StringAt425();
            this.Activated += this.OnWindowActivated;
            this.FormClosing += new FormClosingEventHandler(this.HandleFormClosing);
            this.Load += this.OnFormLoad;
            this.ResizeBegin += this.HandleResizeBegin;
            this.ResizeEnd += this.HandleResizeEnd;
            this.SizeChanged += this.HandleSizeChanged;
            this.aboutTab.ResumeLayout(false);
            this.aboutTab.PerformLayout();
            this.headerPanel.ResumeLayout(false);
            this.headerPanel.PerformLayout();
            this.reportTab.ResumeLayout(false);
            this.reportPanel.ResumeLayout(false);
            this.reportButtonPanel.ResumeLayout(false);
            this.reportGroupBox.ResumeLayout(false);
            ((ISupportInitialize)this.reportGrid).EndInit();
            this.filterTab.ResumeLayout(false);
            this.filterTab.PerformLayout();
            this.filterPanel.ResumeLayout(false);
            this.filterPanel.PerformLayout();
            this.mainTabs.ResumeLayout(false);
            this.wizardTab.ResumeLayout(false);
            this.wizardTab.PerformLayout();
            this.sourcePanel.ResumeLayout(false);
            this.sourcePanel.PerformLayout();
            this.optionsGroup.ResumeLayout(false);
            this.optionsGroup.PerformLayout();
            this.optionsPanel.ResumeLayout(false);
            this.optionsPanel.PerformLayout();
            this.legendPanel.ResumeLayout(false);
            this.legendPanel.PerformLayout();
            this.sourceButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private CheckBox hideDetailsCheckBox;
        private IContainer components;
        private TabPage aboutTab;
        private Label purchaseCaptionLabel;
        private LinkLabel purchaseLinkLabel;
        private Label supportCaptionLabel;
        private LinkLabel supportLinkLabel;
        private Label productCaptionLabel;
        private LinkLabel productLinkLabel;
        private Label aboutDescriptionLabel;
        private Label aboutVersionLabel;
        private Label aboutTitleLabel;
        private Panel headerPanel;
        private Label headerSubtitleLabel;
        private Label headerTitleLabel;
        private TabPage reportTab;
        private Panel reportPanel;
        private Panel reportButtonPanel;
        private Button validateButton;
        private Button reportBackButton;
        private GroupBox reportGroupBox;
        private DataGridView reportGrid;
        private TabPage filterTab;
        private CheckBox filterEnabledCheck;
        private Panel filterPanel;
        private CheckBox filterOptionCheck;
        private Button exportSettingsButton;
        private Button loadSettingsButton;
        private TextBox customNameBox;
        private CheckBox customNameCheck;
        private Label customNameHintLabel;
        private TextBox dateFilterBox;
        private CheckBox dateFilterCheck;
        private Label passwordHintLabel;
        private Button clearPasswordButton;
        private TextBox passwordTextBox;
        private CheckBox passwordCheckBox;
        private Label websiteLabel;
        private CheckBox senderFilterCheck;
        private Label dateSeparatorLabel;
        private TextBox senderFilterBox;
        private CheckBox dateFilterCheck2;
        private TextBox ccFilterBox;
        private DateTimePicker toDatePicker;
        private TextBox fromFilterBox;
        private DateTimePicker fromDatePicker;
        private CheckBox fromFilterCheck;
        private CheckBox ccFilterCheck;
        private LinkLabel helpLinkLabel;
        private Label encodingLabel;
        private ComboBox encodingComboBox;
        private Label progressDetailLabel;
        private Label impersonationNoteLabel;
        private CheckBox ImpersonateUsersCheckBox;
        private ComboBox fileNamingComboBox;
        private CheckBox sanitizeNamesCheck;
        private CheckBox detailsCheckBox;
        private CheckBox MergeIntoSingleFolderCheckBox;
        private TextBox secondaryValueBox;
        private Label secondaryValueLabel;
        private TextBox primaryValueBox;
        private Label primaryValueLabel;
        private CheckBox AppendSuffixCheckBox;
        private CheckBox extraOptionCheck;
        private ComboBox suffixComboBox;
        private CheckBox CreatePstPerFileCheckBox;
        private CheckBox sourceFolderOption;
        private ComboBox folderComboBox;
        private Label folderLabel;
        private Label userNameLabel;
        private TextBox userNameBox;
        private Label statusLabel;
        private TextBox passwordBox;
        private Button browseButton;
        private Label outputPathLabel;
        private Label formatLabel;
        private ComboBox formatComboBox;
        private TextBox outputPathBox;
        private Label progressLabel;
        private ProgressBar progressBar;
        private Label orLabel;
        private Button browseFilesButton;
        private Button browseFolderButton;
        private TextBox sourcePathBox;
        private Label sourceHintLabel;
        private TreeView sourceTreeView;
        private ImageList treeImages;
        private RichTextBox infoTextBox;
        private Button helpButton;
        private Panel legendPanel;
        private Label legendLabel3;
        private Panel legendColor3;
        private Panel legendDivider;
        private Label legendLabel2;
        private Panel legendColor2;
        private Label legendLabel1;
        private Panel legendColor1;
        private Label legendTitleLabel;
        private Label placeholderLabel;
        private Panel sourceButtonPanel;
        private Button installButton;
        private Button sourceHelpButton;
        private ToolStripMenuItem menuItem1;
        private ToolStripSeparator menuSeparator1;
        private ToolStripMenuItem menuItem2;
        private ToolStripSeparator menuSeparator2;
        private ToolStripMenuItem menuItem3;
        private ToolStripMenuItem menuItem4;
        private ToolStripSeparator menuSeparator3;
        private ToolStripMenuItem menuItem5;
        private ToolStripMenuItem menuItem6;
        private ContextMenuStrip treeContextMenu;
        private TabControl mainTabs;
        private TabPage wizardTab;
        private Button actionButton;
        private ImageList buttonImages;
        private Button backButton;
        private Panel sourcePanel;
        private GroupBox optionsGroup;
        private Button optionsButton;
        private Label statusLabel2;
        private ProgressBar optionsProgressBar;
        private Panel optionsPanel;
        private FolderBrowserDialog folderDialog;
        private SaveFileDialog SaveDialog;
        private OpenFileDialog openDialog;
        private BackgroundWorker exchangeWorker;
        private BackgroundWorker scanWorker;
        private OpenFileDialog filesDialog;
        private DataGridViewTextBoxColumn statusColumn;
        private DataGridViewTextBoxColumn detailColumn;
        private DataGridViewButtonColumn actionColumn;
        private ContextMenuStrip gridContextMenu;
        private ImageList folderImages;
        private OpenFileDialog settingsOpenDialog;
        private SaveFileDialog saveDialog;
        private CheckBox chxAdvanceSetting;
        private GroupBox loginOptionsGroup;
        private GroupBox accountOptionsGroup;
        private Label filterSenderLabel;
    }
}
