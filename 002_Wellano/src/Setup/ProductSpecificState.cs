using Wellano.Json;

namespace Wellano.Setup
{
    /// <summary>
    /// The state of the setup specific to the installed product.
    /// This object is serialized into the package.json.
    /// Derived products should subclass this differently.
    /// </summary>
    internal abstract class ProductSpecificState : JsonSerializableObject
    {
        /// <summary>
        /// Returns whether installation or uninstallation requires administrator privileges.
        /// </summary>
        public virtual bool DetermineElevationRequired()
        {
            // By default no product-specific reason requires elevation; subclasses may add one.
            return false;
        }
    }
}
