/*
 * Shows one plugin destination as a program name heading followed by one row control for each
 * found instance of that program. The "no instances found" text stays visible only when the
 * destination has no instances. The given name width is passed to every row so the columns line
 * up.
 */
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Wellano.Setup.Components;

namespace Wellano.Setup.Gui.Controls
{
    /// <summary>
    /// Interaction logic for PluginDestinationGroupControl.xaml
    /// </summary>
    internal sealed partial class PluginDestinationGroupControl
    {
        #region Constructor

        public PluginDestinationGroupControl(PluginDestination pluginDestination, uint programNameWidth = 150)
        {
            Debug.Assert(pluginDestination != null, nameof(pluginDestination) + " != null");

            InitializeComponent();

            ProgramNameTextBlock.Text = pluginDestination.ProgramName;

            if (pluginDestination.Instances.Any())
            {
                NoInstancesFoundTextBlock.Visibility = Visibility.Collapsed;
            }

            foreach (PluginDestinationComponent programInstance in pluginDestination.Instances)
            {
                StackPanel.Children.Add(new PluginDestinationInstanceControl(programInstance, programNameWidth));
            }
        }
        #endregion
    }
}
