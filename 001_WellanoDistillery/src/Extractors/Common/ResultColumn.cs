/*
 * Describes one result column built from SAP field metadata. New maps the ABAP type to a
 * ResultType and names the column through a ColumnNameConverter. The field name, text and prefix
 * stay stored, so GetName can give the name under another style later. Copy gives an independent
 * copy that result wrappers rename or retype without touching the original. WriteJson writes the
 * name, type, sizes and flags, but not the field name, text or prefix.
 */
using ERPConnect;
using Wellano.Extractors.Conversion;
using Wellano.Json;

namespace Wellano.Extractors.Common
{
    /// <summary>
    /// .NET-side type of a result column's values.
    /// </summary>
    public enum ResultType
    {
        String,
        Date,
        Time,
        Decimal,
        Integer,
        Double,
        Bytes,
        DateTime
    }

    /// <summary>
    /// One column of an extraction result: its name under the destination's column name style, its
    /// value type and its flags.
    /// </summary>
    public sealed class ResultColumn
    {
        private readonly string fieldName;
        private readonly string fieldComment;
        private readonly string namePrefix;
        private readonly int length;
        private readonly int decimalCount;

        internal ResultColumn(string fieldName, string fieldComment, string namePrefix, ResultType resultType, int length, int decimalCount)
        {
            this.fieldName = fieldName;
            this.fieldComment = fieldComment;
            this.namePrefix = namePrefix;
            this.length = length;
            this.decimalCount = decimalCount;
            // Name starts as the plain field name; New replaces it with the converted name, and a
            // column mapping may overwrite it.
            Name = fieldName;
            ResultType = resultType;
        }

        public string Name { get; set; }

        public ResultType ResultType { get; set; }

        public bool IsPrimaryKey { get; set; }

        public bool IsEncrypted { get; set; }

        /// <summary>
        /// The name this column has under the given converter's style.
        /// </summary>
        public string GetName(ColumnNameConverter columnNameConverter) => columnNameConverter.Convert(fieldName, fieldComment, namePrefix);

        public static ResultColumn New(ColumnNameConverter columnNameConverter, string fieldName, string fieldComment, string namePrefix,
            AbapType abapTypeInfo, int length, int decimalCount, bool isPrimaryKey)
        {
            var column = new ResultColumn(fieldName, fieldComment, namePrefix, ToResultType(abapTypeInfo), length, decimalCount)
            {
                IsPrimaryKey = isPrimaryKey
            };
            // For example, with PrefixedCode, prefix "T" and field "MATNR", the converter gets
            // "T~MATNR", which NameConverter keeps as it is unless its maximum length cuts it.
            column.Name = column.GetName(columnNameConverter);
            return column;
        }

        /// <summary>
        /// The .NET type that ResultValueConverter gives for values of the ABAP type.
        /// </summary>
        private static ResultType ToResultType(AbapType abapType)
        {
            // Any ABAP type without a case here gives String.
            switch (abapType)
            {
                case AbapType.Date: return ResultType.Date;
                case AbapType.Time: return ResultType.Time;
                case AbapType.PackedNumber: return ResultType.Decimal;
                case AbapType.SignedInteger:
                case AbapType.Pinteger:
                case AbapType.Puinteger: return ResultType.Integer;
                case AbapType.FloatingPoint: return ResultType.Double;
                case AbapType.Packedbyte: return ResultType.Bytes;
                default: return ResultType.String;
            }
        }

        /// <summary>
        /// A shallow copy is enough: every field is a string, number, bool or enum, so setting Name
        /// or ResultType on the copy leaves the original unchanged.
        /// </summary>
        internal ResultColumn Copy() => (ResultColumn)MemberwiseClone();

        public void WriteJson(JsonWriter writer)
        {
            writer.WriteObjectStart();
            writer.Write("name", Name);
            writer.Write("resultType", ResultType);
            writer.Write("length", length);
            writer.Write("decimalCount", decimalCount);
            writer.Write("isPrimaryKey", IsPrimaryKey);
            writer.Write("isEncrypted", IsEncrypted);
            writer.WriteObjectEnd();
        }
    }
}
