/*
 * Streams CSV rows of an extraction as a data reader. Column metadata comes from the metadata API,
 * and rows come from the query URL through the stream provider. Read advances a lazy enumerator
 * that reads 64 KB blocks, feeds them to a CSV line reader and skips the first line. When rows run
 * out, Read checks the last extraction status and throws unless it is FinishedNoErrors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.ReportingServices.DataProcessing;
using Wellano.Common.Csv;

namespace XUDataExtension
{
    public class RsDataReader : IDataReader
    {
        public int FieldCount => fields.Count;

        public RsDataReader(
            IHttpStreamReaderProvider connection,
            XuMetadataApi metadataApi,
            CommandBehavior behavior)
        {
            api = metadataApi;
            fields = api.Columns();
            currentRowValues = new string[fields.Count];
            // SingleResult opens the stream at once. SchemaOnly uses an empty enumerator, so no
            // rows are requested, but its first Read still checks the extraction status.
            enumerator = behavior switch
            {
                CommandBehavior.SingleResult => GetEnumerator(connection),
                CommandBehavior.SchemaOnly => new List<string[]>().GetEnumerator(),
                _ => throw new ArgumentOutOfRangeException($"Unknown CommandBehaviour: {behavior}")
            };
        }

        public bool Read()
        {
            if (!enumerator.MoveNext())
            {
                var status = api.LastExtractionStatus;
                if (status == "FinishedNoErrors") return false;
                throw new ExtractionDidNotFinishSuccessfully (api.StatusUrl, status);
            }

            currentRowValues = enumerator.Current;
            return true;
        }

        private IEnumerator<string[]> GetEnumerator(IHttpStreamReaderProvider streamProvider)
        {
            streamReader = streamProvider.GetStreamReader(api.QueryUrl);
            var lines = DoReadLines(streamReader.BaseStream, new CsvLineReader(ColumnSeparator, fields.Count));
            return lines.Skip(1).GetEnumerator();
        }

        private static IEnumerable<string[]> DoReadLines(Stream stream, CsvLineReader reader)
        {
            var readBuffer = new byte[65536];
            int count;

            do
            {
                count = stream.Read(buffer: readBuffer, offset: 0, count: readBuffer.Length);

                // A zero-byte read calls FinalizeReader once, yields the lines still pending and
                // then ends the loop.
                if (count > 0)
                {
                    reader.Feed(new ArraySegment<byte>(readBuffer, 0, count));
                }
                else
                {
                    reader.FinalizeReader();
                }

                foreach (var line in reader.Lines())
                {
                    yield return line.ToArray();
                }
            } while (count > 0);
        }

        /// <summary>
        /// An index at or past FieldCount gives an empty name instead of throwing.
        /// </summary>
        public string GetName(int fieldIndex) => fieldIndex < fields.Count ? fields[fieldIndex].Name : "";

        public int GetOrdinal(string fieldName)
        {
            var column = fields.FirstOrDefault(field => field.Name == fieldName);
            // Returns the index of the first column with that name, or -1 when none matches.
            return column != null ? fields.IndexOf(column) : -1;
        }

        public Type GetFieldType(int fieldIndex) => fieldIndex < fields.Count ? fields[fieldIndex].Type : typeof(string);

        /// <summary>
        /// The current row's raw string is converted through the column's AsType. Before the first
        /// successful Read, the row array holds only nulls.
        /// </summary>
        public object GetValue(int fieldIndex) => fieldIndex < fields.Count ? fields[fieldIndex].AsType(currentRowValues[fieldIndex]) : "";

        public void Dispose()
        {
            // Releases the stream that SingleResult opened. Clearing the field makes a second
            // Dispose do nothing.
            streamReader?.Dispose();
            streamReader = null;
        }

        private const char ColumnSeparator = '▼';

        private readonly IEnumerator<string[]> enumerator;
        private readonly IList<ExtractionColumn> fields;
        private string[] currentRowValues;
        private StreamReader streamReader;
        private XuMetadataApi api;
    }
}
