/*
 * Settings form: four check boxes and a service address box start from the current user and
 * account values. Only the OK click copies them back, and the caller decides whether to save.
 */
using System.Windows.Forms;
using EPortoCoreLib.Classes;
using EPortoCoreLib.Data;

namespace EPortoAddIn.Windows.Dialogs
{
    /// <summary>
    /// The add-in's settings; OK writes them into the user and the account.
    /// </summary>
    public class ConfigDialog : Form
    {
        public ConfigDialog(User user, UserAccount account)
        {
            Text = "E-Porto Einstellungen";
            ClientSize = new System.Drawing.Size(400, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            CheckBox updatePpl = new CheckBox { Text = "Produktliste aktualisieren", Left = 12, Top = 12, Width = 370, Checked = user.UpdatePpl };
            CheckBox updateApp = new CheckBox { Text = "Nach neuen Versionen suchen", Left = 12, Top = 38, Width = 370, Checked = user.UpdateApp };
            CheckBox saveJournal = new CheckBox { Text = "Journal führen", Left = 12, Top = 64, Width = 370, Checked = account.SaveJournal };
            CheckBox saveCredentials = new CheckBox { Text = "Zugangsdaten speichern", Left = 12, Top = 90, Width = 370, Checked = account.SaveCredentials };
            TextBox serviceUrl = new TextBox { Left = 120, Top = 120, Width = 268, Text = user.ServiceUrl };
            // The button's DialogResult closes the form with OK. Its Click handler below runs
            // before ShowDialog returns, so the values are copied in time.
            Button ok = new Button { Text = "OK", Left = 228, Top = 164, DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Abbrechen", Left = 313, Top = 164, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { updatePpl, updateApp, saveJournal, saveCredentials, new Label { Text = "Dienstadresse", Left = 12, Top = 123 }, serviceUrl, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            // The values are copied only here, so Cancel or Escape leaves the user and the account
            // untouched. The service address is taken exactly as typed.
            ok.Click += (sender, e) =>
            {
                user.UpdatePpl = updatePpl.Checked;
                user.UpdateApp = updateApp.Checked;
                user.ServiceUrl = serviceUrl.Text;
                account.SaveJournal = saveJournal.Checked;
                account.SaveCredentials = saveCredentials.Checked;
            };
        }
    }
}
