/*
 * Turns the system shield icon into a WPF image source, reporting failure through the return value
 * instead of an exception.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Wellano.Setup.Gui
{
    internal static class NativeIconLoader
    {
        /// <summary>
        /// Loads the system's shield icon that marks actions needing elevation.
        /// </summary>
        public static bool TryLoadShieldIcon(out ImageSource imageSource)
        {
            try
            {
                // An empty rectangle converts the whole icon.
                imageSource = Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Shield.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                return true;
            }
            catch (Exception)
            {
                // Any conversion failure leaves the image null, so callers check the result first.
                imageSource = null;
                return false;
            }
        }
    }
}
