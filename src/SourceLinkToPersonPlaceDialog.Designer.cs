namespace FTM.UI.SourceModule
{
	partial class SourceLinkToPersonPlaceDialog
	{
		private System.ComponentModel.IContainer components;

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourceLinkToPersonPlaceDialog));
			this.lstPeople = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colBirthDate = new System.Windows.Forms.ColumnHeader();
			this.btnFindPrev = new System.Windows.Forms.Button();
			this.btnFindNext = new System.Windows.Forms.Button();
			this.txtFind = new System.Windows.Forms.TextBox();
			this.lblFind = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.panelDivider = new System.Windows.Forms.Panel();
			this.panelPersonPlace = new System.Windows.Forms.Panel();
			this.lstPlaces = new System.Windows.Forms.ListView();
			this.colPlace = new System.Windows.Forms.ColumnHeader();
			this.panelFactSource = new System.Windows.Forms.Panel();
			this.lblFacts = new System.Windows.Forms.Label();
			this.lstFacts = new System.Windows.Forms.ListView();
			this.colDate = new System.Windows.Forms.ColumnHeader();
			this.colPerson = new System.Windows.Forms.ColumnHeader();
			this.colPreferred = new System.Windows.Forms.ColumnHeader();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.helpProvider = new System.Windows.Forms.HelpProvider();
			this.label1 = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.panelPersonPlace.SuspendLayout();
			this.panelFactSource.SuspendLayout();
			this.SuspendLayout();
			// 
			// lstPeople
			// 
			resources.ApplyResources(this.lstPeople, "lstPeople");
			this.lstPeople.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.colName,
			this.colBirthDate});
			this.lstPeople.FullRowSelect = true;
			this.lstPeople.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lstPeople.HideSelection = false;
			this.lstPeople.MultiSelect = false;
			this.lstPeople.Name = "lstPeople";
			this.helpProvider.SetShowHelp(this.lstPeople, ((bool)(resources.GetObject("lstPeople.ShowHelp"))));
			this.lstPeople.ShowItemToolTips = true;
			this.lstPeople.UseCompatibleStateImageBehavior = false;
			this.lstPeople.View = System.Windows.Forms.View.Details;
			this.lstPeople.VirtualMode = true;
			this.lstPeople.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.lstPeople_RetrieveVirtualItem);
			this.lstPeople.SelectedIndexChanged += new System.EventHandler(this.lstPeople_SelectedIndexChanged);
			// 
			// colName
			// 
			resources.ApplyResources(this.colName, "colName");
			// 
			// colBirthDate
			// 
			resources.ApplyResources(this.colBirthDate, "colBirthDate");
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
			// txtFind
			// 
			resources.ApplyResources(this.txtFind, "txtFind");
			this.txtFind.Name = "txtFind";
			this.txtFind.TextChanged += new System.EventHandler(this.txtFind_TextChanged);
			this.txtFind.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtFind_KeyDown);
			// 
			// lblFind
			// 
			resources.ApplyResources(this.lblFind, "lblFind");
			this.lblFind.Name = "lblFind";
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnHelp
			// 
			resources.ApplyResources(this.btnHelp, "btnHelp");
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.UseVisualStyleBackColor = true;
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// panelDivider
			// 
			resources.ApplyResources(this.panelDivider, "panelDivider");
			this.panelDivider.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelDivider.Name = "panelDivider";
			// 
			// panelPersonPlace
			// 
			resources.ApplyResources(this.panelPersonPlace, "panelPersonPlace");
			this.panelPersonPlace.Controls.Add(this.lblFind);
			this.panelPersonPlace.Controls.Add(this.txtFind);
			this.panelPersonPlace.Controls.Add(this.btnFindNext);
			this.panelPersonPlace.Controls.Add(this.btnFindPrev);
			this.panelPersonPlace.Controls.Add(this.lstPeople);
			this.panelPersonPlace.Controls.Add(this.lstPlaces);
			this.panelPersonPlace.Name = "panelPersonPlace";
			this.helpProvider.SetShowHelp(this.panelPersonPlace, ((bool)(resources.GetObject("panelPersonPlace.ShowHelp"))));
			// 
			// lstPlaces
			// 
			resources.ApplyResources(this.lstPlaces, "lstPlaces");
			this.lstPlaces.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.colPlace});
			this.lstPlaces.FullRowSelect = true;
			this.lstPlaces.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lstPlaces.HideSelection = false;
			this.lstPlaces.MultiSelect = false;
			this.lstPlaces.Name = "lstPlaces";
			this.lstPlaces.ShowItemToolTips = true;
			this.lstPlaces.UseCompatibleStateImageBehavior = false;
			this.lstPlaces.View = System.Windows.Forms.View.Details;
			this.lstPlaces.VirtualMode = true;
			// 
			// colPlace
			// 
			resources.ApplyResources(this.colPlace, "colPlace");
			// 
			// panelFactSource
			// 
			resources.ApplyResources(this.panelFactSource, "panelFactSource");
			this.panelFactSource.Controls.Add(this.lblFacts);
			this.panelFactSource.Controls.Add(this.lstFacts);
			this.panelFactSource.Name = "panelFactSource";
			this.helpProvider.SetShowHelp(this.panelFactSource, ((bool)(resources.GetObject("panelFactSource.ShowHelp"))));
			// 
			// lblFacts
			// 
			resources.ApplyResources(this.lblFacts, "lblFacts");
			this.lblFacts.Name = "lblFacts";
			// 
			// lstFacts
			// 
			resources.ApplyResources(this.lstFacts, "lstFacts");
			this.lstFacts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.colDate,
			this.colPerson,
			this.colPreferred});
			this.lstFacts.FullRowSelect = true;
			this.lstFacts.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lstFacts.HideSelection = false;
			this.lstFacts.Name = "lstFacts";
			this.helpProvider.SetShowHelp(this.lstFacts, ((bool)(resources.GetObject("lstFacts.ShowHelp"))));
			this.lstFacts.ShowItemToolTips = true;
			this.lstFacts.SmallImageList = this.imageList;
			this.lstFacts.UseCompatibleStateImageBehavior = false;
			this.lstFacts.View = System.Windows.Forms.View.Details;
			this.lstFacts.SelectedIndexChanged += new System.EventHandler(this.lstFacts_SelectedIndexChanged);
			this.lstFacts.SizeChanged += new System.EventHandler(this.lstFacts_SizeChanged);
			this.lstFacts.DoubleClick += new System.EventHandler(this.lstFacts_DoubleClick);
			// 
			// colDate
			// 
			resources.ApplyResources(this.colDate, "colDate");
			// 
			// colPerson
			// 
			resources.ApplyResources(this.colPerson, "colPerson");
			// 
			// colPreferred
			// 
			resources.ApplyResources(this.colPreferred, "colPreferred");
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			resources.ApplyResources(this.imageList, "imageList");
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.helpProvider.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
			// 
			// toolTip
			// 
			this.toolTip.IsBalloon = true;
			// 
			// SourceLinkToPersonPlaceDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.panelFactSource);
			this.Controls.Add(this.panelPersonPlace);
			this.Controls.Add(this.panelDivider);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.MinimumSize = new System.Drawing.Size(400, 250);
			this.Name = "SourceLinkToPersonPlaceDialog";
			this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.Load += new System.EventHandler(this.SourceLinkToPersonPlaceDialog_Load);
			this.SizeChanged += new System.EventHandler(this.SourceLinkToPersonPlaceDialog_SizeChanged);
			this.panelPersonPlace.ResumeLayout(false);
			this.panelPersonPlace.PerformLayout();
			this.panelFactSource.ResumeLayout(false);
			this.panelFactSource.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.ListView lstPeople;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colBirthDate;
		private System.Windows.Forms.Button btnFindPrev;
		private System.Windows.Forms.Button btnFindNext;
		private System.Windows.Forms.TextBox txtFind;
		private System.Windows.Forms.Label lblFind;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Panel panelDivider;
		private System.Windows.Forms.Panel panelPersonPlace;
		private System.Windows.Forms.Panel panelFactSource;
		private System.Windows.Forms.ListView lstPlaces;
		private System.Windows.Forms.ColumnHeader colPlace;
		private System.Windows.Forms.ListView lstFacts;
		private System.Windows.Forms.ColumnHeader colDate;
		private System.Windows.Forms.Label lblFacts;
		private System.Windows.Forms.ColumnHeader colPreferred;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.HelpProvider helpProvider;
		private System.Windows.Forms.ColumnHeader colPerson;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ToolTip toolTip;
	}
}
