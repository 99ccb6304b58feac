/*
 * A button that shows its Text and, when the shield icon loads, an image beside it. The icon is
 * loaded in the constructor and again on Loaded. ShowIcon reads and writes the image's visibility.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Wellano.Setup.Gui;

namespace Wellano.Setup.Gui
{
    partial class AdvanceButton : Button
    {
        public AdvanceButton()
        {
            // The control is its own DataContext, so its markup can bind to Text.
            DataContext = this;

            InitializeComponent();

            if (NativeIconLoader.TryLoadShieldIcon(out var shieldIcon) && shieldIcon != null)
            {
                Image.Source = shieldIcon;
                Image.Visibility = Visibility.Visible;
            }
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text),
            typeof(string),
            typeof(AdvanceButton));

        public string Text
        {
            get => (string)GetValue(TextProperty);

            set => SetValue(TextProperty, value);
        }

        public bool ShowIcon
        {
            // Both Hidden and Collapsed count as not shown.
            get =>
                Image.Visibility switch
                {
                    Visibility.Collapsed => false,
                    Visibility.Hidden => false,
                    Visibility.Visible => true,
                    _ => throw new ArgumentOutOfRangeException()
                };

            // Setting true while the image has no Source still collapses it.
            set => Image.Visibility = value && Image.Source != null ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Any exception here is ignored, so the earlier source stays. Unlike the constructor, this
        /// handler never changes visibility.
        /// </summary>
        void AdvanceButton_OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!NativeIconLoader.TryLoadShieldIcon(out var shieldIcon) || shieldIcon == null)
                {
                    return;
                }

                Image.Source = shieldIcon;
            }
            catch (Exception)
            {
            }
        }
    }
}
