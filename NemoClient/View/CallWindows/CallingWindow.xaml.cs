using System.Windows;
using NemoClient.Locator;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// CallingWindow.xaml 的交互逻辑
    /// Outgoing-call progress over the call window, opened by CallSessionViewModel when the state
    /// turns eCalling and closed by it on connect or reset. It shows the callee that onCalling set
    /// and cancels the call through DropCall.
    /// </summary>
    public partial class CallingWindow : Window
    {
        public CallingWindow()
        {
            InitializeComponent();
            DataContext = ViewModelLocator.Instance.CallSessionVM;
        }
    }
}
