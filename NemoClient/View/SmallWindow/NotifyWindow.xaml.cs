/*
 * Shows a dialog with a title, a message and a confirm button that closes it. The window can be
 * dragged by its title bar. The constructor stores both strings, and they are written into the
 * named text elements when the window loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NemoClient.View.SmallWindow {
    /// <summary>
    /// NotifyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NotifyWindow : Window {
        private string _title;
        private string _content;

        public NotifyWindow( string title, string content ) {
            InitializeComponent();
            _title = title;
            _content = content;
        }

        //拖拽移动窗口
        private void TitleBar_MouseMove( object sender, MouseEventArgs args ) {
            // Dragging only happens while the left button is held. The window-level drag is used
            // because the window has a custom title bar.
            if ( args.LeftButton == MouseButtonState.Pressed ) {
                this.DragMove();
            }
        }

        private void Window_Loaded( object sender, RoutedEventArgs e ) {
            // The text is copied here rather than in the constructor; the stored fields are what
            // carry it from construction to load.
            title.Text = _title;
            txt1.Text = _content;
        }

        private void btn_Confirm_Click( object sender, RoutedEventArgs e ) {
            this.Close();
        }
    }
}
