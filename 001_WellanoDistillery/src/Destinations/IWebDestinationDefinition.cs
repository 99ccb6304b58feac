namespace Wellano.Distillery.Destinations {
    /// <summary>
    ///     The interface for XTR Server destination.
    /// </summary>
    public interface IWebDestinationDefinition {
        /// <summary>
        ///     Gets the content type.
        /// </summary>
        string ContentType { get; }
    }
}
