/*
 * User control for the sources media tab; it hosts the media tab view that its presenter builds
 * and reports whether the media tab is the visible bottom view. Setting the injected presenter
 * links presenter and view, fills the control with the tab view, and lets DisplayMedia pass
 * citations on to the presenter.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.SourceModule
{
    [SmartPart]
    [ToolboxItem(false)]
    public class SourcesMediaView : UserControl, ISourcesMediaView
    {
        private SourcesMediaViewPresenter viewPresenter = null;
        private Media.Views.MediaTabView mediaTabView;

        /// <summary>
        /// The presenter's MediaTabView getter creates the tab view and sets its options, so it
        /// must be read here before InitializeMediaList uses it.
        /// </summary>
        [CreateNew]
        public SourcesMediaViewPresenter Presenter
        {
            set
            {
                viewPresenter = value;
                viewPresenter.View = this;
                mediaTabView = viewPresenter.MediaTabView;
                mediaTabView.Dock = DockStyle.Fill;
                Controls.Add(mediaTabView);
            }
        }

        public SourcesMediaView()
        {
            InitializeComponent();
        }

        public void DisplayMedia(ICitation citation)
        {
            viewPresenter.InitializeMediaList(citation);
        }

        public bool IsViewActive
        {
            get
            {
                // Active only when the grandparent control is a SourcesBottomView whose active
                // bottom view is Media; any other layout gives false.
                if (Parent == null)
                {
                    return false;
                }

                SourcesBottomView sourcesBottomView = Parent.Parent as SourcesBottomView;
                if (sourcesBottomView == null || sourcesBottomView.ActiveBottomView != ActiveBottomView.Media)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The presenter, the tab view and the designer components are each disposed once and then
        /// set to null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (viewPresenter != null)
                {
                    viewPresenter.Dispose();
                    viewPresenter = null;
                }
                if (mediaTabView != null)
                {
                    mediaTabView.Dispose();
                    mediaTabView = null;
                }
                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourcesMediaView));
            this.SuspendLayout();
            // 
            // SourcesMediaView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "SourcesMediaView";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }
        #endregion
    }
}
