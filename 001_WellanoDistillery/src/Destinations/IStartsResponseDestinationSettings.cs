namespace Wellano.Distillery.Destinations {
    using System;
    using System.IO;

    /// <summary>
    ///     The interface for destination settings that are using <see cref="StartResponseFunc" />.
    /// </summary>
    public interface IStartsResponseDestinationSettings {
        /// <summary>
        ///     Allows a destination to initialize an outstream at the earlies point when the run starts.
        /// </summary>
        Func<Stream> StartResponseFunc { get; set; }
    }
}
