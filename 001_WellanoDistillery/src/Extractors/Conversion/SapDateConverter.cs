using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Wellano.Extractors.Common;
using Wellano.Json;

namespace Wellano.Extractors.Conversion
{
    /// <summary>
    /// Converts SAP date texts to dates. A text that does not parse in the format, or a date outside the
    /// valid range (e.g. SAP's initial date "00000000"), gives the invalid date replacement, null if none.
    /// Only IsEnabled and the replacement are kept in JSON; the rest comes from the destination.
    /// </summary>
    public sealed class SapDateConverter : JsonSerializableObject
    {
        /// <summary>
        /// The SAP date format, used for the replacement date in settings.
        /// </summary>
        public const string DefaultFormat = "yyyyMMdd";

        private readonly DateTime minValid;
        private readonly DateTime maxValid;
        private readonly string format;

        public SapDateConverter(DateTime minValid, DateTime maxValid, string format)
        {
            this.minValid = minValid;
            this.maxValid = maxValid;
            this.format = format;
        }

        public bool IsEnabled { get; set; }

        public DateTime? InvalidDateReplacement { get; set; }

        public DateTime? Convert(string sapDate) =>
            DateTime.TryParseExact(sapDate, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date) && minValid <= date && date <= maxValid
                ? date
                : InvalidDateReplacement;

        /// <summary>
        /// Null gives an empty text.
        /// </summary>
        public static string ConvertToStringDefault(DateTime? date) => date?.ToString(DefaultFormat, CultureInfo.InvariantCulture) ?? string.Empty;

        /// <summary>
        /// An empty or blank text is valid and gives null (no date).
        /// </summary>
        public static bool TryParseDefault(in string text, out DateTime? date)
        {
            date = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }

            if (!DateTime.TryParseExact(text.Trim(), DefaultFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsed))
            {
                return false;
            }

            date = parsed;
            return true;
        }

        public override void ReadJsonProperty(JsonReader reader, string member)
        {
            switch (member)
            {
                case "isEnabled":
                    IsEnabled = reader.ReadBoolean();
                    break;
                case "invalidDateReplacement":
                    if (!TryParseDefault(reader.ReadString(), out DateTime? replacement))
                    {
                        throw new JsonException("invalid date replacement");
                    }
                    InvalidDateReplacement = replacement;
                    break;
                default:
                    base.ReadJsonProperty(reader, member);
                    break;
            }
        }

        public override void WriteJsonFields(JsonWriter writer)
        {
            base.WriteJsonFields(writer);
            writer.Write("isEnabled", IsEnabled);
            writer.Write("invalidDateReplacement", InvalidDateReplacement.HasValue ? ConvertToStringDefault(InvalidDateReplacement) : null);
        }
    }

    /// <summary>
    /// Gives the values of SAP date columns as dates (see <see cref="SapDateConverter"/>); those columns
    /// become DateTime columns, the others pass unchanged.
    /// </summary>
    public sealed class SapDateToDotNet : IResultTable
    {
        private readonly IList<ResultColumn> columns;
        private readonly SapDateConverter sapDateConverter;

        public SapDateToDotNet(ref IResultTable table, ref IList<ResultColumn> columns, ref SapDateConverter sapDateConverter)
        {
            InnerTable = table;
            this.columns = columns;
            this.sapDateConverter = sapDateConverter;
        }

        public IResultTable InnerTable { get; set; }

        /// <summary>
        /// New copies of the columns, date columns turned to DateTime.
        /// </summary>
        public IEnumerable<ResultColumn> ConvertColumns() => columns.Select(column =>
        {
            ResultColumn copy = column.Copy();
            if (ResultType.Date == column.ResultType)
            {
                copy.ResultType = ResultType.DateTime;
            }
            return copy;
        });

        public bool Read() => InnerTable.Read();

        public object GetValue(int columnIndex)
        {
            object value = InnerTable.GetValue(columnIndex);
            return ResultType.Date == columns[columnIndex].ResultType && value is string sapDate ? sapDateConverter.Convert(sapDate) : value;
        }
    }
}
