using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Wellano.Wpf
{
    /// <summary>
    /// A small modal window with a message, a progress bar and a Cancel button, shown while a
    /// piece of work runs on a worker thread.
    /// </summary>
    public class ProgressDialog : Window
    {
        private readonly ProgressBar progressBar = new ProgressBar { Height = 16, Margin = new Thickness(0, 8, 0, 8), IsIndeterminate = true };

        private ProgressDialog(string title, string message, CancellationTokenSource cancellation)
        {
            Title = title;
            Width = 350;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var cancelButton = new Button { Content = "Cancel", Width = 80, HorizontalAlignment = HorizontalAlignment.Right, IsCancel = true };
            cancelButton.Click += (sender, args) => cancellation.Cancel();
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(progressBar);
            panel.Children.Add(cancelButton);
            Content = panel;
        }

        private void SetProgress(double percent)
        {
            progressBar.IsIndeterminate = false;
            progressBar.Value = percent;
        }

        /// <summary>
        /// Runs <paramref name="work"/> on a worker thread while the dialog is shown, and closes the
        /// dialog when the work ends or <paramref name="cancellation"/> is cancelled (by the Cancel
        /// button or its own timeout). A cancellation throws OperationCanceledException, and an
        /// exception of the work is thrown to the caller.
        /// </summary>
        public static async Task RunAndShowAsync(Window owner, string title, string message, CancellationTokenSource cancellation, Action<IProgress<double>> work)
        {
            var dialog = new ProgressDialog(title, message, cancellation) { Owner = owner };
            var progress = new Progress<double>(dialog.SetProgress);
            var task = Task.Run(() => work(progress));
            var closed = false;
            dialog.Closed += (sender, args) => closed = true;
            void CloseOnce() { if (!closed) dialog.Close(); }
            _ = task.ContinueWith(_ => CloseOnce(), TaskScheduler.FromCurrentSynchronizationContext());
            using (cancellation.Token.Register(() => dialog.Dispatcher.BeginInvoke(new Action(CloseOnce))))
                dialog.ShowDialog();
            if (!task.IsCompleted)
                cancellation.Token.ThrowIfCancellationRequested();
            await task;
        }
    }
}
