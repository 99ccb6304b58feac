namespace Wellano.Distillery.Common.Destinations {
    using System.Collections.Generic;
    using Wellano.Distillery.Destinations;
    using Wellano.Extractors.Common;

    /// <summary>
    ///     Implemented by a destination that requires column metadata to be mapped from extraction to destination.
    /// </summary>
    public interface IDestinationColumnMappable {
        /// <summary>
        ///     Fetches the columns of a given destination that can be mapped to extraction.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>The columns of that destination</returns>
        IList<ResultColumn> GetExistingEntityColumns(DestinationSettings settings);
    }
}
