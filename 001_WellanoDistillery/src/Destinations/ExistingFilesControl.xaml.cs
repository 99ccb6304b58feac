/*
 * WPF control that lets the user pick what happens when a destination file already exists.
 * Initialize binds the destination settings and checks the button for the stored action, and
 * RadioButton_Checked writes the chosen action back through the DataContext, so the DataContext
 * must be set first.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Wellano.Distillery.Destinations
{
	[SuppressMessage("ReSharper", "RedundantCheckBeforeAssignment")]
	public partial class ExistingFilesControl : UserControl
	{
		public ExistingFilesControl()
		{
			InitializeComponent();
		}

		public void Initialize(DestinationSettings destinationSettings, bool isAppendPossible)
		{
			DataContext = destinationSettings;
			// As in ExistingFilesUserControl: Append is stored as None, any other value but Abort shows Replace.
			var action = ((IFileDestinationSettings) destinationSettings).ExistingFileAction;
			(action == ExistingFileAction.None ? AppendRB : action == ExistingFileAction.Abort ? AbortRB : ReplaceRB).IsChecked = true;

			if (false == isAppendPossible)
			{
				AppendRB.Visibility = System.Windows.Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Runs only for the button that becomes checked. Append maps to None, Abort to Abort, and
		/// any other sender to Replace.
		/// </summary>
		private void RadioButton_Checked(object sender, System.Windows.RoutedEventArgs e)
		{
			((IFileDestinationSettings) DataContext).ExistingFileAction
				= sender == AppendRB ? ExistingFileAction.None : sender == AbortRB ? ExistingFileAction.Abort : ExistingFileAction.Replace;
		}
	}
}
