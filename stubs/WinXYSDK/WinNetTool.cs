// Stands in for the maker's meeting SDK.
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace WinXYSDK
{
    /// <summary>
    /// Network test against the test server: the round trip is the time to open a TCP
    /// connection to it; bandwidth is not measured, only the rates the test asks for are reported.
    /// </summary>
    public class WinNetTool
    {
        private readonly IWinNetToolCallbacks mCallbacks;
        private volatile bool mStopped;

        public WinNetTool(IWinNetToolCallbacks callbacks)
        {
            mCallbacks = callbacks;
        }

        public void start(ClientParamManaged param)
        {
            mStopped = false;
            Task.Run(() =>
            {
                Stopwatch watch = Stopwatch.StartNew();
                try
                {
                    using (TcpClient client = new TcpClient())
                    {
                        if (!client.ConnectAsync(param.serverIp, param.serverPort).Wait(5000))
                            throw new TimeoutException();
                    }
                }
                catch (Exception)
                {
                    if (!mStopped)
                        mCallbacks.onBwTestException(new BwTestExceptionManaged());
                    return;
                }
                int rtt = (int)watch.ElapsedMilliseconds;
                if (mStopped)
                    return;
                mCallbacks.onStatInfo(new StateInfoManaged { endpointId = param.serverIp + ":" + param.serverPort, isSend = true });
                mCallbacks.oBwTestResult(new BwTestResultManaged
                {
                    recvDetail = new[] { new BwTestDetailManaged { setBandwidth = param.downloadBitrate, rtt = rtt } },
                    sendDetail = new[] { new BwTestDetailManaged { setBandwidth = param.uploadBitrate, rtt = rtt } }
                });
                mCallbacks.onComplete();
            });
        }

        public void stop()
        {
            mStopped = true;
        }
    }
}
