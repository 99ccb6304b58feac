namespace Wellano.Distillery.Destinations {
    using System;
    using System.IO;

    /// <summary>
    ///     Definition of a destination whose resulting data could be split.
    /// </summary>
    public interface ISplittableDestinationDefinition : IDestinationDefinition {
        /// <summary>
        ///     Creates the new destination instance.
        /// </summary>
        /// <param name="settings">The destination settings. Must not be <see langword="null" />.</param>
        /// <param name="stream">The output stream. Must not be <see langword="null" />.</param>
        /// <returns>Initialized destination. Never <see langword="null" />.</returns>
        ISplittableDestination NewDestination(
            DestinationSettings settings,
            Stream stream);

        /// <summary>
        ///     Notifies about size limit which could be reached at runtime.
        /// </summary>
        /// <param name="sizeLimit">Size limit. Never negative.</param>
        /// <param name="callback">Callback to be called when the limit is reached. Must not be <see langword="null" />.</param>
        void NotifyOnSizeLimitReached(int sizeLimit, Action callback);
    }
}
