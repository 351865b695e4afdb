/*
 * Login form prefilled from the account. The OK click copies the name, password and save choice
 * back into the same account object, which EPortoLogin then passes to the service.
 */
using System.Windows.Forms;
using EPortoCoreLib.Data;

namespace EPortoAddIn.Windows.Dialogs
{
    /// <summary>
    /// Asks for the account's user name and password; OK writes them into the account.
    /// </summary>
    public class LoginDialog : Form
    {
        private readonly TextBox userName = new TextBox { Left = 120, Top = 12, Width = 200 };
        /// <summary>
        /// The password is masked on screen.
        /// </summary>
        private readonly TextBox password = new TextBox { Left = 120, Top = 42, Width = 200, UseSystemPasswordChar = true };
        private readonly CheckBox saveCredentials = new CheckBox { Left = 120, Top = 72, Width = 200, Text = "Zugangsdaten speichern" };

        public LoginDialog(UserAccount account)
        {
            Text = "E-Porto Anmeldung";
            ClientSize = new System.Drawing.Size(340, 140);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // The fields start from the account, so stored credentials appear prefilled, with the
            // password masked.
            userName.Text = account.Name;
            password.Text = account.Password;
            saveCredentials.Checked = account.SaveCredentials;
            Button ok = new Button { Text = "Anmelden", Left = 160, Top = 104, DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Abbrechen", Left = 245, Top = 104, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { new Label { Text = "Benutzername", Left = 12, Top = 15 }, userName, new Label { Text = "Passwort", Left = 12, Top = 45 }, password, saveCredentials, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            // The values are copied only on OK; Cancel leaves the account as it was.
            ok.Click += (sender, e) =>
            {
                account.Name = userName.Text;
                account.Password = password.Text;
                account.SaveCredentials = saveCredentials.Checked;
            };
        }
    }
}
