using Extensibility;
using System;
using System.Runtime.InteropServices;
using Word = Microsoft.Office.Interop.Word;
using Microsoft.Office.Interop.Word;
using System.Resources;
using EPortoCoreLib.Classes;
using System.Drawing;
using System.Reflection;
using Microsoft.Office.Core;
using System.Windows;
using EPortoGui;
using EPortoAddIn.Windows.Dialogs;
using EPortoGui.Interfaces;
using EPortoAddIn.Classes;
using EPortoUpdate;
using System.Windows.Controls;
using Microsoft.Win32;
using EPortoCoreLib.Interfaces;
using System.Windows.Forms;
using EPortoAddIn.Classes.States.Multi;
using EPortoAddIn.Classes.States.MultiFranking;
using EPortoGui.Enums;
using EPortoCoreLib.Enums;

using System.Security;
using System.Security.Permissions;
using EPortoAddIn.Classes.States;

namespace EPortoAddIn
{
    /// <summary>
    /// The EPorto AddIn.
    /// </summary>
    [Guid("5E1CD64D-ADAD-47D3-90AF-FFC33C89696B")]
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [ProgId("EPortoAddIn.AddInStarter")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public sealed class EPortoAddInStarter :  IDTExtensibility2, IRibbonExtensibility
    {
        /// <summary>
        /// Version info
        /// </summary>
        private static readonly string addInVersion = "3.3.0.0";
        /// <summary>
        /// Recorded in the registry at COM registration as "PPLVersion"; the updater is given its
        /// own PPL version separately.
        /// </summary>
        private static readonly string pplVersion = "46.0.0.0";
        private static readonly string smartVersion = "3.3.0.0";

        /// <summary>
        /// The eporto add in manager
        /// </summary>
        private EPortoAddinManager addInManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="EPortoAddInStarter" /> class.
        /// </summary>
        public EPortoAddInStarter()
        {
            // Logging is set up in the constructor so that the OnConnection calls and every
            // manager call that follows can log.
            EPortoCoreLib.Classes.Log.InitLogging();
        }

        /// <summary>
        /// Gets the version of this add in.
        /// </summary>
        /// <value>
        /// The version of this add in.
        /// </value>
        public static string AddInVersion
        {
            get
            {
                return addInVersion;
            }
        }

        public static string PplVersion
        {
            get
            {
                return pplVersion;
            }
        }

        public static string SmartVersion
        {
            get
            {
                return smartVersion;
            }
        }

        /// <summary>
        /// Provide a local AddInManager to this AddIn
        /// </summary>
        /// <value>
        /// The add in manager.
        /// </value>
        internal EPortoAddinManager AddinManager
        {
            get
            {
                // Created lazily on first access, including from ribbon callbacks that can run
                // before OnConnection has set the host objects.
                if (addInManager == null)
                {
                    addInManager = new EPortoAddinManager();
                    // The mail merge data source converter is attached as soon as the manager is
                    // created, so it is always present.
                    addInManager.DataSourceConverter = new Classes.Converter.MailMergeDataSourceConverter2010();
                }

                return addInManager;
            }

            set
            {
                addInManager = value;
            }
        }

        #region IDTExtensibility2 Members
        /// <summary>
        /// Called when the add in for ms word is connected.
        /// </summary>
        /// <param name="application">The ms word application which the plug in has been connected to.</param>
        /// <param name="connectMode">The connection mode of the add in.</param>
        /// <param name="addInInst">The current add in instance.</param>
        /// <param name="custom">Add in data.</param>
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            // Remove deprecated / wrong formatted files
            RemoveStaleFiles();

            Log.Info("Add-in connected.");
            // Word calls OnStartupComplete itself only when loading at startup; for any other
            // connect mode this runs it here so it still happens once.
            if (connectMode != ext_ConnectMode.ext_cm_Startup)
                OnStartupComplete(ref custom);

            // The host objects are assigned before Init, which reads WordApplication.Version and
            // registers the Word events.
            AddinManager.HostApplication = application;
            // If the host is not Word, this "as" cast gives null, and Init would then fail on
            // WordApplication.Version.
            AddinManager.WordApplication = application as Microsoft.Office.Interop.Word.Application;
            AddinManager.AddInInstance = this;
            AddinManager.Init();
        }

        /// <summary>
        /// Old franking files are removed first; the general cleanup of the manifest folder runs
        /// after that.
        /// </summary>
        private static void RemoveStaleFiles()
        {
            // First, remove outdated franking files
            FileHelper.RemoveStaleFrankings();

            // Then, everything else
            FileHelper.RemoveStaleFiles(FileHelper.GetManifestFolder);
        }


        /// <summary>
        /// Called when the add in for ms word is disconnected.
        /// </summary>
        /// <param name="disconnectMode">The disconnect mode.</param>
        /// <param name="custom">Add in data.</param>
        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
            Log.Info("Add-in is disconnected.");
            // OnBeginShutdown is called by Word only on host shutdown, so for any other disconnect
            // it is run here.
            if (disconnectMode != ext_DisconnectMode.ext_dm_HostShutdown)
                OnBeginShutdown(ref custom);

            AddinManager.Release();
            // Setting null discards the released manager; a later access to the getter creates a
            // new one with no host set.
            AddinManager = null;
        }

