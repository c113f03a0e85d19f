using FTM.Shared;
using FTM.Shared.Controls;
using static FTM.Shared.Utils;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using TaldaTor.Shared.Data;
using TaldaTor.Shared.Interfaces;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// The view for the people for source tab.
    /// </summary>
    [SmartPart, ToolboxItem(false)]
    public partial class SourcesPeoplePlaceView : UserControl, ISourcesPeoplePlaceView
    {
        #region Data Members
        private SourcesPeoplePlaceViewPresenter _presenter;
        #endregion

        #region Public Event handlers
        /// <summary>
        /// Publishes an event when we are finished updating source links
        /// - we publish the count of source links when we are finished
        /// </summary>
        [EventPublication("SourceLinksUpdateCompleted", PublicationScope.Global)]
        public event EventHandler<EventArgs<int>> SourceLinksUpdateFinished;
        #endregion

        #region Nested Delegates
        /// <summary>
        /// Delegates used with BeginInvoke to move list updates onto the UI thread.
        /// </summary>
        public delegate void RefreshLinksListCallback();
        public delegate void InvalidateLinksListCallback();
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public SourcesPeoplePlaceView()
        {
            InitializeComponent();
            ToolStripProfessionalRenderer renderer =
                new ToolStripProfessionalRenderer(new BottomViewProfessionalColorTable());
            renderer.RoundedEdges = false;
            toolStrip.Renderer = renderer;

            lstLinks.BackColor = Settings.Default.ControlLightLightColor;

            tsbAdd.Image = GlobalResources.rpane_links;
            tsbDelete.Image = GlobalResources.unlink;
            tsbRate.Image = GlobalResources.RateArtifactStandardized;

            pictArrow.Image = GlobalResources.point_to_add_arrow;
            pictLoading.Image = GlobalResources.loading_spinner;

            panelWhatToDo.Visible = true;

            // These keys are looked up by name in lstLinks_RetrieveVirtualItem. Renaming one makes
            // IndexOfKey return -1, and the row shows no icon.
            imageList.Images.Add("person_male", GlobalResources.person_male_small);
            imageList.Images.Add("person_female", GlobalResources.person_female_small);
            imageList.Images.Add("person_fact_male", GlobalResources.person_fact_male_small);
            imageList.Images.Add("person_fact_female", GlobalResources.person_fact_female_small);
            imageList.Images.Add("place", GlobalResources.place_small);
            imageList.Images.Add("place_fact", GlobalResources.place_small);
            imageList.Images.Add("source", GlobalResources.source_small);

            // Keeps the bare header text in Tag, so UpdateLinksList can append the count without
            // stacking it, e.g. "People" becomes "People: 3" and never "People: 3: 3".
            lstLinks.Columns[0].Tag = lstLinks.Columns[0].Text;
        }
        #endregion

        #region Properties
        /// <summary>
        /// This setter-only property provides a hook-up for DI. The item will be built as
        /// the view is added (breadth-first). This is not the case when testing.
        /// </summary>
        [CreateNew]
        public SourcesPeoplePlaceViewPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;

                // The toolstrip follows read-only mode here and again in PreferencesChanged.
                if (_presenter.IsReadOnly())
                {
                    toolStrip.Enabled = false;
                }
                else
                {
                    toolStrip.Enabled = true;
                }
            }
        }
        #endregion

        #region ISources Members

        /// <summary>
        /// Lets the source view respond to changes in the program options.
        /// </summary>
        /// <param name="info">information on the program options that changed</param>
        void ISourcesPeoplePlaceView.PreferencesChanged(FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged info)
        {
            // Read-only status can change with the program options, so the toolstrip state is
            // worked out again.
            if (_presenter.IsReadOnly())
            {
                toolStrip.Enabled = false;
            }
            else
            {
                toolStrip.Enabled = true;
            }
        }

        /// <summary>
        /// This will select a given row from the people linked tab
        /// </summary>
        /// <param name="person">the person to select</param>
        void ISourcesPeoplePlaceView.SelectPerson(IPerson person)
        {
            if (lstLinks.Items.Count != 0 &&
                person != null)
            {
                // Row i shows EvidenceList[i] because the list is virtual. Every row for the
                // person is selected, since one person can appear once per fact, and the last
                // match ends up focused.
                for (int i = 0; i < lstLinks.Items.Count; i++)
                {
                    // Guards against the list having more rows than EvidenceList has entries.
                    if (i < _presenter.EvidenceList.Count &&
                        _presenter.EvidenceList[i].Item1.ID == person.ID)
                    {
                        lstLinks.Items[i].Selected = true;
                        lstLinks.FocusedItem = lstLinks.Items[i];
                        lstLinks.Items[i].EnsureVisible();
                    }
                }
            }
        }
        #endregion

        #region UI Methods

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            SetColumnWidths();
        }

        private void SetColumnWidths()
        {
            // The fact column takes the width left after the other columns, a scrollbar and a 4 px
            // margin, but is never narrower than the link column. Example: 500 - 150 - 80 - 17 - 4
            // = 249.
            colFact.Width = Math.Max(colLink.Width,
                lstLinks.Width - colLink.Width - colRating.Width - SystemInformation.VerticalScrollBarWidth - 4);
        }

        /// <summary>
        /// Refreshes the links list
        /// </summary>
        public void RefreshLinksList()
        {
            // to get around the threading issue where controls can only be changed by the
            // thread who created them - if we need to call it from a different thread, we
            // use Invoke() }:)
            if (this.InvokeRequired)
            {
                // thread-safe UI updating
                this.BeginInvoke(new RefreshLinksListCallback(UpdateLinksList));
            }
            else
            {
                // Already on the UI thread, so the list is rebuilt directly.
                UpdateLinksList();
            }
        }

        /// <summary>
        /// Rebuilds the virtual list from EvidenceList. It must run on the UI thread.
        /// </summary>
        private void UpdateLinksList ()
        {
            lstLinks.BeginUpdate();
            // Resetting to zero first makes the list request every row again, even when the new
            // count equals the old one.
            lstLinks.VirtualListSize = 0;

            if (_presenter.EvidenceList == null ||
                _presenter.EvidenceList.Count == 0)
            {
                panelWhatToDo.Visible = true;
            }
            else
            {
                try
                {
                    lstLinks.VirtualListSize = _presenter.EvidenceList.Count;
                }
                catch (Exception)
                {
                }

                panelWhatToDo.Visible = false;

                // Selects the first row so a populated list always starts with a selection.
                lstLinks.Items[0].Selected = true;
                lstLinks.FocusedItem = lstLinks.Items[0];
            }

            if (SourceLinksUpdateFinished != null)
            {
                // Publishes the final row count, which is zero when the list is empty.
                SourceLinksUpdateFinished(this, new EventArgs<int>(lstLinks.VirtualListSize));
            }

            // see if we need to enable the add button
            tsbAdd.Enabled = _presenter.SelectedSource != null;
            // Delete and rate stay disabled unless there is at least one link.
            tsbDelete.Enabled = tsbRate.Enabled = false;
            if (_presenter.EvidenceList != null)
            {
                tsbDelete.Enabled = _presenter.EvidenceList.Count != 0;
                tsbRate.Enabled = _presenter.EvidenceList.Count != 0;
            }

            // Uses the header text saved in the constructor; in virtual mode Items.Count equals
            // VirtualListSize.
            lstLinks.Columns[0].Text = lstLinks.Columns[0].Tag.ToString() + ": " + lstLinks.Items.Count.ToString();

            lstLinks.EndUpdate();

            // Also runs when there are no links, so the loading spinner never stays up.
            HideLoadingMessage();
        }

        /// <summary>
        /// Invalidates the links list
        /// </summary>
        public void InvalidateLinksList()
        {
            // to get around the threading issue where controls can only be changed by the
            // thread who created them - if we need to call it from a different thread, we
            // use Invoke() }:)
            if (this.InvokeRequired)
            {
                // thread-safe UI updating
                this.BeginInvoke(new InvalidateLinksListCallback(InvalidateLinksListUI));
            }
            else
            {
                InvalidateLinksListUI();
            }
        }

        private void InvalidateLinksListUI()
        {
            lstLinks.Invalidate();
        }

        private void HideLoadingMessage()
        {
            // Invoke blocks until the UI thread runs the change. Called from the UI thread, it
            // runs at once.
            Invoke(new Action(() =>
            {
                pictLoading.Visible = false;
                lblLoading.Visible = false;

                lstLinks.Visible = true;
            }));
        }

        public void ShowLoadingMessage()
        {
            Invoke(new Action(() =>
            {
                pictLoading.Visible = true;
                lblLoading.Visible = true;

                lstLinks.Visible = false;
            }));
        }
        #endregion

        #region Event handlers

        private void tsbAdd_Click(object sender, EventArgs e)
        {
            _presenter.LinkSourceToPerson();
        }

        private void tsbDelete_Click(object sender, EventArgs e)
        {
            // Cloning keeps the shared default format unchanged when ShowLinkStatus is removed for
            // this dialog.
            CitationFormatInfo format = ((CitationFormatInfo)CitationFormatInfo.Default.Clone());
            format.Options &= ~RtfFormatInfo.FormatOptions.ShowLinkStatus;

            if (lstLinks.SelectedIndices.Count != 0)
            {
                Tuple<IPerson, IFact, ICitation> citation = _presenter.EvidenceList[lstLinks.SelectedIndices[0]];
                string footnote = citation.Item3?.ToString(format) ?? string.Empty;

                // Caps the footnote shown in the confirmation at 1000 characters plus "...", e.g.
                // a 1500-character footnote shows as 1003.
                if (1000 < footnote.Length)
                {
                    footnote = footnote.Substring(0, 1000) + "...";
                }

                // Placeholders: {0} is the footnote after a blank line, {1} the fact type, {2} the
                // person.
                if (DialogResult.Yes == MessageBox.Show(
                    string.Format(
                        GlobalStrings.DeleteSourceLinkConfirmation,
                        "\r\r" + footnote,
                        citation.Item2?.Type.ToString(),
                        citation.Item1.ToString()),
                    GlobalStrings.UnlinkSourcePersonPlaceTitle,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question))
                {
                    // The link is removed from the fact when the fact is a citation container;
                    // otherwise it is removed from the person.
                    _presenter.DeleteSourceLink(citation.Item2 as ICitationContainer ?? citation.Item1, citation.Item3);
                }
            }
        }

        private void tsbRate_Click(object sender, EventArgs e)
        {
            if (lstLinks.SelectedIndices.Count != 0)
            {
                Tuple<IPerson, IFact, ICitation> citation = _presenter.EvidenceList[lstLinks.SelectedIndices[0]];

                if (citation.Item3 != null)
                {
                    IEvidence evidence = citation.Item3 as IEvidence;

                    // A citation that is not IEvidence opens the dialog with default evidence
                    // values.
                    EvidenceData evidenceData = new EvidenceData( );
                    if (evidence != null)
                    {
                        evidenceData.Calculated = evidence.Calculated;
                        evidenceData.Clear = evidence.Clear;
                        evidenceData.Direct = evidence.Direct;
                        evidenceData.Justification = evidence.Justification;
                        evidenceData.Original = evidence.Original;
                        evidenceData.Primary = evidence.Primary;
                        evidenceData.Score = evidence.Score;
                        evidenceData.Footnote = citation.Item3.ToString();
                    }

                    InstrumentationTracer.TraceEvent(TraceEventType.Information, (int)InstrumentationEventType.UserAction, "Sources.RateCitation", null);

                    // Passed by ref, so the score and flag written to the row below come from the
                    // dialog's result.
                    _presenter.RateDialog(ref evidenceData, citation);

                    try
                    {
                        if (lstLinks.SelectedIndices[0] > -1 &&
                            lstLinks.Items[lstLinks.SelectedIndices[0]].SubItems[colRating.Index] != null)
                        {
                            // Rating text is the score followed by the Calculated flag, e.g.
                            // "3True", which is the form lstLinks_DrawSubItem parses.
                            lstLinks.Items[lstLinks.SelectedIndices[0]].SubItems[colRating.Index].
                                Text = (evidenceData.Score.ToString() + evidenceData.Calculated.ToString());
                        }
                        else
                        {
                            lstLinks.Items[0].SubItems[colRating.Index].
                                Text = (evidenceData.Score.ToString() + evidenceData.Calculated.ToString());
                        }
                    }
                    catch (NullReferenceException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Handles the selection changing on the list of source links.
        /// </summary>
        /// <param name="sender">list view</param>
        /// <param name="e">args</param>
        private void lstLinks_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Delete and rate act on the selected row, so they need a selection.
            tsbDelete.Enabled = lstLinks.SelectedIndices.Count != 0;
            tsbRate.Enabled = lstLinks.SelectedIndices.Count != 0;
        }

        /// <summary>
        /// Handles getting the extended information for an item in the list view.
        /// </summary>
        /// <param name="sender">the list view</param>
        /// <param name="e">information on the specific extended information needed</param>
        private void lstLinks_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            // Three cells, one per column. The list always needs an item back, so rows beyond
            // EvidenceList get this blank one.
            ListViewItem extendedInfo = new ListViewItem(new string[3] { "", "", "" });
            // Default rating: a score of zero with the flag false, which draws four empty stars.
            extendedInfo.SubItems[colRating.Index].Text = "0False";
            if (_presenter.EvidenceList.Count > e.ItemIndex)
            {
                extendedInfo.SubItems[colLink.Index].Text =
                    _presenter.EvidenceList[e.ItemIndex].Item1.Name.ToString("R");

                // The fact text is only shown when both the fact and the citation are present.
                if (_presenter.EvidenceList[e.ItemIndex].Item2 != null &&
                    _presenter.EvidenceList[e.ItemIndex].Item3 != null)
                {
                    extendedInfo.SubItems[colFact.Index].Text =
                        string.Format(
                            "{0}: {1}",
                            _presenter.EvidenceList[e.ItemIndex].Item2.Type,
                            _presenter.EvidenceList[e.ItemIndex].Item2);
                }

                // set the evidence score
                IEvidence evidence = _presenter.EvidenceList[e.ItemIndex].Item3 as IEvidence;
                if (evidence != null)
                {
                    extendedInfo.SubItems[colRating.Index].Text =
                        (evidence.Score.ToString() + evidence.Calculated.ToString());
                }

                // Tag carries the whole person/fact/citation tuple for the row.
                extendedInfo.Tag = _presenter.EvidenceList[e.ItemIndex];

                // pick the icon by the person's sex
                if (_presenter.EvidenceList[e.ItemIndex].Item1.Sex == Sex.Male)
                {
                    // Any sex other than Male gets the female icon.
                    extendedInfo.ImageIndex = imageList.Images.IndexOfKey("person_fact_male");
                }
                else
                {
                    extendedInfo.ImageIndex = imageList.Images.IndexOfKey("person_fact_female");
                }
            }
            // Always set; a virtual ListView throws if this event leaves the item unset.
            e.Item = extendedInfo;
        }

        /// <summary>
        /// Handles jumping to the person to which the selected source is linked.
        /// </summary>
        /// <param name="sender">the list view</param>
        /// <param name="e">args</param>
        private void lstLinks_DoubleClick(object sender, EventArgs e)
        {
            if (lstLinks.SelectedIndices.Count != 0)
            {
                int selectIndex = lstLinks.SelectedIndices[0];
                // Guards against EvidenceList having shrunk since the selection was made.
                if (selectIndex < _presenter.EvidenceList.Count && selectIndex >= 0)
                {
                    Tuple<IPerson, IFact, ICitation> citation = _presenter.EvidenceList[selectIndex];

                    _presenter.GotoLinkedPerson(citation.Item1, citation.Item2);
                }
            }
        }

        /// <summary>
        /// Augment the normal keyboard behaviors for this list box by handling
        /// special actions taken with the keyboard.
        /// </summary>
        /// <param name="sender">the list box</param>
        /// <param name="e">event args</param>
        private void lstLinks_KeyDown(object sender, KeyEventArgs e)
        {
            // check for opening a person by pressing return
            if (e.KeyCode == Keys.Return)
            {
                // Enter reuses the double-click handler, which ignores its arguments, so null is
                // passed.
                lstLinks_DoubleClick(this, null);
            }
        }

        /// <summary>
        /// Augment the normal keyboard behaviors for this list box by handling
        /// special actions taken with the keyboard.
        /// </summary>
        /// <param name="sender">the list box</param>
        /// <param name="e">event args for the press</param>
        private void lstLinks_KeyUp(object sender, KeyEventArgs e)
        {
            // look for the delete key - on key up instead of
            // key down to make sure the system doesn't beep, etc.
            if (e.KeyCode == Keys.Delete)
            {
                // Reuses the toolbar handler, which ignores its arguments.
                tsbDelete_Click(this, null);
            }
        }

        /// <summary>
        /// Handles the drawing of the person link list column header.
        /// </summary>
        /// <remarks>
        /// We want to let the OS draw the header.
        /// </remarks>
        /// <param name="sender">the list view</param>
        /// <param name="e">gives us the graphics and other info for drawing</param>
        private void lstLinks_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            // The OS draws the header; only the rows are owner-drawn.
            e.DrawDefault = true;
        }

        /// <summary>
        /// Handles the drawing of the person link list view data.
        /// </summary>
        /// <param name="sender">the list view</param>
        /// <param name="e">gives us the graphics and other fun stuff</param>
        private void lstLinks_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // see if the item is selected
            bool isSelected = 0 !=
                (e.ItemState & ListViewItemStates.Selected) &&
                e.Item.Selected;

            // we want to make the rectangle for the selection end some pixels before the end
            // of the item text - in the places list, we have directions for locating the place,
            // and we don't want it to look like you could click on that, so we inset the
            // end of the highlight
            int selectedItemInsetWithoutDirections = 14;

            // Unfocused rows keep the control's own colors.
            Color backGround = BackColor;
            Color foreGround = ForeColor;
            // A focused row, or a row with no state while the list has focus, gets the highlight.
            // Color scheme 0 uses the application palette; any other value uses the system colors.
            if ((0 != (e.ItemState & ListViewItemStates.Focused)
                ||
                (0 == e.ItemState && lstLinks.Focused))
                )
            {
                if (0 == Settings.Default.ColorScheme)
                {
                    backGround = Settings.Default.ControlDarkDarkColor;
                    foreGround = Settings.Default.HighlightTextColor;
                }
                else
                {
                    backGround = SystemColors.Highlight;
                    foreGround = SystemColors.HighlightText;
                }
            }
            else if (e.Item.Focused)
            {
                // A focused row without the focused state gets a half-transparent (alpha 128)
                // tint.
                backGround =
                    Color.FromArgb(128, Settings.Default.ControlDarkColor);
            }

            if (colLink.Index == e.ColumnIndex)
            {
                if (isSelected)
                {
                    // shift icon area to the left
                    Rectangle iconArea = e.Bounds;
                    // The icon gets the image list's size, a 4 px left inset, and moves 2 px down
                    // with large fonts.
                    iconArea.Width = lstLinks.SmallImageList.ImageSize.Width;
                    iconArea.Height = lstLinks.SmallImageList.ImageSize.Height;
                    iconArea.X += 4;

                    iconArea.Y = iconArea.Y + (Settings.Default.LargeFonts ? 2 : 0);

                    // only try to draw the image if one was given
                    if (e.Item.ImageIndex >= 0)
                    {
                        DrawImage(e.Graphics, iconArea, backGround, lstLinks.SmallImageList.Images[e.Item.ImageIndex], e.Item.Selected);
                    }

                    Rectangle fillRect = e.Bounds;
                    // The fill starts just after the icon and keeps the same right edge, e.g.
                    // bounds X 0, width 200 and an icon at X 4, width 16 give a fill at X 20,
                    // width 180.
                    fillRect.X = iconArea.X + iconArea.Width;
                    fillRect.Width -= fillRect.X - e.Bounds.X;
                    FillRectangle(e.Graphics, fillRect, backGround);

                    Rectangle textRect = e.Bounds;
                    textRect.X = iconArea.X + iconArea.Width;
                    textRect.Width -= selectedItemInsetWithoutDirections;
                    DrawText(e.Graphics, textRect, foreGround, e.Item.Text);
                }
            }
            else if (colFact.Index == e.ColumnIndex)
            {
                // Unselected fact cells fall through to default drawing at the end of this method.
                if (isSelected)
                {
                    // now draw the selected item highlight
                    FillRectangle(e.Graphics, e.Bounds, backGround);

                    // fill the text last so it's on the top of the highlight
                    Rectangle textRect = e.Bounds;
                    textRect.X += 4;
                    DrawText(e.Graphics, textRect, foreGround, e.SubItem.Text);
                }
            }
            else if (colRating.Index == e.ColumnIndex)
            {
                // draw the rating stars
                int score = int.Parse(e.SubItem.Text.Substring(0, 1));
                // Only the first character is read as the score, so scores must be a single digit.
                // The rest must parse as a bool; true draws gold stars and false draws blue ones.
                bool isPrimary = bool.Parse(e.SubItem.Text.Substring(1));
                Image STAR_EMPTY = GlobalResources.star_empty_small;

                Image STAR_FULL = (isPrimary ? GlobalResources.star_gold_small :
                    GlobalResources.star_blue_small);

                if (e.Item.Selected)
                {
                    Brush backBrush = new SolidBrush(backGround);
                    using (backBrush)
                    {
                        e.Graphics.FillRectangle(backBrush, e.Bounds);
                    }
                }

                Rectangle rct = e.Bounds;
                // Centres the star row vertically in the cell.
                rct.Y += (rct.Height - STAR_EMPTY.Height) / 2;
                rct.Width = STAR_EMPTY.Width;
                rct.Height = STAR_EMPTY.Height;

                // Draw each of the stars
                for (int i = 1; i <= 4; i++)
                {
                    // Four stars are always drawn, so a score of 4 or more fills them all and a
                    // score of 0 leaves them all empty.
                    if (score >= i)
                    {
                        e.Graphics.DrawImage(STAR_FULL, rct);
                    }
                    else
                    {
                        e.Graphics.DrawImage(STAR_EMPTY, rct);
                    }

                    rct.X += STAR_EMPTY.Width;
                }
            }

            // Unselected text cells are left to the OS. The rating cell is always owner-drawn
            // because its stars are not text.
            if (!isSelected &&
                colRating.Index != e.ColumnIndex)
            {
                e.DrawDefault = true;
            }
        }
        #endregion

        /// <summary>
        /// Draw an image in a region.
        /// </summary>
        /// <param name="graphics">graphics of the list</param>
        /// <param name="imageRegion">region in which to draw the image</param>
        /// <param name="backColor">back color of the item</param>
        /// <param name="itemImage">image for the item</param>
        /// <param name="isSelected">whether or not the item is selected</param>
        private void DrawImage(Graphics graphics, Rectangle imageRegion, Color backColor, Image itemImage, bool isSelected)
        {
            // The image is drawn first; when the row is selected, a 0.75 mask of the back color is
            // laid over it.
            graphics.DrawImage(itemImage, imageRegion);

            if (isSelected)
            {
                Shared.Controls.ImageProcessing.ImageUtils.DrawMaskedImage(graphics,
                    itemImage, imageRegion, backColor, 0.75f);
            }
        }

        /// <summary>
        /// Draw text in a region.
        /// </summary>
        /// <param name="graphics">graphics of the list</param>
        /// <param name="textRegion">region in which to draw the text</param>
        /// <param name="textColor">color of the text</param>
        /// <param name="itemText">the text</param>
        private void DrawText(Graphics graphics, Rectangle textRegion, Color textColor, string itemText)
        {
            StringFormat format = new StringFormat(StringFormat.GenericDefault);
            using (format)
            {
                format.LineAlignment = StringAlignment.Center;
                format.FormatFlags = StringFormatFlags.LineLimit;
                format.Trimming = StringTrimming.EllipsisCharacter;
                Brush textBrush = new SolidBrush(textColor);
                using (textBrush)
                {
                    // Restores the smoothing mode so later drawing on the same Graphics is
                    // unaffected.
                    SmoothingMode mode = graphics.SmoothingMode;
                    graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    graphics.DrawString(itemText, Font, textBrush, textRegion, format);
                    graphics.SmoothingMode = mode;
                }
            }
        }

        /// <summary>
        /// Fill a rectangle with a given color.
        /// </summary>
        /// <param name="graphics">graphics of the list</param>
        /// <param name="fillRegion">region to fill with the color</param>
        /// <param name="fillColor">color to fill in the region</param>
        private void FillRectangle(Graphics graphics, Rectangle fillRegion, Color fillColor)
        {
            Brush fillBrush = new SolidBrush(fillColor);
            using (fillBrush)
            {
                graphics.FillRectangle(fillBrush, fillRegion);
            }
        }

        private void contextMenu_Opening(object sender, CancelEventArgs e)
        {
            // set the default text
            menuUnlink.Text = GlobalStrings.Unlink;
            menuGoto.Text = GlobalStrings.GoTo;

            // decide which options are enabled
            menuUnlink.Enabled = (1 <= lstLinks.SelectedIndices.Count);
            // Go to, edit and rate need exactly one row, while unlink is enabled for one or more.
            menuGoto.Enabled = 1 == lstLinks.SelectedIndices.Count;
            menuEditPerson.Enabled = 1 == lstLinks.SelectedIndices.Count;
            menuRate.Enabled = 1 == lstLinks.SelectedIndices.Count;

            // update text based on selection(s)
            if (1 == lstLinks.SelectedIndices.Count)
            {
                // Uses the row's first column text in the menu captions.
                string person = lstLinks.Items[lstLinks.SelectedIndices[0]].Text;

                menuUnlink.Text = string.Format(GlobalStrings.UnlinkSourceFrom, person);
                menuGoto.Text = string.Format(GlobalStrings.GoToDest, person);
            }

            // disable menu options if in read-only mode
            if (_presenter.IsReadOnly())
            {
                // Read-only mode overrides the selection-based choices above.
                menuUnlink.Enabled = false;
                addNewLinkToPersonToolStripMenuItem.Enabled = false;
                menuRate.Enabled = false;
            }
        }

        private void menuEditPerson_Click(object sender, EventArgs e)
        {
            if (lstLinks.SelectedIndices.Count != 0)
            {
                Tuple<IPerson, IFact, ICitation> citation = _presenter.EvidenceList[lstLinks.SelectedIndices[0]];
                _presenter.EditPerson(citation.Item1);
            }
        }
    }
}
