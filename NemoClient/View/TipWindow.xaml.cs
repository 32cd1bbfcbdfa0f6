using System.Windows;

namespace NemoClient.View
{
    public enum TipWindowResult
    {
        RET_CONFIRM,
        RET_CANCEL
    }

    /// <summary>
    /// TipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TipWindow : Window
    {
        /// <summary>
        /// Read by the caller after the window closes; closing it any other way than confirm
        /// counts as cancel.
        /// </summary>
        public TipWindowResult tipWindowResult = TipWindowResult.RET_CANCEL;

        public TipWindow(string title, string content)
        {
            InitializeComponent();
            Title = title;
            txtContent.Text = content;
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            tipWindowResult = TipWindowResult.RET_CONFIRM;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
