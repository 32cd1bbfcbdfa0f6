using NemoClient.ViewModel;
using NemoFramework.Service;
using System.Windows;
using System.Windows.Controls;

namespace NemoClient.View
{
    /// <summary>
    /// SettingsCloudMeetingPage.xaml 的交互逻辑
    /// Settings of the user's cloud meeting room: call and host passwords and HD recording. It
    /// registers itself with DataManager, which calls SetCloudMeetingConfig when the server turns
    /// HD recording off.
    /// </summary>
    public partial class SettingsCloudMeetingPage : Page
    {
        public SettingsCloudMeetingPage()
        {
            InitializeComponent();
            DataContext = DataManager.GetInstance();
            DataManager.GetInstance().registerCloudMeetingSettingPage(this);
        }

        /// <summary>
        /// Sends the room as the server last gave it, with the HD recording choice of this page.
        /// </summary>
        public void SetCloudMeetingConfig()
        {
            var room = AppUIState.getIntance().CloudMeetingRoom;
            room.hrRecord = DataManager.GetInstance().HRECORD_Checked;
            NemoServiceFactory.getNemoService().restSetCloudMeetingConfig(room);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var room = AppUIState.getIntance().CloudMeetingRoom;
            DataManager.GetInstance().CloudMeetingCallPassword = room.password;
            DataManager.GetInstance().CloudMeetingHostPassword = room.hostPassword;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            var room = AppUIState.getIntance().CloudMeetingRoom;
            room.password = DataManager.GetInstance().CloudMeetingCallPassword;
            room.hostPassword = DataManager.GetInstance().CloudMeetingHostPassword;
            SetCloudMeetingConfig();
        }
    }
}
