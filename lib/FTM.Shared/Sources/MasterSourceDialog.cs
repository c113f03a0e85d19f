using System;
using System.Linq;
using System.Windows.Forms;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Sources;
using Microsoft.Practices.CompositeUI;
using TaldaTor.Shared.Interfaces;

namespace FTM.Sources
{
    /// <summary>Adds or edits a master source: title, author, publisher and repository.</summary>
    public class MasterSourceDialog : ModalDialog
    {
        private const string NoRepository = "(none)";

        private readonly TextBox _title = new TextBox { Name = "textTitle" };
        private readonly TextBox _author = new TextBox { Name = "textAuthor" };
        private readonly TextBox _publisher = new TextBox { Name = "textPublisher" };
        private readonly ComboBox _repository = new ComboBox { Name = "comboRepository", DropDownStyle = ComboBoxStyle.DropDownList };

        /// <summary>
        /// Creates the dialog for a new master source (<paramref name="masterSource"/> null; <paramref name="title"/>
        /// pre-fills the title when not empty) or filled from the given one.
        /// </summary>
        public MasterSourceDialog(IDataService data, IMasterSource masterSource, string title)
            : base(masterSource == null ? "Add Source" : "Edit Source", 460, 240)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            AddField("&Title:", _title);
            AddField("&Author:", _author);
            AddField("&Publisher:", _publisher);
            AddField("&Repository:", _repository);

            _repository.Items.Add(NoRepository);
            _repository.Items.AddRange(data.Repositories.GetAll()
                .OrderBy(r => r.Name ?? string.Empty, StringComparer.CurrentCultureIgnoreCase).Cast<object>().ToArray());
            _repository.SelectedIndex = 0;

            if (masterSource == null)
            {
                _title.Text = string.IsNullOrEmpty(title) ? string.Empty : title;
            }
            else
            {
                _title.Text = masterSource.Title ?? string.Empty;
                _author.Text = masterSource.Author ?? string.Empty;
                _publisher.Text = masterSource.Publisher ?? string.Empty;
                RepositoryID id = masterSource.Repository?.ID ?? RepositoryID.None;
                int index = _repository.Items.Cast<object>().ToList().FindIndex(i => i is IRepository r && r.ID == id);
                if (index > 0) _repository.SelectedIndex = index;
            }
        }

        #region Values

        /// <summary>The title entered (trimmed).</summary>
        public string SourceTitle => _title.Text.Trim();

        /// <summary>The author entered (trimmed).</summary>
        public string Author => _author.Text.Trim();

        /// <summary>The publisher entered (trimmed).</summary>
        public string Publisher => _publisher.Text.Trim();

        /// <summary>The repository chosen, or null for "(none)".</summary>
        public IRepository Repository => _repository.SelectedItem as IRepository;

        #endregion

        /// <summary>
        /// Shows the dialog in <paramref name="workItem"/>'s "ModalWindows" workspace for a new master source
        /// (<paramref name="masterSource"/> null; <paramref name="title"/> pre-fills its title) or to edit the given one.
        /// On OK creates it or applies the changes inside the matching source command and returns it; on Cancel
        /// (or for a read-only tree) returns null. Publishes nothing.
        /// </summary>
        public static IMasterSource Edit(WorkItem workItem, IDataService data, IMasterSource masterSource, string title)
        {
            if (workItem == null) throw new ArgumentNullException(nameof(workItem));
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (data.IsReadOnly) return null;

            using (var dialog = new MasterSourceDialog(data, masterSource, title))
            {
                if (!dialog.ShowModal(workItem)) return null;

                if (masterSource == null)
                {
                    using (var command = SourceCommandCreator.Create<CommandAddMasterSource>())
                    {
                        masterSource = data.MasterSources.Create(dialog.SourceTitle, dialog.Author, dialog.Publisher, dialog.Repository);
                        command.UpdateCommand((int)masterSource.ID, masterSource.Title);
                    }
                }
                else
                {
                    using (var command = SourceCommandCreator.Create<CommandEditMasterSource>())
                    {
                        masterSource.Title = dialog.SourceTitle;
                        masterSource.Author = dialog.Author;
                        masterSource.Publisher = dialog.Publisher;
                        masterSource.Repository = dialog.Repository;
                        command.UpdateCommand((int)masterSource.ID, masterSource.Title);
                    }
                }
                return masterSource;
            }
        }

        /// <summary>A master source needs a title.</summary>
        protected override bool ValidateInput() =>
            SourceTitle.Length > 0 || Refuse(_title, "Please enter a title for the source.");
    }
}
