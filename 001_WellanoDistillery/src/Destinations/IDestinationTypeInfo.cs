namespace Wellano.Distillery.Destinations {
    using Wellano.Distillery.Common;
    using Wellano.Licensing;

    /// <summary>
    ///     Static information about a destination type. Doesn't contain any instance-related (dynamic) information.
    /// </summary>
    public interface IDestinationTypeInfo {
        /// <summary>
        ///     Gets the name under which the destination is registered in <see cref="Licensing" /> registry.
        /// </summary>
        LicenseDestination LicenseName { get; }

        /// <summary>
        ///     Gets the presentation name of destination in GUI.
        /// </summary>
        string GuiName { get; }

        /// <summary>
        ///     Gets the presentation name of definition of this destination in definition XML.
        /// </summary>
        /// <remarks>Usually <see cref="LicenseName" />, unless there a two different destinations of same technology.</remarks>
        string DefinitionName { get; }

        /// <summary>
        ///     Gets a value indicating whether this is "pull" destination.
        /// </summary>
        /// <value><see langword="true" /> for pull destination; otherwise, <see langword="false" /> for push destination.</value>
        bool IsPullDestination { get; }
        
        /// <summary>
        ///     Gets a value indicating whether this destination supports Column Encryptions or not.
        /// </summary>
        bool ColumnEncryptionSupported { get; }

        /// <summary>
        ///     Creates new instance of <see cref="IDestinationDefinition" />.
        /// </summary>
        /// <returns>New destination definition. Not <see langword="null" />.</returns>
        IDestinationDefinition CreateDefinition();
    }
}
