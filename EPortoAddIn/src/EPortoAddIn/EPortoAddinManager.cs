/*
 * Connects Word to the shared add-in logic. Once the starter has set WordApplication, Init builds
 * the GUI manager, runs the configured update tasks and then subscribes the handlers to Word's
 * application events. Most handlers only log and forward to the matching base-class method,
 * copying its handled or false result into Word's ref Cancel or Handled flag. The ribbon callbacks
 * read the active user account to decide labels and visibility, and WordDocument supplies the
 * active document or null. Release clears the host, add-in instance, GUI manager and ribbon
 * references.
 */
using EPortoAddIn.Classes;
using EPortoAddIn.Classes.States;
using EPortoAddIn.Classes.States.Multi;
using EPortoAddIn.Windows.Dialogs;
using EPortoCoreLib.Classes;
using EPortoCoreLib.Enums;
using EPortoCoreLib.Interfaces;
using EPortoGui;
using EPortoGui.Enums;
using EPortoGui.Interfaces;
using EPortoUpdate;
using EPortoUpdate.Tasks;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Win32;
using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Word = Microsoft.Office.Interop.Word;
using EPortoAddIn.Classes.States.MultiFranking;
using Document = Microsoft.Office.Interop.Word.Document;
using System.Runtime.InteropServices;
using EPortoCoreLib.Data;
using System.Net.NetworkInformation;
using Microsoft.Win32.SafeHandles;
using System.Diagnostics;

namespace EPortoAddIn
{
    /// <summary>
    /// EPortoAddinManager
    /// Responsible for communication between  Word document and the ribbon.
    /// Commands are redirected to WordController, which processes these on the WordDocument.
    /// </summary>
    public class EPortoAddinManager : AddInManager
    {
        /// <summary>
        /// Used to operate on Microsoft.Office.Interop.Word.Application
        /// </summary>
        private Word.Application wordApplication;
        /// <summary>
        /// Set by the starter from the ribbon onLoad callback, so it is null until Office has
        /// loaded the ribbon and again after Release; RefreshUI only invalidates while it is set.
        /// </summary>
        private IRibbonUI hostRibbon;
        #region Word events
        /// <summary>
        /// Word raises this when the user opens the e-postage properties; the document is passed on
        /// unchanged.
        /// </summary>
        private void WordApplication_EPostagePropertyDialog(Microsoft.Office.Interop.Word.Document doc)
        {
            Log.Info("Event: EPostagePropertyDialog");
            base.OnEPostagePropertyDialog(doc);
        }

        /// <summary>
        /// WordApplication_EPostageInsertEx
        /// </summary>
        private void WordApplication_EPostageInsertEx(Word.Document doc, int cpDeliveryAddrStart, int cpDeliveryAddrEnd, int cpReturnAddrStart, int cpReturnAddrEnd, int xaWidth, int yaHeight, string bstrPrinterName, string bstrPaperFeed, bool fPrint, ref bool fCancel)
        {
            // Word reports the delivery and return addresses as character positions, which are
            // turned into ranges before the base class sees them.
            Log.Info("Event: EPostageInsertEx");
            
            try
            {
                // Range takes its arguments by ref as objects, so the two boxed locals are reused
                // for both pairs; for example, positions 10 and 42 give a range of 32 characters.
                // The ranges are taken from WordDocument, the active document, not from doc.
                object startRange = cpDeliveryAddrStart;
                object endRange = cpDeliveryAddrEnd;
                Word.Range rngDeliveryAddress = WordDocument.Range(ref startRange, ref endRange);
                startRange = cpReturnAddrStart;
                endRange = cpReturnAddrEnd;
                Word.Range rngReturnAddress = WordDocument.Range(ref startRange, ref endRange);
 
                OnEPostageInsertEx(doc, rngDeliveryAddress, rngReturnAddress, fPrint);
            }
            catch (COMException ex)
            {
                Log.Error(ex);
                Notify.ShowErrorMsgAddin(ResourcesProvider.MessageStore.Get("ERROR_EPORTO_COULD_NOT_BE_INSERTED"));
            }
        }

        private void WordApplication_EPostageInsert(Microsoft.Office.Interop.Word.Document Doc)
        {
            Log.Info("Event: EPostageInsert");
            base.OnEPostageInsert(Doc);
        }

