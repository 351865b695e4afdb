/*
 * Asks the service for the newest version of one component and, when EPortoUpdater.IsNewer finds
 * it above the installed version, logs it and shows an info box naming "E-Porto " plus the
 * component. The public constructor checks "app", and the protected one lets a subclass such as
 * SmartUpdateTask name another component.
 */
using EPortoCoreLib.Classes;
using EPortoGui;

namespace EPortoUpdate.Tasks
{
    /// <summary>
    /// Tells the user when the service offers a newer version of the add-in.
    /// </summary>
    public class ApplicationUpdateTask : IUpdateTask
    {
        private readonly string addInGuid;
        private readonly string installedVersion;
        private readonly string component;

        public ApplicationUpdateTask(string addInGuid, string installedVersion) : this(addInGuid, installedVersion, "app")
        {
        }

        protected ApplicationUpdateTask(string addInGuid, string installedVersion, string component)
        {
            this.addInGuid = addInGuid;
            this.installedVersion = installedVersion;
            this.component = component;
        }

        public void Run()
        {
            // A null version, from a service that was not reached or refused, counts as not newer,
            // so nothing is shown.
            string version = ResourcesProvider.EPortoService.GetComponentVersion(component);
            if (EPortoUpdater.IsNewer(version, installedVersion))
            {
                Log.Info(string.Format("Version {0} of {1} ({2}) is available", version, component, addInGuid));
                Notify.ShowInfoMsgAddin(string.Format(ResourcesProvider.MessageStore.Get("NOTF_UPDATE_AVAILABLE"), "E-Porto " + component, version));
            }
        }
    }
}
