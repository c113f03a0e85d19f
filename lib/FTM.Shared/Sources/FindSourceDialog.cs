using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Interfaces;

namespace FTM.Sources.Views
{
    /// <summary>Runs the find-source dialog: the user picks one citation of the tree.</summary>
    public class FindSourceDialogController : WorkItemController
    {
        /// <summary>The citation picked with OK; left as it is on Cancel.</summary>
        public ICitation Source { get; set; }

        /// <summary>A citation left out of the list (optional; the one being replaced).</summary>
        public ICitation Exclude { get; set; }

        /// <summary>Shows the dialog modally in the "ModalWindows" workspace and keeps the citation picked.</summary>
        public override void Run()
        {
            var data = WorkItem.Services.Get<IDataService>(true);
            IEnumerable<ICitation> citations = data.Citations.GetAll().Where(c => Exclude == null || c.ID != Exclude.ID);
            using (var dialog = new FindSourceDialog(citations))
            {
                if (dialog.ShowModal(WorkItem)) Source = dialog.SelectedCitation;
            }
        }
    }

    /// <summary>A find box above the list of citations (their full reference notes), filtered as the user types.</summary>
    public class FindSourceDialog : ModalDialog
    {
        private readonly TextBox _find = new TextBox { Name = "textFind" };
        private readonly ListBox _list = new ListBox { Name = "listSources", IntegralHeight = false, HorizontalScrollbar = true };
        private readonly Entry[] _all;

        /// <summary>Creates the dialog listing <paramref name="citations"/> by their "FRN" text.</summary>
        public FindSourceDialog(IEnumerable<ICitation> citations) : base("Find Source Citation", 560, 420)
        {
            _all = (citations ?? Enumerable.Empty<ICitation>()).Select(c => new Entry(c))
                .OrderBy(e => e.Text, StringComparer.CurrentCultureIgnoreCase).ToArray();
            AddField("&Find:", _find);
            AddField("&Citations:", _list, fill: true);

            _find.TextChanged += (sender, e) => Filter();
            _find.KeyDown += Find_KeyDown;
            _list.SelectedIndexChanged += (sender, e) => ButtonOK.Enabled = _list.SelectedItem != null;
            _list.DoubleClick += (sender, e) => { if (_list.SelectedItem != null) ButtonOK.PerformClick(); };
            Filter();
        }

        /// <summary>The citation selected in the list, or null.</summary>
        public ICitation SelectedCitation => (_list.SelectedItem as Entry)?.Citation;

        /// <summary>OK needs a selected citation.</summary>
        protected override bool ValidateInput() => SelectedCitation != null;

        /// <summary>Lists the citations whose text contains the find text (case-insensitive), keeping the selection if it is still listed.</summary>
        private void Filter()
        {
            string text = _find.Text;
            ICitation selected = SelectedCitation;
            Entry[] shown = _all.Where(e => e.Text.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0).ToArray();
            _list.BeginUpdate();
            _list.Items.Clear();
            _list.Items.AddRange(shown);
            _list.EndUpdate();
            int index = selected == null ? -1 : Array.FindIndex(shown, e => e.Citation.ID == selected.ID);
            _list.SelectedIndex = index >= 0 ? index : shown.Length > 0 ? 0 : -1;
            ButtonOK.Enabled = _list.SelectedItem != null;
        }

        /// <summary>Up and Down in the find box move the list's selection.</summary>
        private void Find_KeyDown(object sender, KeyEventArgs e)
        {
            int step = e.KeyCode == Keys.Down ? 1 : e.KeyCode == Keys.Up ? -1 : 0;
            if (step == 0 || _list.Items.Count == 0) return;
            _list.SelectedIndex = Math.Max(0, Math.Min(_list.Items.Count - 1, _list.SelectedIndex + step));
            e.Handled = true;
        }

        /// <summary>A listed citation with its text.</summary>
        private sealed class Entry
        {
            public Entry(ICitation citation)
            {
                Citation = citation;
                Text = citation.ToString("FRN") ?? string.Empty;
            }

            public ICitation Citation { get; }
            public string Text { get; }
            public override string ToString() => Text;
        }
    }
}
