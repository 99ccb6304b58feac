/*
 * Tests RunParameterCollection, which matches run-time name/value arguments to typed parameters by
 * name, ignoring case, and writes each accepted value to the bound property of a target object.
 * Each change is logged through a LoggerBase. Invalid text is logged and ignored, and parameters
 * not given keep their values. Separate tests cover parsing of the flag, enum and string-list
 * kinds and the replacement of custom query variables.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Wellano.Distillery.Common;
using Wellano.Logging;
using Wellano.Persistence;
using Xunit;

namespace Wellano.Tests.Distillery
{
    public class RunParameterTests
    {
        /// <summary>
        /// Enum for the enum parameter; its names are matched regardless of case.
        /// </summary>
        private enum Mode { Fast, Slow }

        /// <summary>
        /// Target for overrides. Mode is private to show that non-public properties are set too,
        /// and ModeValue reads it back.
        /// </summary>
        private sealed class Target
        {
            public int Rows { get; set; }
            private Mode Mode { get; set; }
            public Mode ModeValue => Mode;
        }

        /// <summary>
        /// Returns a started LoggerCustom whose entries are collected in the returned list, so
        /// message, level and source can be checked.
        /// </summary>
        private static (LoggerBase, List<LogEntry>) NewLogger()
        {
            var entries = new List<LogEntry>();
            var logger = new LoggerCustom(entries.Add);
            logger.Start(System.DateTime.UtcNow);
            return (logger, entries);
        }

        /// <summary>
        /// Extraction with source SAP1 and destination Csv1, the values the overrides replace.
        /// </summary>
        private static Extraction NewExtraction() => new Extraction
        {
            Source = ValidPath.FromRawName("SAP1"),
            Destination = ValidPath.FromRawName("Csv1")
        };

        [Fact]
        public void OverrideSetsTheExtractionFromTheArgumentsAndLogsEachValue()
        {
            var extraction = NewExtraction();
            // Collection for an extraction with lists of allowed sources and destinations;
            // parameter 1 holds the source list.
            var parameters = new RunParameterCollection(extraction, new[] { "SAP1", "SAP2" }, new[] { "Csv1", "Db1" });
            var (logger, entries) = NewLogger();

            // PREVIEW differs in case from the parameter name and still matches, and the flag text
            // "1" parses as true.
            parameters.Override(new NameValueCollection { { "PREVIEW", "1" }, { "source", "SAP2" }, { "destination", "Db1" } }, extraction, logger);

            Assert.True(extraction.IsPreview);
            Assert.Equal("SAP2", extraction.Source.ItemName);
            Assert.Equal("Db1", extraction.Destination.ItemName);
            // Overriding the source does not change the list of allowed sources.
            Assert.Equal(new[] { "SAP1", "SAP2" }, ((RunParameterList)parameters[1]).Values);
            // Entry 0 belongs to preview, logged at Info under the source RunParameter with the
            // parsed flag shown as True.
            Assert.Equal("Parameter 'preview' overriden (new value: 'True')", entries[0].Message);
            Assert.Equal(LogLevel.Info, entries[0].Level);
            Assert.Equal("RunParameter", entries[0].Source);
        }

        [Fact]
        public void OtherConstructorsBindTheirProperties()
        {
            var extraction = NewExtraction();
            var source = new Source { Language = "EN" };
            var (logger, _) = NewLogger();
            // Collection bound to a Source object; its lang parameter writes Language.
            var sourceParameters = new RunParameterCollection(source);

            // The constructor that takes only the extraction still binds the source parameter.
            new RunParameterCollection(extraction).Override(new NameValueCollection { { "source", "SAP9" } }, extraction, logger);
            sourceParameters.Override(new NameValueCollection { { "lang", "DE" } }, source, logger);

            Assert.Equal("SAP9", extraction.Source.ItemName);
            Assert.Equal("DE", source.Language);
            // The new value is held by the parameter as well as by the target.
            Assert.Equal("DE", sourceParameters[0].Value);
        }

        [Fact]
        public void InvalidValuesAreLoggedAndIgnoredAndAbsentOnesKept()
        {
            var target = new Target { Rows = 5 };
            // Rows is bound to Target.Rows with default 7, and mode to the private Mode property.
            var parameters = new RunParameterCollection
            {
                new RunParameterNumber("rows", "", "Rows", 7),
                new RunParameterEnum<Mode>("mode", "", "Mode", Mode.Fast)
            };
            var (logger, entries) = NewLogger();

            // "1,000" is not a valid number, and "other" has no parameter. Single() shows that
            // only the invalid value is logged.
            parameters.Override(new NameValueCollection { { "rows", "1,000" }, { "other", "x" } }, target, logger);
            // Invalid input changes neither the target nor the parameter: Rows stays 5 and the
            // parameter stays 7.
            Assert.Equal(5, target.Rows);
            Assert.Equal(7, parameters[0].Value);
            Assert.Equal("Override for parameter 'rows' ignored (invalid value: '1,000')", entries.Single().Message);

            // enum names ignore case; a non-public property is set too; null instance sets values only
            parameters.Override(new NameValueCollection { { "mode", "SLOW" }, { "rows", "12" } }, target, logger);
            Assert.Equal(Mode.Slow, target.ModeValue);
            Assert.Equal(12, target.Rows);
            // With a null target only the parameter's value changes (13), and no object is
            // written.
            parameters.Override(new NameValueCollection { { "rows", "13" } }, null, logger);
            Assert.Equal(12, target.Rows);
            Assert.Equal(13, parameters[0].Value);
        }

        /// <summary>
        /// Flag text is trimmed and case is ignored. true, yes and on, or false, no and off, are
        /// accepted, and a number counts as true only when it is above zero. Any other text, empty
        /// included, fails and yields false.
        /// </summary>
        [Theory]
        [InlineData("true", true, true)]
        [InlineData(" 2", true, true)]
        [InlineData("0", true, false)]
        [InlineData("-1", true, false)]
        [InlineData(" Yes ", true, true)]
        [InlineData("ON", true, true)]
        [InlineData("off", true, false)]
        [InlineData("no", true, false)]
        [InlineData("maybe", false, false)]
        [InlineData("", false, false)]
        public void FlagParsing(string text, bool ok, bool value)
        {
            Assert.Equal(ok, RunParameterFlag.TryParse(text, out bool parsed));
            Assert.Equal(value, parsed);
        }

        [Fact]
        public void EnumAndStringListParsing()
        {
            // A failed enum parse, of an unknown name or empty text, keeps the previous value
            // Slow.
            var mode = new RunParameterEnum<Mode>("mode", "", "Mode", Mode.Slow);
            Assert.False(mode.TryParse("Medium"));
            Assert.False(mode.TryParse(""));
            Assert.Equal(Mode.Slow, mode.Value);

            // String list with no bound property; its value is kept as a single CSV string.
            var list = new RunParameterStringList("tables", "", null, "");
            // Quoted items may contain commas, so three items come back and the middle one is
            // T001,T002.
            Assert.True(list.TryParse("MARA,\"T001,T002\",MAKT"));
            Assert.Equal(new[] { "MARA", "T001,T002", "MAKT" }, RunParameterStringList.ParameterCsvStringToStringEnumerable(list.Value));
            // Whitespace-only text yields no items.
            Assert.Empty(RunParameterStringList.ParameterCsvStringToStringEnumerable(" "));
        }

        [Fact]
        public void CustomParametersReplaceTheirVariables()
        {
            // Of the three names only the @-prefixed one yields a parameter, as Single() below
            // shows, and that parameter has the type Text.
            var parameters = new RunParameterCollection();
            parameters.AddVariable("@Query_WHERE.Sql");
            parameters.AddVariable("plain");
            parameters.AddVariable(null);
            var (logger, _) = NewLogger();

            // The argument name has no @ and differs in case, yet it still sets the variable.
            parameters.Override(new NameValueCollection { { "query_where.sql", "MANDT = '100'" } }, NewExtraction(), logger);

            Assert.Equal("Text", parameters.Single().Type);
            // ReplaceVariable puts the overridden value where the @-name appears in the query
            // text.
            Assert.Equal("SELECT * WHERE MANDT = '100'", parameters.Single().ReplaceVariable("SELECT * WHERE @Query_WHERE.Sql"));
        }
    }
}
