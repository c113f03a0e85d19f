/*
 * Provides a smart-part view built on CollectionView whose only logic of its own is the link to
 * its presenter. The injector builds a new presenter and hands it in through the write-only
 * Presenter property, and InitializeComponent adds no controls.
 */
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

using TaldaTor.Shared.Interfaces;

using FTM.Shared;
using FTM.UI.Common;

namespace FTM.UI.SourceModule
{
	/// <summary>
	/// Lists the Source records in a collection of items.
	/// </summary>
	[SmartPart]
    public class SourceCollectionView : CollectionView, ISourceCollectionView
	{
        #region Private Data

        private SourceCollectionViewPresenter _presenter;
        private IContainer components;

        #endregion

        #region Construction

        public SourceCollectionView()
		{
            InitializeComponent();
        }

        #endregion

        #region Public Properties

        [CreateNew]
		public SourceCollectionViewPresenter Presenter
		{
            set
            {
                _presenter = value;
                // Points the presenter back at this view so it can drive it; a null value would
                // throw here.
                _presenter.View = this;
            }
        }

        #endregion

        #region Private Methods

        #region InitializeComponent

        private void InitializeComponent()
		{
        }

        #endregion

        #endregion
    }
}
