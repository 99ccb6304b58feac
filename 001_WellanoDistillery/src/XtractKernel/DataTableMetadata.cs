using System.Collections.Generic;
using ERPConnect;

namespace XtractKernel.Extractors
{
    /// <summary>
    /// Column metadata of an extraction's result table.
    /// </summary>
    public sealed class DataTableMetadata
    {
        public DataTableMetadata(string tableName, int columnCount, bool isABAPStringFormat)
        {
            TableName = tableName;
            Columns = new List<ColumnMetadata>(columnCount);
            IsABAPStringFormat = isABAPStringFormat;
        }

        public string TableName { get; }

        public IList<ColumnMetadata> Columns { get; }

        /// <summary>
        /// Whether the values come as ABAP texts.
        /// </summary>
        public bool IsABAPStringFormat { get; }

        public void AddColumn(ColumnMetadata column) => Columns.Add(column);
    }

    public sealed class ColumnMetadata
    {
        public ColumnMetadata(string name, string description, AbapType abapType, int length, int decimalCount, bool isPrimaryKey)
        {
            Name = name;
            Description = description;
            ABAPType = abapType;
            Length = length;
            DecimalCount = decimalCount;
            IsPrimaryKey = isPrimaryKey;
        }

        public string Name { get; set; }

        public string Description { get; }

        public AbapType ABAPType { get; }

        public int Length { get; }

        public int DecimalCount { get; }

        public bool IsPrimaryKey { get; }
    }

    /// <summary>
    /// An extraction's definition in the kernel, handed in by the program that runs it.
    /// </summary>
    public interface IDefinition
    {
        DataTableMetadata CreateResultMetadata();
    }
}
