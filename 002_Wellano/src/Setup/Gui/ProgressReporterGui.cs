/*
 * Maps the reporter calls onto a page: a status line with the latest message, a stage line, a list
 * that keeps every message with errors in red, and a progress bar running from 0 to 1; prompts and
 * pop-up errors become message boxes over the owner window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Wellano.Setup.Gui
{
    /// <summary>
    /// Shows the progress on the controls of an installation page. The installer reports from
    /// worker threads, so every update goes through the controls' dispatcher.
    /// </summary>
    internal sealed class ProgressReporterGui : ProgressReporter
    {
        private readonly TextBlock statusTextBlock;
        private readonly TextBlock stageTextBlock;
        private readonly ProgressListView statusListView;
        private readonly ProgressBar progressBar;
        private readonly Window owner;

        public ProgressReporterGui(TextBlock statusTextBlock, TextBlock stageTextBlock, ProgressListView statusListView, ProgressBar progressBar, Window owner)
        {
            this.statusTextBlock = statusTextBlock;
            this.stageTextBlock = stageTextBlock;
            this.statusListView = statusListView;
            this.progressBar = progressBar;
            this.owner = owner;
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the reporting thread waits until the UI thread has
        /// applied the update; a call already on the UI thread runs directly.
        /// </summary>
        private void Invoke(Action action) => statusListView.Dispatcher.Invoke(action);

        /// <summary>
        /// Touches the list, so it is only called inside Invoke; a null brush means black.
        /// </summary>
        private void AddLine(string message, Brush foreground = null) =>
            statusListView.Items.Add(new ListViewItem { Content = message, Foreground = foreground ?? Brushes.Black });

        public override void Start() => Invoke(() =>
        {
            statusTextBlock.Text = string.Empty;
            statusListView.Items.Clear();
            progressBar.Value = 0;
        });

        public override void SetStage(string stage, bool determinate = false) => Invoke(() =>
        {
            stageTextBlock.Text = stage;
            // A stage that is not determinate shows a moving bar rather than a fill level.
            progressBar.IsIndeterminate = !determinate;
            progressBar.Minimum = 0;
            // With a maximum of 1 a fraction maps directly, so 0.25 fills a quarter of the bar.
            progressBar.Maximum = 1;
            progressBar.Value = 0;
            AddLine(stage);
        });

        public override void Report(string message) => Invoke(() =>
        {
            statusTextBlock.Text = message;
            AddLine(message);
        });

        public override void Report(string message, double fraction) => Invoke(() =>
        {
            statusTextBlock.Text = message;
            progressBar.Value = fraction;
            AddLine(message);
        });

        public override void ShowError(string message) => Invoke(() => AddLine(message, Brushes.Red));

        /// <summary>
        /// The message box is modal and Invoke waits for it, so the reporting thread stalls until
        /// the user closes it.
        /// </summary>
        public override void ShowErrorInPopUp(string message) =>
            Invoke(() => MessageBox.Show(owner, message, "Error", MessageBoxButton.OK, MessageBoxImage.Error));

        /// <summary>
        /// Details meant for the console only, such as stack traces, are not shown here.
        /// </summary>
        public override void ShowErrorOnlyInConsole(string message)
        {
        }

        public override void Prompt(string message) =>
            Invoke(() => MessageBox.Show(owner, message, ProductConstants.Name, MessageBoxButton.OK, MessageBoxImage.Information));

        public override void Complete(bool success) => Invoke(() =>
        {
            progressBar.IsIndeterminate = false;
            // The bar ends full whether or not the setup succeeded.
            progressBar.Value = progressBar.Maximum;
            statusTextBlock.Text = success ? "Completed successfully." : "Failed.";
        });
    }
}
