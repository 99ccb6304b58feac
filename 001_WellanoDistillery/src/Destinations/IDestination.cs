namespace Wellano.Distillery.Destinations {
    using System;
    using System.Collections.Generic;
    using Wellano.Extractors.Common;

    /// <summary>
    ///     Processes output of a run process.
    /// </summary>
    /// <remarks>
    ///     Object may need some time to initialize some resources. Hence methods defined on <see cref="IDisposable" /> must be
    ///     called even when there were errors.
    /// </remarks>
    public interface IDestination : IDisposable {
        /// <summary>
        ///     Gets the number of rows processed by this destination so far (beginning with the last write of
        ///     <see cref="IResultTable" />).
        /// </summary>
        int RowsCount { get; }

        /// <summary>
        ///     Prepares this destination for results of result table with given column metadata.
        /// </summary>
        /// <param name="columnMetadata">Column metadata.</param>
        void PrepareForResults(IList<ResultColumn> columnMetadata);

        /// <summary>
        ///     Writes single result chunk.
        /// </summary>
        /// <param name="table">Result table with known structure and unknown amount of rows.</param>
        void WriteResultTable(IResultTable table);

        /// <summary>
        ///     Informs about completing the output of all results.
        /// </summary>
        /// <param name="successful">
        ///     If set to <see langword="true" />, all subsequent communication with SAP has been successful. <br />
        ///     <br />
        ///     If set to <see langword="false" />, after this call the results from this destination won't be used. For example
        ///     the query has failed.
        /// </param>
        void CompleteResults(bool successful);
    }
}
