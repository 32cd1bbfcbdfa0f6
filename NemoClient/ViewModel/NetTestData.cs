/*
 * Keeps the state of a bandwidth test in one shared instance: whether it has finished, its result
 * and exception objects, received and sent result lists, a result count and the current server
 * route. GetInstance creates that instance on its first call and returns it afterwards. Only the
 * two list setters raise change notifications; the other properties only store their values.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using WinXYSDK;

namespace NemoClient.ViewModel
{
    class NetTestData : ObservableObject
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(NetTestData).Name);
        private static NetTestData mInstance = null;

        /// <summary>
        /// Creates the instance on first use, with no locking. The constructor is public, so
        /// instances made directly are separate from this shared one.
        /// </summary>
        public static NetTestData GetInstance()
        {
            if(mInstance == null)
            {
                mInstance = new NetTestData();
            }
            return mInstance;
        }

        private bool mNetTestCompleted = false;
        /// <summary>
        /// The result and exception objects start as new instances and the lists as empty
        /// collections, so none of them reads as null unless a setter assigns null.
        /// </summary>
        private BwTestResultManaged mNetTestResult = new BwTestResultManaged();
        private BwTestExceptionManaged mNetTestException = new BwTestExceptionManaged();
        private ObservableCollection<NetTestResult> mNetTestRecvList = new ObservableCollection<NetTestResult>();
        private ObservableCollection<NetTestResult> mNetTestSendList = new ObservableCollection<NetTestResult>();
        public int NetTestResultCount = 0;
        private string mCurrentServerRoute = "";

        public NetTestData()
        {}

        public bool NetTestCompleted
        {
            get
            {
                return mNetTestCompleted;
            }
            set
            {
                this.mNetTestCompleted = value;
            }
        }
        public BwTestResultManaged NetTestResult
        {
            get
            {
                return this.mNetTestResult;
            }
            set
            {
                this.mNetTestResult = value;
            }
        }
        public BwTestExceptionManaged NetTestException
        {
            get
            {
                return this.mNetTestException;
            }
            set
            {
                this.mNetTestException = value;
            }
        }
        public ObservableCollection<NetTestResult> NetTestRecvList
        {
            get
            {
                return this.mNetTestRecvList;
            }
            // Replacing a list raises a change so bindings pick up the new collection. Items added
            // to the current collection notify through the collection itself.
            set
            {
                this.mNetTestRecvList = value;
                RaisePropertyChanged("NetTestRecvList");
            }
        }
        public ObservableCollection<NetTestResult> NetTestSendList
        {
            get
            {
                return this.mNetTestSendList;
            }
            set
            {
                this.mNetTestSendList = value;
                RaisePropertyChanged("NetTestSendList");
            }
        }

        public string CurrentServerRoute
        {
            get
            {
                return mCurrentServerRoute;
            }
            set
            {
                mCurrentServerRoute = value;
            }
        }

    }
}