        public void OnAddInsUpdate(ref Array custom)
        {
            Log.Info();
        }

        /// <summary>
        /// Called when the add-in completed startup up.
        /// </summary>
        /// <param name="custom">Add-in data.</param>
        public void OnStartupComplete(ref Array custom)
        {
            Log.Info("Add-in startup complete.");
        }

        /// <summary>
        /// Called when the add-in is shut down.
        /// </summary>
        /// <param name="custom">Add-in data.</param>
        public void OnBeginShutdown(ref Array custom)
        {
            Log.Info("Add-in is unloading.");
        }
        #endregion


        #region IRibbonExtensibility Members
        /// <summary>
        /// Get the add-in custom UI.
        /// </summary>
        /// <returns>XML ribbon DL.</returns>
        public string GetCustomUI(string RibbonID)
        {
            Log.Info("GetCustomUI with RibbonID: " + RibbonID);
            // The ribbon ID is only logged; every ribbon gets the same custom UI XML.
            return AddinManager.GetCustomUI();
        }
        #endregion
        
        #region IRibbonExtensibilityMembers
        public void OnLoad(object ribbon)
        {
            AddinManager.HostRibbon = (IRibbonUI)ribbon;
        }

        public Bitmap LoadImage(string imageName)
        {
            return AddinManager.LoadRibbonImage(imageName);
        }

        public string OnGetLabel(IRibbonControl ribbon)
        {
            return AddinManager.OnGetLabel(ribbon);
        }

        public bool OnGetVisible(IRibbonControl ribbon)
        {
            return AddinManager.OnGetVisible(ribbon);
        }

        public string OnGetScreentip(IRibbonControl ribbon)
        {
            return AddinManager.OnGetScreentip(ribbon.Id);
        }

        public string OnGetSupertip(IRibbonControl ribbon)
        {
            return AddinManager.OnGetSupertip(ribbon.Id);
        }

        public bool OnGetEnabled(IRibbonControl ribbon)
        {
            // The getter creates a manager whenever the field is null, so this check can never be
            // true.
            if (AddinManager == null)
                return false;

            // Initialize AddinState
            if (AddinManager.State == null)
            {
                // difficult situation: after an update the ribbon is first loaded
                // and some buttons are initialized here
                AddinManager.State = new DefaultState(AddinManager);
            }

            try
            {
                // This cast throws InvalidCastException, not NullReferenceException, when the
                // state does not implement IRibbonBehaviour, and that is not caught here.
                return ((IRibbonBehaviour)AddinManager.State).OnGetEnabled(ribbon.Id);
            }
            catch (NullReferenceException nullEx)
            {
                Log.Error(nullEx);
                // To make the pseudo online function available if this
                // ppl portion is used for mail merge.
                return true;
            }
        }

