using GalaSoft.MvvmLight;
using NemoClient.ViewModel;

namespace NemoClient.Locator
{
    /// <summary>
    /// Holds the view models that windows and AppUIState share. A window sets its view model to
    /// null when it unloads; the next read creates a fresh one.
    /// </summary>
    public class ViewModelLocator : ObservableObject
    {
        public static ViewModelLocator Instance { get; } = new ViewModelLocator();

        private CallSessionViewModel mCallSessionVM = null;
        private ContentOnlyViewModel mContentRecvVM = null;
        private LoginViewModel mLoginVM = null;
        private AboutViewModle mAboutVM = null;

        public CallSessionViewModel CallSessionVM
        {
            get { return mCallSessionVM ?? (mCallSessionVM = new CallSessionViewModel()); }
            set
            {
                mCallSessionVM = value;
                RaisePropertyChanged("CallSessionVM");
            }
        }

        public ContentOnlyViewModel ContentRecvVM
        {
            get { return mContentRecvVM ?? (mContentRecvVM = new ContentOnlyViewModel()); }
            set
            {
                mContentRecvVM = value;
                RaisePropertyChanged("ContentRecvVM");
            }
        }

        /// <summary>
        /// The one LoginViewModel; LoginWindow uses it as its DataContext.
        /// </summary>
        public LoginViewModel LoginVM
        {
            get { return mLoginVM ?? (mLoginVM = new LoginViewModel()); }
        }

        public AboutViewModle AboutVM
        {
            get { return mAboutVM ?? (mAboutVM = new AboutViewModle()); }
        }
    }
}
