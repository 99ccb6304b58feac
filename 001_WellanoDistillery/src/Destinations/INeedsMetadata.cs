namespace Wellano.Distillery.Destinations {
    using System.Collections.Generic;
    using Wellano.Extractors.Common;

    /// <summary>
    ///     Needed for destination which need call <see cref="InitializeMetadata" /> at the run
    /// </summary>
    public interface INeedsMetadata {
        /// <summary>
        ///     Initializes the metadata of the column
        /// </summary>
        /// <param name="columnMetadata">The column metadata.</param>
        void InitializeMetadata(IList<ResultColumn> columnMetadata);
    }
}
