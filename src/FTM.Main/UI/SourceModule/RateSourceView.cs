using System;
using System.ComponentModel;
using System.Windows.Forms;
using TaldaTor.Shared.Interfaces;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.SmartClient.Library.Workspaces;

namespace FTM.UI.SourceModule
{
    /// <summary>
    /// The dialog that rates the evidence of a citation link: the four qualities, a justification
    /// and a score of 0 to 4 stars, either chosen or calculated from the qualities.
    /// </summary>
    [SmartPart, ToolboxItem(false)]
    public class RateSourceView : UserControl, ISmartPartInfoProvider
    {
        private readonly CheckBox _original = new CheckBox { Text = "Original source", AutoSize = true };
        private readonly CheckBox _primary = new CheckBox { Text = "Primary information", AutoSize = true };
        private readonly CheckBox _direct = new CheckBox { Text = "Direct evidence", AutoSize = true };
        private readonly CheckBox _clear = new CheckBox { Text = "Clear and legible", AutoSize = true };
        private readonly CheckBox _calculated = new CheckBox { Text = "Calculate the score from the qualities", AutoSize = true };
        private readonly NumericUpDown _score = new NumericUpDown { Minimum = 0, Maximum = 4, Width = 50 };
        private readonly TextBox _justification = new TextBox { Multiline = true, Height = 60, Width = 330 };
        private readonly Button _ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
        private readonly Button _cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
        private string _title;
        private string _footnote;

        public RateSourceView()
        {
            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10), WrapContents = false };
            var scoreRow = new FlowLayoutPanel { AutoSize = true };
            scoreRow.Controls.Add(new Label { Text = "Score (stars):", AutoSize = true, Anchor = AnchorStyles.Left });
            scoreRow.Controls.Add(_score);
            var buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.Add(_ok);
            buttons.Controls.Add(_cancel);
            layout.Controls.AddRange(new Control[] { _original, _primary, _direct, _clear, _calculated, scoreRow,
                new Label { Text = "Justification:", AutoSize = true }, _justification, buttons });
            Controls.Add(layout);
            Size = new System.Drawing.Size(360, 330);

            EventHandler recalculate = (s, e) => UpdateScore();
            _original.CheckedChanged += recalculate;
            _primary.CheckedChanged += recalculate;
            _direct.CheckedChanged += recalculate;
            _clear.CheckedChanged += recalculate;
            _calculated.CheckedChanged += recalculate;
            _ok.Click += (s, e) => Accepted = true;
        }

        /// <summary>Whether the dialog was closed with OK.</summary>
        public bool Accepted { get; private set; }

        /// <summary>
        /// Shows a rating.
        /// </summary>
        public void Init(EvidenceData data, string title)
        {
            _title = title;
            _footnote = data.Footnote;
            _original.Checked = data.Original;
            _primary.Checked = data.Primary;
            _direct.Checked = data.Direct;
            _clear.Checked = data.Clear;
            _calculated.Checked = data.Calculated;
            _score.Value = Math.Max(0, Math.Min(4, data.Score));
            _justification.Text = data.Justification;
            Accepted = false;
            UpdateScore();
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

        private void UpdateScore()
        {
            _score.Enabled = !_calculated.Checked;
            if (_calculated.Checked)
            {
                _score.Value = (_original.Checked ? 1 : 0) + (_primary.Checked ? 1 : 0) + (_direct.Checked ? 1 : 0) + (_clear.Checked ? 1 : 0);
            }
        }

        public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType)
        {
            var info = new WindowSmartPartInfo { Modal = true, ControlBox = true, MinimizeBox = false, MaximizeBox = false, Width = Width, Height = Height, Title = Properties.Resources.RateSourceTitle + " - " + _title };
            info.Keys["AcceptButton"] = _ok;
            info.Keys["CancelButton"] = _cancel;
            info.Keys["FormBorderStyle"] = FormBorderStyle.FixedDialog;
            info.Keys["FormStartPosition"] = FormStartPosition.CenterParent;
            return info;
        }
    }
}