        /// <summary>
        /// Subscribed through ApplicationEvents4_Event in RegisterEvents, because Quit is also a
        /// method on Word's application.
        /// </summary>
        public void appEvents_Quit()
        {
            Log.Info("Event: Quit");
            base.OnQuit();
        }

        private void DocumentEvents_WindowBeforeDoubleClick(Word.Selection Sel, ref bool Cancel)
        {
            Log.Info("Event: WindowBeforeDoubleClick");
            // A null selection is only logged; the double click is still passed to the base class.
            if (null == Sel)
            {
                Log.Debug("Selection is null");
            }

            bool handled;
            base.OnWindowBeforeDoubleClick(out handled);
            // When Cancel is true, Word skips its own double-click action, so a double click the
            // base class handled does not also reach Word.
            Cancel = handled;
        }

        private void DocumentEvents_DocumentBeforePrint(Document doc, ref bool Cancel)
        {
            Log.Info("Event: DocumentBeforePrint");
            bool handled;
            base.OnDocumentBeforePrint(doc, out handled);
            // Setting Cancel to true stops Word's print; an unhandled print proceeds.
            if (handled)
                Cancel = true;
            else
                Cancel = false;
        }

        private void DocumentEvents_DocumentOpen(Word.Document doc)
        {
            Log.Info("Event: DocumentOpen");
            base.OnDocumentOpen(doc);
        }

        private void DocumentEvents_DocumentChange()
        {
            Log.Info("Event: DocumentChange");
            base.OnDocumentChange();
        }

        /// <summary>
        /// SaveAsUI and Cancel are never changed here, so this handler never stops or redirects a
        /// save.
        /// </summary>
        public void DocumentEvents_DocumentBeforeSave(Word.Document doc, ref Boolean SaveAsUI, ref Boolean Cancel)
        {
            base.OnDocumentBeforeSave();
        }

        /// <summary>
        /// Only logs; closing is never cancelled from here.
        /// </summary>
        private void DocumentEvents_DocumentBeforeClose(Document Doc, ref bool Cancel)
        {
            Log.Info();
        }

        /* MailMerge events */

        public void WordApplication_MailMergeBeforeMerge(Microsoft.Office.Interop.Word.Document doc, int StartRecord, int EndRecord, ref Boolean Cancel)
        {
            // The record range Word will merge is logged but not passed on; the base class
            // receives only the document.
            Log.Info(string.Format("Event: MailMergeBeforeMerge ({0}, {1})", StartRecord, EndRecord));
            base.OnMailMergeBeforeMerge(doc);
        }

        /// <summary>
        /// Called when PPL franking items are merged into a Word MailMerge document.
        /// </summary>
        public void WordApplication_MailMergeBeforeRecordMerge(Microsoft.Office.Interop.Word.Document doc, ref Boolean Cancel)
        {
            Log.Info("Event: MailMergeBeforeRecordMerge");
            if (false == base.OnMailMergeBeforeRecordMerge(doc))
            {
                /* The document was a MailMerge EPorto document and either the delivery or return address were empty.
                 * The MailMergeBeforeRecordMerge handler displayed an EntryDataDialog, where the user clicked the
                 * "Cancel" button (note that this is a Word Dialog, not a Windows Forms Dialog). */
                Cancel = true;
            }
        }

        /// <summary>
        /// Runs once per merged record, after Word has produced it.
        /// </summary>
        public void WordApplication_MailMergeAfterRecordMerge(Microsoft.Office.Interop.Word.Document doc)
        {
            Log.Info("Event: MailMergeAfterRecordMerge");
            base.OnMailMergeAfterRecordMerge(doc);
        }

        public void WordApplication_MailMergeAfterMerge(Microsoft.Office.Interop.Word.Document doc, Microsoft.Office.Interop.Word.Document docResult)
        {
            Log.Info("Event: MailMergeAfterMerge");
            base.OnMailMergeAfterMerge(doc, docResult);
        }

        /// <summary>
        /// Only logs; Handled stays as Word passed it, so Word validates the data source itself.
        /// </summary>
        public void WordApplication_MailMergeDataSourceValidate(Document Doc, ref Boolean Handled)
        {
            Log.Info("Event: MailMergeDataSourceValidate");
        }

