namespace Wellano.Distillery.Common {
    /// <summary>
    ///     State of a single run.
    /// </summary>
    public enum RunState {
        /// <summary>
        ///     This value is used only for deserialization and requesting the run state.
        /// </summary>
        Unknown,

        /// <summary>
        ///     The run has been created and enqueued for running.
        /// </summary>
        Created,

        /// <summary>
        ///     The run is running.
        /// </summary>
        Running,

        /// <summary>
        ///     Run has ended successfully.
        /// </summary>
        FinishedNoErrors,

        /// <summary>
        ///     Run has ended with errors.
        /// </summary>
        FinishedErrors,

        /// <summary>
        ///     Current state of the run is not known (but its last state was <see cref="Running" />).
        /// </summary>
        /// <remarks>
        ///     This is not set by run, but means that the run was running at the last evaluation and can no longer be found
        ///     to evaluate its state properly.
        /// </remarks>
        NotAvailable
    }
}
