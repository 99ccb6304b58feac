namespace Wellano.Distillery.Destinations {
    using System.Text;

    /// <summary>
    ///     User control allowing to edit destination settings. The set of values edited have the form of
    ///     <see cref="DestinationSettings" />.
    /// </summary>
    public interface IDestinationSettingsUserControl {
        /// <summary>
        ///     Initializes the user interface (values of controls) from the given settings.
        /// </summary>
        /// <param name="destinationSettings">The destination settings. Must not be <see langword="null" />.</param>
        void Initialize(DestinationSettings destinationSettings);

        /// <summary>
        ///     Checks the values.
        /// </summary>
        /// <param name="errorBuilder">
        ///     The error builder. Must not be <see langword="null" />.
        /// </param>
        /// <returns>
        ///     <see langword="true" /> if values are ok to be saved; otherwise, <see langword="false" />.
        /// </returns>
        bool CheckValues(StringBuilder errorBuilder);
    }
}