        public void OpenDeeplink(IRibbonControl ribbon)
        {
                switch (ribbon.Id)
                {
                    case "id_eporto_links_btn_im":
                        AddinManager.EPortoHelpOpenOnlineHelp();
                        break;

                    case "id_eporto_links_btn_portoaccount":
                        AddinManager.EPortoHelpOpenPettyCash();
                        break;

                    case "id_eporto_links_btn_portocalculator":
                        AddinManager.EPortoHelpOpenPortocalculator();
                        break;

                    case "id_eporto_links_btn_faq":
                        AddinManager.EPortoHelpOpenFAQ();
                        break;

                    case "id_eporto_links_btn_support":
                        AddinManager.EPortoHelpOpenContact();
                        break;

                    default:
                        Log.Warn("OpenDeeplink callback was invoked with invalid id");
                        break;
                }
        }

        public void InsertEPorto(IRibbonControl ribbon)
        {
            Log.Info();
            // A purchased cart is inserted without changing the document's merge type.
            if (!AddinManager.ShoppingCart.Purchased)
            {
                switch (ribbon.Id)
                {
                    case "id_mailings_eporto_insert":
                        // Inserting into Mailmerged document possible without restrictions
                        break;

                    case "id_eporto_insert":
                        // Inserting into newly created document only if frankings of that document are currently not mailmerged
                        if (AddinManager.State is MultiFrankingState<IAddInManager>)
                        {
                            break;
                        }
                        else
                        {
                            // Any other document on this button is turned into a plain document,
                            // which removes its mail merge main document setting; with no document
                            // open there is none to change.
                            if (AddinManager.WordDocument != null)
                                AddinManager.WordDocument.MailMerge.MainDocumentType = WdMailMergeMainDocType.wdNotAMergeDocument;
                            break;
                        }

                    default:
                        Log.Warn("InsertEPorto callback was invoked with invalid id");
                        break;
                }
            }

            // This runs for every button ID, even after the warning for an unknown ID.
            AddinManager.EPortoInsert();
        }

        public void EditEPorto(IRibbonControl ribbon)
        {
            AddinManager.EPortoEdit();
        }

        public void CheckoutEPorto(IRibbonControl ribbon)
        {
            AddinManager.EPortoCheckout();
        }

        public void PrintEPorto(IRibbonControl ribbon)
        {
            AddinManager.EPortoPrint();
        }

        public void ConfigEPorto(IRibbonControl ribbon)
        {
            AddinManager.EPortoConfig();
        }

        public void LoginEPorto(IRibbonControl ribbon)
        {
            AddinManager.EPortoLogin();
        }

        public void JournalEPorto(IRibbonControl ribbon)
        {
            AddinManager.EPortoJournal();
        }

        public void MailMergeMergeToPrinterEPorto(IRibbonControl ribbon, ref bool cancelDefault)
        {
            Log.Info("Callback EPortoRibbon.MailMergeMergeToPrinterEPorto");
            
            // Cancels the default ribbon callback if true is returned.
            if (AddinManager.MailMergeMergeToPrinterEPorto())
            {
                cancelDefault = true;
            }
            else
            {
                cancelDefault = false;
            }
        }

        public void MailMergeMergeToDocumentEPorto(IRibbonControl ribbon, ref bool cancelDefault)
        {
            Log.Info("Callback EPortoRibbon.MailMergeMergeToDocumentEPorto");

            // Cancels the default ribbon callback if true is returned.
            if (AddinManager.MailMergeMergeToDocumentEPorto())
            {
                cancelDefault = true;
            }
            else
            {
                cancelDefault = false;
            }
        }

