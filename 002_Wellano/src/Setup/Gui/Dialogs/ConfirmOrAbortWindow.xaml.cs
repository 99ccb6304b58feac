using System;
using System.Windows;

namespace Wellano.Setup.Gui.Dialogs
{
    /// <summary>
    /// Interaction logic for ConfirmOrAbortWindow.xaml
    /// </summary>
    internal partial class ConfirmOrAbortWindow
    {
        #region Properties

        /// <summary>
        /// Holds which button was selected
        /// </summary>
        public byte SelectedButtonIndex { get; private set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor to create a dialog encapsulated by this class
        /// </summary>
        /// <param name="info">The information text displayed in the dialog</param>
        /// <param name="caption">The title of the dialog window</param>
        /// <param name="buttons">All buttons to be displayed. Must have at least 1 entry and can have up to 3 entries.</param>
        public ConfirmOrAbortWindow(string info, string caption, params string[] buttons)
        {
            // At least one button and at most three are allowed, because there are only three
            // button slots.
            if (buttons.Length == 0) throw new ArgumentOutOfRangeException(nameof(buttons));
            if (buttons.Length > 3) throw new ArgumentOutOfRangeException("You can only create up to 3 buttons.");

            InitializeComponent();

            Title = caption;
            InfoTextblock.Text = info;

            // buttons[0] always goes to the right-hand default button, buttons[1] to the left and
            // buttons[2] to the middle. Unused slots are hidden, not collapsed, so the layout
            // keeps its width.
            switch (buttons.Length)
            {
                case 1:
                    RightButton.Content = buttons[0];
                    LeftButton.IsEnabled = false;
                    LeftButton.Visibility = Visibility.Hidden;
                    MiddleButton.IsEnabled = false;
                    MiddleButton.Visibility = Visibility.Hidden;
                    return;
                case 2:
                    RightButton.Content = buttons[0];
                    LeftButton.Content = buttons[1];
                    MiddleButton.IsEnabled = false;
                    MiddleButton.Visibility = Visibility.Hidden;
                    return;
                case 3:
                    RightButton.Content = buttons[0];
                    LeftButton.Content = buttons[1];
                    MiddleButton.Content = buttons[2];
                    return;
            }
        }

        #endregion

        #region Event handlers

        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            // The index gives the position in the buttons argument, not the place on screen: right
            // is 0, left is 1 and middle is 2.
            SelectedButtonIndex = 0;
            Close();
        }

        private void MiddleButton_Click(object sender, RoutedEventArgs e)
        {
            // The middle button stands for buttons[2], so its index is 2 even though it sits
            // between the other two.
            SelectedButtonIndex = 2;
            Close();
        }

        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            SelectedButtonIndex = 1;
            Close();
        }

        #endregion
    }
}
