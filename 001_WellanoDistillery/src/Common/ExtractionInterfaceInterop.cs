/*
 * Converts kernel table metadata into result columns, one per kernel column and in the same order.
 * The name, description, ABAP type, length, decimal count and primary key flag are carried over,
 * and the column name converter plus a name prefix are applied.
 */
using System.Collections.Generic;
using ERPConnect;
using Wellano.Extractors.Common;
using Wellano.Extractors.Conversion;
using Kernel = XtractKernel.Extractors;

namespace Wellano.Distillery.Common
{
    public static class ExtractionInterfaceInterop
    {
        /// <returns> the result column
        ///  </returns>
        public static IList<ResultColumn> KernelMetadataToResultColumns(Kernel.DataTableMetadata metadata, ColumnNameConverter columnNameConverter)
        {
            // Uses the metadata's table name as the prefix.
            return KernelMetadataToResultColumns(metadata, metadata.TableName, columnNameConverter);
        }

        /// <summary>
        /// Creates Result Columns from a Kernel Datatable Metadata
        /// </summary>
        /// <returns> the result column
        ///  </returns>
        public static IList<ResultColumn> KernelMetadataToResultColumns(Kernel.DataTableMetadata metadata, string namePrefix, ColumnNameConverter columnNameConverter)
        {
            // Preallocated to the column count. Empty metadata yields an empty list, not null.
            var result = new List<ResultColumn>(metadata.Columns.Count);

            foreach (var kernelColumn in metadata.Columns)
            {
                // Each column gets the same prefix and converter, so the converter decides how the
                // prefix and field name combine.
                var column = ResultColumn.New(
                    columnNameConverter: columnNameConverter,
                    fieldName: kernelColumn.Name,
                    fieldComment: kernelColumn.Description,
                    namePrefix: namePrefix,
                    abapTypeInfo: kernelColumn.ABAPType,
                    length: kernelColumn.Length,
                    decimalCount: kernelColumn.DecimalCount,
                    isPrimaryKey: kernelColumn.IsPrimaryKey);

                result.Add(column);
            }
            return result;
        }
    }
}
