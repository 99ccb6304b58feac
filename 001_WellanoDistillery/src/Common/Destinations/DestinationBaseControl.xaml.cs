namespace Wellano.Distillery.Common.Destinations {
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    ///     Base class for all user control for editing destination settings.
    /// </summary>
    /// <seealso cref="System.Windows.Controls.UserControl" />
    public partial class DestinationBaseControl : UserControl {
        /// <summary>
        ///     Initializes a new instance of the <see cref="DestinationBaseControl" /> class.
        /// </summary>
        public DestinationBaseControl() {
        }
    }
}
