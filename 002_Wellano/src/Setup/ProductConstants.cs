using System;
using System.Windows.Media;

namespace Wellano.Setup
{
    /// <summary>
    /// This static class hold value copied from the <see cref="Product"/>.
    /// There is just one setup for entire Xtract product.
    /// </summary>
    internal static class ProductConstants
    {
        /// <summary>
        /// Placeholder values are used until Initialize is called; code reading them earlier gets
        /// these defaults.
        /// </summary>
        public static string    Name      { get; private set; } = "DUMMY PRODUCT";
        public static Version   Version   { get; private set; } = new Version(999, 999, 999, 999);
        public static ImageSource Logo    { get; private set; } = new DrawingImage();
        
        public static void Initialize(string name, Version version, ImageSource logo)
        {
            Name    = name;
            Version = version;
            Logo    = logo;
        }
    }
}
