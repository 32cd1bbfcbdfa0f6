using System;
using System.Windows;
using System.Windows.Controls;
using NemoFramework.Service;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// FeccOpWindow.xaml 的交互逻辑
    /// Far-end camera control of the participant in the largest tile, or of the tile maximised by
    /// double-click. Its size is fixed, since AppUIState docks it by its Width and Height.
    /// </summary>
    public partial class FeccOpWindow : Window
    {
        private int mPid = -1;

        public FeccOpWindow()
        {
            InitializeComponent();
            updatePidDevCapability();
        }

        /// <summary>
        /// Picks the participant to steer from the layout state: the forced (maximised) tile when
        /// there is one, else the largest tile. Control is offered only for a remote camera that
        /// can be steered (capability above 0) and is not muted.
        /// </summary>
        public void updatePidDevCapability()
        {
            AppUIState ui = AppUIState.getIntance();
            bool forced = ui.ForceID >= 0;
            mPid = forced ? ui.ForceID : ui.MaxCell;
            uint capability = forced ? ui.ForcedCap : ui.MaxCellOri;
            bool videoMute = forced ? ui.ForceLayoutIsVideoMute : ui.MaxCellIsVideoMute;
            gridControl.IsEnabled = mPid > 0 && capability > 0 && !videoMute;
        }

        private void Command_Click(object sender, RoutedEventArgs e)
        {
            string command = (string)((Button)e.OriginalSource).Tag;
            NemoServiceFactory.getNemoService().farEndHardwareControl(AppUIState.getIntance().CallIndex, mPid, command);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseFECCWindow();
        }
    }
}
