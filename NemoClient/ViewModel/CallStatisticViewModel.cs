/*
 * Holds three lists of call statistic line items, for network detection, content and participants.
 * Each list is paired with a Has flag that a view can bind to, to show or hide that section. Every
 * list setter raises change events for both the list and its flag, so replacing a list is what
 * refreshes the flag.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using System.Windows;
using WinXYSDK;
using NemoFramework.Service;
using NemoFramework.Service.Types;
using GalaSoft.MvvmLight.Threading;
using log4net.Util;

namespace NemoClient.ViewModel
{
    class CallStatisticViewModel : ObservableObject
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(CallStatisticViewModel).Name);
        /// <summary>
        /// All three lists start null, so each Has flag is false until a list is assigned.
        /// </summary>
        private ObservableCollection<CallStatictisLineItems> mNetworkDetectStatictis = null;
        private ObservableCollection<CallStatictisLineItems> mContentStatictis = null;
        private ObservableCollection<CallStatictisLineItems> mParticipantStatictis = null;


        public CallStatisticViewModel()
        {

        }

        public bool HasNetworkDetectStatictis
        {
            get
            {
                // False for a null or empty list. Adding items to the current collection raises no
                // change for this flag, so bindings re-read it only when the list is replaced.
                return mNetworkDetectStatictis != null && mNetworkDetectStatictis.Count > 0;
            }            
        }

        public ObservableCollection<CallStatictisLineItems> NetworkDetectStatictis
        {
            get
            {
                return this.mNetworkDetectStatictis;
            }
            set
            {
                this.mNetworkDetectStatictis = value;
                RaisePropertyChanged("NetworkDetectStatictis");
                // Notifies the derived flag as well, since it has no setter of its own to raise
                // it.
                RaisePropertyChanged("HasNetworkDetectStatictis");
            }
        }

        public bool HasContentStatictis
        {
            get
            {
                return mContentStatictis != null && mContentStatictis.Count > 0;
            }
        }
        public ObservableCollection<CallStatictisLineItems> ContentStatictis
        {
            get
            {
                return this.mContentStatictis;
            }
            set
            {
                this.mContentStatictis = value;
                RaisePropertyChanged("ContentStatictis");
                RaisePropertyChanged("HasContentStatictis");
            }
        }
        public bool HasParticipantStatictis
        {
            get
            {
                return mParticipantStatictis != null && mParticipantStatictis.Count > 0;
            }
        }
        public ObservableCollection<CallStatictisLineItems> ParticipantStatictis
        {
            get
            {
                return this.mParticipantStatictis;
            }
            set
            {
                this.mParticipantStatictis = value;
                RaisePropertyChanged("ParticipantStatictis");
                RaisePropertyChanged("HasParticipantStatictis");
            }
        }
    }
}
