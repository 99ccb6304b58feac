/*
 * Lets the user pick the installation root. The text box starts with the current root, and every
 * text change writes back into the setup state and recomputes whether elevation is needed. The
 * browse button fills the box from a folder dialog, which raises that same change handler.
 */
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace Wellano.Setup.Gui
{
    partial class ChooseInstallLocationPage : IComponentConnector
    {
        public ChooseInstallLocationPage()
        {
            InitializeComponent();
        }

        protected override Task InitializeInternalAsync()
        {
            InstallationLocationTextBox.Text = SetupState.RootInstallationDirectory;
            return Task.CompletedTask;
        }

        private static bool ValidatePath(string path)
        {
            try
            {
                // A relative path is rejected outright. GetFullPath then throws on a path it
                // cannot normalise, and any exception counts as invalid.
                if (!Path.IsPathRooted(path)) return false;
                Path.GetFullPath(path);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void InstallationLocationTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Nothing is validated here, so a partial or invalid path is stored exactly as typed.
            SetupState.RootInstallationDirectory = InstallationLocationTextBox.Text;
            SetupGuiManager.ContinuationRequiresElevation = SetupState.DetermineElevationRequired();
        }

        /// <summary>
        /// Checks the text as it would be after the keystroke and rejects input that would make a
        /// valid path invalid. Pasted or browsed text does not pass through here.
        /// </summary>
        private void InstallationLocationTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
            => e.Handled = ValidatePath(InstallationLocationTextBox.Text) && !ValidatePath(InstallationLocationTextBox.Text
                .Remove(InstallationLocationTextBox.SelectionStart, InstallationLocationTextBox.SelectionLength)
                .Insert(InstallationLocationTextBox.SelectionStart, e.Text));

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            using var dialog          = new WpfFolderBrowserDialog { ShowNewFolderButton = true, Description = "Select a path for installation" };
            var       owner           = Window.GetWindow(this);
            // The dialog gets the page's window as its owner when one exists and is shown without
            // an owner otherwise.
            var isPathSelected = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            if (isPathSelected)
                InstallationLocationTextBox.Text = dialog.SelectedPath;
        }
    }
}
