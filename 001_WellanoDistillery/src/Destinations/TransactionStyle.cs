namespace Wellano.Distillery.Destinations {
    /// <summary>
    ///     Transaction style that determines the number of transactions used in loading data.
    /// </summary>
    public enum TransactionStyle {
        /// <summary>
        ///     Not supported.
        /// </summary>
        None,
        /// <summary>
        ///     Only one transaction will be used for loading all rows.
        /// </summary>
        OneTransaction,
        /// <summary>
        ///     A single transaction is used to write rows, after which there is one transaction to remove obsolete data (RAW ->
        ///     delete -> finalize). One transaction is used for finalization tasks.
        /// </summary>
        ThreeTransactions,

        /// <summary>
        ///     A single transaction is used to write rows, after which there is no special cleanup or post-processing.
        /// </summary>
        RowProcessingOnly,

        /// <summary>
        ///     No transaction is used
        /// </summary>
        NoTransaction
    }
}
