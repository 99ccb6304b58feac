namespace Wellano.Distillery.Destinations {
    using Wellano.Common;
    using Wellano.Json;
    using Wellano.Distillery.Common;

    /// <summary>
    ///     Definition of a destination. Deserialized from JSON.
    /// </summary>
    public interface IDestinationDefinition : IJsonSerializable, IHasName {
        /// <summary>
        ///     Gets static information about this type of destination.
        /// </summary>
        IDestinationTypeInfo Info { get; }

        /// <summary>
        ///     Gets or sets the public key.
        /// </summary>
        /// <remarks>This does not serialize the public key as it would bloat up the Extraction XML. Need only for some special destinations</remarks>
        string PubKey { get; set; }

        /// <summary>
        ///     Creates new user control allowing to edit the settings of this definition and the related <see cref="DestinationSettings" />.
        /// </summary>
        /// <returns>User control. Never <see langword="null" />.</returns>
        IDestinationUserControl NewUserControl();

        /// <summary>
        ///     Creates the new destination instance.
        /// </summary>
        /// <param name="settings">The destination settings. Must not be <see langword="null" />.</param>
        /// <param name="jobInfo">The job information data (paths, timestamp). Must not be <see langword="null" />.</param>
        /// <returns>Initialized destination. Never <see langword="null" />.</returns>
        IDestination NewDestination(
            DestinationSettings settings,
            JobInfo jobInfo);

        /// <summary>
        ///     Creates the settings.
        /// </summary>
        /// <returns>Never <see langword="null" />.</returns>
        DestinationSettings NewSettings();

        /// <summary>
        ///     Gets settings for the run.
        /// </summary>
        /// <returns>The <see cref="RunParameterCollection" />. Not <see langword="null" />.</returns>
        RunParameterCollection NewRunParameters();
    }
}
