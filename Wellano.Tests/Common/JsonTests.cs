/*
 * Round-trips a small object type through the JSON reader and writer and probes how strict the
 * reader is. Sample maps each member name to one typed read in ReadJsonProperty and writes the
 * same names in WriteJsonFields; names it does not know fall through to the base class. The tests
 * cover a file round trip, compact output, skipped and null members, signed durations, values of
 * the wrong type, malformed text and an array read driven by the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Wellano.Json;
using Xunit;

namespace Wellano.Tests.Common
{
    public class JsonTests
    {
        private sealed class Sample : JsonSerializableObject
        {
            public string Name;
            public int Count;
            public bool Flag;
            public DayOfWeek Day;
            public TimeSpan? Duration;
            public DateTime? Timestamp;
            public IList<string> Tags;
            public Sample Child;
            public IList<Sample> Children;

            public override void ReadJsonProperty(JsonReader reader, string member)
            {
                switch (member)
                {
                    case "name": Name = reader.ReadString(); break;
                    case "count": Count = reader.ReadInt32(); break;
                    case "flag": Flag = reader.ReadBoolean(); break;
                    case "day": Day = reader.ReadEnum<DayOfWeek>(); break;
                    case "duration": Duration = reader.ReadDuration(); break;
                    case "timestamp": Timestamp = reader.ReadTimestamp(); break;
                    case "tags": Tags = reader.ReadStrings(); break;
                    case "child": Child = reader.ReadObject<Sample>(); break;
                    case "children": Children = reader.ReadObjects<Sample>(); break;
                    // Unknown names go to the base, which skips the whole value, nested objects
                    // and arrays included, as the unknown-members test shows.
                    default: base.ReadJsonProperty(reader, member); break;
                }
            }

            public override void WriteJsonFields(JsonWriter writer)
            {
                base.WriteJsonFields(writer: writer);
                writer.Write("name", Name);
                writer.Write("count", Count);
                writer.Write("flag", Flag);
                writer.Write("day", Day);
                writer.WriteDuration("duration", Duration);
                writer.WriteTimestamp("timestamp", Timestamp);
                writer.Write("tags", Tags);
                writer.Write("child", Child);
                writer.Write("children", Children);
            }
        }

        /// <summary>
        /// Reads one top-level Sample; a literal null gives null rather than an object.
        /// </summary>
        private static Sample Read(string json) => new JsonReader(new StringReader(json)).ReadObject<Sample>();

        [Fact]
        public void WrittenObjectGraphReadsBackFromFile()
        {
            // The name mixes quotes, a backslash, a newline, a control char and a non-ASCII
            // letter, so escaping must round-trip; Tags holds a null element and Children nests a
            // further list.
            var written = new Sample
            {
                Name = "a \"quoted\"\\ name\n\u0001ü",
                Count = -42,
                Flag = true,
                Day = DayOfWeek.Friday,
                Duration = new TimeSpan(1, 2, 3, 4, 5),
                Timestamp = new DateTime(2020, 1, 31, 12, 0, 0, 123, DateTimeKind.Utc),
                Tags = new[] { "x", null, "z" },
                Child = new Sample { Name = "child" },
                Children = new[] { new Sample { Count = 1 }, new Sample { Count = 2, Tags = new[] { "t" } } }
            };
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            try
            {
                JsonWriter.ToFile(written, path);
                var read = JsonReader.FromFile<Sample>(path);

                Assert.Equal(written.Name, read.Name);
                Assert.Equal(-42, read.Count);
                Assert.True(read.Flag);
                Assert.Equal(DayOfWeek.Friday, read.Day);
                Assert.Equal(written.Duration, read.Duration);
                Assert.Equal(written.Timestamp, read.Timestamp);
                // The timestamp keeps its UTC kind, not only its ticks.
                Assert.Equal(DateTimeKind.Utc, read.Timestamp.Value.Kind);
                Assert.Equal(written.Tags, read.Tags);
                Assert.Equal("child", read.Child.Name);
                Assert.Equal(new[] { 1, 2 }, read.Children.Select(c => c.Count));
                Assert.Equal(new[] { "t" }, read.Children[1].Tags);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void CompactOutputReadsBackAndNullObjectGivesDefault()
        {
            var writer = new StringWriter();
            // The false argument gives the output the test name calls compact, which must still
            // read back.
            new Sample { Name = "n", Children = new[] { new Sample() } }.WriteJson(new JsonWriter(writer, false));
            Assert.Equal("n", Read(writer.ToString()).Name);
            Assert.Null(Read(" null "));
        }

        [Fact]
        public void UnknownMembersAreSkippedAndAbsentOrNullMembersStayEmpty()
        {
            // The unknown "extra" value nests objects, an empty array, a string holding an escaped
            // quote and a bracket, and an exponent number, all skipped without upsetting the
            // parser.
            var read = Read("{\"extra\": {\"a\": [1, {\"b\": null}, [], \"s\\\"]\"], \"c\": -1.5E+3},"
                + " \"name\": null, \"duration\": null, \"tags\": null, \"child\": null, \"count\": 7, \"more\": [true, false]}");

            Assert.Null(read.Name);
            Assert.Null(read.Duration);
            Assert.Null(read.Tags);
            Assert.Null(read.Child);
            Assert.Equal(7, read.Count);
            // Timestamp never appears in the text, so it keeps its default.
            Assert.Null(read.Timestamp);
        }

        [Fact]
        public void DurationsKeepSignAndHoursBeyondADay()
        {
            var span = -new TimeSpan(4, 3, 2, 1, 9);
            var writer = new StringWriter();
            new Sample { Duration = span }.WriteJson(new JsonWriter(writer));

            // Days fold into hours, 4 × 24 + 3 = 99, and each field, milliseconds included,
            // carries its own minus sign.
            Assert.Contains("PT-99H-02M-01.-009S", writer.ToString());
            Assert.Equal(span, Read(writer.ToString()).Duration);
        }

        /// <summary>
        /// Each row is valid JSON holding a value the typed reader refuses: an unknown enum name,
        /// an enum as a number in a string, a date without time, a duration not in ISO form, and a
        /// number given as a string.
        /// </summary>
        [Theory]
        [InlineData("{\"day\": \"Caturday\"}")]
        [InlineData("{\"day\": \"3\"}")]
        [InlineData("{\"timestamp\": \"2020-01-31\"}")]
        [InlineData("{\"duration\": \"1:00\"}")]
        [InlineData("{\"count\": \"7\"}")]
        public void ValuesOfTheWrongFormThrow(string json)
        {
            Assert.Throws<JsonException>(() => Read(json));
        }

        /// <summary>
        /// Rows in order: text that is not an object, a missing closing brace, a missing colon, a
        /// missing comma, a misspelled literal, an unclosed array and an unterminated string.
        /// </summary>
        [Theory]
        [InlineData("?name=value")]
        [InlineData("{\"name\": \"x\"")]
        [InlineData("{\"name\" \"x\"}")]
        [InlineData("{\"name\": \"x\" \"count\": 1}")]
        [InlineData("{\"extra\": tru}")]
        [InlineData("{\"extra\": [1, 2}")]
        [InlineData("{\"name\": \"unterminated}")]
        public void MalformedInputThrows(string json)
        {
            Assert.Throws<JsonException>(() => Read(json));
        }

        [Fact]
        public void ArrayCallbackMayEndTheArrayEarlyAndUnreadValuesAreSkipped()
        {
            var reader = new JsonReader(new StringReader("{\"items\": [{\"name\": \"a\"}, {\"name\": \"b\"}, [3]], \"ignored\": {\"x\": 1}, \"last\": 5}"));
            var names = new List<string>();

            Assert.True(reader.ReadObjectStart());
            Assert.Equal("items", reader.ReadName());
            // On the second element the callback ends the array itself and returns false;
            // ReadArrayEnd skips the remaining object and nested array up to the closing bracket.
            reader.ReadArray(r =>
            {
                if (names.Count == 1)
                {
                    r.ReadArrayEnd();
                    return false;
                }
                var item = new Sample();
                // ReadJson reports whether an object was read, so an element that yields none
                // would add null.
                names.Add(item.ReadJson(r) ? item.Name : null);
                return true;
            });
            // The value of "ignored" is left unread, as SetupState does without specific state.
            Assert.Equal("ignored", reader.ReadName());
            // Asking for the next name skips the unread object value of "ignored".
            Assert.Equal("last", reader.ReadName());
            Assert.Equal(5, reader.ReadInt32());
            Assert.Null(reader.ReadName());
            Assert.Equal(new[] { "a" }, names);
        }
    }
}
