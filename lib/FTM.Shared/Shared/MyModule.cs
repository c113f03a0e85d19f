using System.Configuration;
using Microsoft.Practices.CompositeUI;

namespace FTM.Shared
{
    /// <summary>Base class of the program's modules: holds the root work item and names the settings to save.</summary>
    public class MyModule : ModuleInit
    {
        /// <summary>The program's root work item.</summary>
        protected WorkItem _rootWorkItem;

        /// <summary>Creates the module for the given root work item.</summary>
        public MyModule(WorkItem rootWorkItem)
        {
            // Kept for subclasses, which reach the program through the root work item; this base
            // class does not read it.
            _rootWorkItem = rootWorkItem;
        }

        /// <summary>The module's settings; the program saves them when it exits.</summary>
        public virtual ApplicationSettingsBase[] Settings => new ApplicationSettingsBase[0];
    }
}
