namespace Wellano.Distillery.Destinations {
    using System;
    using System.ComponentModel;
    using Wellano.Distillery.Common.OnlineHelp;

    /// <summary>
    ///     User control allowing to edit destination settings.
    /// </summary>
    /// <seealso cref="System.ComponentModel.IComponent" />
    public interface IDestinationUserControl : IComponent, IDisposable {
        /// <summary>
        ///     Gets the help topic to actual documentation for this destination.
        /// </summary>
        HelpTopics HelpTopics { get; }

        /// <summary>
        ///     Saves the user control.
        /// </summary>
        /// <remarks>Called by <see cref="IDestinationUserControl" />. Do not call by hand!</remarks>
        void Save();

        /// <summary>
        ///     Validates the user control.
        /// </summary>
        /// <returns>
        ///     <see langword="true" /> if was valid, or <see langword="false" /> if the user needs to correct something.
        /// </returns>
        bool Validate();
    }
}
