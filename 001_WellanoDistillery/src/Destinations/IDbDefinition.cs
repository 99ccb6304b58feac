namespace Wellano.Distillery.Destinations {
    /// <summary>
    ///     Interface Definition for a Database dedicated destination
    /// </summary>
    public interface IDbDefinition {
        /// <summary>
        ///     Gets the host.
        /// </summary>
        /// <value>The host.</value>
        string Host { get; }

        /// <summary>
        ///     Gets the port.
        /// </summary>
        /// <value>The port.</value>
        int Port { get; }

        /// <summary>
        ///     Gets the SID.
        /// </summary>
        /// <value>The SID.</value>
        string Sid { get; }

        /// <summary>
        ///     Gets the user.
        /// </summary>
        /// <value>The user.</value>
        string User { get; }

        /// <summary>
        ///     Gets the schema.
        /// </summary>
        /// <value>The schema.</value>
        string Schema { get; }
    }
}
