using System.Windows.Forms;

namespace EPortoGui
{
    /// <summary>
    /// The add-in's message boxes.
    /// </summary>
    public static class Notify
    {
        private const string Caption = "E-Porto";

        public static void ShowErrorMsgAddin(string message)
        {
            MessageBox.Show(message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowInfoMsgAddin(string message)
        {
            MessageBox.Show(message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Asks the user; the answer is Yes or No.
        /// </summary>
        public static DialogResult ApplyInfoMsgAddin(string message)
        {
            return MessageBox.Show(message, Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}
