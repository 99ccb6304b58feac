namespace Wellano.Distillery.Destinations {
    /// <summary>
    ///     Needed for destinations which need to access the defition before any data is written.
    /// </summary>
    public interface INeedsDestinationDefinition {
        /// <summary>
        ///     Initializes the destination definition.
        /// </summary>
        /// <param name="destinationDefinition">The destination definition.</param>
        void InitializeDestinationDefinition(IDestinationDefinition destinationDefinition);
    }
}
