/*
 * Checks, without any server, the rules for the data extension's text inputs. It covers connection
 * strings, the JSON and older query-string forms of command text, and how a parameter becomes a
 * query-string pair from its behavior and the report's values. It also covers type validation of
 * parameter values and the conversion of extracted column text to typed values. Each test builds
 * the objects directly and asserts results or exception types.
 */
using System;
using System.Linq;
using Wellano.Json;
using XUDataExtension;
using Xunit;

namespace Wellano.Tests.DataExtension
{
	public class QueryRulesTests
	{
		[Fact]
		public void ConnectionStringsNeedAUrlAndWellFormedPairs()
		{
			// Only the Url pair is read as Url, and an unknown extra pair such as Extra=1 is still
			// accepted.
			Assert.Equal("http://h/", new ConnectionSettings("Url=http://h/;Extra=1").Url);
			Assert.Throws<ArgumentException>(() => new ConnectionSettings(""));
			Assert.Equal("Url", Assert.Throws<RequiredParameterMissingException>(() => new ConnectionSettings("Host=h")).ParamName);
			// A trailing ';' leaves an empty pair, which is rejected rather than skipped.
			Assert.Throws<InvalidParameterException>(() => new ConnectionSettings("Url=http://h/;"));
			// A second '=' makes the pair malformed even when it sits inside the URL, so a URL
			// with its own query part is refused.
			Assert.Throws<InvalidParameterException>(() => new ConnectionSettings("Url=http://h/?a=b"));
			Assert.Throws<InvalidParameterException>(() => new ConnectionSettings("Url"));
		}

		[Fact]
		public void QueryJsonKeepsItsNonDefaultParametersThroughARoundTrip()
		{
			// Parameter a is Constant, while b has Default behavior; CommandText is expected to
			// keep only a in Parameters.
			var json = "{\"extraction\":\"Sales\",\"parameters\":[{\"name\":\"a\",\"type\":\"Number\",\"behavior\":\"Constant\",\"value\":\"1\"}," +
				"{\"name\":\"b\",\"type\":\"Text\",\"behavior\":\"Default\",\"value\":\"\"}]}";
			var text = new CommandText(json);
			Assert.Equal("Sales", text.ExtractionName);
			Assert.Equal(new[] { "a" }, text.Parameters.Keys);

			// Parsing ToString's output again keeps a's behavior, which a query string would lose,
			// so ToString must write the full form.
			var again = new CommandText(text.ToString());
			Assert.Equal("Sales", again.ExtractionName);
			Assert.Equal(ParameterBehavior.Constant, again.Parameters["a"].Behavior);
			// The extraction goes first as name, then each Constant parameter as name=value,
			// giving name=Sales and a=1.
			Assert.Equal("?name=Sales&a=1", again.ToQueryString());
		}

		[Fact]
		public void OlderQueryStringsKeepOnlyTheExtractionName()
		{
			// In the older form only the name pair counts; other pairs, even a malformed a=b=c,
			// are ignored and give no parameters.
			var text = new CommandText("?x=1&name=Sales&a=b=c");
			Assert.Equal("Sales", text.ExtractionName);
			Assert.Empty(text.Parameters);
			// Without a name pair, or on empty text, the extraction name is an empty string, not
			// null.
			Assert.Equal("", new CommandText("?flag").ExtractionName);
			Assert.Equal("", new CommandText("").ExtractionName);
			// Text without the leading '?' is read as JSON and fails to parse.
			Assert.ThrowsAny<JsonException>(() => new CommandText("name=Sales"));
			// An unknown behavior value fails with the parameter-specific exception rather than a
			// general JSON error.
			Assert.Throws<CommandTextParameterJsonException>(() => new CommandText("{\"extraction\":\"S\",\"parameters\":[{\"behavior\":\"Sometimes\"}]}"));
		}

		/// <summary>
		/// Every test parameter is named p, and only its type, behavior and value vary between
		/// cases.
		/// </summary>
		static CommandTextParameter Parameter(string type, ParameterBehavior behavior, string value) =>
			new CommandTextParameter("p", type) { Behavior = behavior, Value = value };

		/// <summary>
		/// Builds the report values that a Parameterized parameter looks up by the name held in its
		/// value.
		/// </summary>
		static RsDataParametersCollection ReportValues(string name, object value)
		{
			var collection = new RsDataParametersCollection();
			collection.Add(new RsDataParameter { ParameterName = name, Value = value });
			return collection;
		}

