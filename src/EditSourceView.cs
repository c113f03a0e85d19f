using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Sources;
using FTM.Data.Sort;
using FTM.Shared;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// EditSourceView contains all UI for editing the Source generic message
    /// The censensus of all the editors was to loose control between Enter and Leave events, since the only
    /// proper time to put the error in is the time that losing focus would happen.
    /// </summary>
    [ToolboxItem(false), SmartPart]
    public class EditSourceView : UserControl, IEditSourceView
    {
        #region Private Fields
        // Parameters for guarding save activity
        private bool _saveChanges;
        /// <summary>
        /// Set by TextChanged only after the user has entered the box; Leave reports the change and
        /// clears the flag.
        /// </summary>
        private bool _citationTextChanged;
        private bool _locationTextChanged;
        private bool _webLinkTextChanged;
        private bool _footnoteTextChanged;

        // Flags indicating if the fields had Enter called and so the user might be able to create a change.
        private bool _citationTextUserEntered;
        private bool _detailsTextUserEntered;
        private bool _webLinkTextUserEntered;
        
        // To make our work easier to do the multiattribute we will create a separate RichTextBox that has no control 
        // box and never becomes visible.  This is because the RichTextBoxEx that we use does not make the selected 
        // attributes easily programmed when assignments are taking place.
        private RichTextBox _hiddenRTB;
        private Font _origFontFootnote;
        private FontStyle _styleFootnote;

        // Source that is being edited
        private IMasterSource _selectedMasterSource;
        private IRepository _selectedRepository;
        /// <summary>
        /// Set when PreviewKeyDown applies Ctrl+U or Ctrl+I, and cleared by the KeyPress it
        /// swallows.
        /// </summary>
        private bool _shortCutHandled;

        #endregion

        #region Properties and Controls
        private EditSourceViewPresenter _presenter;

        private System.ComponentModel.IContainer components;
        private CaptionPanel captionPanelSource;
        private Panel panelSourceInfo;
        private ComboBox comboBoxMaster;
        private Label labelMaster;
        private Button buttonEditMasterSource;
        private Button buttonNewMasterSource;
        private Label labelRepositoryTitle;
        private Label labelRepository;
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelPage;
        private TextBox textBoxCitationDetail;
        private Label labelCitationText;
        private TextBox textBoxCitationText;
        private Label label1;
        private Button buttonItalicizeFootnote;
        private Button buttonUnderlineFootnote;
        private Button buttonResetFootnote;
        private Panel panelRichTextBoxFootnote;
        private RichTextBoxEx richTextBoxFootnote;
        private CheckBox checkBoxIncludeInFootnote;
        private LinkLabel linkOnline;
        private CheckBox checkBoxIncludeInFootnote2;
        private Label labelWebLink;
        private Panel panelWebLink;
        private Button buttonGotoWebLink;
        private TextBox textBoxWebLink;
        private ToolTip toolTip;
        private Label lblTemplated;

        /// <summary>
        /// Controller for handling the EditSource events.
        /// </summary>
        [CreateNew]
        public EditSourceViewPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;

                // View is assigned before the presenter is queried. Controls stay disabled while
                // it is read-only or has no citation.
                if (_presenter.IsReadOnly())
                    DisableControls();
                else if (_presenter.Citation == null)
                    DisableControls();
                else
                    EnableContols();
            }
        }
        #endregion

        #region Construction
        public EditSourceView()
        {
            InitializeComponent();
            // These override the designer's "FTMNote" format and PastePlainTextOnly = false, so
            // they must stay after InitializeComponent.
            this.richTextBoxFootnote.FTMClipboardFormatName = "SourceReferenceNote";
            this.richTextBoxFootnote.PastePlainTextOnly = true;
            this.richTextBoxFootnote.AllowPasteDialog = false;

            this.toolTip.SetToolTip(buttonNewMasterSource, GlobalStrings.AddSource);
            this.toolTip.SetToolTip(buttonEditMasterSource, GlobalStrings.EditSource);

            this.buttonItalicizeFootnote.Image = GlobalResources.notes_italic_enabled;
            this.buttonUnderlineFootnote.Image = GlobalResources.notes_underline_enabled;
            this.buttonNewMasterSource.BackgroundImage = GlobalResources.tb_add;
            this.buttonEditMasterSource.Image = GlobalResources.EditFactPencilIcon;
            this.buttonGotoWebLink.Image = GlobalResources.rpane_weblinks;
            // The hidden box is never added to Controls or components, so Dispose frees it
            // separately.
            _hiddenRTB = new RichTextBox();
            _hiddenRTB.BulletIndent = richTextBoxFootnote.BulletIndent;
            _hiddenRTB.WordWrap = false;
            _hiddenRTB.Visible = false;
            _origFontFootnote = this.richTextBoxFootnote.Font;

            this.lblTemplated.Image = GlobalResources.source_wTemplate;
            SetDisplayColors();
            // Stays hidden until UpdateControls finds a valid PID on the citation.
            this.linkOnline.Visible = false;

        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Fills the master source list. When a citation is already set, UpdateMasterSourceInfo
            // also refreshes all controls from it.
            UpdateMasterSourceInfo();
        }
        #endregion

        #region IEditSourceView members
        void IEditSourceView.PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
        {
            if ((info & ProgramSettingsInfoChanged.SettingsChanged.DisplayColors) != 0)
            {
                SetDisplayColors();
            }
            // Only the enable state is re-applied. With write access and no citation, the controls
            // keep their current state.
            if (_presenter.IsReadOnly())
            {
                DisableControls();
            }
            else if (_presenter.Citation != null)
            {
                EnableContols();
            }
        }

        /// <summary>
        /// Set up color scheme
        /// </summary>
        private void SetDisplayColors()
        {
            this.BackColor = Settings.Default.ControlLightColor;
            this.captionPanelSource.BackColor = Settings.Default.ControlLightColor;
            this.captionPanelSource.BorderColor = Settings.Default.GrayTextColor;
            captionPanelSource.CaptionGradientBegin = Settings.Default.ControlDarkColor;
            captionPanelSource.CaptionGradientEnd = Settings.Default.ControlDarkDarkColor;
            captionPanelSource.CaptionForeColor = Settings.Default.GrayTextColorDark;
            this.panelRichTextBoxFootnote.BackColor = Settings.Default.TextControlBorder;
        }

        
        /// <summary>
        /// The right side pane for the source module allows the creation of a new source or the editing of a list of sources.
        /// </summary>
        /// <param name="source">New source or it will be a null setting.</param>
        void IEditSourceView.DisplaySourceInformation(ICitation source)
        {
            // _saveChanges is false while the controls are filled, so the change events they raise
            // are not taken as user edits and saved back. UpdateControls also sets it true on
            // exit.
            _saveChanges = false;

            if (source == null)
            {
                ClearControls();
                DisableControls();
            }
            else
            {
                if (!_presenter.IsReadOnly())
                {
                    EnableContols();
                }
                UpdateControls();
            }
            _saveChanges = true;
        }

        private void ClearControls()
        {
            // Runs with _saveChanges false, because clearing the footnote raises TextChanged,
            // which would otherwise mark the footnote as user-edited.
            this.comboBoxMaster.SelectedIndex = -1;
            this.checkBoxIncludeInFootnote.Checked = false;
            this.checkBoxIncludeInFootnote2.Checked = false;
            this.textBoxCitationDetail.Text = string.Empty;
            this.textBoxCitationText.Text = string.Empty;
            this.textBoxWebLink.Text = string.Empty;
            this.richTextBoxFootnote.Text = string.Empty;
            _selectedMasterSource = null;
            _selectedRepository = null;
            this.lblTemplated.Visible = false;

            UpdateRepositoryLabel(null);
        }

        private void DisableControls()
        {
            this.panelSourceInfo.Enabled = false;

        }
        private void EnableContols()
        {
            this.panelSourceInfo.Enabled = true;
        }

        private void UpdateControls()
        {
            _saveChanges = false;

            ClearControls();

            if (_presenter.Citation.Master != null)
            {
                _selectedMasterSource = _presenter.Citation.Master;
                this.buttonEditMasterSource.Enabled = true;
            }
            else
            {
                _selectedMasterSource = null;
                this.buttonEditMasterSource.Enabled = false;
            }
            this.textBoxCitationDetail.Text = _presenter.Citation.Location;
            this.textBoxCitationText.Text = _presenter.Citation.CitationText;
            this.textBoxWebLink.Text = _presenter.Citation.Url;

            // Decide if the checkbox are active or not based upon the use state of the footnote
            if (!string.IsNullOrEmpty(_presenter.Citation.Footnote))
            {
                this.buttonResetFootnote.Enabled = true;
                // Enabled is cleared before Checked, so checkBoxIncludeInFootnote_CheckedChanged,
                // which acts only on enabled boxes, does not write Info back.
                this.checkBoxIncludeInFootnote.Enabled = false;
                this.checkBoxIncludeInFootnote.Checked = false;
                this.checkBoxIncludeInFootnote2.Enabled = false;
                this.checkBoxIncludeInFootnote2.Checked = false;
            }
            else
            {
                this.buttonResetFootnote.Enabled = false;
                this.checkBoxIncludeInFootnote.Enabled = true;
                // With no stored footnote, the boxes mirror the FootnoteUseDetailText and
                // FootnoteUseLink flags.
                this.checkBoxIncludeInFootnote.Checked = (_presenter.Citation.Info & CitationInfo.FootnoteUseDetailText) > 0;
                this.checkBoxIncludeInFootnote2.Enabled = true;
                this.checkBoxIncludeInFootnote2.Checked = (_presenter.Citation.Info & CitationInfo.FootnoteUseLink) > 0;
            }

            // Update footnote if there is one and check for one from FRN if there is not one.
            string inList = _presenter.Citation.Footnote;
            // An empty stored footnote is shown as the text generated by ToString("FRN"); that
            // text is not saved here.
            if (string.IsNullOrEmpty(inList))
            {
                inList = _presenter.Citation.ToString("FRN");
            }
            SetFootnote(inList);

            // Only show the Online link if the local source has a valid PID
            if (_presenter.Citation.PID != null && _presenter.Citation.PID.IsValid)
                this.linkOnline.Visible = true;
            else
                this.linkOnline.Visible = false;

            // Fill the information for the Master Source when the user picks it
            if (null != _selectedMasterSource)
            {
                // UpdateMasterSourceInfo clears the list and adds only "None" before it awaits.
                // Once the list arrives it calls UpdateControls again, which re-selects the master
                // source.
                if (!this.comboBoxMaster.Items.Contains(_selectedMasterSource))
                    UpdateMasterSourceInfo();
                this.comboBoxMaster.SelectedItem = _selectedMasterSource;
                UpdateRepositoryLabel(_selectedMasterSource);
                this.buttonEditMasterSource.Enabled = true;

                // Is this Master Source templatized?
                if (_selectedMasterSource is ITemplatized masterSourceT)
                {
                    // A TemplateId of 0 means the master source has no template. Otherwise the
                    // label is shown and its tooltip is the template name.
                    if (masterSourceT.TemplateId != 0)
                    {
                        this.lblTemplated.Visible = masterSourceT.TemplateId != 0;
                        SourceTemplateSelectionDialog.MySourceTypeFormatter formatter =
                            new SourceTemplateSelectionDialog.MySourceTypeFormatter();
                        string name = formatter.Format("name", masterSourceT.TemplateId, formatter);
                        this.toolTip.SetToolTip(this.lblTemplated, name);
                    }
                    else
                        this.lblTemplated.Visible = false;
                }
                else
                    this.lblTemplated.Visible = false;
            }
            else
            {
                this.comboBoxMaster.SelectedItem = GlobalStrings.ComboOptionNone;
                UpdateRepositoryLabel(null);
                this.buttonEditMasterSource.Enabled = false;
                this.lblTemplated.Visible = false;
            }

            _saveChanges = true;
        }

        /// <summary>
        /// Simple determination by looking at the start statement to see if formatting is applied to string.
        /// </summary>
        /// <param name="s">String to examine for RTF format.</param>
        /// <returns>True if stream has RTF format.</returns>
        private bool IsRTF(string s)
        {
            // Any string containing "rtf1" takes the RTF path, for example one starting with
            // "{\rtf1". SetFootnote falls back to plain text if the box rejects it.
            return (s.Contains(@"rtf1"));
        }

        void IEditSourceView.UpdateMasterSourceList()
        {
            UpdateMasterSourceInfo();
        }
        #endregion

        #region RichTextBox for Footnote
        /// <summary>
        /// The only place to handle mouse changes without setting the cursor change command is in the 
        /// MouseClick event.
        /// </summary>
        private void richTextBoxFootnote_MouseClick(object sender, MouseEventArgs e)
        {
            SetRichTextButtons(true, false);
            int nStartChange = richTextBoxFootnote.SelectionStart;
            FontStyle currentStyle = FontStyle.Regular;
            // Handle the case where we change the position of the cursor and it is the end.
            if (nStartChange == richTextBoxFootnote.TextLength)
            {
                // Moving the caret to the end resets the typing style to Regular, so text typed
                // there does not continue in italic or underline. _saveChanges is off meanwhile,
                // so the font change is not taken as a user edit.
                _saveChanges = false;
                richTextBoxFootnote.SelectionFont = new Font(richTextBoxFootnote.SelectionFont, currentStyle);
                _saveChanges = true;
            }
        }

        private void richTextBoxFootnote_Leave(object sender, EventArgs e)
        {
            // Saves only when the footnote text changed. Clicking a format button moves focus and
            // raises this Leave first. Clicking the focused button here applies its style before
            // the RTF is stored, so the saved footnote includes it.
            if (_footnoteTextChanged)
            {
                _footnoteTextChanged = false;

                // This tests for cases where the button has focus, but the footnote rich text has a selection.  The 
                // simple case of the text losing focus without the button will be Lost without selection.
                if (buttonUnderlineFootnote.ContainsFocus)
                    buttonUnderlineFootnote.PerformClick();
                if (buttonItalicizeFootnote.ContainsFocus)
                    buttonItalicizeFootnote.PerformClick();
                using (ISourceCommandPostUpdate command = SourceCommandCreator.Create<CommandEditCitationReferenceNote>())
                {
                    _presenter.Citation.Footnote = richTextBoxFootnote.Rtf;
                    command.UpdateCommand((int)_presenter.Citation.ID, _presenter.Citation.ToString());
                }
                _presenter.SelectedSourceUpdated(_presenter.Citation, false);
            }

            // The button can still have the focus after the footnote loses it, so we do not turn off the buttons if
            // the lost focus was the button.
            if (!buttonUnderlineFootnote.ContainsFocus && !buttonItalicizeFootnote.ContainsFocus)
                SetRichTextButtons(false, false);
        }

        private void buttonItalicizeFootnote_Click(object sender, EventArgs e)
        {
            ChangeFontStyleFootnote(FontStyle.Italic);
        }

        private void buttonUnderlineFootnote_Click(object sender, EventArgs e)
        {
            ChangeFontStyleFootnote(FontStyle.Underline);
        }

        /// <summary>
        /// Change the font style in the footnote without saving; used when the footnote is filled from plain text.
        /// </summary>
        /// <param name="style">FontStyle Style</param>
        private void ChangeFontStyleFootnoteWithoutSave(FontStyle style)
        {
            // No save for each style run; this path is used while FootNoteHelper fills the box
            // from plain text.
            ChangeFontStyleFootnote(style, false);
        }

        /// <summary>
        /// Set the font style in the footnote.  If the style is applied to all characters in the selection then a toggle to unset
        /// the selection is done.  If the text is mixed then only the not set style is added.  This is the same as Word.  \
        /// Call this in the Click event for the underline or italic buttons.
        /// </summary>
        /// <param name="style"></param>
        /// <param name="needSave"> true if we let the default process does the save; false if the caller handles the saving</param>
        private void ChangeFontStyleFootnote(FontStyle style, bool needSave = true)
        {
            // Get initial parameters just for testing or to apply the result.
            int nSelect = richTextBoxFootnote.SelectionLength;
            // Start and length are kept so the user's selection can be restored after the styled
            // RTF is pasted back.
            int nStart = richTextBoxFootnote.SelectionStart;

            // Show character busy because the operation could take up to a second or more depending on the amount of text
            Cursor cursorCurrent = this.Cursor;
            this.Cursor = Cursors.WaitCursor;

            // Get the text into the format that we need to examine it fully.
            _hiddenRTB.Rtf = richTextBoxFootnote.SelectedRtf;
            // With the caret at 0, the hidden box's SelectionFont is the font of the first
            // selected character. That character alone decides whether the style is added or
            // removed.
            _hiddenRTB.Select(0, 0);

            // We can't tell what the start state of a character is given a "Strikeout" or other non-used enum.
            Font currentFont = richTextBoxFootnote.SelectionFont;
            FontStyle currentStyle = currentFont.Style;

            // Loop over the hidden Text to see if we have our goal.
            int nLength = _hiddenRTB.Text.Length;
            bool toggle = false;
            // Example with Italic on "ab": if a is plain and b is italic, both become italic; if a
            // is italic and b is plain, both become plain.
            if ((_hiddenRTB.SelectionFont.Style & style) == 0)
                toggle = true;
            else
                toggle = false;
            // Each character gets its own new Font built from its current one. Setting one font
            // over a mixed range would also replace each character's family and size.
            for (int nIndex = 0; nIndex < nLength; ++nIndex)
            {
                // Select the character and set the new style.  We cannot just set the new style.  
                _hiddenRTB.Select(nIndex, 1);
                currentFont = _hiddenRTB.SelectionFont ?? _hiddenRTB.Font;  // Both null means use contol style, just seen in templated support.
                currentStyle = currentFont.Style;
                // To set we will add the new style a later action will test to see if unset is required.
                if (toggle)
                {
                    currentStyle |= style;
                }
                else
                {
                    currentStyle &= ~style;
                }
                _hiddenRTB.SelectionFont = new Font(currentFont, currentStyle);
            }

            // Set the results back into the Footnote and restore the selection.
            _hiddenRTB.Select(0, nSelect);
            // Selecting nSelect characters relies on the hidden box holding exactly the selected
            // text. The following Select restores the user's selection in the footnote.
            richTextBoxFootnote.SelectedRtf = _hiddenRTB.SelectedRtf;
            richTextBoxFootnote.Select(nStart, nSelect);
            _hiddenRTB.Clear();

            _styleFootnote = style;  // Used to set style on leave of control.
            this.Cursor = cursorCurrent;

            if (needSave)
            {
                // Save the changed Footnote text.
                using (ISourceCommandPostUpdate command = SourceCommandCreator.Create<CommandEditCitationReferenceNote>())
                {
                    _presenter.Citation.Footnote = richTextBoxFootnote.Rtf;
                    command.UpdateCommand((int)_presenter.Citation.ID, _presenter.Citation.ToString());
                }
                // No change in selection.
            }
        }

        /// <summary>
        /// We decided to offer the reset footnote option on the right click menu becuase it is not a common task like 
        /// the the other two.  We leave the checkboxes as the only other part of the reset style and let the user manually set.
        /// This was decided in the meeting with product management and engineering.
        /// </summary>
        private void buttonResetFootnote_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(GlobalStrings.SourceFootnoteResetText, GlobalStrings.SourceFootnoteResetTitle, MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                _saveChanges = false;
                
                // Get rid of the old text at the prescribed time
                this.richTextBoxFootnote.Clear();
                using (ISourceCommandPostUpdate command = SourceCommandCreator.Create<CommandEditCitationReferenceNote>())
                {
                    // A null footnote marks it as generated again, so later loads rebuild it from
                    // the fields instead of showing stored text.
                    _presenter.Citation.Footnote = null;
                    command.UpdateCommand((int)_presenter.Citation.ID, _presenter.Citation.ToString());
                }

                // Determine the text to include in the reset Fotnote Text.
                _saveChanges = false;
                _footnoteTextChanged = false;
                // The citation text is passed only when the first box is checked and the web link
                // only when the second is; the detail text is always passed.
                string citationText = this.checkBoxIncludeInFootnote.Checked ? this.textBoxCitationText.Text : null;
                string webLink = this.checkBoxIncludeInFootnote2.Checked ? this.textBoxWebLink.Text : null;
                SetFootnote(this._presenter.RetrieveFootnoteText(_selectedMasterSource, this.textBoxCitationDetail.Text, citationText, webLink));
                _saveChanges = false;
                // _saveChanges stays false through SetFootnote, so the regenerated text does not
                // disable these boxes again through richTextBoxFootnote_TextChanged.
                this.checkBoxIncludeInFootnote.Enabled = true;
                this.checkBoxIncludeInFootnote2.Enabled = true;
                this.buttonResetFootnote.Enabled = false;
                _saveChanges = true;
                _presenter.SelectedSourceUpdated(_presenter.Citation, true);
            }
        }

        /// <summary>
        /// Assign string to footnote.  If we cannot do simple overrite, then use the only function set 
        /// we have in the Shared area.
        /// </summary>
        /// <param name="str"></param>
        private void SetFootnote(string str)
        {
            if (IsRTF(str))
            {
                try
                { // Two repetitions should not happen since the data would ahve come through bternal access functions.
                    // Assigning Rtf raises TextChanged, so identical content is not reassigned.
                    if (!richTextBoxFootnote.Rtf.Equals(str))
                        richTextBoxFootnote.Rtf = str;
                }
                catch (Exception)
                {
                    // The box rejected the string as RTF, so it is set as plain text instead, with
                    // styles applied through the path that does not save.
                    if (!richTextBoxFootnote.Text.Equals(str))
                        FootNoteHelper.SetFootnoteWithText(str, richTextBoxFootnote, ChangeFontStyleFootnoteWithoutSave);
                }
            }
            else
            {
                if (!richTextBoxFootnote.Text.Equals(str))
                    FootNoteHelper.SetFootnoteWithText(str, richTextBoxFootnote, ChangeFontStyleFootnoteWithoutSave);
            }
        }

        /// <summary>
        /// For the checkbox to be disables requires a change everywhere we update the citation, so it has to be
        /// checked at each change entry.
        /// </summary>
        private void richTextBoxFootnote_TextChanged(object sender, EventArgs e)
        {
            // Any footnote edit while a citation is loaded makes the footnote custom. It is no
            // longer generated from the fields, so the include boxes are unchecked and disabled
            // and Reset is enabled. Fills done by code run with _saveChanges false and skip this.
            if (_saveChanges && 
                _presenter.Citation != null)
            {
                if (checkBoxIncludeInFootnote.Checked)
                {
                    _footnoteTextChanged = true;
                    // The boxes are disabled before they are unchecked, so the CheckedChanged
                    // handler does not save Info.
                    this.checkBoxIncludeInFootnote.Enabled = false;
                    this.checkBoxIncludeInFootnote.Checked = false;
                    this.checkBoxIncludeInFootnote2.Enabled = false;
                    this.checkBoxIncludeInFootnote2.Checked = false;
                    this.buttonResetFootnote.Enabled = true;
                }
                else
                {
                    _footnoteTextChanged = true;
                    this.checkBoxIncludeInFootnote.Enabled = false;
                    this.checkBoxIncludeInFootnote.Checked = false;
                    this.checkBoxIncludeInFootnote2.Enabled = false;
                    this.checkBoxIncludeInFootnote2.Checked = false;
                    this.buttonResetFootnote.Enabled = true;
                }
            }
        }
        /// <summary>
        /// The only simple time to turn off the mixed selection buttons is when the user moves within the text and not make a change.
        /// </summary>
        private void richTextBoxFootnote_SelectionChanged(object sender, EventArgs e)
        {
            // This is the same caret-at-end style reset as in richTextBoxFootnote_MouseClick, and
            // it also shows the format buttons.
            if (_saveChanges)
            {
                this.SetRichTextButtons(true, false);
                int nStartChange = richTextBoxFootnote.SelectionStart;
                FontStyle currentStyle = FontStyle.Regular;
                // Handle the case where we change the position of the cursor and it is the end.
                if (nStartChange == richTextBoxFootnote.TextLength)
                {
                    _saveChanges = false;
                    richTextBoxFootnote.SelectionFont = new Font(richTextBoxFootnote.SelectionFont, currentStyle);
                    _saveChanges = true;
                }
            }
        }

        private void checkBoxIncludeInFootnote_CheckedChanged(object sender, EventArgs e)
        {
            // This handler is shared by both include boxes. Unchecks done by code are skipped,
            // because they run with _saveChanges false or with the box already disabled.
            if (_saveChanges && checkBoxIncludeInFootnote.Enabled)
            {
                // Save the change in the citation to include information or not and update the footnote as well.
                using (ISourceCommandPostUpdate command = SourceCommandCreator.Create<CommandEditCitation>())
                {
                    // Info is rebuilt from the two boxes alone, so each save carries both flags.
                    CitationInfo info = 0;
                    info |= checkBoxIncludeInFootnote.Checked ? CitationInfo.FootnoteUseDetailText : 0;
                    info |= checkBoxIncludeInFootnote2.Checked ? CitationInfo.FootnoteUseLink : 0;
                    _presenter.Citation.Info = info;
                    command.UpdateCommand((int)_presenter.Citation.ID, _presenter.Citation.ToString());
                }
                // UpdateFootnoteAbbreviationText leaves _saveChanges false; it is restored here,
                // after the regenerated footnote is set.
                _saveChanges = false;
                UpdateFootnoteAbbreviationText();
                SetRichTextButtons(false, false);
                _saveChanges = true;
            }
        }

        private void textBoxCitationDetail_TextChanged(object sender, EventArgs e)
        {
            // The changed flags are set only after the user has entered the box, so text filled in
            // by UpdateControls is not reported as an edit.
            if (_detailsTextUserEntered)
                _locationTextChanged = true;
        }
        private void textBoxCitationText_TextChanged(object sender, EventArgs e)
        {
            if (_citationTextUserEntered)
                _citationTextChanged = true;
        }
        private void textBoxWebLink_TextChanged(object sender, EventArgs e)
        {
            if (_webLinkTextUserEntered)
                _webLinkTextChanged = true;
            Uri uri;
            // The go button is enabled only while the text parses as a valid URL.
            this.buttonGotoWebLink.Enabled = (Shared.Utils.IsValidUrl(this.textBoxWebLink.Text, out uri));
        }
        private void textBoxCitationDetail_Leave(object sender, EventArgs e)
        {
            _detailsTextUserEntered = false;
            if (_presenter.Citation != null)
            {
                // With _saveChanges true, every leave saves. Otherwise only a real difference
                // saves, and a null Location counts as equal to an empty box.
                if (_saveChanges ||
                    (_presenter.Citation.Location == null && !string.IsNullOrEmpty(this.textBoxCitationDetail.Text)) ||
                    (_presenter.Citation.Location != null && !_presenter.Citation.Location.Equals(this.textBoxCitationDetail.Text)))
                {
                    _saveChanges = false;
                    using (ISourceCommandPostUpdate command = SourceCommandCreator.Create<CommandEditCitation>())
                    {
                        _presenter.Citation.Location = this.textBoxCitationDetail.Text;
                        command.UpdateCommand((int)_presenter.Citation.ID, _presenter.Citation.ToString());
                    }

                    // Changes in attributes of the source require the abbreviated text to be refreshed.
                    _saveChanges = false;
                    UpdateFootnoteAbbreviationText();
                    SetRichTextButtons(false, false);
                    _saveChanges = true;
                }
            }
            // SelectedSourceUpdated runs only if the user typed since entering the box, even when
            // the save above ran.
            if (_locationTextChanged)
            {
                _locationTextChanged = false;
                _presenter.SelectedSourceUpdated(_presenter.Citation, true);
            }
        }
        private void textBoxCitationText_Leave(object sender, EventArgs e)
        {
            _citationTextUserEntered = false;
            if (_presenter.Citation != null)
            {
                if (_saveChanges ||
                    (_presenter.Citation.CitationText == null && !string.IsNullOrEmpty(this.textBoxCitationText.Text)) ||
                    (_presenter.Citation.CitationText != null && !_presenter.Citation.CitationText.Equals(this.textBoxCitationText.Text)))
                {
                    _saveChanges = false;
                    using (ISourceCommandPostUpdate command = SourceCommandCreator.Create<CommandEditCitation>())
                    {
                        _presenter.Citation.CitationText = this.textBoxCitationText.Text;
                        command.UpdateCommand((int)_presenter.Citation.ID, _presenter.Citation.ToString());
                    }
                    UpdateFootnoteAbbreviationText();
                    SetRichTextButtons(false, false);
                    _saveChanges = true;
                }
            }
            if (_citationTextChanged)
            {
                _citationTextChanged = false;
                _presenter.SelectedSourceUpdated(_presenter.Citation, true);
            }
        }

        private void textBoxWebLink_Leave(object sender, EventArgs e)
        {
            // Cleared before the text may be normalized below, so that assignment does not set
            // _webLinkTextChanged.
            _webLinkTextUserEntered = false;
            if (_presenter.Citation != null)
            {
                if (_saveChanges ||
                    (_presenter.Citation.Url == null && !string.IsNullOrEmpty(this.textBoxWebLink.Text)) ||
                    (_presenter.Citation.Url != null && !_presenter.Citation.Url.Equals(this.textBoxWebLink.Text)))
                {
                    _saveChanges = false;
                    Uri website;
                    // A valid URL is stored in its absolute form unless it differs from that form
                    // only by case; a bare host, for example, gains a trailing slash.
                    if (Shared.Utils.IsValidUrl(this.textBoxWebLink.Text, out website) &&
                        !this.textBoxWebLink.Text.Equals(website.AbsoluteUri, StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.textBoxWebLink.Text = website.AbsoluteUri;
                    }
                    using (ISourceCommandPostUpdate command = SourceCommandCreator.Create<CommandEditCitation>())
                    {
                        _presenter.Citation.Url = this.textBoxWebLink.Text;
                        command.UpdateCommand((int)_presenter.Citation.ID, _presenter.Citation.ToString());
                    }
                    // Changes in attributes of the source require the abbreviated text to be refreshed.
                    UpdateFootnoteAbbreviationText();
                    SetRichTextButtons(false, false);
                    _saveChanges = true;
                }
            }
            if (_webLinkTextChanged)
            {
                _webLinkTextChanged = false;
                _presenter.SelectedSourceUpdated(_presenter.Citation, false);
            }
        }
        private void buttonNewMasterSource_Click(object sender, EventArgs e)
        {
            ICitation newCitation = _presenter.Citation;
            IMasterSource inMasterSource = _presenter.ShowMasterSourceDialog(true,
                null /* when required for edit */,
                "");

            if (inMasterSource != null)
            {
                // A null result from the dialog leaves the selection and the citation unchanged.
                _selectedMasterSource = inMasterSource;
                if (newCitation != null)
                {
                    newCitation.Master = _selectedMasterSource;
                }
                _selectedRepository = _presenter._selectedRepository;
                this.comboBoxMaster.Text = _selectedMasterSource.ToString();
                // The list is reloaded so the new master source is in it; the reload also
                // refreshes all controls from the citation.
                UpdateMasterSourceInfo();
                _presenter.SelectedSourceUpdated(_presenter.Citation, true);
            }
        }

        private void buttonEditMasterSource_Click(object sender, EventArgs e)
        {
            _selectedMasterSource = _presenter.ShowMasterSourceDialog(false,
                _selectedMasterSource,
                "");
            _selectedRepository = _presenter._selectedRepository;
            this.comboBoxMaster.Text = _selectedMasterSource.ToString();
            // The edited source may have a new name or repository, so the list and the repository
            // label are rebuilt.
            UpdateMasterSourceInfo();
            this.comboBoxMaster.SelectedItem = _selectedMasterSource;
            _presenter.SelectedSourceUpdated(_presenter.Citation, true);
        }

        /// <summary>
        /// Each time we need to update this selection, we need to prime the pump.  This means we 
        /// need to clear the sources from previous entries.
        /// </summary>
        private async void UpdateMasterSourceInfo()
        {
            _saveChanges = false;
            // Index 0 is always the "None" entry; ChangeMasterSource relies on that position.
            this.comboBoxMaster.Items.Clear();
            this.comboBoxMaster.Items.Add(GlobalStrings.ComboOptionNone);
            try
            {
                // _saveChanges stays false across the await, so change events raised in the
                // meantime are not taken as user edits.
                IFtmMasterSourceSortedList masterSourceList = await _presenter.GetMasterSourceList();
                if (masterSourceList != null)
                    if (masterSourceList.Count > 0)
                        for (int index = 0; index < masterSourceList.Count; index++)
                        {
                            IMasterSource mSource = masterSourceList[index];
                            this.comboBoxMaster.Items.Add(mSource);
                        }
                // The list is disposed once its items are in the combo box.
                masterSourceList?.Dispose();
            }
            catch (OperationCanceledException) { }
            // A cancelled load leaves the list with whatever was added so far; the controls are
            // still refreshed.
            if (_presenter.Citation != null)
            {
                UpdateControls();
            }
            _saveChanges = true;
        }

        /// <summary>
        /// Update Repository name label and tooltip
        /// </summary>
        /// <param name="masterSource"></param>
        private void UpdateRepositoryLabel(IMasterSource masterSource)
        {
            string repoName;
            Color color;
            if (masterSource?.Repository != null)
            {
                repoName = masterSource.Repository.Name;
                color =  Settings.Default.ControlTextColor;
            }
            else if (_selectedMasterSource?.Repository?.Name != null)
            {
                // Falls back to the selected master source's repository when the one passed in has
                // none.
                repoName = _selectedMasterSource.Repository.Name;
                color = Settings.Default.ControlTextColor;
            }
            else
            {
                repoName = GlobalStrings.RepositoryNone;
                color = Settings.Default.GrayTextColor;
            }

            // Line breaks are removed so a multi-line name stays on the label's single line.
            labelRepository.Text = repoName.Replace(Environment.NewLine, string.Empty);
            labelRepository.ForeColor = color;
        }

        /// <summary>
        /// Call this after a change has occured in the footnote (FRN) or title(SRN) or detail fields.
        /// </summary>
        private void UpdateFootnoteAbbreviationText()
        {
            // Only a generated footnote is rebuilt; a custom one, with the include boxes disabled,
            // is left alone. _saveChanges is left false for the caller to restore.
            if (this.checkBoxIncludeInFootnote.Enabled)
            {
                _saveChanges = false;
                string citationText = this.checkBoxIncludeInFootnote.Checked ? this.textBoxCitationText.Text : null;
                string webLink = this.checkBoxIncludeInFootnote2.Checked ? this.textBoxWebLink.Text : null;
                SetFootnote(this._presenter.RetrieveFootnoteText(_selectedMasterSource, this.textBoxCitationDetail.Text, citationText, webLink));
            }
        }

        /// <summary>
        /// Each time the active node is selected the buttons needs to be deactivated.  Components that need to manage the 
        /// buttons need to realize that the button has focus immediately so they will do processing targeted at a selection
        /// of the rich text when there may not be one yet.
        /// </summary>
        /// <param name="footnoteOn"></param>
        /// <param name="abbreviatonOn"></param>
        private void SetRichTextButtons(bool footnoteOn, bool abbreviatonOn)
        {
            // Only footnoteOn on its own shows the italic and underline buttons; every other
            // combination hides them.
            if (!footnoteOn && !abbreviatonOn)
            {
                // Both off resets everything
                this.buttonItalicizeFootnote.Visible = false;
                this.buttonUnderlineFootnote.Visible = false;
            }
            else if (!footnoteOn & abbreviatonOn)
            {
                // We cannot do buttons here yet.
                this.buttonItalicizeFootnote.Visible = false;
                this.buttonUnderlineFootnote.Visible = false;
            }
            else if (footnoteOn && !abbreviatonOn)
            {
                this.buttonItalicizeFootnote.Visible = true;
                this.buttonUnderlineFootnote.Visible = true;
            }
            else if (footnoteOn && abbreviatonOn)
            {
                // This case cannot be turned off below so it is a code error.
                System.Diagnostics.Debug.Assert(false);
            }
        }
        #endregion
        void IEditSourceView.ReceiveFocus()
        {
            comboBoxMaster.Focus();
        }
        /// <summary>
        /// Link to the link created in the link list button.
        /// </summary>
        private void richTextBoxFootnote_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            Shared.Utils.OpenUrlInBrowser(e.LinkText);
        }

        private void richTextBoxFootnote_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.Control &&
                e.KeyCode == Keys.U &&
                richTextBoxFootnote.SelectedRtf.Length > 0)
            {
                ChangeFontStyleFootnote(FontStyle.Underline);
                _shortCutHandled = true;
            }
            else if (e.Control &&
                     e.KeyCode == Keys.I &&
                     richTextBoxFootnote.SelectedRtf.Length > 0)
            {
                ChangeFontStyleFootnote(FontStyle.Italic);
                _shortCutHandled = true;
            }
        }

        private void richTextBoxFootnote_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Swallows the character produced by a shortcut handled in PreviewKeyDown, so it is
            // not typed into the footnote.
            if (_shortCutHandled)
            {
                _shortCutHandled = false;
                e.Handled = true;
            }
        }

        private void linkOnline_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (_presenter.Citation != null)
            {
                _presenter.LinkOnline(_presenter.Citation);
            }
        }

        /// <summary>
        /// After we do the updates for the template based citation we can check to see if the 
        /// master source has a new template stored on it.
        /// </summary>
        private void ChangeMasterSource()
        {
            if (_selectedMasterSource != comboBoxMaster.SelectedItem)  // Only act when a change occurs.
            {
                ICitation currentCitation = _presenter.Citation;
                // This is the 'None' selection changed value.
                if (comboBoxMaster.SelectedIndex == 0)
                {
                    // Warn the user about the destruction of the control.
                    if (textBoxCitationText.Text != string.Empty ||
                        textBoxCitationDetail.Text != string.Empty)
                    {
                        // Picking "None" with detail or citation text entered keeps the citation
                        // and detaches it from its master source.
                        using (ISourceCommandPostUpdate command = SourceCommandCreator.Create<CommandEditCitation>())
                        {
                            if (currentCitation != null)
                            {
                                command.UpdateCommand((int)currentCitation.ID, currentCitation.ToString());
                                currentCitation.Master = _selectedMasterSource = null;
                            }
                            _selectedRepository = null;
                            _presenter.SelectedSourceUpdated(currentCitation, true);
                        }
                    }
                    else if (DialogResult.OK ==
                        MessageBox.Show(GlobalStrings.SourceEmptyWarningMessage, GlobalStrings.DeleteSourceItemTitle, MessageBoxButtons.OKCancel))
                    {
                        // With both boxes empty, picking "None" deletes the whole citation once
                        // the user confirms.
                        _selectedMasterSource = null;
                        _selectedRepository = null;
                        _presenter.DeleteSource(currentCitation);
                    }
                    else if (currentCitation.Master != null)
                    {
                        // If the user cancels, the combo goes back to the citation's current
                        // master source.
                        _selectedMasterSource = currentCitation.Master;
                        this.comboBoxMaster.SelectedItem = _selectedMasterSource;
                    }
                }
                // This is the all other selected values.
                else
                {
                    // Any other entry is a master source, and the citation is attached to it.
                    _selectedMasterSource = this.comboBoxMaster.SelectedItem as IMasterSource;

                    using (ISourceCommandPostUpdate command = SourceCommandCreator.Create<CommandEditCitation>())
                    {
                        // Check for an unselected citation here and not above in case the deselection occurred 
                        // while there were no data entries in the boxes, because if there were then the above logic applies.
                        // Applying the master source to the citation is still easy to do with the null value here.
                        if (currentCitation != null)
                        {
                            command.UpdateCommand((int)currentCitation.ID, currentCitation.ToString());
                            currentCitation.Master = _selectedMasterSource;
                        }
                    }
                    _presenter.SelectedSourceUpdated(currentCitation, true);
                }

                // Finially check for the templated information if there is one.  Do it in the 
                // UpdateControls() function.
                if (currentCitation != null)
                {
                    // Refreshes the template label and the rest of the controls for the new master
                    // source.
                    UpdateControls();
                }
            }
        }

        private void comboBoxMaster_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // SelectionChangeCommitted fires only for user choices, so a SelectedItem set by code
            // in UpdateControls does not reach ChangeMasterSource.
            ChangeMasterSource();

        }

        private void buttonGotoWebLink_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.textBoxWebLink.Text))
            {
                Shared.Utils.OpenUrlInBrowser(this.textBoxWebLink.Text);
            }
        }
        /// <summary>
        /// The following functions will set flags that the user is inputting text into the fields and it is allowed
        /// to update the persistent data.  Some boxes are updated immediately and some are not.
        /// </summary>
        private void textBoxCitationDetail_Enter(object sender, EventArgs e)
        {
            this._detailsTextUserEntered = true;
        }

        private void textBoxCitationText_Enter(object sender, EventArgs e)
        {
            _citationTextUserEntered = true;
        }

        private void textBoxWebLink_Enter(object sender, EventArgs e)
        {
            _webLinkTextUserEntered = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The view disposes its presenter; the hidden box is not in components and is
                // disposed on its own.
                if (_presenter != null)
                    _presenter.Dispose();
                if (components != null)
                    components.Dispose();
                _hiddenRTB.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditSourceView));
            this.captionPanelSource = new FTM.UI.Common.CaptionPanel();
            this.panelSourceInfo = new System.Windows.Forms.Panel();
            this.lblTemplated = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.checkBoxIncludeInFootnote2 = new System.Windows.Forms.CheckBox();
            this.labelWebLink = new System.Windows.Forms.Label();
            this.labelPage = new System.Windows.Forms.Label();
            this.textBoxCitationDetail = new System.Windows.Forms.TextBox();
            this.labelCitationText = new System.Windows.Forms.Label();
            this.textBoxCitationText = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonItalicizeFootnote = new System.Windows.Forms.Button();
            this.buttonUnderlineFootnote = new System.Windows.Forms.Button();
            this.buttonResetFootnote = new System.Windows.Forms.Button();
            this.panelRichTextBoxFootnote = new System.Windows.Forms.Panel();
            this.richTextBoxFootnote = new FTM.UI.Common.RichTextBoxEx();
            this.checkBoxIncludeInFootnote = new System.Windows.Forms.CheckBox();
            this.linkOnline = new System.Windows.Forms.LinkLabel();
            this.panelWebLink = new System.Windows.Forms.Panel();
            this.buttonGotoWebLink = new System.Windows.Forms.Button();
            this.textBoxWebLink = new System.Windows.Forms.TextBox();
            this.labelRepository = new System.Windows.Forms.Label();
            this.labelRepositoryTitle = new System.Windows.Forms.Label();
            this.buttonEditMasterSource = new System.Windows.Forms.Button();
            this.buttonNewMasterSource = new System.Windows.Forms.Button();
            this.comboBoxMaster = new System.Windows.Forms.ComboBox();
            this.labelMaster = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.captionPanelSource.SuspendLayout();
            this.panelSourceInfo.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panelRichTextBoxFootnote.SuspendLayout();
            this.panelWebLink.SuspendLayout();
            this.SuspendLayout();
            // 
            // captionPanelSource
            // 
            this.captionPanelSource.BackColor = System.Drawing.Color.FromArgb(242, 245, 249);
            this.captionPanelSource.BorderColor = System.Drawing.Color.FromArgb(158, 178, 201);
            this.captionPanelSource.BorderRoundedBottom = false;
            this.captionPanelSource.BorderRoundedTop = true;
            this.captionPanelSource.CaptionFont = null;
            this.captionPanelSource.CaptionForeColor = System.Drawing.Color.FromArgb(32, 64, 96);
            this.captionPanelSource.CaptionGradientBegin = System.Drawing.Color.FromArgb(158, 178, 201);
            this.captionPanelSource.CaptionGradientEnd = System.Drawing.Color.FromArgb(96, 116, 160);
            this.captionPanelSource.CaptionGradientPaint = false;
            this.captionPanelSource.CaptionHeight = 27;
            resources.ApplyResources(this.captionPanelSource, "captionPanelSource");
            this.captionPanelSource.CaptionTextWidth = -1;
            this.captionPanelSource.CaptionVisible = true;
            this.captionPanelSource.Controls.Add(this.panelSourceInfo);
            this.captionPanelSource.FixResize = false;
            this.captionPanelSource.Name = "captionPanelSource";
            this.captionPanelSource.PanelGradientPaint = false;
            // 
            // panelSourceInfo
            // 
            resources.ApplyResources(this.panelSourceInfo, "panelSourceInfo");
            this.panelSourceInfo.Controls.Add(this.lblTemplated);
            this.panelSourceInfo.Controls.Add(this.tableLayoutPanel1);
            this.panelSourceInfo.Controls.Add(this.labelRepository);
            this.panelSourceInfo.Controls.Add(this.labelRepositoryTitle);
            this.panelSourceInfo.Controls.Add(this.buttonEditMasterSource);
            this.panelSourceInfo.Controls.Add(this.buttonNewMasterSource);
            this.panelSourceInfo.Controls.Add(this.comboBoxMaster);
            this.panelSourceInfo.Controls.Add(this.labelMaster);
            this.panelSourceInfo.Name = "panelSourceInfo";
            // 
            // lblTemplated
            // 
            resources.ApplyResources(this.lblTemplated, "lblTemplated");
            this.lblTemplated.Name = "lblTemplated";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.checkBoxIncludeInFootnote2, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.labelWebLink, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.labelPage, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBoxCitationDetail, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelCitationText, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.textBoxCitationText, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.buttonItalicizeFootnote, 2, 6);
            this.tableLayoutPanel1.Controls.Add(this.buttonUnderlineFootnote, 3, 6);
            this.tableLayoutPanel1.Controls.Add(this.buttonResetFootnote, 4, 6);
            this.tableLayoutPanel1.Controls.Add(this.panelRichTextBoxFootnote, 0, 7);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxIncludeInFootnote, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.linkOnline, 0, 8);
            this.tableLayoutPanel1.Controls.Add(this.panelWebLink, 0, 5);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // checkBoxIncludeInFootnote2
            // 
            resources.ApplyResources(this.checkBoxIncludeInFootnote2, "checkBoxIncludeInFootnote2");
            this.tableLayoutPanel1.SetColumnSpan(this.checkBoxIncludeInFootnote2, 4);
            this.checkBoxIncludeInFootnote2.Name = "checkBoxIncludeInFootnote2";
            this.checkBoxIncludeInFootnote2.UseVisualStyleBackColor = true;
            this.checkBoxIncludeInFootnote2.CheckedChanged += new System.EventHandler(this.checkBoxIncludeInFootnote_CheckedChanged);
            // 
            // labelWebLink
            // 
            resources.ApplyResources(this.labelWebLink, "labelWebLink");
            this.labelWebLink.Name = "labelWebLink";
            // 
            // labelPage
            // 
            resources.ApplyResources(this.labelPage, "labelPage");
            this.tableLayoutPanel1.SetColumnSpan(this.labelPage, 5);
            this.labelPage.Name = "labelPage";
            // 
            // textBoxCitationDetail
            // 
            this.textBoxCitationDetail.AcceptsReturn = true;
            this.tableLayoutPanel1.SetColumnSpan(this.textBoxCitationDetail, 5);
            resources.ApplyResources(this.textBoxCitationDetail, "textBoxCitationDetail");
            this.textBoxCitationDetail.Name = "textBoxCitationDetail";
            this.textBoxCitationDetail.TextChanged += new System.EventHandler(this.textBoxCitationDetail_TextChanged);
            this.textBoxCitationDetail.Enter += new System.EventHandler(this.textBoxCitationDetail_Enter);
            this.textBoxCitationDetail.Leave += new System.EventHandler(this.textBoxCitationDetail_Leave);
            // 
            // labelCitationText
            // 
            resources.ApplyResources(this.labelCitationText, "labelCitationText");
            this.labelCitationText.Name = "labelCitationText";
            // 
            // textBoxCitationText
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.textBoxCitationText, 5);
            resources.ApplyResources(this.textBoxCitationText, "textBoxCitationText");
            this.textBoxCitationText.Name = "textBoxCitationText";
            this.textBoxCitationText.TextChanged += new System.EventHandler(this.textBoxCitationText_TextChanged);
            this.textBoxCitationText.Enter += new System.EventHandler(this.textBoxCitationText_Enter);
            this.textBoxCitationText.Leave += new System.EventHandler(this.textBoxCitationText_Leave);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.tableLayoutPanel1.SetColumnSpan(this.label1, 2);
            this.label1.Name = "label1";
            // 
            // buttonItalicizeFootnote
            // 
            resources.ApplyResources(this.buttonItalicizeFootnote, "buttonItalicizeFootnote");
            this.buttonItalicizeFootnote.Name = "buttonItalicizeFootnote";
            this.buttonItalicizeFootnote.UseVisualStyleBackColor = true;
            this.buttonItalicizeFootnote.Click += new System.EventHandler(this.buttonItalicizeFootnote_Click);
            // 
            // buttonUnderlineFootnote
            // 
            resources.ApplyResources(this.buttonUnderlineFootnote, "buttonUnderlineFootnote");
            this.buttonUnderlineFootnote.Name = "buttonUnderlineFootnote";
            this.buttonUnderlineFootnote.UseVisualStyleBackColor = true;
            this.buttonUnderlineFootnote.Click += new System.EventHandler(this.buttonUnderlineFootnote_Click);
            // 
            // buttonResetFootnote
            // 
            resources.ApplyResources(this.buttonResetFootnote, "buttonResetFootnote");
            this.buttonResetFootnote.Name = "buttonResetFootnote";
            this.buttonResetFootnote.UseVisualStyleBackColor = true;
            this.buttonResetFootnote.Click += new System.EventHandler(this.buttonResetFootnote_Click);
            // 
            // panelRichTextBoxFootnote
            // 
            this.panelRichTextBoxFootnote.BackColor = System.Drawing.SystemColors.Control;
            this.tableLayoutPanel1.SetColumnSpan(this.panelRichTextBoxFootnote, 5);
            this.panelRichTextBoxFootnote.Controls.Add(this.richTextBoxFootnote);
            resources.ApplyResources(this.panelRichTextBoxFootnote, "panelRichTextBoxFootnote");
            this.panelRichTextBoxFootnote.Name = "panelRichTextBoxFootnote";
            // 
            // richTextBoxFootnote
            // 
            this.richTextBoxFootnote.AllowContextMenu = true;
            this.richTextBoxFootnote.AllowMouseWheelZooming = false;
            this.richTextBoxFootnote.AllowPasteDialog = false;
            this.richTextBoxFootnote.AutoWordSelection = true;
            this.richTextBoxFootnote.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.richTextBoxFootnote, "richTextBoxFootnote");
            this.richTextBoxFootnote.FTMClipboardFormatName = "FTMNote";
            this.richTextBoxFootnote.HideSelection = false;
            this.richTextBoxFootnote.Name = "richTextBoxFootnote";
            this.richTextBoxFootnote.PastePlainTextOnly = false;
            this.richTextBoxFootnote.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.richTextBoxFootnote_LinkClicked);
            this.richTextBoxFootnote.SelectionChanged += new System.EventHandler(this.richTextBoxFootnote_SelectionChanged);
            this.richTextBoxFootnote.MouseClick += new System.Windows.Forms.MouseEventHandler(this.richTextBoxFootnote_MouseClick);
            this.richTextBoxFootnote.TextChanged += new System.EventHandler(this.richTextBoxFootnote_TextChanged);
            this.richTextBoxFootnote.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.richTextBoxFootnote_KeyPress);
            this.richTextBoxFootnote.Leave += new System.EventHandler(this.richTextBoxFootnote_Leave);
            this.richTextBoxFootnote.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.richTextBoxFootnote_PreviewKeyDown);
            // 
            // checkBoxIncludeInFootnote
            // 
            resources.ApplyResources(this.checkBoxIncludeInFootnote, "checkBoxIncludeInFootnote");
            this.tableLayoutPanel1.SetColumnSpan(this.checkBoxIncludeInFootnote, 4);
            this.checkBoxIncludeInFootnote.Name = "checkBoxIncludeInFootnote";
            this.checkBoxIncludeInFootnote.UseVisualStyleBackColor = true;
            this.checkBoxIncludeInFootnote.CheckedChanged += new System.EventHandler(this.checkBoxIncludeInFootnote_CheckedChanged);
            // 
            // linkOnline
            // 
            resources.ApplyResources(this.linkOnline, "linkOnline");
            this.tableLayoutPanel1.SetColumnSpan(this.linkOnline, 99);
            this.linkOnline.Name = "linkOnline";
            this.linkOnline.TabStop = true;
            this.linkOnline.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkOnline_LinkClicked);
            // 
            // panelWebLink
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panelWebLink, 5);
            this.panelWebLink.Controls.Add(this.buttonGotoWebLink);
            this.panelWebLink.Controls.Add(this.textBoxWebLink);
            resources.ApplyResources(this.panelWebLink, "panelWebLink");
            this.panelWebLink.Name = "panelWebLink";
            // 
            // buttonGotoWebLink
            // 
            resources.ApplyResources(this.buttonGotoWebLink, "buttonGotoWebLink");
            this.buttonGotoWebLink.Name = "buttonGotoWebLink";
            this.toolTip.SetToolTip(this.buttonGotoWebLink, resources.GetString("buttonGotoWebLink.ToolTip"));
            this.buttonGotoWebLink.UseVisualStyleBackColor = true;
            this.buttonGotoWebLink.Click += new System.EventHandler(this.buttonGotoWebLink_Click);
            // 
            // textBoxWebLink
            // 
            resources.ApplyResources(this.textBoxWebLink, "textBoxWebLink");
            this.textBoxWebLink.Name = "textBoxWebLink";
            this.textBoxWebLink.TextChanged += new System.EventHandler(this.textBoxWebLink_TextChanged);
            this.textBoxWebLink.Enter += new System.EventHandler(this.textBoxWebLink_Enter);
            this.textBoxWebLink.Leave += new System.EventHandler(this.textBoxWebLink_Leave);
            // 
            // labelRepository
            // 
            resources.ApplyResources(this.labelRepository, "labelRepository");
            this.labelRepository.AutoEllipsis = true;
            this.labelRepository.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelRepository.ForeColor = System.Drawing.Color.DimGray;
            this.labelRepository.Name = "labelRepository";
            this.labelRepository.UseMnemonic = false;
            // 
            // labelRepositoryTitle
            // 
            resources.ApplyResources(this.labelRepositoryTitle, "labelRepositoryTitle");
            this.labelRepositoryTitle.Name = "labelRepositoryTitle";
            // 
            // buttonEditMasterSource
            // 
            resources.ApplyResources(this.buttonEditMasterSource, "buttonEditMasterSource");
            this.buttonEditMasterSource.Name = "buttonEditMasterSource";
            this.buttonEditMasterSource.UseVisualStyleBackColor = true;
            this.buttonEditMasterSource.Click += new System.EventHandler(this.buttonEditMasterSource_Click);
            // 
            // buttonNewMasterSource
            // 
            resources.ApplyResources(this.buttonNewMasterSource, "buttonNewMasterSource");
            this.buttonNewMasterSource.Name = "buttonNewMasterSource";
            this.buttonNewMasterSource.UseVisualStyleBackColor = true;
            this.buttonNewMasterSource.Click += new System.EventHandler(this.buttonNewMasterSource_Click);
            // 
            // comboBoxMaster
            // 
            resources.ApplyResources(this.comboBoxMaster, "comboBoxMaster");
            this.comboBoxMaster.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.comboBoxMaster.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.comboBoxMaster.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMaster.Name = "comboBoxMaster";
            this.comboBoxMaster.SelectionChangeCommitted += new System.EventHandler(this.comboBoxMaster_SelectionChangeCommitted);
            // 
            // labelMaster
            // 
            resources.ApplyResources(this.labelMaster, "labelMaster");
            this.labelMaster.Name = "labelMaster";
            // 
            // EditSourceView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.captionPanelSource);
            this.MinimumSize = new System.Drawing.Size(150, 400);
            this.Name = "EditSourceView";
            resources.ApplyResources(this, "$this");
            this.captionPanelSource.ResumeLayout(false);
            this.panelSourceInfo.ResumeLayout(false);
            this.panelSourceInfo.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panelRichTextBoxFootnote.ResumeLayout(false);
            this.panelWebLink.ResumeLayout(false);
            this.panelWebLink.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }

}
