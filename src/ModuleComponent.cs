/*
 * Builds a non-visual component holding a menu strip with one Source drop-down for adding sources
 * and adding, editing, deleting, replacing, copying or linking citations. Texts and layout come
 * from the class's resources.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace FTM.UI.SourceModule
{
    [ToolboxItem(false)]
    public class ModuleComponent : Component
    {
        private IContainer components;

        internal MenuStrip menuMain;

        private ToolStripMenuItem menuSource;

        private ToolStripMenuItem menuAddCitation;

        private ToolStripMenuItem menuEditCitation;

        private ToolStripMenuItem menuDeleteCitation;

        private ToolStripMenuItem menuReplaceCitation;

        private ToolStripMenuItem menuCopyCitation;

        private ToolStripMenuItem menuLinkCitation;

        private ToolStripSeparator toolStripMenuItem1;

        private ToolStripSeparator toolStripMenuItem2;

        private ToolStripMenuItem menuAddSource;

        public ModuleComponent()
        {
            this.InitializeComponent();
        }

        public ModuleComponent(IContainer container)
        {
            // Registering with the container ties this component's disposal to the container's.
            container.Add((IComponent)this);
            this.InitializeComponent();
        }

		protected override void Dispose(bool disposing)
		{
            if (disposing && components != null) {
                components.Dispose();
            }
			base.Dispose(disposing);
		}

		private ToolStripSeparator toolStripSeparator1;

		/// <summary>
		/// Layout stays suspended while items are added and resources applied, then runs once.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModuleComponent));
            this.menuMain = new System.Windows.Forms.MenuStrip();
            this.menuSource = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAddSource = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAddCitation = new System.Windows.Forms.ToolStripMenuItem();
            this.menuEditCitation = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDeleteCitation = new System.Windows.Forms.ToolStripMenuItem();
            this.menuReplaceCitation = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuCopyCitation = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuLinkCitation = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuMain.SuspendLayout();
            this.menuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuSource});
            resources.ApplyResources(this.menuMain, "menuMain");
            this.menuMain.Name = "menuMain";
            this.menuSource.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuAddSource,
            this.toolStripSeparator1,
            this.menuAddCitation,
            this.menuEditCitation,
            this.menuDeleteCitation,
            this.menuReplaceCitation,
            this.toolStripMenuItem1,
            this.menuCopyCitation,
            this.toolStripMenuItem2,
            this.menuLinkCitation});
            this.menuSource.Name = "menuSource";
            resources.ApplyResources(this.menuSource, "menuSource");
            this.menuAddSource.Name = "menuAddSource";
            resources.ApplyResources(this.menuAddSource, "menuAddSource");
            this.menuAddCitation.Name = "menuAddCitation";
            resources.ApplyResources(this.menuAddCitation, "menuAddCitation");
            this.menuEditCitation.Name = "menuEditCitation";
            resources.ApplyResources(this.menuEditCitation, "menuEditCitation");
            this.menuDeleteCitation.Name = "menuDeleteCitation";
            resources.ApplyResources(this.menuDeleteCitation, "menuDeleteCitation");
            this.menuReplaceCitation.Name = "menuReplaceCitation";
            resources.ApplyResources(this.menuReplaceCitation, "menuReplaceCitation");
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.menuCopyCitation.Name = "menuCopyCitation";
            resources.ApplyResources(this.menuCopyCitation, "menuCopyCitation");
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            this.menuLinkCitation.Name = "menuLinkCitation";
            resources.ApplyResources(this.menuLinkCitation, "menuLinkCitation");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.menuMain.ResumeLayout(false);
            this.menuMain.PerformLayout();
		}
    }
}