        public void WordApplication_MailMergeDataSourceLoad(Document Doc)
        {
            Log.Info("Event: MailMergeDataSourceLoad");
            base.OnMailMergeDataSourceLoad();
        }

        /// <summary>
        /// Called when the state of the MailMergeWizard changes.
        /// </summary>
        /// <param name="Doc">The current document.</param>
        /// <param name="FromState">The state of the MailMerge Wizard we are coming from.</param>
        /// <param name="ToState">The state of the MailMerge Wizad we are going to.</param>
        /// <param name="Handled">Return true if default handling should not be performed.</param>
        public void WordApplication_MailMergeWizardStateChange(Document Doc, ref int FromState, ref int ToState, ref Boolean Handled)
        {
            Log.Info("Event: WordApplication_MailMergeWizardStateChange (FromState: " + FromState + " | ToState: " + ToState + ")");
            bool handled;
            // The base class decides whether Word's default wizard step handling should be
            // skipped; its answer becomes Handled.
            base.OnMailMergeWizardStateChange(out handled);
            Handled = handled;
        }
        #endregion


        internal string GetCustomUI()
        {
            return this.GuiManager.GetCustomUI();
        }

        internal Bitmap LoadRibbonImage(string imageName)
        {
            return this.GuiManager.LoadImage(imageName);
        }

        /// <summary>
        /// Only two control ids get text; every other id gets an empty label.
        /// </summary>
        internal string OnGetLabel(IRibbonControl ribbon)
        {
            string result = string.Empty;

            if (ribbon.Id.Equals("id_eporto_login_btn"))
            {
                // The button shows the action that is available: Logout while the app session is
                // authenticated, otherwise Login.
                if (User.ActiveUserAccount.AuthenticatedApp)
                {
                    result = "Logout";
                }
                else
                {
                    result = "Login";
                }
            }
            
            // Account panel
            else if (ribbon.Id.Equals("id_eporto_account2"))
            {
                    // Wallet is divided by 100 and shown with two decimals, using the current
                    // culture's separator. For example, 1234 gives "12.34 €", which PadLeft widens
                    // to 10 characters with three leading spaces.
                    result = string.Format("{0:0.00} €", User.ActiveUserAccount.Wallet / 100M);
                    result = result.PadLeft(10, ' ');
            }

            return result;
        }

