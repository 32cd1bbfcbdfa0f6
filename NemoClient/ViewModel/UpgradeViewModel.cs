using GalaSoft.MvvmLight;

namespace NemoClient.ViewModel
{
    public enum UpgradeState
    {
        E_NO_UPGRADE,
        E_NORMAL_UPGRADE,
        E_MANDATORY_UPGRADE
    }

    /// <summary>
    /// DataContext of UpgradeWindow. AppUIState.updateVersionInfo sets E_MANDATORY_UPGRADE;
    /// UpgradeWindow.Init works out the other two states.
    /// </summary>
    public class UpgradeViewModel : ViewModelBase
    {
        private UpgradeState mState = UpgradeState.E_NO_UPGRADE;

        public UpgradeState State
        {
            get
            {
                return mState;
            }
            set
            {
                mState = value;
                RaisePropertyChanged("State");
            }
        }
    }
}
