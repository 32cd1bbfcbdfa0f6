using NemoClient.ViewModel;
using System.Windows;

namespace NemoClient.View
{
    /// <summary>
    /// AecDebugWindow.xaml 的交互逻辑
    /// Turns the audio-enhancement dump of the next calls on or off; the call window records it
    /// into AEDumperPath when EnabledAEDumper is set.
    /// </summary>
    public partial class AecDebugWindow : Window
    {
        public AecDebugWindow()
        {
            InitializeComponent();
            AEDumperCheck.IsChecked = DataManager.GetInstance().EnabledAEDumper;
            AEDumperPathTB.Text = DataManager.GetInstance().AEDumperPath;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DataManager.GetInstance().EnabledAEDumper = AEDumperCheck.IsChecked == true;
            Close();
        }
    }
}
