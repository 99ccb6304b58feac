namespace Wellano.Distillery.Common.Destinations {
    using Wellano.Distillery.Destinations;
    using Wellano.Extractors.Common;

    /// <summary>
    ///     Implemented by a destination that requires column metadata to be mapped from extraction to destination and wants to
    ///     define method of comparina the datatype
    /// </summary>
    public interface IDestinationColumnMappableTyped : IDestinationColumnMappable {
        /// <summary>
        ///     Checks if a source column type is compatible with the destination column type.
        /// </summary>
        /// <param name="sourceColumn">The source column from the extraction.</param>
        /// <param name="destinationColumn">The target column of the destination.</param>
        /// <returns>True if compatible, False otherwise.</returns>
        bool AreColumnsTypesCompatible(ResultColumn sourceColumn, ResultColumn destinationColumn);
    }
}
