/*
 * Supplies the doubles the Distillery tests build on. TestSettings fixes the date range, format,
 * replacement date and suffix. TestDefinition returns whatever existing columns and public key a
 * test sets. TestExtraction turns fixed fields into result columns, Json writes compact text, and
 * ListTable serves rows from arrays through IResultTable. The conversion and settings tests assert
 * values fixed here, so changing one changes their expected results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wellano.Distillery.Common;
using Wellano.Distillery.Common.Destinations;
using Wellano.Distillery.Destinations;
using Wellano.Extractors.Common;
using Wellano.Extractors.Conversion;
using Wellano.Json;
using Wellano.Licensing;

namespace Wellano.Tests.Distillery
{
    /// <summary>Settings of a destination as the program's destinations derive them.</summary>
    internal sealed class TestSettings : SplittableDestinationSettings
    {
        /// <summary>
        /// Settable, so a test can swap the converter that NameConverter returns.
        /// </summary>
        public NameConverter TestNameConverter { get; set; } = new NameConverter(20);
        /// <summary>
        /// Write-only: it sets the base SizeUnit, which CalculateSizeLimit reads.
        /// </summary>
        public FileSizeUnit Unit { set => SizeUnit = value; }
        public override IDestinationSettingsUserControl NewUserControl() => null;
        protected override NameConverter NameConverter => TestNameConverter;
        /// <summary>
        /// The suffix that GenerateName appends, as in Materials_v1.
        /// </summary>
        protected override string NameSuffix => "_v1";
        protected override DateTime DateMinValid => new DateTime(1900, 1, 1);
        protected override DateTime DateMaxValid => new DateTime(9999, 12, 31);
        protected override string DateFormat => "yyyyMMdd";
        /// <summary>
        /// Invalid dates such as 00000000 and 99991232 become 1900-01-01 in the conversion and
        /// settings tests.
        /// </summary>
        protected override DateTime? InvalidDateReplacement => new DateTime(1900, 1, 1);
    }

    /// <summary>A destination definition whose existing entity has the given columns.</summary>
    internal sealed class TestDefinition : IDestinationDefinition, IDestinationTypeInfo, IDestinationColumnMappable
    {
        /// <summary>
        /// GetExistingEntityColumns returns this list for any settings, so column mapping follows
        /// its order.
        /// </summary>
        public IList<ResultColumn> ExistingColumns { get; set; } = new ResultColumn[0];
        public string Name => "test";
        /// <summary>
        /// One object serves as both the definition and its type info.
        /// </summary>
        public IDestinationTypeInfo Info => this;
        public string PubKey { get; set; }
        public IList<ResultColumn> GetExistingEntityColumns(DestinationSettings settings) => ExistingColumns;
        public bool ReadJson(JsonReader reader) => false;
        /// <summary>
        /// Writes a fixed object, which appears nested in the encryption metadata JSON.
        /// </summary>
        public void WriteJson(JsonWriter writer) { writer.WriteObjectStart(); writer.Write("host", "localhost"); writer.WriteObjectEnd(); }
        public IDestinationUserControl NewUserControl() => null;
        public IDestination NewDestination(DestinationSettings settings, JobInfo jobInfo) => null;
        public DestinationSettings NewSettings() => new TestSettings();
        public RunParameterCollection NewRunParameters() => new RunParameterCollection();
        public LicenseDestination LicenseName => default;
        public string GuiName => "Test";
        /// <summary>
        /// Written as destinationType in encryption metadata.
        /// </summary>
        public string DefinitionName => "TestDestination";
        public bool IsPullDestination => false;
        public bool ColumnEncryptionSupported => true;
        public IDestinationDefinition CreateDefinition() => new TestDefinition();
    }

    /// <summary>An extraction definition with fixed fields.</summary>
    internal sealed class TestExtraction : IExtractionDefinition
    {
        private readonly (string name, string text, ERPConnect.AbapType type)[] fields;
        /// <summary>
        /// Each field is a (name, text, ABAP type) tuple.
        /// </summary>
        public TestExtraction(params (string, string, ERPConnect.AbapType)[] fields) => this.fields = fields;
        public IEnumerable<ResultColumn> NewResultColumns(ColumnNameConverter converter) =>
            fields.Select(f => ResultColumn.New(converter, f.name, f.text, "MARA", f.type, 10, 2, false));
    }

    internal static class Json
    {
        /// <summary>The value's JSON without blanks between the tokens.</summary>
        public static string Compact(IJsonSerializable value)
        {
            var text = new System.IO.StringWriter();
            value.WriteJson(new JsonWriter(text, false));
            return text.ToString();
        }
    }

    /// <summary>A result table over rows held in memory.</summary>
    internal sealed class ListTable : IResultTable
    {
        private readonly object[][] rows;
        /// <summary>
        /// Starts before the first row, so the first Read moves to row 0.
        /// </summary>
        private int row = -1;
        public ListTable(params object[][] rows) => this.rows = rows;
        /// <summary>
        /// With no rows, the first Read returns false at once.
        /// </summary>
        public bool Read() => ++row < rows.Length;
        public object GetValue(int columnIndex) => rows[row][columnIndex];
        /// <summary>
        /// Reads until Read returns false, taking columnCount cells per row by index.
        /// </summary>
        public static List<object[]> ReadAll(IResultTable table, int columnCount)
        {
            var all = new List<object[]>();
            while (table.Read()) all.Add(Enumerable.Range(0, columnCount).Select(table.GetValue).ToArray());
            return all;
        }
    }
}
