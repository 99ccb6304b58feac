using System.Collections.Generic;
using Wellano.Extractors.Conversion;

namespace Wellano.Extractors.Common
{
    /// <summary>
    /// A result of known columns and an unknown number of rows, read one row at a time.
    /// </summary>
    public interface IResultTable
    {
        /// <summary>
        /// Moves to the next row; false when there is none.
        /// </summary>
        bool Read();

        /// <summary>
        /// The value of the given column in the current row.
        /// </summary>
        object GetValue(int columnIndex);
    }

    /// <summary>
    /// Definition of an extraction, handed in by the program that runs it.
    /// </summary>
    public interface IExtractionDefinition
    {
        IEnumerable<ResultColumn> NewResultColumns(ColumnNameConverter columnNameConverter);
    }

    /// <summary>
    /// One selection value of an extraction field.
    /// </summary>
    public sealed class Selection
    {
        public Selection(string value) => Value = value;

        public string Value { get; }
    }
}
