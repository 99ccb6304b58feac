/*
 * Wraps the Windows Forms folder picker so a WPF window can own it; the properties pass straight
 * through and disposing releases the Forms dialog.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Forms = System.Windows.Forms;

namespace Wellano.Setup.Gui
{
    /// <summary>
    /// The folder browser of Windows Forms for WPF windows.
    /// </summary>
    internal sealed class WpfFolderBrowserDialog : IDisposable
    {
        private readonly Forms.FolderBrowserDialog dialog = new Forms.FolderBrowserDialog();

        public bool ShowNewFolderButton
        {
            get => dialog.ShowNewFolderButton;
            set => dialog.ShowNewFolderButton = value;
        }

        public string Description
        {
            get => dialog.Description;
            set => dialog.Description = value;
        }

        public string SelectedPath
        {
            get => dialog.SelectedPath;
            set => dialog.SelectedPath = value;
        }

        /// <summary>
        /// Only OK returns true; a cancelled or closed dialog returns false.
        /// </summary>
        public bool ShowDialog() => dialog.ShowDialog() == Forms.DialogResult.OK;

        /// <summary>
        /// The WPF window's native handle makes it the owner, so the picker stays modal above it.
        /// </summary>
        public bool ShowDialog(Window owner) =>
            dialog.ShowDialog(new Win32Window(new WindowInteropHelper(owner).Handle)) == Forms.DialogResult.OK;

        public void Dispose() => dialog.Dispose();

        /// <summary>
        /// Forms only accepts an owner as IWin32Window, which this adapter provides around a raw
        /// handle.
        /// </summary>
        private sealed class Win32Window : Forms.IWin32Window
        {
            public Win32Window(IntPtr handle) => Handle = handle;

            public IntPtr Handle { get; }
        }
    }
}
