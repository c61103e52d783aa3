using System;
using System.Windows;
using System.Windows.Controls;
using VALLEVEX.Controls.SpinningDialog;

namespace VALLEVEX.Controls.PrepareRecorderWindow
{
    /// <summary>
    /// The window of the recorder preparation wizard. It shows one page (user control) at a time,
    /// can lay a wait dialog over the page, and reports when it closes, however it is closed.
    /// </summary>
    public class HostingWindowForUserControls
    {
        public event EventHandler HostingWindowClosingEvent;

        /// <summary>
        /// The window itself; message boxes of the wizard are owned by it.
        /// </summary>
        public Window _hostingWindowForUserControls;

        private Grid hostGrid;
        private ContentControl pageHost;
        private SpinningDialogUC waitDialog;
        private bool isWaitDialogShown;
        private bool isClosed;
        private string prepareRecorderTitle;

        public HostingWindowForUserControls()
        {
            CreateWindow();
        }

        public string PrepareRecorderTitle
        {
            get { return prepareRecorderTitle; }
            set
            {
                prepareRecorderTitle = value;
                _hostingWindowForUserControls.Title = value;
            }
        }

        /// <summary>
        /// A closed window cannot be shown again, so a new one is made for each opening.
        /// </summary>
        private void CreateWindow()
        {
            hostGrid = new Grid();
            pageHost = new ContentControl();
            hostGrid.Children.Add(pageHost);
            waitDialog = new SpinningDialogUC(hostGrid, string.Empty);

            _hostingWindowForUserControls = new Window();
            _hostingWindowForUserControls.Content = hostGrid;
            _hostingWindowForUserControls.Title = prepareRecorderTitle;
            _hostingWindowForUserControls.SizeToContent = SizeToContent.WidthAndHeight;
            _hostingWindowForUserControls.ResizeMode = ResizeMode.NoResize;
            _hostingWindowForUserControls.ShowInTaskbar = false;
            _hostingWindowForUserControls.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _hostingWindowForUserControls.Closing += (sender, e) =>
            {
                if (HostingWindowClosingEvent != null)
                    HostingWindowClosingEvent(this, EventArgs.Empty);
            };
            _hostingWindowForUserControls.Closed += (sender, e) => { isClosed = true; };
            isClosed = false;
            isWaitDialogShown = false;
        }

        public void SetNewContentToHostingWindow(UserControl content)
        {
            if (isClosed)
                CreateWindow();

            pageHost.Content = content;
        }

        /// <summary>
        /// Shows the window modal to the active window of the application and returns when it
        /// closes.
        /// </summary>
        public void ShowHostingWindow()
        {
            if (isClosed)
            {
                object content = pageHost.Content;
                pageHost.Content = null;
                CreateWindow();
                pageHost.Content = content;
            }

            if (Application.Current != null)
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.IsActive && window != _hostingWindowForUserControls)
                    {
                        _hostingWindowForUserControls.Owner = window;
                        break;
                    }
                }
            }

            _hostingWindowForUserControls.ShowDialog();
        }

        public void CloseHostingWindow()
        {
            if (!isClosed)
                _hostingWindowForUserControls.Close();
        }

        public void ShowWaitDialog()
        {
            ShowWaitDialog(string.Empty);
        }

        public void ShowWaitDialog(string message)
        {
            if (isWaitDialogShown)
                waitDialog.HideDialog();

            waitDialog.ShowDialog(message);
            isWaitDialogShown = true;
        }

        public void HideWaitDialog()
        {
            if (!isWaitDialogShown)
                return;

            waitDialog.HideDialog();
            isWaitDialogShown = false;
        }
    }
}
