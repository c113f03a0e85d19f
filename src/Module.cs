/*
 * Hooks the source module into the composite UI host. The injected root work item goes to the base
 * class. Load does the base loading first and then starts a ModuleController work item under the
 * root. Settings exposes the module's default settings.
 */
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.SmartClient.Library;
using FTM.Shared;


namespace FTM.UI.SourceModule
{
    /// <summary>
    /// Module for source data objects management
    /// </summary>
    public class Module : MyModule
    {
        [InjectionConstructor]
        public Module([ServiceDependency]
                       WorkItem rootWorkItem)
            : base(rootWorkItem)
        { }

        /// <summary>
        /// Load module.
        /// </summary>
        public override void Load()
        {
            base.Load();

            // The controller's work item becomes a child of the root work item and is started at
            // once by Run.
            _rootWorkItem.WorkItems.AddNew<ControlledWorkItem<ModuleController>>().Run();
        }

        public override System.Configuration.ApplicationSettingsBase[] Settings
        {
            get
            {
                return new System.Configuration.ApplicationSettingsBase[] { Properties.Settings.Default };
            }
        }
    }
}