		[Fact]
		public void ParametersGiveTheirQueryStringsByBehavior()
		{
			var values = ReportValues("Limit", "7");
			// Default writes nothing even when it has a value, Constant writes its own value, and
			// Parameterized looks up its value as a report parameter name, so Limit gives p=7.
			Assert.Equal("", Parameter("Number", ParameterBehavior.Default, "3").ToQueryString(values));
			Assert.Equal("p=3", Parameter("Number", ParameterBehavior.Constant, "3").ToQueryString(values));
			Assert.Equal("p=7", Parameter("Number", ParameterBehavior.Parameterized, "Limit").ToQueryString(values));
			// The preview shows the report parameter name in brackets instead of looking it up, so
			// it needs no values.
			Assert.Equal("p=[Limit]", Parameter("Number", ParameterBehavior.Parameterized, "Limit").ToQueryStringPreview());
			// A DBNull report value drops the pair, just as Default does.
			Assert.Equal("", Parameter("Number", ParameterBehavior.Parameterized, "Limit").ToQueryString(ReportValues("Limit", DBNull.Value)));
			// The lookup is case-sensitive: limit doesn't find Limit.
			Assert.Throws<CommandTextParameterizedValueNotFound>(() => Parameter("Number", ParameterBehavior.Parameterized, "limit").ToQueryString(values));
			// The looked-up value is checked against the parameter's type, and 7 is no valid Flag.
			Assert.Throws<CommandTextValueInvalid>(() => Parameter("Flag", ParameterBehavior.Parameterized, "Limit").ToQueryString(values));
		}

		[Fact]
		public void ParameterValuesAreValidatedAgainstTheirTypes()
		{
			// Constant values must fit their type: Number as a 32-bit signed integer, so
			// 2147483648 (one past int.MaxValue) fails; Flag takes TRUE but not empty text; Text
			// accepts even empty text.
			Parameter("Number", ParameterBehavior.Constant, "-12").Validate();
			Parameter("Flag", ParameterBehavior.Constant, "TRUE").Validate();
			Parameter("Text", ParameterBehavior.Constant, "").Validate();
			Assert.Throws<CommandTextValueInvalid>(() => Parameter("Number", ParameterBehavior.Constant, "2147483648").Validate());
			Assert.Throws<CommandTextValueInvalid>(() => Parameter("Flag", ParameterBehavior.Constant, "").Validate());
			// The parameter's own value 1 is a valid Number, yet passing x makes Validate fail.
			Assert.Throws<CommandTextValueInvalid>(() => Parameter("Number", ParameterBehavior.Constant, "1").Validate("x"));
			// A Parameterized parameter needs a report parameter name, so an empty value fails
			// with its own exception.
			Assert.Throws<CommandTextParameterizedValueIsEmpty>(() => Parameter("Text", ParameterBehavior.Parameterized, "").Validate());

			var converted = Parameter("Text", ParameterBehavior.Constant, "abc");
			// After the type changes to Number, the text abc no longer fits, and the behavior is
			// expected to become Parameterized.
			converted.ConvertType("Number");
			Assert.Equal(ParameterBehavior.Parameterized, converted.Behavior);
		}

		[Fact]
		public void ColumnValuesAreConvertedByTheirType()
		{
			// Converts one text value through a column built with the given type name.
			object As(string type, string value) => new ExtractionColumn("c", "", type).AsType(value);

			// Int gives int, Long gives long, and both Decimal and Double give double.
			// ConvertedDate is parsed from yyyy-MM-dd, Time gives a DateTime on 1970-01-01 holding
			// the time of day, and StringLengthMax keeps the text.
			Assert.Equal(new object[] { 42, 5000000000L, 1.5, 2.0, new DateTime(2024, 1, 31), new DateTime(1970, 1, 1, 23, 5, 9), "x" },
				new[] { As("Int", "42"), As("Long", "5000000000"), As("Decimal", "1.5"), As("Double", "2"), As("ConvertedDate", "2024-01-31"), As("Time", "23:05:09"), As("StringLengthMax", "x") });
			// Byte text is hex with two digits per byte, in either letter case: 0a gives 0x0A and
			// FF gives 0xFF.
			Assert.Equal(new byte[] { 0x0A, 0xFF }, As("ByteArrayLengthExact", "0aFF"));
			// Empty text gives null for these scalar types, but an empty array for byte types and
			// an empty string for strings.
			Assert.All(new[] { "Int", "Decimal", "ConvertedDate", "Time" }, type => Assert.Null(As(type, "")));
			Assert.Empty((byte[])As("ByteArrayLengthUnknown", ""));
			Assert.Equal("", As("StringLengthMax", ""));
			// Malformed numbers are not turned into null; they throw.
			Assert.Throws<FormatException>(() => As("Int", "4x"));
			// An unknown type name falls back to string.
			Assert.Equal(typeof(string), new ExtractionColumn("c", "", "Unknown").Type);
			Assert.Equal(typeof(long), new ExtractionColumn("c", "", "Long").Type);
		}
	}
}
