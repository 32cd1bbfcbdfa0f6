using System;
using System.Windows;
using NemoFramework.Module.RestAPI;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// QuizTipWindow.xaml 的交互逻辑
    /// Tells of a quiz started or stopped, addressed to this user, or of its published answer; its
    /// button opens the page in the quiz window.
    /// </summary>
    public partial class QuizTipWindow : Window
    {
        private string mUrl = string.Empty;

        public QuizTipWindow()
        {
            InitializeComponent();
        }

        public void SetVo(ConfMgmtVoteSignature vo)
        {
            ShowTip(vo.stop ? "quizStopped" : "quizStarted", vo.url);
        }

        public void SetVo(ConfMgmtVoteSignatureUser user)
        {
            ShowTip("quizStarted", user.url);
        }

        public void AnswerPublish(ConfMgmtAnswerPublish result)
        {
            ShowTip("quizAnswerPublished", result.url);
        }

        private void ShowTip(string tipKey, string url)
        {
            tbTip.Text = (string)FindResource(tipKey);
            mUrl = url;
        }

        private void btnView_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().OpenQuizWindow();
            AppUIState.getIntance().QuizWindow.ShowUrl(mUrl);
            AppUIState.getIntance().CloseQuizTipWindow();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseQuizTipWindow();
        }
    }
}
