/*
 * Lets the user pick a person from a virtual list, see that person's own facts and relationship
 * facts grouped by fact type, and attach the dialog's citations to the chosen facts. Load awaits
 * the presenter's sorted people list, sizes the virtual list and preselects the last linked person
 * or the first row. Selecting a person by click, by the find buttons, or by asynchronous search
 * results arriving through SearchResult all goes through SelectFactListViewItem, which rebuilds
 * lstFacts. OK runs CanAttachSource first, then sets Person and Fact and hands every selected fact
 * to the presenter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FTM.Data.Sort;
using FTM.Shared;
using FTM.Shared.Controls;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using TaldaTor.Shared.Data;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.SourceModule
{
	[ToolboxItem(false), SmartPart]
	public partial class SourceLinkToPersonPlaceDialog : UserControl, ISourceLinkToPersonPlaceDialog, ISmartPartInfoProvider, ISearchUIInterface
	{
		#region Data Members

		/// <summary>
		/// Null until Load finishes, which several handlers check; disposed in the Disposed
		/// handler.
		/// </summary>
		private IFtmPersonSortedList _sortedPeopleList;
		private IPerson _personSelected;
		private FindPersonManager _findPersonManager;

		private Form _parent;
		/// <summary>
		/// True only while the constructor runs, so size changes raised by InitializeComponent are
		/// not written to settings.
		/// </summary>
		private readonly bool _initializing;
		/// <summary>
		/// Guards against reentry: selecting a row in lstPeople inside SelectFactListViewItem
		/// raises SelectedIndexChanged, which calls it again. The nested call only clears lstFacts,
		/// which is still empty at that point because facts are added afterwards.
		/// </summary>
		private bool _inSelect;
		/// <summary>
		/// Starting point for the find buttons, which search from one row before or after it.
		/// </summary>
		private int _selectedIndex;
		private SourceLinkToPersonPlaceDialogPresenter _presenter;

		#endregion

		#region Constructors

		public SourceLinkToPersonPlaceDialog()
		{
			_initializing = true;
			InitializeComponent();

			btnFindPrev.Image = GlobalResources.NavStackBackButton;
			btnFindNext.Image = GlobalResources.NavStackForwardButton;
			// The link image must stay at index 0: AddFactToList marks linked facts with
			// ImageIndex 0 and CanAttachSource tests for it.
			imageList.Images.Add(GlobalResources.link_chain);
			label1.Image = GlobalResources.link_chain;

			lstFacts.ListViewItemSorter = new LinkFactListViewColumnSorter();
			helpProvider.HelpNamespace = Utils.GetHelpFilePath();
			_initializing = false;

			Disposed += SourceLinkToPersonPlaceDialog_Disposed;
			// The manager is given this dialog as its search UI and reports matches back through
			// SearchResult.
			_findPersonManager = new FindPersonManager(this);
		}

		void SourceLinkToPersonPlaceDialog_Disposed(object sender, EventArgs e)
		{
			if (_sortedPeopleList != null)
			{
				_sortedPeopleList.Dispose();
				_sortedPeopleList = null;
			}
			_findPersonManager.Cancel();
		}

		/// <summary>
		/// The presenter must already be set through the Presenter setter, because Load calls it
		/// straight away.
		/// </summary>
		private async void SourceLinkToPersonPlaceDialog_Load(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;

			_sortedPeopleList = await _presenter.LoadPeople();
			try
			{
				lstPeople.VirtualListSize = _sortedPeopleList.Count;
			}
			catch (Exception)
			{
			}

			// Preselects the last linked person if still in the list, otherwise row 0; selecting a
			// row raises SelectedIndexChanged, which fills lstFacts.
			if (_sortedPeopleList.Count != 0)
			{
				int index = 0;
				IPerson person = _presenter.LastLinkedPerson;
				if (person != null && _sortedPeopleList.Contains(person.ID))
				{
					index = _sortedPeopleList.IndexOf(person.ID);
				}
				lstPeople.Items[index].Selected = true;
				lstPeople.EnsureVisible(index);
			}

			// Captured here so SizeChanged can save the hosting form's size; until then no size is
			// saved.
			_parent = (Form)Parent;
			Cursor = Cursors.Default;
		}

		private void SourceLinkToPersonPlaceDialog_SizeChanged(object sender, EventArgs e)
		{
			if (!_initializing && _parent != null)
			{
				Settings.Default.SourceLinkToPersonPlaceDialogSize = _parent.Size;
			}

			// Long month names need a wider date column; the name column takes the rest, e.g. a
			// 500 px list, 90 px date column and 17 px scrollbar give 500-90-17-4 = 389 px.
			colBirthDate.Width = Settings.Default.DateOutputFormatString.Contains("Mmmm") ? 130 : 90;
			colName.Width = lstPeople.Width - colBirthDate.Width - SystemInformation.VerticalScrollBarWidth - 4;
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// The base handles the key first; F1 then always opens help and is reported as
			// handled.
			bool retval = base.ProcessCmdKey(ref msg, keyData);
			if (keyData == Keys.F1)
			{
				btnHelp_Click(null, null);
				retval = true;
			}
			return retval;
		}

		public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
		{
			ISmartPartInfo spi;
			// For a window smart part, builds a modal, sizable, centred window using the saved
			// size and a 700x400 minimum; any other requested type is created with its default
			// constructor.
			if (smartPartInfoType.IsAssignableFrom(typeof(Microsoft.Practices.SmartClient.Library.Workspaces.WindowSmartPartInfo)))
			{
				// WindowSmartPart
				var wspi = new Microsoft.Practices.SmartClient.Library.Workspaces.WindowSmartPartInfo
				{
					Modal = true,
					ControlBox = true,
					MinimizeBox = false,
					MaximizeBox = false,
					Width = Settings.Default.SourceLinkToPersonPlaceDialogSize.Width,
					Height = Settings.Default.SourceLinkToPersonPlaceDialogSize.Height
				};

				wspi.Keys["AcceptButton"] = btnOK;
				wspi.Keys["CancelButton"] = btnCancel;
				wspi.Keys["MinimumSize"] = new Size(700, 400);
				wspi.Keys["FormBorderStyle"] = FormBorderStyle.Sizable;
				wspi.Keys["FormStartPosition"] = FormStartPosition.CenterParent;
				wspi.Keys["ShowInTaskBar"] = false;
				wspi.Keys["ShowIcon"] = false;

				spi = wspi;
			}
			else  // return default object if object does type does not match the parameter
				spi = Activator.CreateInstance(smartPartInfoType) as ISmartPartInfo;

			if (spi != null)
			{
				string title = string.Empty;
				// The title names the citation only when exactly one is linked; otherwise it stays
				// empty.
				if (Source != null && Source.Count == 1)
				{
					// The footnote-number option is cleared on a clone, not on
					// CitationFormatInfo.Default itself.
					var formatInfo = (RtfFormatInfo)CitationFormatInfo.Default.Clone();
					formatInfo.Options &= ~RtfFormatInfo.FormatOptions.FootnoteNumber;
					title = GlobalStrings.LinkTo + Source[0].ToString(formatInfo);
				}
				spi.Title = title;
				spi.Description = string.Empty;
			}
			return spi;
		}

		#endregion

		#region ISourceLinkToPersonPlaceDialog Implementation

		public IList<ICitation> Source { get; set; }

		public IPerson Person { get; set; }

		public IFact Fact { get; set; }

		[CreateNew]
		public SourceLinkToPersonPlaceDialogPresenter Presenter
		{
			set
			{
				// Links the presenter back to this view and disables the whole control when the
				// presenter reports read-only.
				_presenter = value;
				_presenter.View = this;

				// Disable controls if source is read-only
				Enabled = !_presenter.IsReadOnly();
			}
		}

		#endregion

		#region Control Event Handlers

		private void txtFind_KeyDown(object sender, KeyEventArgs e)
		{
			// Up and Down in the find box move the people selection one row, never past the first
			// or last row, and move focus to the list before clearing the text.
			if (0 < lstPeople.SelectedIndices.Count)
			{
				var index = lstPeople.SelectedIndices[0];
				// DOWN key
				if (e.KeyCode == Keys.Down && index < lstPeople.VirtualListSize - 1)
				{
					lstPeople.Focus();
					lstPeople.SelectItemByIndex(index + 1);
					e.Handled = true;
					txtFind.Text = string.Empty;
					return;
				}
				// UP key
				if (e.KeyCode == Keys.Up && 0 < index)
				{
					lstPeople.Focus();
					lstPeople.SelectItemByIndex(index - 1);
					e.Handled = true;
					txtFind.Text = string.Empty;
				}
			}
		}

		private void txtFind_TextChanged(object sender, EventArgs e)
		{
			// A text change while the box is unfocused, such as the clearing done in
			// txtFind_KeyDown after focus has moved, cancels any pending search instead of
			// starting one.
			if (!txtFind.Focused)
			{
				_findPersonManager.Cancel();
				return;
			}

			// Find match among names
			if (0 < lstPeople.VirtualListSize)
			{
				btnFindPrev.Enabled = txtFind.Text.Length != 0;
				btnFindNext.Enabled = txtFind.Text.Length != 0;
				// The search task is not awaited; matches come back through SearchResult.
				_findPersonManager.SearchAsync(_sortedPeopleList, txtFind.Text, _presenter.IsReverseNameUsed).Forget();
			}
			txtFind.Focus();
		}

		private void btnFindPrev_Click(object sender, EventArgs e)
		{
			if (0 < lstPeople.VirtualListSize)
			{
				// Searches backward from the row before the current one, e.g. from 9 when row 10
				// is selected; -1 means no match and leaves the selection as it is.
				int index = _sortedPeopleList.FindPrevIndexAmongName(txtFind.Text, _selectedIndex - 1, _presenter.IsReverseNameUsed);
				if (index != -1)
				{
					SelectFactListViewItem(index);
				}
			}
		}

		private void btnFindNext_Click(object sender, EventArgs e)
		{
			if (0 < lstPeople.VirtualListSize)
			{
				int index = _sortedPeopleList.FindNextIndexAmongName(txtFind.Text, _selectedIndex + 1, _presenter.IsReverseNameUsed);
				if (index != -1)
				{
					SelectFactListViewItem(index);
				}
			}
		}

		// Populate Virtual lstPeople
		private void lstPeople_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			// Rows can be requested before Load has produced the list, so they are drawn blank.
			if (_sortedPeopleList == null)
			{
				e.Item = new ListViewItem(string.Empty);
				return;
			}

			var person = _sortedPeopleList[e.ItemIndex];
			e.Item = new ListViewItem(person.ToString("R"));
			e.Item.SubItems.Add((person.Birth != null && person.Birth.Date != null) ? person.Birth.Date.ToString() : string.Empty);
		}

		private void lstPeople_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (0 < lstPeople.SelectedIndices.Count)
			{
				SelectFactListViewItem(lstPeople.SelectedIndices[0]);
			}
			else
			{
				// With no person selected the fact list is emptied, and EnableOkButton then
				// disables OK.
				lstFacts.Items.Clear();
			}
			EnableOkButton();
		}

		private void lstFacts_DoubleClick(object sender, EventArgs e)
		{
			// Double-clicking a fact goes through the same checks as pressing OK.
			btnOK.PerformClick();
		}

		private void lstFacts_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableOkButton();
		}

		private void lstFacts_SizeChanged(object sender, EventArgs e)
		{
			// Date and person columns split the remaining width equally, e.g. 400-80-17-4 = 299
			// gives 149 each, with integer division dropping the odd pixel.
			int width = lstFacts.Width - colPreferred.Width - SystemInformation.VerticalScrollBarWidth - 4;
			colDate.Width = width / 2;
			colPerson.Width = width / 2;
		}

		#endregion

		#region Helper Methods

		void SelectFactListViewItem(int index)
		{
			Cursor = Cursors.WaitCursor;
			lstFacts.BeginUpdate();
			lstFacts.Visible = false;
			lstFacts.Items.Clear();

			// An out-of-range index, a null list or a reentrant call only clears the list and
			// re-sorts the groups.
			if (0 <= index && index < _sortedPeopleList?.Count
				&& !_inSelect)
			{
				_inSelect = true;
				_selectedIndex = index;
				_personSelected = _sortedPeopleList[index];
				lstPeople.Items[index].Selected = true;
				if (!lstPeople.Focused)
				{
					// When the selection did not come from the list itself, scrolls so the
					// selected row is fourth from the top, e.g. index 10 gives TopItem 7; short
					// lists and indexes up to 2 scroll to the top.
					if (lstPeople.VirtualListSize > 6 && index > 2)
						lstPeople.TopItem = lstPeople.Items[index - 3];
					else
						lstPeople.TopItem = lstPeople.Items[0];
				}

				foreach (var fact in _personSelected.Facts.GetAll())
				{
					// Only the person's own facts skip the no-information type; relationship facts
					// are not filtered.
					if (fact.Type.ID != FactTypeID.NoInformation)
						AddFactToList(fact, null);
				}

				foreach (var relationship in _personSelected.GetRelationships(false))
				{
					foreach (var fact in relationship.Facts.GetAll())
					{
						// Relationship facts show the other party of the relationship in the
						// person column.
						if (_personSelected.Equals(relationship.Primary))
						{
							AddFactToList(fact, relationship.Secondary);
						}
						else
						{
							AddFactToList(fact, relationship.Primary);
						}
					}
				}

				// Select the 1st
				if (0 != lstFacts.Items.Count)
				{
					lstFacts.Items[0].Selected = true;
					lstFacts.TopItem = lstFacts.Items[0];
				}

				EnableOkButton();
				_inSelect = false;
			}

			// Groups are re-added sorted by header so fact types appear alphabetically, then items
			// are ordered by the column sorter set in the constructor.
			var listViewGroups = lstFacts.Groups.Cast<ListViewGroup>().ToList();
			lstFacts.Groups.Clear();
			listViewGroups.Sort(delegate (ListViewGroup g1, ListViewGroup g2) { return g1.Header.CompareTo(g2.Header); });
			lstFacts.Groups.AddRange(listViewGroups.ToArray());
			lstFacts.Sort();

			lstFacts.Visible = true;
			lstFacts.EndUpdate();
			Cursor = Cursors.Default;
		}

		// Add fact to list
		private void AddFactToList(IFact fact, IPerson person)
		{
			// The fact type string serves as both group key and header, so one group is reused for
			// each type.
			var group = lstFacts.Groups[fact.Type.ToString()] ?? lstFacts.Groups.Add(fact.Type.ToString(), fact.Type.ToString());
			var isPreferred = Utils.FactIsPreferred(fact.Owner as IFactContainer, fact);
			var item = lstFacts.Items.Add(fact.ToString());
			item.SubItems.Add(person != null ? person.Name.ToString() : string.Empty);
			item.SubItems.Add(isPreferred ? GlobalStrings.Preferred : string.Empty);
			// OK and CanAttachSource read the fact back from this tag.
			item.Tag = new EventArgs<IFact>(fact);
			item.Group = group;

			// Check if already linked
			int linkedSources = 0;
			// The link image is shown only when the fact already has every citation in Source; a
			// fact with one of two citations stays unmarked.
			foreach (var citation in Source)
			{
				var id = citation.ID;
				if (fact.Citations.Get(id) != null)
				{
					linkedSources++;
				}
			}
			if (linkedSources == Source.Count)
			{
				item.ImageIndex = 0;
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// Setting DialogResult to None keeps the form open even though btnOK carries
			// DialogResult.OK.
			if (Source == null || !CanAttachSource())
			{
				Person = null;
				Fact = null;
				((Form)Parent).DialogResult = DialogResult.None;
				return;
			}

			if (_sortedPeopleList != null)
			{
				Person = _sortedPeopleList[lstPeople.SelectedIndices[0]];
				var factList = lstFacts.SelectedItems.OfType<ListViewItem>().Select(c => ((EventArgs<IFact>)c.Tag).Data).ToList();
				// Fact holds only the last selected fact, while the presenter receives all of
				// them.
				Fact = factList.LastOrDefault();
				_presenter.AttachSourceToPersonFacts(Person, factList, Source);
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			Person = null;
			Fact = null;
		}

		private void btnHelp_Click(object sender, EventArgs e)
		{
			HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
		}

		private void EnableOkButton()
		{
			var isFactSelected = 0 < lstFacts.SelectedIndices.Count;
			btnOK.Enabled = isFactSelected;
		}

		private bool CanAttachSource()
		{
			if (_sortedPeopleList == null) return false;

			// Sets Person as a side effect before checking the selection.
			Person = _sortedPeopleList[lstPeople.SelectedIndices[0]];

			var linkedFacts = string.Empty;
			foreach (ListViewItem item in lstFacts.SelectedItems)
			{
				var fact = ((EventArgs<IFact>)item.Tag).Data;
				// Any one selected fact that is already marked blocks the whole attach, and the
				// message lists every such fact.
				if (item.ImageIndex == 0)
				{
					if (!string.IsNullOrEmpty(linkedFacts))
					{
						linkedFacts += "\n";
					}
					linkedFacts += string.Format("- {0}: {1}", fact.Type.ToString(), fact.ToString());
				}
			}
			if (!string.IsNullOrEmpty(linkedFacts))
			{
				var sourceText = string.Join("; ", Source.Select(s => s.ToString().RtfToText()));
				MessageBox.Show(string.Format(GlobalStrings.HasAlreadyBeenLinkedTo, sourceText, Person.Name.ToString()) + string.Format("\n\n{0}", linkedFacts)
					, GlobalStrings.UnableToLinkSourceItem);
				return false;
			}
			return true;
		}

		#endregion

		#region ISearchUI Implementation

		public void SearchResult(int index)
		{
			// Drops results when the find box has lost focus, the dialog is hidden, or no match
			// was found.
			if (txtFind.Focused
				&& Visible
				&& index > -1)
			{
				SelectFactListViewItem(index);
			}
		}

		public void BeginSearch()
		{
		}

		public void EndSearch()
		{
		}

		#endregion

		#region System Event Handlers

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The people list is released in the Disposed handler, not here.
				if (_presenter != null)
				{
					_presenter.Dispose();
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
