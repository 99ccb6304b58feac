using System;
using System.Collections.Generic;
using Wellano.Common.Csv;
using Wellano.Extractors.Common;

namespace Wellano.Distillery.Common
{
    public sealed class RunParameterStringList : RunParameterBase<string>
    {
        public override string Type => "List (string)";

        public RunParameterStringList(string name, string description, string propertyName, string defaultValue)
            : base(name, description, propertyName, defaultValue)
        {
        }

        /// <summary>
        /// Always succeeds; the raw CSV text is stored, and ParameterCsvStringToStringEnumerable
        /// splits it later.
        /// </summary>
        public override bool TryParse(string s)
        {
            Value = s ?? String.Empty;
            return true;
        }

        /// <summary>
        /// Parses a CSV formatted String retrieved from a RunParameterStringList
        /// into an enumeration of strings
        /// </summary>
        /// <param name="parameterValue">A CSV string retrieved from the value of a RunParameterStringList</param>
        /// <returns>an enumeration with the values</returns>
        public static IEnumerable<string> ParameterCsvStringToStringEnumerable(string parameterValue)
        {
            // Null, empty or whitespace input yields no values at all, not one empty value.
            if (string.IsNullOrWhiteSpace(parameterValue))
            {
                yield break;
            }
            // If newline termination is missing (because the value field originates
            // from RunParameterStringList with Type "List (string)"), the csv parsing
            // fails because everything is kept buffered in memory...
            if (!parameterValue.EndsWith("\r\n"))
            {
                parameterValue = parameterValue + "\r\n";
            }

            // Every cell of every line is yielded in order, so a value spread over several lines
            // gives one flat sequence.
            var reader = new CsvLineReader(',', 128);
            var valueCharArray = parameterValue.ToCharArray();
            reader.Feed(new ArraySegment<char>(valueCharArray, 0, valueCharArray.Length));
            foreach (var line in reader.Lines())
            {
                foreach (var cell in line)
                {
                    yield return cell;
                }
            }
            // Finalizing flushes any line still held in the buffer; its cells are yielded after
            // the rest.
            reader.FinalizeReader();
            foreach (var line in reader.Lines())
            {
                foreach (var cell in line)
                {
                    yield return cell;
                }
            }
        }
    }
}