        public void MailMergeRecepientsUseExistingListEPorto(IRibbonControl ribbon, ref bool cancelDefault)
        {
            Log.Info("Callback EPortoRibbon.MailMergeRecepientsUseExistingListEPorto");
            
            // Cancels the default ribbon callback if true is returned.
            if (AddinManager.MailMergeRecepientsUseExistingListEPorto())
            {
                cancelDefault = true;
            }
            else
            {
                cancelDefault = false;
            }
        }

        public void MailMergeRecepientsUseOutlookContactsEPorto(IRibbonControl ribbon, ref bool cancelDefault)
        {
            Log.Info("Callback EPortoRibbon.MailMergeRecepientsUseOutlookContactsEPorto");

            // Cancels the default ribbon callback if true is returned.
            if (AddinManager.MailMergeRecepientsUseOutlookContactsEPorto())
            {
                cancelDefault = true;
            }
            else
            {
                cancelDefault = false;
            }
        }
        #endregion
        
        #region Registration method

        [ComRegisterFunction]
        private static void RegisterAddIn(Type t)
        {
            // This key is not opened in a using block and is only closed at the end, so if
            // anything before that throws, the handle stays open.
            RegistryKey pluginRegistry = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Office\Word\Addins");
            // Need to register the GUID in the standard Microsoft notation because Word still and only want to see this one.
            string pluginGuid = t.GUID.ToString("B");
            using (RegistryKey pluginKey = pluginRegistry.CreateSubKey("EPortoAddIn.AddInStarter"))
            {
                // Marks this add-in to Word as the provider for the electronic postage events
                // handled in EPortoAddinManager.
                pluginKey.SetValue("EPostage", 1, RegistryValueKind.DWord);
                pluginKey.SetValue("Description", "Sample Carrier Ltd - Word EPorto AddIn");
                pluginKey.SetValue("FriendlyName", "E-Porto");
                // 0 stands for not safe
                pluginKey.SetValue("CommandLineSafe", 0, RegistryValueKind.DWord);
                // load on startup of host application
                pluginKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
            }

            // Important user meta data that CAN NOT be seamless to renew account activation concerning add-on unregistration
            using (RegistryKey metaDataKey = Registry.CurrentUser.CreateSubKey(@"Software\Sample Carrier Ltd\EPorto"))
            {
                // Ticks count 100 ns steps since 0001-01-01, so the value is a large number stored
                // as a string.
                metaDataKey.SetValue("InstalledAt", DateTime.Now.Ticks.ToString());
                metaDataKey.SetValue("Version", AddInVersion);
                metaDataKey.SetValue("PPLVersion", PplVersion);
                metaDataKey.SetValue("SmartVersion", SmartVersion);
                // Set to "0" at every registration, so re-registering overwrites any earlier
                // LastUpdate value.
                metaDataKey.SetValue("LastUpdate", "0");
                // The same GUID as the class attribute; both must be changed together.
                metaDataKey.SetValue("GUID", "{5E1CD64D-ADAD-47D3-90AF-FFC33C89696B}");
            }

            pluginRegistry.Close();
        }

        [ComUnregisterFunction]
        private static void UnregisterAddin(Type t)
        {
            // Remove user meta data
            using (RegistryKey pluginRegistry = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\Word\Addins", true))
            {
                if (null != pluginRegistry)
                    pluginRegistry.DeleteSubKey("EPortoAddIn.AddInStarter", false);
            }
            using (RegistryKey metaDataRegistry = Registry.CurrentUser.OpenSubKey(@"Software\Sample Carrier Ltd\EPorto"))
            {
                // The key is opened only to check that it exists; the delete is done from
                // CurrentUser.
                if (null != metaDataRegistry)
                    Registry.CurrentUser.DeleteSubKeyTree(@"Software\Sample Carrier Ltd\EPorto", false);
            }
        }
        #endregion
    }
}
