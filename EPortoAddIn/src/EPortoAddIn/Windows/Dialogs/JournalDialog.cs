/*
 * Shows the given transactions as rows of a details list with seven fixed-width columns. Export
 * lets the user pick a file and writes every transaction to it as semicolon-separated CSV.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using EPortoCoreLib.Classes;
using EPortoCoreLib.Data;
using EPortoCoreLib.Interfaces;

namespace EPortoAddIn.Windows.Dialogs
{
    /// <summary>
    /// The journal of bought frankings; export writes them to a CSV file the user picks.
    /// </summary>
    public class JournalDialog : Form
    {
        public JournalDialog(List<Transaction> transactions)
        {
            Text = "E-Porto Journal";
            ClientSize = new System.Drawing.Size(760, 400);
            ListView list = new ListView { View = View.Details, FullRowSelect = true, Left = 12, Top = 12, Width = 736, Height = 340 };
            foreach (string column in new[] { "Nr.", "Datum", "Produkt", "Empfänger", "Preis", "Sendungsnummer", "Konto" })
            {
                list.Columns.Add(column, 100);
            }
            // Each Transaction is read through ITransactionListViewItem, which supplies the
            // already formatted display values.
            foreach (ITransactionListViewItem item in transactions)
            {
                // Line breaks inside a value are replaced with ", ", so a multi-line receiver fits
                // in one row.
                list.Items.Add(new ListViewItem(new[] { item.Id.ToString(), item.FormattedCreatedAt, item.ProductName, item.Receiver, item.FormattedPrice, item.TrackAndTraceSerial, item.UserAccountName }
                    .Select(text => StringHelper.ReplaceCarriageReturnsAndLineFeeds(text, ", ")).ToArray()));
            }
            Button export = new Button { Text = "Exportieren...", Left = 12, Top = 364, Width = 110 };
            Button close = new Button { Text = "Schließen", Left = 673, Top = 364, DialogResult = DialogResult.Cancel };
            // Export uses the same list the rows were built from, not what the list view shows.
            export.Click += (sender, e) => Export(transactions);
            Controls.AddRange(new Control[] { list, export, close });
            CancelButton = close;
        }

        private static void Export(List<Transaction> transactions)
        {
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "CSV (*.csv)|*.csv", FileName = "E-Porto-Journal.csv" })
            {
                // Cancelling the file dialog writes nothing.
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                List<string[]> rows = new List<string[]>();
                // Each transaction appends its own rows to the shared list through the ref
                // parameter.
                transactions.ForEach(transaction => transaction.Export(ref rows));
                // Every cell is quoted, with inner quotes doubled and null written as empty, then
                // cells are joined by ";". A cell reading A"B becomes "A""B". The file is written
                // as UTF-8 with a byte order mark.
                File.WriteAllLines(dialog.FileName, rows.Select(row => string.Join(";", row.Select(cell => "\"" + (cell ?? string.Empty).Replace("\"", "\"\"") + "\""))), Encoding.UTF8);
                Log.Info("Journal exported to " + dialog.FileName);
            }
        }
    }
}
