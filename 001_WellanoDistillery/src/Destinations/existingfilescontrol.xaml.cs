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

			// Collapsed removes the append option along with its layout space.
			if (false == isAppendPossible)
			{
				AppendRB.Visibility = System.Windows.Visibility.Collapsed;
			}
		}
	}
}
