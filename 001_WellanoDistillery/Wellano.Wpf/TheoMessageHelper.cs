/*
 * Shows modal message boxes with only an OK button, with a caption and icon for an error, a
 * warning or information; every overload ends in Show.
 */
using System;
using System.Windows;

namespace Wellano.Wpf
{
    /// <summary>
    /// Message boxes of the WPF settings dialogs.
    /// </summary>
    public static class TheoMessageHelper
    {
        /// <summary>
        /// A null exception shows the message alone; otherwise the exception's full text follows a
        /// Details heading.
        /// </summary>
        public static void ShowError(string message, Exception exception)
            => ShowError(exception == null ? message : $"{message}\n\nDetails:\n{exception}");

        public static void ShowError(string message)
            => Show(message, "Error", MessageBoxImage.Error);

        public static void ShowWarning(string message)
            => Show(message, "Warning", MessageBoxImage.Warning);

        public static void ShowInfo(string message)
            => Show(message, "Information", MessageBoxImage.Information);

        private static void Show(string message, string caption, MessageBoxImage image)
            => MessageBox.Show(message, caption, MessageBoxButton.OK, image);
    }
}
