using System;
using System.Collections.Generic;
using Wellano.Extractors.Common;
using Wellano.Extractors.Conversion;
using XtractKernel.Extractors;

namespace Wellano.Distillery.Destinations
{
    /// <summary>
    /// Rebuilds column names from the original source names, so converting the same metadata twice
    /// does not stack prefixes or descriptions onto names that were already converted.
    /// </summary>
    public class ColumnNameConverterLegacy
    {
        private readonly char nameElementConcatenator;
        private readonly NameConverter nameConverter;

        /// <summary>
        /// The concatenator sits between code and description for the CodeAndText and TextAndCode
        /// styles. A null converter is rejected here, so later calls never need to check it.
        /// </summary>
        public ColumnNameConverterLegacy(NameConverter nameConverter, char nameElementConcatenator)
        {
            this.nameConverter = nameConverter ?? throw new ArgumentNullException(nameof(nameConverter));
            this.nameElementConcatenator = nameElementConcatenator;
        }

        /// <summary>
        /// Converts the column name by using the NameConverter class.
        /// This is a legacy implementation that provides runtime behaviour equal to version 5.x.
        /// </summary>
        /// <param name="columnMetadata">The column metadata from the actual extraction.</param>
        /// <param name="columnNameKind">The column name kind like <seealso cref="ColumnNameStyle.PrefixedCode"/>.</param>
        /// <param name="originalColumnMetadata">The column metadata that holds the original names.<para>
        /// This list needs to be of equal length as the <paramref name="columnMetadata"/> and the column at a position has to match the column in the other <paramref name="columnMetadata"/>.</para></param>
        public void ConvertColumnNames(IList<ColumnMetadata> columnMetadata, ColumnNameStyle columnNameKind, IList<ColumnMetadata> originalColumnMetadata)
        {
            if (columnMetadata == null)
                throw new ArgumentNullException(nameof(columnMetadata));
            if (originalColumnMetadata == null)
                throw new ArgumentNullException(nameof(originalColumnMetadata));
            // The lists are paired by position, so differing lengths would either leave columns
            // unconverted or index past the end of the original list.
            if (columnMetadata.Count != originalColumnMetadata.Count)
                throw new ArgumentException("Column kind of columnMetadata and originalColumnMetadata does not match.");

            for (var i = 0; i < columnMetadata.Count; i++)
            {
                // The name is taken from the original list, but the description comes from the
                // current metadata at the same position.
                ConvertColumnName(columnMetadata[i], columnNameKind, originalColumnMetadata[i].Name);
            }
        }

        /// <summary>
        /// Converts the column name by using the NameConverter class.
        /// This is a legacy implementation that provides runtime behaviour equal to version 5.x.
        /// </summary>
        /// <param name="columnMetadata">The column metadata from the actual extraction</param>
        /// <param name="columnNameKind">The column name kind like <seealso cref="ColumnNameStyle.PrefixedCode"/>.</param>
        /// <param name="originalColumnName">The name of the source column.
        /// That is the name, before the column name was modified anywhere in the destination flow.</param>
        public void ConvertColumnName(ColumnMetadata columnMetadata, ColumnNameStyle columnNameKind, string originalColumnName)
        {
            if (columnMetadata == null)
                throw new ArgumentNullException(nameof(columnMetadata));
            if (originalColumnName == null)
                throw new ArgumentNullException(nameof(originalColumnName));

            // The name is overwritten in place. The description is read before the write, so it is
            // not affected.
            columnMetadata.Name = ConvertName(originalColumnName, columnMetadata.Description, columnNameKind);
        }

        private string ConvertName(string name, string description, ColumnNameStyle columnNameKind)
        {
            // PrefixedCode, UserInput and any other style fall through to the default branch and
            // convert only the code. Example with '_': code "MATNR" and description "Material"
            // give "MATNR_Material" for CodeAndText before conversion.
            switch (columnNameKind)
            {
                case ColumnNameStyle.Code: return nameConverter.Convert(name);
                case ColumnNameStyle.CodeAndText: return nameConverter.Convert(name + nameElementConcatenator + description);
                case ColumnNameStyle.TextAndCode: return nameConverter.Convert(description + nameElementConcatenator + name);
                default: return nameConverter.Convert(name);
            }
        }
    }
}
