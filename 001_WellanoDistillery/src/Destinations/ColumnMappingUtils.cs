/*
 * Splits a column header read from an existing file or entity back into code, text and prefix,
 * following the column name style set in the destination settings. Each style has its own split
 * rule, and a header that does not fit the configured style raises
 * ColumnMappingNameStyleException, so the extraction and the existing file must use the same
 * style.
 */
using Wellano.Extractors.Common;
using System;
using System.Linq;
using static System.StringSplitOptions;

namespace Wellano.Distillery.Destinations
{
    /// <summary>
    /// Holds the pieces of one parsed column header; parts that the style does not use are empty
    /// strings.
    /// </summary>
    public readonly struct ColumnNameParts
    {
        public string Code { get; }
        public string Text { get; }
        public string Prefix { get; }

        public ColumnNameParts(string code, string text, string prefix)
        {
            this.Code = code;
            this.Text = text;
            this.Prefix = prefix;
        }
    }

    /// <summary>
    /// Mapping utilities
    /// </summary>
    public static class ColumnMappingUtils
    {
        /// <summary>
        /// For example, CodeAndText with the header "MATNR&lt;separator&gt;Material" gives code
        /// "MATNR" and text "Material", while TextAndCode swaps the two. Code and UserInput keep
        /// the whole header as the code.
        /// </summary>
        public static ColumnNameParts GetColumnNameParts(DestinationSettings settings, string columnHeader)
        {
            switch (settings.ColumnNameConverter.ColumnNameStyle)
            {
                case ColumnNameStyle.Code:
                case ColumnNameStyle.UserInput:
                    return new ColumnNameParts(columnHeader, string.Empty, string.Empty);
                case ColumnNameStyle.PrefixedCode:
                    string prefix = string.Empty;
                    const char prefixDelimiter = '~';
                    // A header without '~' cannot carry a prefix, so it is rejected before any
                    // split is made.
                    if (!columnHeader.Any(chr => chr == prefixDelimiter))
                        throw new ColumnMappingNameStyleException(
                            "The column name style is set to PrefixedCode, but no prefix was found in the columns from the existing file. The ColumnNameStyle of this extraction and the append file need to match");

                    prefix = columnHeader.Split(new[] { prefixDelimiter }, 2)[0];
                    // For "P~MATNR" this gives prefix "P" and code "MATNR".
                    return new ColumnNameParts(columnHeader.Split(new char[] { prefixDelimiter })[1], string.Empty, prefix);
                case ColumnNameStyle.CodeAndText:
                case ColumnNameStyle.TextAndCode:
                    var columnSeparator = DestinationSettings.ColumnNameConverterSeparator;
                    // The limit of two keeps any further separators inside the second part.
                    var split = columnHeader.Split(new[] { columnSeparator }, 2);
                    if (split.Length < 2)
                        throw new ColumnMappingNameStyleException("The columns from the existing file or entity do not seem to be composed of code and text. Please check the Column Name Style setting. The Column Name Style of this extraction and the file or entity need to match.");

                    var (code, text) = settings.ColumnNameConverter.ColumnNameStyle switch
                    {
                        ColumnNameStyle.CodeAndText => (split[0], split[1]),
                        ColumnNameStyle.TextAndCode => (split[1], split[0]),
                        _ => throw new NotSupportedException("Not supported column name style")
                    };

                    return new ColumnNameParts(code, text, string.Empty);
                default: throw new NotSupportedException("Not supported column name style");
            }
        }
    }
}
