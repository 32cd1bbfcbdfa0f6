using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows.Threading;
using log4net;

namespace NemoClient.Common
{
    /// <summary>
    /// Named pipe between instances: the first instance serves it on a background thread, and a
    /// later launch writes its argument (a link, or "DOUBLE_CLICK_ICON") to it before exiting.
    /// </summary>
    public class AppNamedPipes
    {
        private static ILog log = LogManager.GetLogger(typeof(AppNamedPipes).Name);
        private const string DOUBLE_CLICK_ICON = "DOUBLE_CLICK_ICON";
        // One pipe per Windows session, as the startup mutex is per session.
        private static readonly string PIPE_NAME = "com.evsalio.windows.app.pipe." + Process.GetCurrentProcess().SessionId;
        private static AppNamedPipes instance = new AppNamedPipes();
        private NamedPipeServerStream mServer;
        private volatile bool mRunning = false;

        public static AppNamedPipes GetInstance()
        {
            return instance;
        }

        public void Init()
        {
            mRunning = true;
            new Thread(Listen) { IsBackground = true, Name = "AppNamedPipes" }.Start();
        }

        public void UnInit()
        {
            mRunning = false;
            // Disposing the server cancels a pending wait for a client.
            mServer?.Dispose();
        }

        /// <summary>
        /// Writes data to the first instance's pipe; waits at most 1 s for it.
        /// </summary>
        public void SendData(string data)
        {
            try
            {
                using (var client = new NamedPipeClientStream(".", PIPE_NAME, PipeDirection.Out))
                {
                    client.Connect(1000);
                    using (var writer = new StreamWriter(client))
                    {
                        writer.Write(data);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("---named pipe--- send failed: " + e.Message);
            }
        }

        private void Listen()
        {
            while (mRunning)
            {
                try
                {
                    using (mServer = new NamedPipeServerStream(PIPE_NAME, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        mServer.WaitForConnectionAsync().Wait();
                        string data;
                        using (var reader = new StreamReader(mServer))
                        {
                            data = reader.ReadToEnd();
                        }
                        OnReceived(data);
                    }
                }
                catch (Exception e)
                {
                    if (mRunning)
                    {
                        log.Error("---named pipe--- " + e.Message);
                        Thread.Sleep(1000);
                    }
                }
            }
        }

        /// <summary>
        /// Handles what a later launch sent, with App.OnStartup's rules: a plain launch or a bare
        /// joinMeeting link shows the window; a joinMeeting link with parameters joins (as the
        /// signed-in user, or anonymously before login); any other link is an anonymous call.
        /// AppUIState's handlers move to the UI thread themselves.
        /// </summary>
        private void OnReceived(string data)
        {
            log.Info("---named pipe--- received: " + data);
            AppUIState state = AppUIState.getIntance();
            if (data.Equals(DOUBLE_CLICK_ICON) || data.EndsWith("://joinMeeting"))
            {
                state.ResponseDoubleClickIcon();
            }
            else if (data.IndexOf("://joinMeeting") > -1)
            {
                state.SchemeCall(data, true, !state.mIsLoginSuccessed);
                if (!state.mIsLoginSuccessed)
                {
                    // SchemeCall prepares the guest join at Render priority; the login window,
                    // already loaded, starts it after that.
                    state.AppDispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => state.LoginWindow.JoinFromLink()));
                }
            }
            else if (data.Length > 0)
            {
                state.AnonymousCallNotify(data);
            }
        }
    }
}
