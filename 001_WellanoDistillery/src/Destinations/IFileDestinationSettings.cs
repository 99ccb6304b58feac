namespace Wellano.Distillery.Destinations {
    /// <summary>
    ///     The interface for file based destination settings.
    /// </summary>
    public interface IFileDestinationSettings {
        /// <summary>
        ///     Gets or sets a value indicating what action should be taken with existing file name.
        /// </summary>
        ExistingFileAction ExistingFileAction { get; set; }

        /// <summary>
        ///     Gets the name generator.
        /// </summary>
        NameGenerator NameGenerator { get; }
    }
}
