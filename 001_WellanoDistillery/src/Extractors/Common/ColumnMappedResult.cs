using System.Collections.Generic;
using System.Linq;

namespace Wellano.Extractors.Common
{
    /// <summary>
    /// Renames and reorders the columns of a result to the mapped columns of an existing destination
    /// file or entity: one column for each pre-existing name that the mapping fills, in that order.
    /// Source columns that no mapping names are left out.
    /// </summary>
    public sealed class ColumnMappedResult : IResultTable
    {
        private readonly IList<ResultColumn> resultColumns = new List<ResultColumn>();
        private readonly IList<int> sourceIndexes = new List<int>();

        public ColumnMappedResult(IList<ResultColumn> columns, ColumnMapping columnMapping, IList<string> preExistingNames)
        {
            foreach (string destinationName in preExistingNames)
            {
                string sourceName = columnMapping.Mappings.FirstOrDefault(map => map.DestinationColumnName == destinationName)?.SourceColumnName;
                int sourceIndex = sourceName == null ? -1 : columns.IndexOf(columns.FirstOrDefault(column => column.Name == sourceName));
                if (sourceIndex < 0)
                {
                    continue;
                }

                ResultColumn column = columns[sourceIndex].Copy();
                column.Name = destinationName;
                resultColumns.Add(column);
                sourceIndexes.Add(sourceIndex);
            }
        }

        public IResultTable InnerTable { get; set; }

        public IList<ResultColumn> GetResultColumns() => resultColumns.ToArray();

        public bool Read() => InnerTable.Read();

        public object GetValue(int columnIndex) => InnerTable.GetValue(sourceIndexes[columnIndex]);
    }
}
