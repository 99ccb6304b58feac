namespace Wellano.Distillery.Destinations {
    /// <summary>
    ///     The interface for file based destination.
    /// </summary>
    public interface IFileDefinition {
        /// <summary>
        ///     Gets the directory.
        /// </summary>
        string Directory { get; }
    }
}
