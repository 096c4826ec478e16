/*
 * Wraps MessageBox.Show with fixed buttons and icon: a Yes/No question whose answer the caller
 * checks, and an error notice with OK only.
 */
using System.Windows.Forms;

namespace GALNOREL.ClientData.Services
{
    public static class MessageBoxService
    {
        public static DialogResult ShowQuestion(string text, string caption)
        {
            return MessageBox.Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        public static void ShowError(string text, string caption)
        {
            MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
