/*
 * Base for transformers that act on result columns according to a set of selected column names.
 * Transform converts each column's name with one shared converter, looks it up in SelectedColumns
 * and passes the column and the answer to the subclass's TransformColumn. The selection and the
 * surrogate key flag are read from and written to JSON as "columns" and "isSurrogateKeyEnabled".
 */
using System.Collections.Generic;
using Wellano.Extractors.Common;
using Wellano.Extractors.Conversion;
using Wellano.Json;

namespace Wellano.Distillery.Common
{
    /// <summary>
    /// To be derived by other separate transformers bringing new information by
    /// including columns in the transfer, etc.
    /// </summary>
    public abstract class ColumnTransformer : JsonSerializableObject
    {
        public bool IsSurrogateKeyEnabled { get; set; } = false;

        /// <summary>
        /// Static, so all transformers share it; names in "columns" must match its raw,
        /// underscore-separated output to count as selected.
        /// </summary>
        public static ColumnNameConverter ColumnNameConverter { get; } = new ColumnNameConverter(new NameConverter(), '_', ColumnNameStyle.Raw);

        public HashSet<string> SelectedColumns { get; set; }

        public void Transform(IList<ResultColumn> resultColumns)
        {
            HashSet<string> columns = SelectedColumns;
            // A null selection skips every column, while an empty set still calls TransformColumn
            // with isSelected false for each.
            if (columns == null) return;
            foreach (ResultColumn column in resultColumns)
            {
                string columnName = column.GetName(ColumnNameConverter);
                bool isSelected = columns.Contains(columnName);
                TransformColumn(in column, in isSelected);
            }
        }

        protected abstract void TransformColumn(in ResultColumn column, in bool isSelected);

        #region Serialization, Deserialization

        public override void ReadJsonProperty(JsonReader reader, string member)
        {
            switch (member)
            {
                case "isSurrogateKeyEnabled":
                    IsSurrogateKeyEnabled = reader.ReadBoolean();
                    break;
                case "columns":
                    // Duplicate names in the JSON array collapse into one entry.
                    SelectedColumns = new HashSet<string>(reader.ReadStrings());
                    break;
                default:
                    base.ReadJsonProperty(reader, member);
                    break;
            }
        }

        public override void WriteJsonFields(JsonWriter writer)
        {
            base.WriteJsonFields(writer);
            writer.Write("isSurrogateKeyEnabled", IsSurrogateKeyEnabled);
            // A null selection gives a null Count, which is not 0, so it goes to the else branch;
            // only an empty set uses WriteEmptyArray.
            if (SelectedColumns?.Count == 0) { writer.WriteEmptyArray("columns"); }
            else { writer.Write("columns", SelectedColumns); }
        }

        #endregion
    }
}