        /// <summary>
        /// Only the two account controls can be visible, and only while the user is authenticated
        /// and Wallet is above zero. Every other control is hidden, and so are these two at zero or
        /// below.
        /// </summary>
        internal bool OnGetVisible(IRibbonControl ribbon)
        {
            if (User.ActiveUserAccount.AuthenticatedApp)
            {
                if (ribbon.Id.Equals("id_eporto_account1") ||
                    ribbon.Id.Equals("id_eporto_account2"))
                {
                    if (User.ActiveUserAccount.Wallet > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Null when Word has no document open or the COM call fails. The count is checked first
        /// because ActiveDocument raises a COM error when no document is open.
        /// </summary>
        public Word.Document WordDocument
        {
            get
            {
                Word.Document wordDoc = null;
                try
                {
                    if (WordApplication.Documents.Count > 0)
                    {
                      wordDoc = WordApplication.ActiveDocument;
                    }
                }
                catch (COMException ex)
                {
                    Log.Warn(ex);
                }

                return wordDoc;
            }
        }

        /// <summary>
        /// Hands the base class the same active document, which may therefore be null.
        /// </summary>
        protected override Word.Document ActiveWordDocument
        {
            get
            {
                return WordDocument;
            }
        }

        public Word.Application WordApplication
        {
            get
            {
                return wordApplication;
            }
            set
            {
                wordApplication = value;
            }
        }

        public IRibbonUI HostRibbon
        {
            get
            {
                return hostRibbon;
            }
            set
            {
                hostRibbon = value;
            }
        }
        

        /// <summary>
        /// Initializes a new instance of the <see cref="EPortoAddinManager" /> class.
        /// </summary>
        public EPortoAddinManager()
        {
            Log.Info("EPortoAddinManager started...");
        }

        /// <summary>
        /// Initialize Microsoft.Office.Interop.Word.Application events and controller of gui and document.
        /// </summary>
        internal void Init()
        {
            Log.Newline();

            // Use Tls 1.1 and 1.2
            ServicePointManager.SecurityProtocol |= (SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12);

            // WordApplication must already be set, since its version string chooses the GUI
            // manager's Word variant and RegisterEvents subscribes on it.
            this.GuiManager = new GuiManagerWord(GuiType.EPortoAddIn, WordHelper.GetHostOfficeWordVersion(WordApplication.Version));
            Log.Info("GuiManager initialized...");
            EPortoUpdater updater = new EPortoUpdater();

            // Update tasks follow the user's settings. UpdatePpl adds one task and UpdateApp adds
            // two, so three tasks are queued with both set and none with neither. Each task gets
            // the add-in's COM GUID and the version the updater reports.
            if (User.Instance.UpdatePpl == true) updater.UpdateTasks.Add(new ProdWSUpdateTask("{5E1CD64D-ADAD-47D3-90AF-FFC33C89696B}", updater.PPLVersion));
            if (User.Instance.UpdateApp == true)
            {
                updater.UpdateTasks.Add(new ApplicationUpdateTask("{5E1CD64D-ADAD-47D3-90AF-FFC33C89696B}", updater.ApplicationVersion));
                updater.UpdateTasks.Add(new SmartUpdateTask("{5E1CD64D-ADAD-47D3-90AF-FFC33C89696B}", updater.SmartVersion));
            }
            // The update finishes before any Word event is hooked, so no handler runs during it.
            updater.Update();

            RegisterEvents();
        }
        
        
        /// <summary>
        /// Hooks each Word event handler to its event. Quit is hooked through the events
        /// interface, because on Word's application Quit is a method as well.
        /// </summary>
        private void RegisterEvents()
        {
            // Every call adds each handler once, so running Init again would deliver each event
            // twice.
            WordApplication.EPostagePropertyDialog += WordApplication_EPostagePropertyDialog;
            WordApplication.EPostageInsertEx += WordApplication_EPostageInsertEx;
            WordApplication.EPostageInsert += WordApplication_EPostageInsert;
            ((Word.ApplicationEvents4_Event)WordApplication).Quit += appEvents_Quit;
            WordApplication.WindowBeforeDoubleClick += DocumentEvents_WindowBeforeDoubleClick;
            WordApplication.DocumentBeforePrint += DocumentEvents_DocumentBeforePrint;
            WordApplication.DocumentOpen += DocumentEvents_DocumentOpen;
            WordApplication.DocumentChange += DocumentEvents_DocumentChange;
            WordApplication.DocumentBeforeSave += DocumentEvents_DocumentBeforeSave;
            WordApplication.DocumentBeforeClose += DocumentEvents_DocumentBeforeClose;
            WordApplication.MailMergeBeforeMerge += WordApplication_MailMergeBeforeMerge;
            WordApplication.MailMergeBeforeRecordMerge += WordApplication_MailMergeBeforeRecordMerge;
            WordApplication.MailMergeAfterRecordMerge += WordApplication_MailMergeAfterRecordMerge;
            WordApplication.MailMergeAfterMerge += WordApplication_MailMergeAfterMerge;
            WordApplication.MailMergeDataSourceValidate += WordApplication_MailMergeDataSourceValidate;
            WordApplication.MailMergeDataSourceLoad += WordApplication_MailMergeDataSourceLoad;
            WordApplication.MailMergeWizardStateChange += WordApplication_MailMergeWizardStateChange;
            Log.Info("Word events registered...");
        }

        /// <summary>
        /// Reloads the data source first, then always returns false, so Word's own existing-list
        /// command still runs afterwards.
        /// </summary>
        internal bool MailMergeRecepientsUseExistingListEPorto()
        {
            Log.Info("EPortoAddinManager.MailMergeRecepientsUseExistingListEPorto");
            bool cancelDefault = false;

            // Load MailMergeDataSource
            OnMailMergeDataSourceLoad();
            
            return cancelDefault;
        }

        /// <summary>
        /// Has no work of its own and returns false, so Word's Outlook contacts command always
        /// runs.
        /// </summary>
        internal bool MailMergeRecepientsUseOutlookContactsEPorto()
        {
            Log.Info("EPortoAddinManager.MailMergeRecepientsUseOutlookContactsEPorto");
            bool cancelDefault = false;

            return cancelDefault;
        }
        
        internal bool MailMergeMergeToPrinterEPorto()
        {
            Log.Info("EPortoAddinManager.MailMergeMergeToPrinterEPorto");
            bool cancelDefault = false;

            // The user is only asked in TemplateState. Answering No returns true and the starter
            // cancels Word's merge to printer; any other answer or state lets it run.
            if (this.State is TemplateState)
            {
                string Info = ResourcesProvider.MessageStore.Get("NOTF_DOCUMENT_HAS_TO_BE_MERGED_PRINT");
                if (Notify.ApplyInfoMsgAddin(Info) == System.Windows.Forms.DialogResult.No)
                {
                    cancelDefault = true;
                }
            }

            return cancelDefault;
        }

        internal bool MailMergeMergeToDocumentEPorto()
        {
            Log.Info("EPortoAddinManager.MailMergeMergeToDocumentEPorto");
            bool cancelDefault = false;
            // Marks the merge as started before Word's merge to a new document runs; the command
            // itself is never cancelled here.
            MailMergeInProgress = true;

            return cancelDefault;
        }



        /// <summary>
        /// OpenMailMergeFieldMappingDialog
        /// </summary>
        public override void OpenMailMergeFieldMappingDialog()
        {
            Log.Info();
            try
            {
                // WordDocument is null while no document is open; that is no mail merge either.
                if (WordDocument != null && WordDocument.MailMerge.MainDocumentType != WdMailMergeMainDocType.wdNotAMergeDocument)
                {
                    // The mapping dialog is shown only after the user confirms that already loaded
                    // addresses will be discarded; any answer but Yes leaves everything as it was.
                    string info = ResourcesProvider.MessageStore.Get("NOTF_LOADED_ADDRESSES_WILL_BE_DISCARDED");
                    if (Notify.ApplyInfoMsgAddin(info) == System.Windows.Forms.DialogResult.Yes)
                    {
                        Word.Dialog dialog = (WordApplication.Dialogs[Word.WdWordDialog.wdDialogMailMergeFieldMapping]);
                        object resp = 0;
                        int response = dialog.Show(ref resp);
                        Log.Debug(string.Format("Response: {0}", response));

                        // After the dialog closes, the data source is reloaded unless it came from
                        // DataSourceType.Other. The address format is passed to the frankings
                        // again only when it is defined.
                        if (MailMergeFranking.DataSourceOrigin != DataSourceType.Other)
                        {
                            LoadMailMergeDataSource();

                            if (MailMergeFranking.AddressFormat.AddressFormatFlags != AddressFormatFlag.UndefinedInstance)
                                MailMergeFranking.AssignAddressFormatToFrankings(MailMergeFranking.AddressFormat);
                        }
                    }
                }
                else
                {
                    // Reached when no document is open or the document is not a merge main
                    // document; the user only gets an info message.
                    Notify.ShowInfoMsgAddin(ResourcesProvider.MessageStore.Get("NOTF_FUNCTION_NOT_AVAILABLE_OUTSIDE_MAILMERGE"));
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                Log.Error(ex);
            }
        }
        
        /// <summary>
        /// Show the Word print dialog on window activation.
        /// </summary>
        protected override int ShowPrintDialog()
        {
            // Returns the Dialog.Show value unchanged; in Word, -1 means OK and 0 means Cancel.
            Log.Info();
            Word.Dialog dialog = (WordApplication.Dialogs[Word.WdWordDialog.wdDialogFilePrint]);
            object resp = 0;
            int response = dialog.Show(ref resp);
            Log.Debug(string.Format("Response: {0}", response));

            return response;
        }

        /// <summary>
        /// Clearing hostRibbon makes RefreshUI stop invalidating; the starter drops this manager
        /// right after calling it.
        /// </summary>
        public void Release()
        {
            Log.Info("EPortoAddinManager.Release");
            this.HostApplication = null;
            this.AddInInstance = null;
            this.GuiManager = null;
            this.hostRibbon = null;
            Log.Info("EPortoAddinManager released...");
        }

        public override void RefreshUI()
        {
            Log.Debug("EPortoAddinManager.RefreshUI");
            // Invalidate makes Office call every get callback again, so labels, visibility and
            // enabled states are recomputed. It is skipped before onLoad has supplied the ribbon
            // and while AddInContext is null.
            if (HostRibbon != null && AddInContext != null)
                HostRibbon.Invalidate();
        }
    }
}
