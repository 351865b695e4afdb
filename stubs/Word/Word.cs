// STAND-IN: a plain stand-in of Microsoft Word's interop assembly (Word, the host program, is not
// rebuilt). It holds only the members the add-in calls, as plain classes, and a few
// host-side calls (add a document, open a mail merge data source) with which a program plays
// Word's part. No COM is involved.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    #region Enums

    /// <summary>
    /// Numbered from 0 in declaration order here; Word's own enum has more members and other
    /// numbers, so only the names match.
    /// </summary>
    public enum WdMailMergeMainDocType { wdNotAMergeDocument = -1, wdFormLetters = 0, wdEnvelopes = 2 }

    public enum WdWordDialog { wdDialogFilePrint, wdDialogMailMergeFieldMapping }

    public enum WdMailMergeActiveRecord { wdNoActiveRecord = -1, wdFirstRecord = -4 }

    public enum WdMappedDataFields { wdCourtesyTitle, wdFirstName, wdLastName, wdSuffix, wdCompany, wdJobTitle, wdAddress1, wdAddress2, wdAddress3, wdPostalCode, wdCity, wdCountryRegion }

    #endregion

    #region Event handlers, with Word's signatures

    public delegate void ApplicationEvents4_EPostagePropertyDialogEventHandler(Document Doc);
    public delegate void ApplicationEvents4_EPostageInsertExEventHandler(Document Doc, int cpDeliveryAddrStart, int cpDeliveryAddrEnd, int cpReturnAddrStart, int cpReturnAddrEnd, int xaWidth, int yaHeight, string bstrPrinterName, string bstrPaperFeed, bool fPrint, ref bool fCancel);
    public delegate void ApplicationEvents4_EPostageInsertEventHandler(Document Doc);
    public delegate void ApplicationEvents4_QuitEventHandler();
    public delegate void ApplicationEvents4_WindowBeforeDoubleClickEventHandler(Selection Sel, ref bool Cancel);
    public delegate void ApplicationEvents4_DocumentBeforePrintEventHandler(Document Doc, ref bool Cancel);
    public delegate void ApplicationEvents4_DocumentOpenEventHandler(Document Doc);
    public delegate void ApplicationEvents4_DocumentChangeEventHandler();
    public delegate void ApplicationEvents4_DocumentBeforeSaveEventHandler(Document Doc, ref bool SaveAsUI, ref bool Cancel);
    public delegate void ApplicationEvents4_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);
    public delegate void ApplicationEvents4_MailMergeBeforeMergeEventHandler(Document Doc, int StartRecord, int EndRecord, ref bool Cancel);
    public delegate void ApplicationEvents4_MailMergeBeforeRecordMergeEventHandler(Document Doc, ref bool Cancel);
    public delegate void ApplicationEvents4_MailMergeAfterRecordMergeEventHandler(Document Doc);
    public delegate void ApplicationEvents4_MailMergeAfterMergeEventHandler(Document Doc, Document DocResult);
    public delegate void ApplicationEvents4_MailMergeDataSourceValidateEventHandler(Document Doc, ref bool Handled);
    public delegate void ApplicationEvents4_MailMergeDataSourceLoadEventHandler(Document Doc);
    public delegate void ApplicationEvents4_MailMergeWizardStateChangeEventHandler(Document Doc, ref int FromState, ref int ToState, ref bool Handled);

    /// <summary>
    /// Word's Quit is both a method and an event; add-ins hook the event through this interface.
    /// </summary>
    public interface ApplicationEvents4_Event
    {
        event ApplicationEvents4_QuitEventHandler Quit;
    }

    #endregion

    public class Application : ApplicationEvents4_Event
    {
        public Application(string version = "16.0")
        {
            Version = version;
            Documents = new Documents(this);
            Dialogs = new Dialogs();
            Selection = new Selection();
        }

        public string Version { get; }
        public Documents Documents { get; }
        public Dialogs Dialogs { get; }
        public Selection Selection { get; }

        /// <summary>
        /// The last document added or activated.
        /// </summary>
        public Document ActiveDocument
        {
            get
            {
                if (Documents.Count == 0)
                {
                    throw new COMException("No document is open.");
                }
                return activeDocument;
            }
            set { activeDocument = value; }
        }

        private Document activeDocument;

        /// <summary>
        /// The stub raises only DocumentChange and MailMergeDataSourceLoad, from its host-side
        /// calls; handlers on the other events, Quit included, never run.
        /// </summary>
        public event ApplicationEvents4_EPostagePropertyDialogEventHandler EPostagePropertyDialog;
        public event ApplicationEvents4_EPostageInsertExEventHandler EPostageInsertEx;
        public event ApplicationEvents4_EPostageInsertEventHandler EPostageInsert;
        public event ApplicationEvents4_QuitEventHandler Quit;
        public event ApplicationEvents4_WindowBeforeDoubleClickEventHandler WindowBeforeDoubleClick;
        public event ApplicationEvents4_DocumentBeforePrintEventHandler DocumentBeforePrint;
        public event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;
        public event ApplicationEvents4_DocumentChangeEventHandler DocumentChange;
        public event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave;
        public event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;
        public event ApplicationEvents4_MailMergeBeforeMergeEventHandler MailMergeBeforeMerge;
        public event ApplicationEvents4_MailMergeBeforeRecordMergeEventHandler MailMergeBeforeRecordMerge;
        public event ApplicationEvents4_MailMergeAfterRecordMergeEventHandler MailMergeAfterRecordMerge;
        public event ApplicationEvents4_MailMergeAfterMergeEventHandler MailMergeAfterMerge;
        public event ApplicationEvents4_MailMergeDataSourceValidateEventHandler MailMergeDataSourceValidate;
        public event ApplicationEvents4_MailMergeDataSourceLoadEventHandler MailMergeDataSourceLoad;
        public event ApplicationEvents4_MailMergeWizardStateChangeEventHandler MailMergeWizardStateChange;

        #region Host side: what Word itself does

        internal void RaiseDocumentChange(Document doc)
        {
            ActiveDocument = doc;
            // Start and End keep their old values, while Word puts the insertion point at the
            // start of a newly added document.
            Selection.Document = doc;
            DocumentChange?.Invoke();
        }

        internal void RaiseMailMergeDataSourceLoad(Document doc)
        {
            MailMergeDataSourceLoad?.Invoke(doc);
        }

        #endregion
    }

    public class Documents : IEnumerable
    {
        private readonly Application application;
        private readonly List<Document> documents = new List<Document>();

        internal Documents(Application application)
        {
            this.application = application;
        }

        public int Count
        {
            get { return documents.Count; }
        }

        /// <summary>
        /// Host side: a new document with the given text becomes the active one.
        /// </summary>
        public Document Add(string text = "")
        {
            // Word's Add takes a template as its first argument; this stub takes the new
            // document's text instead.
            Document doc = new Document(application, text);
            documents.Add(doc);
            application.RaiseDocumentChange(doc);
            return doc;
        }

        public IEnumerator GetEnumerator()
        {
            return documents.GetEnumerator();
        }
    }

    public class Document
    {
        private readonly StringBuilder text;

        internal Document(Application application, string text)
        {
            Application = application;
            this.text = new StringBuilder(text);
            MailMerge = new MailMerge(this);
            InlineShapes = new InlineShapes();
        }

        public Application Application { get; }
        public MailMerge MailMerge { get; }

        /// <summary>
        /// The pictures of the document; any range's InlineShapes adds to them.
        /// </summary>
        public InlineShapes InlineShapes { get; }

        public Range Content
        {
            // Word's content always ends in a paragraph mark; here it is exactly the text given to
            // Add.
            get { return new Range(this, 0, text.Length); }
        }

        public Range Range(ref object Start, ref object End)
        {
            return new Range(this, Convert.ToInt32(Start), Convert.ToInt32(End));
        }

        internal string GetText(int start, int end)
        {
            return text.ToString(start, end - start);
        }

        internal void SetText(int start, int end, string value)
        {
            text.Remove(start, end - start).Insert(start, value ?? string.Empty);
        }

    }

    /// <summary>
    /// A stretch of a document's text. Unlike Word's, it does not follow edits made elsewhere.
    /// </summary>
    public class Range
    {
        private readonly Document document;

        internal Range(Document document, int start, int end)
        {
            this.document = document;
            Start = start;
            End = end;
        }

        public int Start { get; set; }
        public int End { get; set; }

        public string Text
        {
            get { return document.GetText(Start, End); }
            set
            {
                document.SetText(Start, End, value);
                // Pictures after the range keep their stored positions although their text moves,
                // unlike Word's inline shapes, which move with the text.
                InlineShapes.Pictures.RemoveAll(picture => picture.Key >= Start && picture.Key <= End);
                End = Start + (value ?? string.Empty).Length;
            }
        }

        /// <summary>
        /// Word gives only the shapes inside the range; here every range shares the document's
        /// whole collection, so Count counts all its pictures.
        /// </summary>
        public InlineShapes InlineShapes
        {
            get { return document.InlineShapes; }
        }
    }

    /// <summary>
    /// The user's selection in the active document.
    /// </summary>
    public class Selection
    {
        public int Start { get; set; }
        public int End { get; set; }

        public string Text
        {
            get { return Start == End ? string.Empty : Document.GetText(Start, End); }
        }

        /// <summary>
        /// Host side: the document the selection lies in.
        /// </summary>
        public Document Document { get; set; }
    }

    public class InlineShapes
    {
        /// <summary>
        /// Host side: the pictures' files by the position they stand at; replacing the text of a
        /// range removes the pictures in it.
        /// </summary>
        public List<KeyValuePair<int, string>> Pictures { get; } = new List<KeyValuePair<int, string>>();

        public int Count
        {
            get { return Pictures.Count; }
        }

        public InlineShape AddPicture(string FileName, object LinkToFile = null, object SaveWithDocument = null, object Range = null)
        {
            // Word fails on a missing file; here the file is only recorded, a non-collapsed range
            // keeps its text, and a picture without a Range is filed at position 0.
            Pictures.Add(new KeyValuePair<int, string>((Range as Range)?.Start ?? 0, FileName));
            return new InlineShape();
        }
    }

    public class InlineShape
    {
    }

    public class Dialogs
    {
        public Dialog this[WdWordDialog index]
        {
            get { return new Dialog(); }
        }
    }

    /// <summary>
    /// A built-in Word dialog; the stand-in shows nothing and answers OK (-1).
    /// </summary>
    public class Dialog
    {
        public int Show(ref object TimeOut)
        {
            // TimeOut is ignored and nobody is asked, so callers never get Cancel (0), which
            // Word's Show returns when the user cancels.
            return -1;
        }
    }

    public class MailMerge
    {
        private readonly Document document;

        internal MailMerge(Document document)
        {
            this.document = document;
            DataSource = new MailMergeDataSource();
        }

        public WdMailMergeMainDocType MainDocumentType { get; set; } = WdMailMergeMainDocType.wdNotAMergeDocument;
        public MailMergeDataSource DataSource { get; }

        /// <summary>
        /// Host side: opens a data source of records (field name to value) and tells the add-ins.
        /// </summary>
        public void OpenDataSource(string Name, List<Dictionary<string, string>> records, Dictionary<WdMappedDataFields, string> mapping)
        {
            MainDocumentType = WdMailMergeMainDocType.wdFormLetters;
            DataSource.Open(Name, records, mapping);
            document.Application.RaiseMailMergeDataSourceLoad(document);
        }
    }

    public class MailMergeDataSource
    {
        private List<Dictionary<string, string>> records = new List<Dictionary<string, string>>();

        public string Name { get; private set; } = string.Empty;

        public int RecordCount
        {
            get { return records.Count; }
        }

        /// <summary>
        /// Word moves to record 1 when set to wdFirstRecord and then reads back record numbers;
        /// here -4 stays and reads back as -4.
        /// </summary>
        public WdMailMergeActiveRecord ActiveRecord { get; set; } = WdMailMergeActiveRecord.wdNoActiveRecord;

        public MailMergeDataFields DataFields
        {
            get { return new MailMergeDataFields(Record()); }
        }

        public MappedDataFields MappedDataFields { get; private set; } = new MappedDataFields(new Dictionary<WdMappedDataFields, string>(), () => null);

        internal void Open(string name, List<Dictionary<string, string>> records, Dictionary<WdMappedDataFields, string> mapping)
        {
            Name = name;
            this.records = records;
            ActiveRecord = WdMailMergeActiveRecord.wdFirstRecord;
            MappedDataFields = new MappedDataFields(mapping, Record);
        }

        private Dictionary<string, string> Record()
        {
            int index = ActiveRecord == WdMailMergeActiveRecord.wdFirstRecord ? 0 : (int)ActiveRecord - 1;
            return index >= 0 && index < records.Count ? records[index] : new Dictionary<string, string>();
        }
    }

    public class MailMergeDataFields : IEnumerable
    {
        private readonly List<MailMergeDataField> fields = new List<MailMergeDataField>();

        internal MailMergeDataFields(Dictionary<string, string> record)
        {
            foreach (var pair in record)
            {
                fields.Add(new MailMergeDataField { Name = pair.Key, Value = pair.Value });
            }
        }

        public int Count
        {
            get { return fields.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return fields.GetEnumerator();
        }
    }

    public class MailMergeDataField
    {
        public string Name { get; internal set; }
        public string Value { get; internal set; }
    }

    /// <summary>
    /// Word's address parts mapped to data source fields. An unmapped part answers
    /// DISP_E_BADINDEX, as Word does.
    /// </summary>
    public class MappedDataFields
    {
        private readonly Dictionary<WdMappedDataFields, string> mapping;
        private readonly Func<Dictionary<string, string>> record;

        internal MappedDataFields(Dictionary<WdMappedDataFields, string> mapping, Func<Dictionary<string, string>> record)
        {
            this.mapping = mapping;
            this.record = record;
        }

        public MappedDataField this[WdMappedDataFields Index]
        {
            get
            {
                string fieldName;
                if (!mapping.TryGetValue(Index, out fieldName))
                {
                    throw new COMException("The requested member of the collection does not exist.", unchecked((int)0x8002000B));
                }
                string value;
                record().TryGetValue(fieldName, out value);
                return new MappedDataField { DataFieldName = fieldName, Value = value ?? string.Empty };
            }
        }
    }

    public class MappedDataField
    {
        public string DataFieldName { get; internal set; }
        public string Value { get; internal set; }
    }
}
