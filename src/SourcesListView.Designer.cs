namespace FTM.UI.SourceModule;

partial class SourcesListView
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #region Component Designer generated code

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourcesListView));
        this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        this.pictLoading = new System.Windows.Forms.PictureBox();
        this.lstSource = new FTM.Shared.Controls.ColorCodingListView();
        this.colName = new System.Windows.Forms.ColumnHeader();
        this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.editPersonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.addItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.editSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.deleteItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.manageSourcesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
        this.addNewSourceCitationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.imageList = new System.Windows.Forms.ImageList(this.components);
        this.panelIndex = new FTM.UI.Common.CaptionPanel();
        this.labelDivider = new System.Windows.Forms.Label();
        this.btnFindPrev = new System.Windows.Forms.Button();
        this.btnFindNext = new System.Windows.Forms.Button();
        this.cbxSort = new System.Windows.Forms.ComboBox();
        this.btnStack = new SourcesStackView();
        this.txtFind = new System.Windows.Forms.TextBox();
        this.label2 = new System.Windows.Forms.Label();
        this.label1 = new System.Windows.Forms.Label();
        this.colColor = new System.Windows.Forms.ColumnHeader();
        ((System.ComponentModel.ISupportInitialize)(this.pictLoading)).BeginInit();
        this.contextMenuStrip1.SuspendLayout();
        this.panelIndex.SuspendLayout();
        this.SuspendLayout();
        // 
        // toolStripSeparator1
        // 
        this.toolStripSeparator1.Name = "toolStripSeparator1";
        resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
        // 
        // pictLoading
        // 
        this.pictLoading.BackColor = System.Drawing.Color.White;
        resources.ApplyResources(this.pictLoading, "pictLoading");
        this.pictLoading.Name = "pictLoading";
        this.pictLoading.TabStop = false;
        // 
        // lstSource
        // 
        resources.ApplyResources(this.lstSource, "lstSource");
        this.lstSource.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.lstSource.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.colName,
        this.colColor});
        this.lstSource.ContextMenuStrip = this.contextMenuStrip1;
        this.lstSource.FullRowSelect = true;
        this.lstSource.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
        this.lstSource.HideSelection = false;
        this.lstSource.MultiSelect = false;
        this.lstSource.Name = "lstSource";
        this.lstSource.OwnerDraw = true;
        this.lstSource.ShowItemToolTips = true;
        this.lstSource.SmallImageList = this.imageList;
        this.lstSource.UseCompatibleStateImageBehavior = false;
        this.lstSource.UseThemedColor = true;
        this.lstSource.View = System.Windows.Forms.View.Details;
        this.lstSource.VirtualMode = true;
        this.lstSource.DrawListSubItem += new System.EventHandler<FTM.Shared.Controls.DrawThemedListViewSubItemEventArgs>(this.lstSource_DrawListSubItem);
        this.lstSource.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.lstSource_RetrieveVirtualItem);
        this.lstSource.SelectedIndexChanged += new System.EventHandler(this.lstSource_SelectedIndexChanged);
        this.lstSource.DoubleClick += new System.EventHandler(this.lstSource_DoubleClick);
        this.lstSource.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.lstSource_PreviewKeyDown);
        // 
        // colName
        // 
        resources.ApplyResources(this.colName, "colName");
        // 
        // contextMenuStrip1
        // 
        this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.editPersonToolStripMenuItem,
        this.addItemToolStripMenuItem,
        this.editSourceToolStripMenuItem,
        this.deleteItemToolStripMenuItem,
        this.manageSourcesToolStripMenuItem,
        this.toolStripSeparator2,
        this.addNewSourceCitationToolStripMenuItem});
        this.contextMenuStrip1.Name = "contextMenuStrip1";
        resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
        this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
        // 
        // editPersonToolStripMenuItem
        // 
        this.editPersonToolStripMenuItem.Name = "editPersonToolStripMenuItem";
        resources.ApplyResources(this.editPersonToolStripMenuItem, "editPersonToolStripMenuItem");
        this.editPersonToolStripMenuItem.Click += new System.EventHandler(this.editPersonToolStripMenuItem_Click);
        // 
        // addItemToolStripMenuItem
        // 
        this.addItemToolStripMenuItem.Name = "addItemToolStripMenuItem";
        resources.ApplyResources(this.addItemToolStripMenuItem, "addItemToolStripMenuItem");
        this.addItemToolStripMenuItem.Click += new System.EventHandler(this.addItemToolStripMenuItem_Click);
        // 
        // editSourceToolStripMenuItem
        // 
        this.editSourceToolStripMenuItem.Name = "editSourceToolStripMenuItem";
        resources.ApplyResources(this.editSourceToolStripMenuItem, "editSourceToolStripMenuItem");
        this.editSourceToolStripMenuItem.Click += new System.EventHandler(this.editSourceToolStripMenuItem_Click);
        // 
        // deleteItemToolStripMenuItem
        // 
        this.deleteItemToolStripMenuItem.Name = "deleteItemToolStripMenuItem";
        resources.ApplyResources(this.deleteItemToolStripMenuItem, "deleteItemToolStripMenuItem");
        this.deleteItemToolStripMenuItem.Click += new System.EventHandler(this.deleteItemToolStripMenuItem_Click);
        // 
        // manageSourcesToolStripMenuItem
        // 
        this.manageSourcesToolStripMenuItem.Name = "manageSourcesToolStripMenuItem";
        resources.ApplyResources(this.manageSourcesToolStripMenuItem, "manageSourcesToolStripMenuItem");
        this.manageSourcesToolStripMenuItem.Click += new System.EventHandler(this.manageSourcesToolStripMenuItem_Click);
        // 
        // toolStripSeparator2
        // 
        this.toolStripSeparator2.Name = "toolStripSeparator2";
        resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
        // 
        // addNewSourceCitationToolStripMenuItem
        // 
        this.addNewSourceCitationToolStripMenuItem.Name = "addNewSourceCitationToolStripMenuItem";
        resources.ApplyResources(this.addNewSourceCitationToolStripMenuItem, "addNewSourceCitationToolStripMenuItem");
        this.addNewSourceCitationToolStripMenuItem.Click += new System.EventHandler(this.addNewSourceCitationToolStripMenuItem_Click);
        // 
        // imageList
        // 
        this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
        resources.ApplyResources(this.imageList, "imageList");
        this.imageList.TransparentColor = System.Drawing.Color.White;
        // 
        // panelIndex
        // 
        this.panelIndex.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(245)))), ((int)(((byte)(249)))));
        this.panelIndex.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(178)))), ((int)(((byte)(201)))));
        this.panelIndex.BorderRoundedBottom = false;
        this.panelIndex.BorderRoundedTop = true;
        this.panelIndex.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.panelIndex.CaptionFont = null;
        this.panelIndex.CaptionForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(64)))), ((int)(((byte)(96)))));
        this.panelIndex.CaptionGradientBegin = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(178)))), ((int)(((byte)(201)))));
        this.panelIndex.CaptionGradientEnd = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(116)))), ((int)(((byte)(160)))));
        this.panelIndex.CaptionGradientPaint = false;
        this.panelIndex.CaptionHeight = 27;
        resources.ApplyResources(this.panelIndex, "panelIndex");
        this.panelIndex.CaptionTextWidth = -1;
        this.panelIndex.CaptionVisible = true;
        this.panelIndex.Controls.Add(this.labelDivider);
        this.panelIndex.Controls.Add(this.btnFindPrev);
        this.panelIndex.Controls.Add(this.btnFindNext);
        this.panelIndex.Controls.Add(this.cbxSort);
        this.panelIndex.Controls.Add(this.btnStack);
        this.panelIndex.Controls.Add(this.txtFind);
        this.panelIndex.Controls.Add(this.label2);
        this.panelIndex.Controls.Add(this.label1);
        this.panelIndex.FixResize = false;
        this.panelIndex.Name = "panelIndex";
        this.panelIndex.PanelGradientPaint = false;
        // 
        // labelDivider
        // 
        resources.ApplyResources(this.labelDivider, "labelDivider");
        this.labelDivider.BackColor = System.Drawing.SystemColors.ControlDark;
        this.labelDivider.Name = "labelDivider";
        // 
        // btnFindPrev
        // 
        resources.ApplyResources(this.btnFindPrev, "btnFindPrev");
        this.btnFindPrev.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(157)))), ((int)(((byte)(185)))));
        this.btnFindPrev.Name = "btnFindPrev";
        this.btnFindPrev.UseVisualStyleBackColor = true;
        this.btnFindPrev.Click += new System.EventHandler(this.btnFindPrev_Click);
        // 
        // btnFindNext
        // 
        resources.ApplyResources(this.btnFindNext, "btnFindNext");
        this.btnFindNext.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(157)))), ((int)(((byte)(185)))));
        this.btnFindNext.Name = "btnFindNext";
        this.btnFindNext.UseVisualStyleBackColor = true;
        this.btnFindNext.Click += new System.EventHandler(this.btnFindNext_Click);
        // 
        // cbxSort
        // 
        resources.ApplyResources(this.cbxSort, "cbxSort");
        this.cbxSort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbxSort.FormattingEnabled = true;
        this.cbxSort.Items.AddRange(new object[] {
        resources.GetString("cbxSort.Items"),
        resources.GetString("cbxSort.Items1"),
        resources.GetString("cbxSort.Items2"),
        resources.GetString("cbxSort.Items3")});
        this.cbxSort.Name = "cbxSort";
        this.cbxSort.SelectedIndexChanged += new System.EventHandler(this.cbxSort_SelectedIndexChanged);
        this.cbxSort.MouseWheel += new System.Windows.Forms.MouseEventHandler((o, arg) => { ((System.Windows.Forms.HandledMouseEventArgs)arg).Handled = true; });
        // 
        // btnStack
        // 
        resources.ApplyResources(this.btnStack, "btnStack");
        this.btnStack.Name = "btnStack";
        // 
        // txtFind
        // 
        resources.ApplyResources(this.txtFind, "txtFind");
        this.txtFind.Name = "txtFind";
        this.txtFind.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtFind_KeyDown);
        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // colColor
        // 
        resources.ApplyResources(this.colColor, "colColor");
        // 
        // SourcesListView
        // 
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        this.Controls.Add(this.pictLoading);
        this.Controls.Add(this.lstSource);
        this.Controls.Add(this.panelIndex);
        this.Name = "SourcesListView";
        resources.ApplyResources(this, "$this");
        this.Load += new System.EventHandler(this.SourcesListView_Load);
        ((System.ComponentModel.ISupportInitialize)(this.pictLoading)).EndInit();
        this.contextMenuStrip1.ResumeLayout(false);
        this.panelIndex.ResumeLayout(false);
        this.panelIndex.PerformLayout();
        this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.TextBox txtFind;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ComboBox cbxSort;
    private System.Windows.Forms.Button btnFindNext;
    private System.Windows.Forms.Button btnFindPrev;
    private SourcesStackView btnStack;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    public FTM.UI.Common.CaptionPanel panelIndex;
    private System.Windows.Forms.PictureBox pictLoading;
    private FTM.Shared.Controls.ColorCodingListView lstSource;
    private System.Windows.Forms.ColumnHeader colName;
    private System.Windows.Forms.ImageList imageList;
    private System.Windows.Forms.Label labelDivider;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
    private System.Windows.Forms.ToolStripMenuItem editSourceToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem addNewSourceCitationToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripMenuItem manageSourcesToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem editPersonToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem addItemToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem deleteItemToolStripMenuItem;
    private System.Windows.Forms.ColumnHeader colColor;
}
