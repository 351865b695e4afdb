/*
 * Inserts a postage placeholder into the Word document, sells it through a shopping cart and swaps
 * the placeholder for the bought stamp image. Ribbon commands and Word event handlers share the
 * AddInContext (state, single franking, mail merge franking, cart), the private placeholder range
 * and the last merge result document. In a plain document the selected text becomes the receiver,
 * ChooseProduct picks a product, a one-item cart replaces the old one and InsertPlaceholder marks
 * the spot; EPortoCheckout then buys it and ShowStamp puts the image in. In a mail merge template
 * LoadMailMergeDataSource must run first so that each record has a franking in the cart. After
 * checkout, the per-record merge events put each record's stamp in the placeholder and then
 * restore the text. OnDocumentChange and the merge events replace the state object, whose
 * OnGetEnabled answers which ribbon controls are enabled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Forms;
using EPortoAddIn.Classes.States;
using EPortoAddIn.Classes.States.Multi;
using EPortoAddIn.Classes.States.MultiFranking;
using EPortoAddIn.Windows.Dialogs;
using EPortoCoreLib.Classes;
using EPortoCoreLib.Data;
using EPortoCoreLib.Enums;
using EPortoCoreLib.Interfaces;
using EPortoGui;
using Word = Microsoft.Office.Interop.Word;

namespace EPortoAddIn.Classes
{
    /// <summary>
    /// The add-in's commands and its answers to Word's events. It holds the context (state,
    /// franking in progress, cart); the Word document comes from the derived manager.
    /// </summary>
    public abstract class AddInManager : IAddInManager
    {
        #region Properties

        /// <summary>
        /// Starts with an empty cart, so ShoppingCart is never null. Each insert assigns a new cart
        /// instead of clearing this one, so any reference to an earlier cart keeps the old items.
        /// </summary>
        public AddInContext AddInContext { get; } = new AddInContext { ShoppingCart = new ShoppingCart() };

        /// <summary>
        /// Replaced by OnDocumentChange, OnMailMergeDataSourceLoad and OnMailMergeAfterMerge;
        /// commands test it with "is TemplateState" to choose between the mail merge path and the
        /// single franking path.
        /// </summary>
        public IAddInState State
        {
            get { return AddInContext.State; }
            set { AddInContext.State = value; }
        }

        public IShoppingCart ShoppingCart
        {
            get { return AddInContext.ShoppingCart; }
        }

        /// <summary>
        /// Null until LoadMailMergeDataSource has run; OnMailMergeBeforeRecordMerge and
        /// OnMailMergeAfterRecordMerge do nothing while it is null.
        /// </summary>
        public IMailMergeFrankingObject MailMergeFranking
        {
            get { return AddInContext.MailMergeFranking; }
        }

        public GuiManagerWord GuiManager { get; set; }

        public object HostApplication { get; set; }

        public object AddInInstance { get; set; }

        public IValueConverter DataSourceConverter { get; set; }

        /// <summary>
        /// True from OnMailMergeBeforeMerge to OnMailMergeAfterMerge. While it is set, printing by
        /// the merge passes the unpaid check in OnDocumentBeforePrint, and TemplateState disables
        /// checkout.
        /// </summary>
        public bool MailMergeInProgress { get; set; }

        /// <summary>
        /// Always the shared User.Instance, so every manager sees the same active account.
        /// </summary>
        public User User
        {
            get { return User.Instance; }
        }

        /// <summary>
        /// The active Word document, null while none is open.
        /// </summary>
        protected abstract Word.Document ActiveWordDocument { get; }

        #endregion

        #region private vars

        /// <summary>
        /// The placeholder text of the pending franking in the document.
        /// </summary>
        private Word.Range placeholder;
        /// <summary>
        /// The document produced by the last merge. OnDocumentChange compares the active document
        /// with it to give that document MultiFrankingState again when it is reactivated.
        /// </summary>
        private Word.Document mergedDocument;

        #endregion

        #region Abstract members

        /// <summary>
        /// Passed to ProductDialog as the field mapping callback, but only in TemplateState.
        /// </summary>
        public abstract void OpenMailMergeFieldMappingDialog();

        /// <summary>
        /// EPortoPrint only opens it; whether a print may go ahead is decided in
        /// OnDocumentBeforePrint.
        /// </summary>
        protected abstract int ShowPrintDialog();

        public abstract void RefreshUI();

        #endregion

        #region Commands

        /// <summary>
        /// Logs out a logged-in user; else asks for the credentials and logs in.
        /// </summary>
        public void EPortoLogin()
        {
            Log.Info();
            UserAccount account = User.ActiveUserAccount;
            // Acts as a toggle. Logging out clears only the local flag and token; no service call
            // is made.
            if (account.AuthenticatedApp)
            {
                account.AuthenticatedApp = false;
                account.UserTokenApp = null;
            }
            else
            {
                using (LoginDialog dialog = new LoginDialog(account))
                {
                    // The dialog's OK click has already copied the typed name and password into
                    // the account, so Login sends the new credentials. After a failed login they
                    // stay in the object, but Save is not called.
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        if (ResourcesProvider.EPortoService.Login(account))
                        {
                            // Only a successful login makes this the default account and writes
                            // it.
                            account.IsDefault = true;
                            account.Save();
                        }
                        else
                        {
                            Notify.ShowErrorMsgAddin(ResourcesProvider.EPortoService.LastError);
                        }
                    }
                }
            }
            // Reached on logout, success, failure and cancel alike, so the ribbon always reflects
            // the new login state.
            RefreshUI();
        }

        public void EPortoInsert()
        {
            Log.Info();
            // The insert button may just have turned the template into a plain document.
            if (State is TemplateState && ActiveWordDocument.MailMerge.MainDocumentType != Word.WdMailMergeMainDocType.wdNotAMergeDocument)
            {
                // The data source is read again on every insert, so the frankings match the
                // records as they are now, including changes made since the last load.
                LoadMailMergeDataSource();
                // An empty data source leaves the cart and document untouched.
                if (MailMergeFranking.Frankings.Count == 0)
                {
                    Notify.ShowInfoMsgAddin(ResourcesProvider.MessageStore.Get("NOTF_NO_ADDRESSES_IN_DATASOURCE"));
                    return;
                }
                Product product = ChooseProduct();
                if (product == null)
                {
                    return;
                }
                MailMergeFranking.Product = product;
                // The new cart holds one franking per data source record, in record order, and
                // replaces any earlier cart. OnMailMergeBeforeRecordMerge relies on this order to
                // index Frankings by record number minus one.
                ShoppingCart cart = new ShoppingCart();
                MailMergeFranking.Frankings.ForEach(cart.Add);
                AddInContext.ShoppingCart = cart;
                // In a template the placeholder goes at the start of the current selection,
                // whatever text is selected.
                InsertPlaceholder(ActiveWordDocument.Application.Selection.Start, product);
            }
            else
            {
                Word.Selection selection = ActiveWordDocument?.Application.Selection;
                // No document open: nothing is selected. A collapsed selection in Word still
                // answers the character after it as its text.
                if (selection == null || selection.Start == selection.End || string.IsNullOrWhiteSpace(selection.Text))
                {
                    Notify.ShowInfoMsgAddin(ResourcesProvider.MessageStore.Get("NOTF_NO_ADDRESS_SELECTED"));
                    return;
                }
                // A franking made from the ribbon has no sender; only OnEPostageInsertEx supplies
                // a return address.
                InsertSingleFranking(AddressOf(selection.Text), null, selection.Start);
            }
            // Skipped on the early returns above, which changed nothing.
            RefreshUI();
        }

        /// <summary>
        /// Chooses another product for the pending franking.
        /// </summary>
        public void EPortoEdit()
        {
            Log.Info();
            // After checkout the cart is Purchased, so a bought franking can no longer be edited;
            // both paths stop here.
            if (placeholder == null || !DefaultState.FrankingPending(this))
            {
                return;
            }
            Product product = ChooseProduct();
            if (product == null)
            {
                return;
            }
            // The product is stored where the insert path put it: on the mail merge object for
            // templates, and on the single franking otherwise.
            if (State is TemplateState)
            {
                MailMergeFranking.Product = product;
            }
            else
            {
                AddInContext.Franking.Product = product;
            }
            // Only the product text in the placeholder changes; the placeholder keeps its place in
            // the document.
            placeholder.Text = PlaceholderText(product);
            RefreshUI();
        }

        public void EPortoCheckout()
        {
            Log.Info();
            UserAccount account = User.ActiveUserAccount;
            // Checkout needs a login. When the user is logged out, the login dialog opens, and
            // checkout stops if the user cancels or the login fails.
            if (!account.AuthenticatedApp)
            {
                EPortoLogin();
                if (!account.AuthenticatedApp)
                {
                    return;
                }
            }
            // A cart that has already been bought counts as empty, so the same frankings are never
            // bought twice.
            if (ShoppingCart.Items.Count == 0 || ShoppingCart.Purchased)
            {
                Notify.ShowInfoMsgAddin(ResourcesProvider.MessageStore.Get("NOTF_CART_EMPTY"));
                return;
            }
            // On failure the service's last error is shown, and nothing in the document changes.
            if (!ShoppingCart.Checkout(account))
            {
                Notify.ShowErrorMsgAddin(ResourcesProvider.EPortoService.LastError);
                return;
            }
            // AddInContext.Franking may be left over from an earlier single insert while the cart
            // now holds mail merge frankings, hence the Contains check. Mail merge stamps are
            // placed per record during the merge instead.
            if (AddInContext.Franking != null && ShoppingCart.Items.Contains(AddInContext.Franking))
            {
                // A single franking's placeholder becomes its stamp.
                ShowStamp(AddInContext.Franking.ImageFile);
            }
            // The message template gets the number of bought frankings as {0} and the account's
            // formatted wallet as {1}.
            Notify.ShowInfoMsgAddin(string.Format(ResourcesProvider.MessageStore.Get("NOTF_CHECKOUT_DONE"), ShoppingCart.Items.Count, account.FormattedWallet));
            RefreshUI();
        }

        public void EPortoPrint()
        {
            Log.Info();
            ShowPrintDialog();
        }

        public void EPortoConfig()
        {
            Log.Info();
            // The dialog writes into the user and the account only on its OK click, so Cancel
            // leaves both objects as they were.
            using (ConfigDialog dialog = new ConfigDialog(User.Instance, User.ActiveUserAccount))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Both objects are saved because the dialog edits settings of each.
                    User.Instance.Save();
                    User.ActiveUserAccount.Save();
                }
            }
        }

        public void EPortoJournal()
        {
            Log.Info();
            List<Transaction> transactions = User.ActiveUserAccount.Transactions;
            // Only null means there is no journal; an empty list still opens the dialog with no
            // rows.
            if (transactions == null)
            {
                Notify.ShowInfoMsgAddin(ResourcesProvider.MessageStore.Get("NOTF_NO_JOURNAL"));
                return;
            }
            using (JournalDialog dialog = new JournalDialog(transactions))
            {
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Each help command opens a page with a fixed name under the user's service URL through
        /// OpenServicePage.
        /// </summary>
        public void EPortoHelpOpenOnlineHelp()
        {
            OpenServicePage("help");
        }

        public void EPortoHelpOpenPettyCash()
        {
            OpenServicePage("wallet");
        }

        public void EPortoHelpOpenPortocalculator()
        {
            OpenServicePage("calculator");
        }

        public void EPortoHelpOpenFAQ()
        {
            OpenServicePage("faq");
        }

        public void EPortoHelpOpenContact()
        {
            OpenServicePage("contact");
        }

        public string OnGetScreentip(string controlId)
        {
            // The control id makes up the message key; for example, "id_eporto_edit" looks up
            // "SCREENTIP_id_eporto_edit".
            return ResourcesProvider.MessageStore.Get("SCREENTIP_" + controlId);
        }

        public string OnGetSupertip(string controlId)
        {
            return ResourcesProvider.MessageStore.Get("SUPERTIP_" + controlId);
        }

        #endregion

        #region Word events

        /// <summary>
        /// The franking goes before the start of the delivery address. The print step runs only
        /// when a product was chosen, so a cancelled dialog never prints.
        /// </summary>
        protected void OnEPostageInsertEx(Word.Document doc, Word.Range deliveryAddress, Word.Range returnAddress, bool print)
        {
            if (InsertSingleFranking(AddressOf(deliveryAddress.Text), AddressOf(returnAddress.Text), deliveryAddress.Start) && print)
            {
                EPortoPrint();
            }
            RefreshUI();
        }

        /// <summary>
        /// Word's envelope events reuse the ribbon commands, so both entry points behave alike.
        /// </summary>
        protected void OnEPostageInsert(Word.Document doc)
        {
            EPortoInsert();
        }

        protected void OnEPostagePropertyDialog(Word.Document doc)
        {
            EPortoConfig();
        }

        protected void OnQuit()
        {
            // An account without a name is not written when Word quits.
            if (!string.IsNullOrEmpty(User.ActiveUserAccount.Name))
            {
                User.ActiveUserAccount.Save();
            }
        }

        /// <summary>
        /// A double-click on the placeholder of a pending franking edits it.
        /// </summary>
        protected void OnWindowBeforeDoubleClick(out bool handled)
        {
            // The bounds are inclusive. With a placeholder spanning 40 to 60, a double-click at 40
            // or at 60 edits it, and one at 61 is left to Word.
            Word.Selection selection = ActiveWordDocument?.Application.Selection;
            handled = placeholder != null && selection != null && DefaultState.FrankingPending(this)
                && selection.Start >= placeholder.Start && selection.Start <= placeholder.End;
            if (handled)
            {
                EPortoEdit();
            }
        }

        /// <summary>
        /// Printing is refused while the cart holds frankings not bought yet.
        /// </summary>
        protected void OnDocumentBeforePrint(Word.Document doc, out bool handled)
        {
            // During a merge the pending check is skipped, so a merge sent straight to the printer
            // is not refused.
            handled = DefaultState.FrankingPending(this) && !MailMergeInProgress;
            if (handled)
            {
                Notify.ShowErrorMsgAddin(ResourcesProvider.MessageStore.Get("NOTF_PRINT_UNPAID"));
            }
        }

        protected void OnDocumentOpen(Word.Document doc)
        {
            OnDocumentChange();
        }

        /// <summary>
        /// Picks the state for the active document.
        /// </summary>
        protected void OnDocumentChange()
        {
            Word.Document doc = ActiveWordDocument;
            // The merge result is tested first, so it gets MultiFrankingState even when Word
            // reports it as a merge document.
            if (doc != null && doc == mergedDocument)
            {
                State = new MultiFrankingState<IAddInManager>(this);
            }
            else if (doc != null && doc.MailMerge.MainDocumentType != Word.WdMailMergeMainDocType.wdNotAMergeDocument)
            {
                State = new TemplateState(this);
            }
            else
            {
                State = new DefaultState(this);
            }
            RefreshUI();
        }

        protected void OnDocumentBeforeSave()
        {
            // This only warns; the save itself goes ahead.
            if (DefaultState.FrankingPending(this))
            {
                Notify.ShowInfoMsgAddin(ResourcesProvider.MessageStore.Get("NOTF_SAVE_UNPAID"));
            }
        }

        protected void OnMailMergeBeforeMerge(Word.Document doc)
        {
            MailMergeInProgress = true;
        }

        /// <summary>
        /// Puts the record's stamp in place of the placeholder. False skips a record without an
        /// address, when the user wants that.
        /// </summary>
        protected bool OnMailMergeBeforeRecordMerge(Word.Document doc)
        {
            // Before checkout, or without mail merge data or a placeholder, records merge
            // unchanged and keep the placeholder text.
            if (MailMergeFranking == null || placeholder == null || !ShoppingCart.Purchased)
            {
                return true;
            }
            // ActiveRecord is one-based: record 1 reads Frankings[0], record 5 reads Frankings[4].
            int record = (int)doc.MailMerge.DataSource.ActiveRecord;
            IFrankingObject franking = MailMergeFranking.Frankings[record - 1];
            if (string.IsNullOrEmpty(franking.Receiver.AddressCombined))
            {
                string question = string.Format(ResourcesProvider.MessageStore.Get("NOTF_RECORD_WITHOUT_ADDRESS"), record);
                // Yes skips the record by returning false. No merges it anyway with its stamp.
                if (Notify.ApplyInfoMsgAddin(question) == DialogResult.Yes)
                {
                    return false;
                }
            }
            // The stamp replaces the placeholder in the template while this record is being
            // merged.
            ShowStamp(franking.ImageFile);
            return true;
        }

        protected void OnMailMergeAfterRecordMerge(Word.Document doc)
        {
            if (MailMergeFranking != null && placeholder != null && ShoppingCart.Purchased)
            {
                // The product text is written back after every record, so the template shows the
                // placeholder again between records and after the merge.
                placeholder.Text = PlaceholderText(MailMergeFranking.Product);
            }
        }

        protected void OnMailMergeAfterMerge(Word.Document doc, Word.Document docResult)
        {
            MailMergeInProgress = false;
            // Remembered so that OnDocumentChange recognises the result document when it becomes
            // active again.
            mergedDocument = docResult;
            State = new MultiFrankingState<IAddInManager>(this);
            RefreshUI();
        }

        protected void OnMailMergeDataSourceLoad()
        {
            LoadMailMergeDataSource();
            // A freshly loaded data source makes the document a template, whatever its state was
            // before.
            State = new TemplateState(this);
            RefreshUI();
        }

        /// <summary>
        /// The wizard may have made the document a mail merge template; Word's own step still
        /// runs.
        /// </summary>
        protected void OnMailMergeWizardStateChange(out bool handled)
        {
            OnDocumentChange();
            // False lets Word carry out its own wizard step after the state has been chosen.
            handled = false;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// One address per data source record into MailMergeFranking; its format is defined by
        /// the address parts Word maps.
        /// </summary>
        protected void LoadMailMergeDataSource()
        {
            Word.MailMergeDataSource dataSource = ActiveWordDocument.MailMerge.DataSource;
            // The format of the previous load is reused. On the first load an undefined format is
            // passed to the converter.
            IAddressFormat format = MailMergeFranking?.AddressFormat ?? new AddressFormat(AddressFormatFlag.UndefinedInstance);
            // The converter yields one Address per data source record, in record order.
            List<Address> addresses = (List<Address>)DataSourceConverter.Convert(dataSource, typeof(List<Address>), format, CultureInfo.CurrentCulture);
            // ORs together the flags of all data fields that any address maps. If one address maps
            // flags A and B and another maps B and C, the format gets A|B|C.
            AddressFormatFlag mapped = addresses.SelectMany(a => a.MappedDataFieldNames.Keys).Aggregate(AddressFormatFlag.UndefinedInstance, (flags, flag) => flags | flag);
            // A new object replaces the old one, so a product chosen earlier is not carried over;
            // EPortoInsert sets it afterwards.
            AddInContext.MailMergeFranking = new MailMergeFrankingObject(addresses)
            {
                DataSourceOrigin = DataSourceTypeOf(dataSource.Name),
                AddressFormat = new AddressFormat(mapped)
            };
            Log.Info(string.Format("{0} addresses loaded from {1}", addresses.Count, dataSource.Name));
        }

        private static DataSourceType DataSourceTypeOf(string name)
        {
            // The extension is compared in lower case: "List.XLSX" gives ".xlsx" and so Excel. A
            // null or extensionless name falls through to Other.
            switch (Path.GetExtension(name ?? string.Empty).ToLowerInvariant())
            {
                case ".xls":
                case ".xlsx":
                    return DataSourceType.Excel;
                case ".mdb":
                case ".accdb":
                    return DataSourceType.Access;
                case ".txt":
                case ".csv":
                    return DataSourceType.Text;
                case ".doc":
                case ".docx":
                    return DataSourceType.Word;
                default:
                    return DataSourceType.Other;
            }
        }

        /// <summary>
        /// Returns false and changes nothing when no product is chosen. Otherwise it discards any
        /// earlier franking and cart, whether bought or not.
        /// </summary>
        private bool InsertSingleFranking(Address receiver, Address sender, int position)
        {
            Product product = ChooseProduct();
            if (product == null)
            {
                return false;
            }
            AddInContext.Franking = new FrankingObject { Product = product, Receiver = receiver, Sender = sender };
            AddInContext.ShoppingCart = new ShoppingCart();
            AddInContext.ShoppingCart.Add(AddInContext.Franking);
            InsertPlaceholder(position, product);
            return true;
        }

        private Product ChooseProduct()
        {
            // Without any products no dialog opens and the insert or edit is abandoned.
            List<Product> products = ResourcesProvider.ProductStore.Products;
            if (products.Count == 0)
            {
                Notify.ShowInfoMsgAddin(ResourcesProvider.MessageStore.Get("NOTF_NO_PRODUCTS"));
                return null;
            }
            // The field mapping button is offered only while the document is a mail merge
            // template.
            using (ProductDialog dialog = new ProductDialog(products, State is TemplateState ? OpenMailMergeFieldMappingDialog : (Action)null))
            {
                // Cancel gives null, and so does OK when the dialog has no selected product.
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedProduct : null;
            }
        }

        /// <summary>
        /// The placeholder goes on a line of its own before the position.
        /// </summary>
        private void InsertPlaceholder(int position, Product product)
        {
            // Word's Range method takes its bounds as object references, so the position is boxed.
            // Equal bounds give an empty range at the position.
            object start = position;
            object end = position;
            placeholder = ActiveWordDocument.Range(ref start, ref end);
            // The trailing paragraph mark puts the placeholder on its own line. Shrinking End by
            // one keeps the mark outside the range: text of 20 characters inserted at 100 gives a
            // range of 100 to 120, not 121.
            placeholder.Text = PlaceholderText(product) + "\r";
            placeholder.End -= 1;
        }

        private static string PlaceholderText(IProduct product)
        {
            // The product name fills the PLACEHOLDER_TEXT message template.
            return string.Format(ResourcesProvider.MessageStore.Get("PLACEHOLDER_TEXT"), product.Name);
        }

        private void ShowStamp(string imageFile)
        {
            // Emptying the range first leaves it collapsed where the text was, and the picture is
            // inserted there.
            placeholder.Text = string.Empty;
            // The image is embedded in the document and saved with it, not linked to the file.
            placeholder.InlineShapes.AddPicture(imageFile, false, true, placeholder);
        }

        /// <summary>
        /// An address from Word's text, whose paragraphs end in "\r".
        /// </summary>
        private static Address AddressOf(string text)
        {
            // Word ends paragraphs with "\r". The text gets "\r\n" line separators through
            // StringHelper, and Trim drops the trailing break and outer spaces.
            return new Address { AddressCombined = StringHelper.ReplaceCarriageReturnsAndLineFeeds(text, "\r\n").Trim() };
        }

        private static void OpenServicePage(string page)
        {
            Log.Info("Opening " + page);
            // Trimming the trailing slash avoids a double slash: a service URL ending in "/" plus
            // "faq" gives ".../faq". The URL opens in the system's default handler.
            Process.Start(User.Instance.ServiceUrl.TrimEnd('/') + "/" + page);
        }

        #endregion
    }
}
