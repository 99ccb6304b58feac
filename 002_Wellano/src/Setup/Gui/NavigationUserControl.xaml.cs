/*
 * Forwards clicks from the back, advance and cancel buttons to public events, passing on the
 * original sender and arguments. A click does nothing when no handler is attached.
 */
using System.Windows;
using System.Windows.Controls;

namespace Wellano.Setup.Gui
{
    partial class NavigationUserControl : UserControl
    {
        public NavigationUserControl()
        {
            InitializeComponent();
        }

        void BackButton_Click(object sender, RoutedEventArgs e)
        {
            BackButtonClick?.Invoke(sender, e);
        }

        void AdvanceButton_Click(object sender, RoutedEventArgs e)
        {
            AdvanceButtonClick?.Invoke(sender, e);
        }

        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CancelButtonClick?.Invoke(sender, e);
        }

        /// <summary>
        /// These events are raised only from the click handlers above.
        /// </summary>
        public event RoutedEventHandler BackButtonClick;

        public event RoutedEventHandler AdvanceButtonClick;

        public event RoutedEventHandler CancelButtonClick;
    }
}
