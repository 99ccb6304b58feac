/*
 * Shows a single program instance as a row with an icon, a name and a status, where a details link
 * toggles the installation path in and out below the status.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Wellano.Setup.Components;


namespace Wellano.Setup.Gui.Controls
{
    /// <summary>
    /// Interaction logic for PluginDestinationInstanceControl.xaml
    /// </summary>
    internal sealed partial class PluginDestinationInstanceControl
    {
        #region Fields

        private readonly PluginDestinationComponent instance;
        private bool detailsAreShowing;

        #endregion

        #region Constants

        private const int IconWidth = 25;
        private const int DetailsLinkWidth = 50;
        #endregion

        #region Constructors

        public PluginDestinationInstanceControl(PluginDestinationComponent instance, uint programNameWidth = 150)
        {
            Debug.Assert(instance != null, nameof(instance) + " != null");

            InitializeComponent();
            this.instance = instance;

            ProgramNameTextBlock.Width = programNameWidth;
            // The check icon is set only for installable instances; otherwise the image keeps
            // whatever source the markup gives it.
            if (instance.PluginCanBeInstalled)
                Image.Source = (System.Windows.Media.ImageSource)Resources[@"CheckIcon"];

            ProgramNameTextBlock.Text = this.instance.Name;
            DescriptionTextBlock.Text = this.instance.Status;
            // The status gets the row width left after the icon, name and link columns, e.g. a row
            // 500 wide with a 150 name column leaves 500 - 25 - 150 - 50 = 275.
            DescriptionTextBlock.Width = Width - IconWidth - programNameWidth - DetailsLinkWidth;
        }
        #endregion

        #region Methods
        private void DetailsLink_MouseDown(object sender, MouseButtonEventArgs e)
        {
            detailsAreShowing = !detailsAreShowing;
            DescriptionTextBlock.Text = detailsAreShowing ? instance.Status + "\n" + instance.Path : instance.Status;
        }
        #endregion
    }
}
