using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Wellano.Extractors.Common
{
    /// <summary>
    /// Puts a surrogate key column in front of the result columns. Its value is the SHA-256 hash (64 hex
    /// digits) of the source name and the row's primary key values, or of all values when no column is a
    /// primary key; so the same row of the same source always gets the same key.
    /// </summary>
    public sealed class SurrogateKeyResult : IResultTable
    {
        public const string ColumnName = "SurrogateKey";

        private readonly IList<ResultColumn> resultColumns;
        private readonly int[] keyIndexes;
        private readonly string sourceName;
        private string currentKey;

        public SurrogateKeyResult(ref IList<ResultColumn> columns, ref string sourceName)
        {
            this.sourceName = sourceName;
            IList<ResultColumn> sourceColumns = columns;
            keyIndexes = Enumerable.Range(0, columns.Count).Where(i => sourceColumns[i].IsPrimaryKey).ToArray();
            if (keyIndexes.Length == 0)
            {
                keyIndexes = Enumerable.Range(0, columns.Count).ToArray();
            }

            var keyColumn = new ResultColumn(ColumnName, "Surrogate key", string.Empty, ResultType.String, 64, 0) { IsPrimaryKey = true };
            resultColumns = new[] { keyColumn }.Concat(columns).ToArray();
        }

        public IResultTable InnerTable { get; set; }

        public IList<ResultColumn> GetResultColumns() => resultColumns;

        public bool Read()
        {
            currentKey = null;
            return InnerTable.Read();
        }

        public object GetValue(int columnIndex) => columnIndex == 0 ? currentKey ?? (currentKey = NewKey()) : InnerTable.GetValue(columnIndex - 1);

        private string NewKey()
        {
            var text = new StringBuilder(sourceName);
            foreach (int index in keyIndexes)
            {
                // the unit separator keeps ("ab", "c") apart from ("a", "bc")
                text.Append('\u001f').Append(Convert.ToString(InnerTable.GetValue(index), CultureInfo.InvariantCulture));
            }

            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text.ToString()));
                return string.Concat(hash.Select(b => b.ToString("x2", CultureInfo.InvariantCulture)));
            }
        }
    }
}
