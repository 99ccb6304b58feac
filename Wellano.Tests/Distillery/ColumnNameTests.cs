/*
 * Checks two paths for column names. ColumnNameConverterLegacy rebuilds a column's name in a
 * chosen style from the matching original column. ColumnMappingUtils.GetColumnNameParts splits a
 * destination header back into code, text and prefix according to the settings' ColumnNameKind.
 */
using System;
using ERPConnect;
using Wellano.Distillery.Destinations;
using Wellano.Extractors.Common;
using Wellano.Extractors.Conversion;
using XtractKernel.Extractors;
using Xunit;

namespace Wellano.Tests.Distillery
{
    public class ColumnNameTests
    {
        [Theory]
        [InlineData(ColumnNameStyle.Code, "MATNR")]
        [InlineData(ColumnNameStyle.PrefixedCode, "MATNR")]
        [InlineData(ColumnNameStyle.CodeAndText, "MATNR_Material_no.")]
        [InlineData(ColumnNameStyle.TextAndCode, "Material_no._MATNR")]
        public void LegacyNamesAreRebuiltFromTheOriginalNames(ColumnNameStyle style, string expected)
        {
            // The column is currently named MATNR_Material, but the code is taken from the
            // original MATNR. The space in the text Material no. becomes '_' while the dot stays.
            var converter = new ColumnNameConverterLegacy(new NameConverter(), '_');
            var column = new ColumnMetadata("MATNR_Material", "Material no.", AbapType.Character, 18, 0, false);

            // The original list is matched to the columns, and its names, not the current ones,
            // supply the code.
            converter.ConvertColumnNames(new[] { column }, style, new[] { new ColumnMetadata("MATNR", "", AbapType.Character, 18, 0, false) });

            Assert.Equal(expected, column.Name);
        }

        [Fact]
        public void LegacyConversionChecksItsLists()
        {
            var converter = new ColumnNameConverterLegacy(new NameConverter(), '_');
            var column = new ColumnMetadata("A", "", AbapType.Character, 1, 0, false);

            // An original list with no entry for the column fails, a single conversion refuses a
            // null original, and a null name converter is refused at construction.
            Assert.Throws<ArgumentException>(() => converter.ConvertColumnNames(new[] { column }, ColumnNameStyle.Code, new ColumnMetadata[0]));
            Assert.Throws<ArgumentNullException>(() => converter.ConvertColumnName(column, ColumnNameStyle.Code, null));
            Assert.Throws<ArgumentNullException>(() => new ColumnNameConverterLegacy(null, '_'));
        }

        [Theory]
        [InlineData(ColumnNameStyle.Code, "MARA~MATNR", "MARA~MATNR", "", "")]
        [InlineData(ColumnNameStyle.UserInput, "My Name", "My Name", "", "")]
        [InlineData(ColumnNameStyle.PrefixedCode, "MARA~MATNR~X", "MATNR", "", "MARA")]
        [InlineData(ColumnNameStyle.CodeAndText, "MATNR_Material_Nr", "MATNR", "Material_Nr", "")]
        [InlineData(ColumnNameStyle.TextAndCode, "Material_MATNR", "MATNR", "Material", "")]
        public void HeadersSplitIntoTheirParts(ColumnNameStyle style, string header, string code, string text, string prefix)
        {
            // Code and UserInput keep the whole header as the code. PrefixedCode takes the prefix
            // before the first '~' and the code after it, dropping anything after a second '~'.
            // CodeAndText splits at the first '_', so the text keeps its own underscores.
            var parts = ColumnMappingUtils.GetColumnNameParts(new TestSettings { ColumnNameKind = style }, header);

            Assert.Equal((code, text, prefix), (parts.Code, parts.Text, parts.Prefix));
        }

        [Fact]
        public void HeadersOfAnotherStyleAreRejected()
        {
            // A header without the separator its style needs is rejected, and the Raw style isn't
            // supported at all.
            Assert.Throws<ColumnMappingNameStyleException>(() => ColumnMappingUtils.GetColumnNameParts(new TestSettings { ColumnNameKind = ColumnNameStyle.PrefixedCode }, "MATNR"));
            Assert.Throws<ColumnMappingNameStyleException>(() => ColumnMappingUtils.GetColumnNameParts(new TestSettings { ColumnNameKind = ColumnNameStyle.CodeAndText }, "MATNR"));
            Assert.Throws<NotSupportedException>(() => ColumnMappingUtils.GetColumnNameParts(new TestSettings { ColumnNameKind = ColumnNameStyle.Raw }, "MATNR"));
        }
    }
}
