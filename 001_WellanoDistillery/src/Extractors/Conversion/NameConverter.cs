using System.Linq;
using Wellano.Extractors.Common;

namespace Wellano.Extractors.Conversion
{
    /// <summary>
    /// Makes a name usable as a destination object or column name: letters, digits and the characters
    /// "_-.~" stay, every other character (blanks, the slashes of SAP namespaces ...) becomes '_', and the
    /// result is cut to the maximum length.
    /// </summary>
    public class NameConverter
    {
        private readonly int maxLength;

        public NameConverter(int maxLength = int.MaxValue)
        {
            this.maxLength = maxLength;
        }

        public virtual string Convert(string name)
        {
            string converted = new string(name.Select(c => char.IsLetterOrDigit(c) || "_-.~".IndexOf(c) >= 0 ? c : '_').ToArray());
            return converted.Length > maxLength ? converted.Substring(0, maxLength) : converted;
        }
    }

    /// <summary>
    /// Builds a column's name from its SAP field name, field text and prefix in the chosen style.
    /// </summary>
    public sealed class ColumnNameConverter
    {
        private readonly NameConverter nameConverter;
        private readonly char separator;

        public ColumnNameConverter(NameConverter nameConverter, char separator, ColumnNameStyle columnNameStyle = ColumnNameStyle.Code)
        {
            this.nameConverter = nameConverter;
            this.separator = separator;
            ColumnNameStyle = columnNameStyle;
        }

        public ColumnNameStyle ColumnNameStyle { get; set; }

        /// <summary>
        /// Raw gives the field name unconverted; PrefixedCode joins prefix and code with '~'; Code and
        /// UserInput give the converted code.
        /// </summary>
        public string Convert(string fieldName, string fieldComment, string namePrefix)
        {
            switch (ColumnNameStyle)
            {
                case ColumnNameStyle.Raw: return fieldName;
                case ColumnNameStyle.PrefixedCode: return nameConverter.Convert(namePrefix + "~" + fieldName);
                case ColumnNameStyle.CodeAndText: return nameConverter.Convert(fieldName + separator + fieldComment);
                case ColumnNameStyle.TextAndCode: return nameConverter.Convert(fieldComment + separator + fieldName);
                default: return nameConverter.Convert(fieldName);
            }
        }
    }
}
