using System;
using System.Collections.Generic;

namespace Wellano.Extractors.Common
{
    /// <summary>
    /// Maps the columns of an existing destination file or entity to source columns.
    /// </summary>
    public sealed class ColumnMapping
    {
        public bool IsEnabled { get; set; }

        public IList<ColumnMap> Mappings { get; } = new List<ColumnMap>();
    }

    /// <summary>
    /// One destination column and the source column that fills it; a null source leaves it unmapped.
    /// </summary>
    public sealed class ColumnMap
    {
        public ColumnMap(string destinationColumnName, string sourceColumnName)
        {
            DestinationColumnName = destinationColumnName;
            SourceColumnName = sourceColumnName;
        }

        public string DestinationColumnName { get; }

        public string SourceColumnName { get; set; }
    }

    /// <summary>
    /// Style of column names. The values run from 0 without gaps in the order the settings show them.
    /// </summary>
    public enum ColumnNameStyle
    {
        Code,
        PrefixedCode,
        CodeAndText,
        TextAndCode,
        UserInput,
        Raw
    }

    /// <summary>
    /// The destination file or entity has no columns to map to.
    /// </summary>
    public sealed class ColumnsMappingNoHeaderException : Exception
    {
        public ColumnsMappingNoHeaderException() : base("The destination file or entity has no columns to map to.") { }
    }

    public sealed class ColumnMappingAmbiguousNameException : Exception
    {
        public ColumnMappingAmbiguousNameException(string message) : base(message) { }
    }

    public sealed class ColumnMappingNameStyleException : Exception
    {
        public ColumnMappingNameStyleException(string message) : base(message) { }
    }
}
