/*
 * Builds a modal rating dialog from the shared base: seven label-and-field rows for the four
 * qualities, the calculate switch, the star score and the justification. The constructor copies an
 * EvidenceData into the controls. It then recomputes the score and only after that wires the
 * checkboxes, so any change to a quality or to the switch recomputes it. When OK is accepted,
 * RateSourceController reads GetEvidenceData. That call builds a fresh EvidenceData from the
 * controls and passes back the untouched footnote.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using FTM.Sources;
using Microsoft.Practices.CompositeUI.SmartParts;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// The dialog that rates the evidence of a citation link: the four qualities, a justification
    /// and a score of 0 to 4 stars, either chosen or calculated from the qualities.
    /// </summary>
    [SmartPart, ToolboxItem(false)]
    public class RateSourceView : ModalDialog
    {
        private readonly CheckBox _original = new CheckBox { Name = "checkOriginal" };
        private readonly CheckBox _primary = new CheckBox { Name = "checkPrimary" };
        private readonly CheckBox _direct = new CheckBox { Name = "checkDirect" };
        private readonly CheckBox _clear = new CheckBox { Name = "checkClear" };
        private readonly CheckBox _calculated = new CheckBox { Name = "checkCalculated" };
        private readonly NumericUpDown _score = new NumericUpDown { Name = "numericScore", Minimum = 0, Maximum = 4 };
        private readonly TextBox _justification = new TextBox { Name = "textJustification", Multiline = true };
        /// <summary>
        /// Not shown or editable here; kept only so GetEvidenceData can return it unchanged.
        /// </summary>
        private readonly string _footnote;

        /// <summary>
        /// Shows a rating; <paramref name="title"/> tells what it is the rating of.
        /// </summary>
        public RateSourceView(EvidenceData data, string title)
            : base(Properties.Resources.RateSourceTitle + " - " + title, 420, 340)
        {
            AddField("Original source:", _original);
            AddField("Primary information:", _primary);
            AddField("Direct evidence:", _direct);
            AddField("Clear and legible:", _clear);
            AddField("Calculate the score:", _calculated);
            AddField("Score (stars):", _score);
            // The fill row, so the multiline justification box takes whatever height the other
            // rows leave.
            AddField("Justification:", _justification, true);

            _footnote = data.Footnote;
            _original.Checked = data.Original;
            _primary.Checked = data.Primary;
            _direct.Checked = data.Direct;
            _clear.Checked = data.Clear;
            _calculated.Checked = data.Calculated;
            // NumericUpDown throws when Value falls outside Minimum..Maximum, so a stored 7 is
            // shown as 4 and a stored -1 as 0.
            _score.Value = Math.Max(0, Math.Min(4, data.Score));
            _justification.Text = data.Justification;
            // Recomputes a calculated score from the checked qualities, so a stored score of 2
            // with three qualities checked shows 3. It also disables the score box.
            UpdateScore();

            // Attached after the initial values are set, so those assignments trigger no
            // recalculation; the single call above covers them.
            EventHandler recalculate = (s, e) => UpdateScore();
            _original.CheckedChanged += recalculate;
            _primary.CheckedChanged += recalculate;
            _direct.CheckedChanged += recalculate;
            _clear.CheckedChanged += recalculate;
            _calculated.CheckedChanged += recalculate;
        }

        /// <summary>
        /// The rating as edited.
        /// </summary>
        public EvidenceData GetEvidenceData()
        {
            return new EvidenceData
            {
                Original = _original.Checked,
                Primary = _primary.Checked,
                Direct = _direct.Checked,
                Clear = _clear.Checked,
                Calculated = _calculated.Checked,
                Score = (int)_score.Value,
                Justification = _justification.Text,
                Footnote = _footnote
            };
        }

        /// <summary>A calculated score is the number of qualities the evidence has.</summary>
        private void UpdateScore()
        {
            _score.Enabled = !_calculated.Checked;
            if (_calculated.Checked)
            {
                // Counts the checked qualities, e.g. Original and Direct give 2. The largest
                // possible sum, 4, equals the box's Maximum, so the assignment stays in range.
                _score.Value = (_original.Checked ? 1 : 0) + (_primary.Checked ? 1 : 0) + (_direct.Checked ? 1 : 0) + (_clear.Checked ? 1 : 0);
            }
        }
    }
}
