using System;
using System.Collections.Generic;
using EPortoCoreLib.Classes;
using Microsoft.Win32;

namespace EPortoUpdate
{
    /// <summary>
    /// One check for an update.
    /// </summary>
    public interface IUpdateTask
    {
        void Run();
    }

    /// <summary>
    /// Runs the update tasks at start-up. The installed versions are read from the registry key
    /// the COM registration writes; an update task that fails is logged, not fatal.
    /// </summary>
    public class EPortoUpdater
    {
        #region Properties

        public List<IUpdateTask> UpdateTasks { get; } = new List<IUpdateTask>();

        public string PPLVersion { get; }

        public string ApplicationVersion { get; }

        public string SmartVersion { get; }

        #endregion

        #region Constructor

        public EPortoUpdater()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(User.RegistryKeyPath))
            {
                PPLVersion = key?.GetValue("PPLVersion") as string ?? "0.0.0.0";
                ApplicationVersion = key?.GetValue("Version") as string ?? "0.0.0.0";
                SmartVersion = key?.GetValue("SmartVersion") as string ?? "0.0.0.0";
            }
        }

        #endregion

        #region Methods

        public void Update()
        {
            foreach (IUpdateTask task in UpdateTasks)
            {
                try
                {
                    task.Run();
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }
            SetValue("LastUpdate", DateTime.Now.Ticks.ToString());
        }

        /// <summary>
        /// The service's version is newer than the installed one; no answer is not newer.
        /// </summary>
        internal static bool IsNewer(string offeredVersion, string installedVersion)
        {
            if (offeredVersion == null)
            {
                Log.Warn("No version from the service: " + ResourcesProvider.EPortoService.LastError);
                return false;
            }
            return new Version(offeredVersion) > new Version(installedVersion);
        }

        internal static void SetValue(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(User.RegistryKeyPath))
            {
                key.SetValue(name, value);
            }
        }

        #endregion
    }
}
