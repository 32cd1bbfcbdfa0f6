/*
 * Asks an OK/Cancel question through the standard WPF message box, tied to the owner window when
 * one is passed; callers test for OK.
 */
using System.Windows;

namespace NemoClient.View
{
    /// <summary>
    /// OK / Cancel question; OK confirms.
    /// </summary>
    public static class CustomMessageBox
    {
        public static MessageBoxResult Show(string title, string message, Window owner = null)
        {
            return owner == null
                ? MessageBox.Show(message, title, MessageBoxButton.OKCancel)
                : MessageBox.Show(owner, message, title, MessageBoxButton.OKCancel);
        }
    }
}
