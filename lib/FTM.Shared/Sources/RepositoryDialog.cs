using System;
using System.Windows.Forms;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Sources;
using Microsoft.Practices.CompositeUI;
using TaldaTor.Shared.Interfaces;

namespace FTM.Sources
{
    /// <summary>Adds or edits a repository: name and address.</summary>
    public class RepositoryDialog : ModalDialog
    {
        private readonly TextBox _name = new TextBox { Name = "textName" };
        private readonly TextBox _address = new TextBox { Name = "textAddress" };

        /// <summary>Creates the dialog for a new repository (null) or filled from the given one.</summary>
        public RepositoryDialog(IRepository repository)
            : base(repository == null ? "Add Repository" : "Edit Repository", 460, 180)
        {
            AddField("&Name:", _name);
            AddField("&Address:", _address);
            _name.Text = repository?.Name ?? string.Empty;
            _address.Text = repository?.Address ?? string.Empty;
        }

        /// <summary>The name entered (trimmed).</summary>
        public string RepositoryName => _name.Text.Trim();

        /// <summary>The address entered (trimmed).</summary>
        public string Address => _address.Text.Trim();

        /// <summary>
        /// Shows the dialog in <paramref name="workItem"/>'s "ModalWindows" workspace for a new repository
        /// (<paramref name="repository"/> null) or to edit the given one. On OK creates it or applies the changes
        /// inside the matching source command and returns it; on Cancel (or for a read-only tree) returns null.
        /// Publishes nothing.
        /// </summary>
        public static IRepository Edit(WorkItem workItem, IDataService data, IRepository repository)
        {
            if (workItem == null) throw new ArgumentNullException(nameof(workItem));
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (data.IsReadOnly) return null;

            using (var dialog = new RepositoryDialog(repository))
            {
                if (!dialog.ShowModal(workItem)) return null;

                if (repository == null)
                {
                    using (var command = SourceCommandCreator.Create<CommandAddRepository>())
                    {
                        repository = data.Repositories.Create(dialog.RepositoryName, dialog.Address);
                        command.UpdateCommand((int)repository.ID, repository.Name);
                    }
                }
                else
                {
                    using (var command = SourceCommandCreator.Create<CommandEditRepository>())
                    {
                        repository.Name = dialog.RepositoryName;
                        repository.Address = dialog.Address;
                        command.UpdateCommand((int)repository.ID, repository.Name);
                    }
                }
                return repository;
            }
        }

        /// <summary>A repository needs a name.</summary>
        protected override bool ValidateInput() =>
            RepositoryName.Length > 0 || Refuse(_name, "Please enter a name for the repository.");
    }
}
