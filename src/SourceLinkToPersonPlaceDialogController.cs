using System.Collections.Generic;
using TaldaTor.Shared.Interfaces;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.SmartClient.Library;


namespace FTM.UI.SourceModule
{
    /// <summary>
    /// Link to person dialog's controller.
    /// </summary>
    public class SourceLinkToPersonPlaceDialogController : WorkItemController
    {
        /// <summary>
        /// Link dialog.
        /// </summary>
        private SourceLinkToPersonPlaceDialog _SourceLinkDialog;

        /// <summary>
        /// Container of source, that will be linked to person.
        /// </summary>
        private IList<ICitation> _source;
        
        /// <summary>
        /// Linked person
        /// </summary>
        private IPerson _person;

        /// <summary>
        /// Linked person's fact
        /// </summary>
        private IFact _fact;


        /// <summary>
        /// Linked person
        /// </summary>
        public IPerson Person
        {
            get { return _person; }
        }

        /// <summary>
        /// Linked person's fact
        /// </summary>
        public IFact Fact
        {
            get { return _fact; }
        }


        /// <summary>
        /// Initialize dialog.
        /// </summary>
        public override void Run()
        {
            // The dialog is created once and reused on later runs; adding it to the work item's
            // items lets its presenter be injected.
            if (_SourceLinkDialog == null)
            {
                _SourceLinkDialog = WorkItem.Items.AddNew<SourceLinkToPersonPlaceDialog>();
                _SourceLinkDialog.Dock = System.Windows.Forms.DockStyle.Fill;
            }

            // InitDialog must run first, because the dialog reads Source for its title and its
            // fact icons.
            _SourceLinkDialog.Source = _source;

            // The dialog asks for a modal window, so Person and Fact are read after it closes.
            WorkItem.Workspaces["ModalWindows"].Show(_SourceLinkDialog);

            // Both are null after a cancel or a refused link.
            _person = _SourceLinkDialog.Person;
            _fact = _SourceLinkDialog.Fact;

            WorkItem.Terminate();
        }

        public void InitDialog(IList<ICitation> source)
        {
            _source = source;
        }
    }
}
