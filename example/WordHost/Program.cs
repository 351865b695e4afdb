// Example: plays Word's part for the add-in, with the stand-in Word of stubs/Word. It makes a
// letter, loads the add-in as Word does and clicks the ribbon buttons a user would click. Like
// Office, it calls the add-in by member name (IDispatch), so the add-in's embedded COM types
// (IRibbonControl, ext_ConnectMode, ...) are matched at run time, by GUID.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using EPortoAddIn;
using Microsoft.Office.Core;
using Word = Microsoft.Office.Interop.Word;

namespace Microsoft.Office.Core
{
    // Office's ribbon interfaces, declared as the add-in declares them: embedded COM types that
    // the runtime matches by name and GUID.
    [ComImport, Guid("000C03A7-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface IRibbonUI
    {
        [DispId(1)]
        void Invalidate();
    }

    [ComImport, Guid("000C0395-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface IRibbonControl
    {
        [DispId(1)]
        string Id { get; }
    }
}

namespace WordHost
{
    internal class Ribbon : IRibbonUI
    {
        public void Invalidate()
        {
            Console.WriteLine("  (ribbon invalidated)");
        }
    }

    internal class Control : IRibbonControl
    {
        public Control(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }

    internal static class Program
    {
        private static void Main()
        {
            var word = new Word.Application("16.0");
            const string letter = "Max Muster\rMusterweg 2\r12345 Musterstadt\r\rErika Mustermann\rHauptstr. 1\r10115 Berlin\r\rSehr geehrte Frau Mustermann,\r";
            var document = word.Documents.Add(letter);
            // The delivery address is selected.
            word.Selection.Start = letter.IndexOf("Erika");
            word.Selection.End = letter.IndexOf("\r\rSehr");
            Show("letter", document);

            var addIn = new EPortoAddInStarter();
            Array custom = new object[0];
            Call(addIn, "OnConnection", word, 1 /* ext_cm_Startup */, addIn, custom);
            Call(addIn, "OnStartupComplete", custom);
            Console.WriteLine("GetCustomUI: " + ((string)Call(addIn, "GetCustomUI", "Microsoft.Word.Document")).Length + " characters of ribbon XML");
            Call(addIn, "OnLoad", new Ribbon());

            Call(addIn, "LoginEPorto", new Control("id_eporto_login_btn"));
            Console.WriteLine("Login button reads: " + Call(addIn, "OnGetLabel", new Control("id_eporto_login_btn")));
            Call(addIn, "InsertEPorto", new Control("id_eporto_insert"));
            Show("after insert", document);
            Call(addIn, "CheckoutEPorto", new Control("id_eporto_checkout"));
            Show("after checkout", document);
            Call(addIn, "JournalEPorto", new Control("id_eporto_journal"));

            Call(addIn, "OnDisconnection", 0 /* ext_dm_HostShutdown */, custom);
            Console.WriteLine("Add-in disconnected.");
        }

        /// <summary>
        /// Calls a member by name, as Office does; numbers become the add-in's enum values.
        /// </summary>
        private static object Call(object target, string name, params object[] args)
        {
            var method = target.GetType().GetMethod(name);
            var parameters = method.GetParameters().Select(p => p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType).ToArray();
            args = args.Select((arg, i) => parameters[i].IsEnum ? Enum.ToObject(parameters[i], arg) : arg).ToArray();
            return method.Invoke(target, args);
        }

        private static void Show(string step, Word.Document document)
        {
            Console.WriteLine("--- " + step + ": " + document.InlineShapes.Count + " picture(s)");
            Console.WriteLine(document.Content.Text.Replace("\r", Environment.NewLine));
        }
    }
}
