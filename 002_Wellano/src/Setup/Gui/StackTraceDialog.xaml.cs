/*
 * Error dialog that shows a message with the exception's full text and lets the user copy both to
 * the clipboard. It ends the whole process when it is closed or when its exit button is pressed.
 * Once the window has a native handle, Win32 calls restyle its frame so that no title-bar icon is
 * shown.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Animation;

namespace Wellano.Setup.Gui
{
    /// <summary>
    /// Interaction logic for StackTraceDialog.xaml
    /// </summary>
    internal partial class StackTraceDialog : Window
    {
        #region External C functions

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);
        #endregion

        #region Constants

        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_DLGMODALFRAME = 0x0001;
        private const int SWP_NOSIZE = 0x0001;
        private const int SWP_NOMOVE = 0x0002;
        private const int SWP_NOZORDER = 0x0004;
        private const int SWP_FRAMECHANGED = 0x0020;
        private const uint WM_SETICON = 0x0080;
        #endregion

        #region Constructors

        /// <summary>
        /// The owner overload sets Owner only after the other constructor has filled the text
        /// boxes.
        /// </summary>
        public StackTraceDialog(Window owner, string message, Exception exception) : this(message, exception) => Owner = owner;

        public StackTraceDialog(string message, Exception exception)
        {
            InitializeComponent();
            MessageTextBox.Text = message;
            // Exception.ToString gives the type, the message, any inner exceptions and the stack
            // trace, not just the message.
            StackTraceTextBox.Text = exception.ToString();
        }

        #endregion

        #region Event handlers

        private void ShowLessLink_Click(object sender, RoutedEventArgs e)
        {
            // The link toggles the expander section and switches its header text between "Show
            // more" and "Show less".
            if (Expander.Visibility == Visibility.Visible)
            {
                Expander.Visibility = Visibility.Collapsed;
                ExpanderHeader.Header = "Show more";
            }
            else
            {
                Expander.Visibility = Visibility.Visible;
                ExpanderHeader.Header = "Show less";
            }
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e) => Environment.Exit(0);

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(MessageTextBox.Text + "\n\n" + StackTraceTextBox.Text);

            // The "copied" animation runs only when the resource is a Storyboard, and it is
            // pointed at CopiedLabel before it starts.
            if (FindResource("ShowIntervalStoryboard") is Storyboard showIntervalStoryboard)
            {
                Storyboard.SetTarget(showIntervalStoryboard, CopiedLabel);
                showIntervalStoryboard.Begin();
            }
        }

        /// <summary>
        /// Closing the dialog by any means ends the process, the same as the exit button.
        /// </summary>
        private void StackTraceDialog_OnClosing(object sender, CancelEventArgs e) => Environment.Exit(0);

        private static void RemoveIcon(Window window)
        {
            // Get this window's handle
            IntPtr hwnd = new WindowInteropHelper(window).Handle;

            // Change the extended window style to not show a window icon
            int extendedStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
            // Adding the modal dialog frame style is what drops the icon from the title bar.
            SetWindowLong(hwnd, GWL_EXSTYLE, extendedStyle | WS_EX_DLGMODALFRAME);

            // Update the window's non-client area to reflect the changes
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);

            // Remove the icon from the window
            SendMessage(hwnd, WM_SETICON, new IntPtr(1), IntPtr.Zero);
            // WM_SETICON with wParam 1 clears the big icon and with 0 the small icon, so neither
            // remains.
            SendMessage(hwnd, WM_SETICON, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// The window handle exists only once the source is initialized, so the restyling cannot
        /// run in the constructor.
        /// </summary>
        private void StackTraceDialog_OnSourceInitialized(object sender, EventArgs e) => RemoveIcon(this);
        #endregion
    }
}
