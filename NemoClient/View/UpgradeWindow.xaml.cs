using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using NemoClient.ViewModel;

namespace NemoClient.View
{
    /// <summary>
    /// UpgradeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpgradeWindow : Window
    {
        public UpgradeWindow()
        {
            InitializeComponent();
            DataContext = new UpgradeViewModel();
        }

        /// <summary>
        /// Runs before every show. A mandatory state set by updateVersionInfo is kept; otherwise a
        /// pending download URL means an optional upgrade, and none means this version is the
        /// latest (a manual check).
        /// </summary>
        public void Init()
        {
            UpgradeViewModel vm = (UpgradeViewModel)DataContext;
            if (vm.State != UpgradeState.E_MANDATORY_UPGRADE)
            {
                vm.State = AppUIState.getIntance().LatestVersionUrl.Length > 0 ? UpgradeState.E_NORMAL_UPGRADE : UpgradeState.E_NO_UPGRADE;
            }
            bool hasNewVersion = vm.State != UpgradeState.E_NO_UPGRADE;
            string hintKey = vm.State == UpgradeState.E_MANDATORY_UPGRADE ? "upgradeMandatoryHint" : hasNewVersion ? "upgradeNewVersionHint" : "upgradeLatestHint";
            tbHint.Text = (string)FindResource(hintKey) + (hasNewVersion ? " " + AppUIState.getIntance().LatestVersionName : string.Empty);
            btnUpgrade.Visibility = hasNewVersion ? Visibility.Visible : Visibility.Collapsed;
            btnClose.Content = FindResource(vm.State == UpgradeState.E_MANDATORY_UPGRADE ? "exitApp" : hasNewVersion ? "later" : "confirm");
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// The download URL opens in the default browser, which fetches the installer.
        /// </summary>
        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(AppUIState.getIntance().LatestVersionUrl);
            btnClose_Click(sender, e);
        }

        /// <summary>
        /// A mandatory upgrade leaves no way on with this version, so the program exits.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (((UpgradeViewModel)DataContext).State == UpgradeState.E_MANDATORY_UPGRADE)
            {
                Application.Current.Shutdown();
            }
            else
            {
                AppUIState.getIntance().CloseUpgradeWindow();
            }
        }

        /// <summary>
        /// It also closes with its owner, the main window at logout; the next check makes a new one.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseUpgradeWindow();
        }
    }
}
