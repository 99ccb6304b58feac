/*
 * Tests NameGenerator, which builds an object name from the extraction name, the SAP object name
 * or a custom template, optionally adds a timestamp, and ends the name with a fixed suffix,
 * turning characters such as spaces, slashes, # and braces into underscores. A
 * GeneralScriptEvaluator over a fixed extraction resolves the #{...}# placeholders of custom
 * templates. JSON round trips check which settings are written and that they still work once read
 * back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Wellano.Common;
using Wellano.Distillery.Common;
using Wellano.Distillery.Destinations;
using Wellano.Extractors.Common;
using Wellano.Extractors.Conversion;
using Wellano.Extractors.Odp;
using Wellano.Extractors.Table;
using Wellano.Json;
using Wellano.Persistence;
using XtractKernel.Scripting;
using Xunit;

namespace Wellano.Tests.Distillery
{
    public class NameGeneratorTests
    {
        /// <summary>
        /// Minimal table definition with no result columns; only its where-clause members matter to
        /// these tests.
        /// </summary>
        private sealed class TestTable : TableExtractionDefinition
        {
            public override IEnumerable<ResultColumn> NewResultColumns(ColumnNameConverter columnNameConverter) => new ResultColumn[0];
        }

        /// <summary>
        /// Fixed moment so timestamped names are exact: it renders as 2024_01_31_08_05_09_123, from
        /// year to milliseconds joined by underscores.
        /// </summary>
        private static readonly DateTime Time = new DateTime(2024, 1, 31, 8, 5, 9, 123);

        /// <summary>
        /// Generator for SAP object /BIC/AZSALES and extraction "Sales Extraction", with "_v1"
        /// appended to every name, even an empty custom one.
        /// </summary>
        private static NameGenerator NewGenerator() => new NameGenerator(new NameConverter(40), "/BIC/AZSALES", "Sales Extraction", "_v1");

        /// <summary>
        /// Gives scripts Source.Name as SAP1 and an extraction Sales on MARA whose only field MATNR
        /// has one selection M1, so Extraction.Fields[0].Selections[0].Value yields M1.
        /// </summary>
        private static GeneralScriptEvaluator NewEvaluator(TableExtractionDefinition table)
        {
            var odp = new OdpDefinition { Fields = { new OdpField("MATNR") { Selections = { new Selection("M1") } } } };
            var extraction = new ExtractionInfo("Sales", "20240131", ExtractionType.Table, "ctx", odp.GetFieldInfos(), "MARA", table);
            return new GeneralScriptEvaluator(new SourceInfo("SAP1"), extraction);
        }

        [Fact]
        public void NamesFollowTheModeTimestampSuffixAndScripts()
        {
            var generator = NewGenerator();
            // The default mode uses the extraction name, with its space turned into an underscore,
            // followed by the suffix.
            Assert.Equal("Sales_Extraction_v1", generator.GenerateName(Time));

            generator.ObjectNamingMode = ObjectNamingMode.SAPObject;
            generator.AppendsTimestamp = true;
            // Slashes become underscores, and the timestamp goes between the name and the suffix.
            Assert.Equal("_BIC_AZSALES_2024_01_31_08_05_09_123_v1", generator.GenerateName(Time));

            generator.ObjectNamingMode = ObjectNamingMode.Custom;
            generator.AppendsTimestamp = false;
            generator.CustomName = "T #{Source.Name}#-#{Extraction.Fields[0].Selections[0].Value}#";
            // Without an evaluator the placeholders stay unresolved: "T #{" becomes "T___" and
            // "}#" becomes "__", so only the start is checked.
            Assert.StartsWith("T___Source.Name__-", generator.GenerateName(Time));
            generator.UseScriptEvaluator(NewEvaluator(new TestTable()));
            // With the evaluator the placeholders resolve to SAP1 and M1 before the characters are
            // replaced, and only the space becomes an underscore.
            Assert.Equal("T_SAP1-M1_v1", generator.GenerateName(Time));

            // The copy is independent. Clearing its custom name leaves only the suffix and does
            // not change the original's name.
            var copy = (NameGenerator)generator.CopyForGUI;
            copy.CustomName = "";
            Assert.Equal("_v1", copy.GenerateName(Time));
            Assert.Equal("T_SAP1-M1_v1", generator.GenerateName(Time));
            // An empty SAP object name is rejected when the generator is constructed.
            Assert.Throws<ArgumentNullOrEmptyException>(() => new NameGenerator(new NameConverter(), "", "x", ""));
        }

        [Fact]
        public void SettingsAreWrittenAndReadAsJsonWithDefaultsLeftOut()
        {
            var generator = NewGenerator();
            // Settings left at their defaults are not written, so a new generator gives an empty
            // object.
            Assert.Equal("{}", Json.Compact(generator));

            generator.ObjectNamingMode = ObjectNamingMode.Custom;
            generator.CustomName = "Orders";
            generator.AppendsTimestamp = true;
            var read = NewGenerator();
            // The JSON is read into a new generator, which must end up with exactly the three
            // changed settings.
            read.ReadJson(new JsonReader(new StringReader(JsonWriter.ToJson(generator))));

            Assert.Equal("{\"customName\":\"Orders\",\"objectNamingMode\":\"Custom\",\"appendsTimestamp\":true}", Json.Compact(read));
            // The read settings take effect: custom name, then timestamp, then suffix.
            Assert.Equal("Orders_2024_01_31_08_05_09_123_v1", read.GenerateName(Time));
        }

        [Fact]
        public void TableExtractionsGiveTheirWhereClauseToScripts()
        {
            // The where blocks are joined with single spaces into the clause that scripts see.
            var table = new TestTable { WhereBlocks = { new WhereBlock("MANDT = '100'"), new WhereBlock("AND WERKS = '1000'") } };
            XtractScriptEvaluator evaluator = NewEvaluator(table).Initialize();
            Assert.Equal("MANDT = '100' AND WERKS = '1000'", evaluator.Eval("#{TableExtraction.WhereClause}#"));

            // Setting WhereClause directly replaces the joined blocks. Text outside placeholders,
            // including the brackets, passes through unchanged.
            table.WhereClause = "MANDT = '200'";
            Assert.Equal("[MANDT = '200'] Sales MARA", NewEvaluator(table).Initialize().Eval("[#{TableExtraction.WhereClause}#] #{Extraction.ExtractionName}# #{Extraction.SapObjectName}#"));

            // An unknown object and an unclosed placeholder both throw
            // XtractScriptEvaluatorException.
            Assert.Throws<XtractScriptEvaluatorException>(() => evaluator.Eval("#{Unknown.Name}#"));
            Assert.Throws<XtractScriptEvaluatorException>(() => evaluator.Eval("x #{Source.Name"));
            // Initializing without a table definition throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => NewEvaluator(null).Initialize());
        }
    }
}
