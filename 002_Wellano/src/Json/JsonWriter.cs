/*
 * Emits JSON text to a TextWriter through low-level structure calls (object and array start and
 * end, member names) and typed value writers. A single isCommaRequired flag carries state between
 * calls: starts and WriteName clear it, and each finished value or container sets it, so
 * WriteNewMemberOrElement knows when a comma must precede the next item. Named overloads built on
 * WriteArray or the private Write helpers leave the member out when the value is null or the
 * sequence empty, while unnamed writers and WriteNull write a literal null. The static ToJson and
 * ToFile helpers drive a writer over an IJsonSerializable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using Wellano.Common;
using Enum = System.Enum;
using Encoding = Wellano.Common.Encoding;

namespace Wellano.Json
{
    [SuppressMessage("ReSharper", "MemberCanBeMadeStatic.Global")]
    public sealed class JsonWriter
    {
        /// <summary>
        /// Shared run of spaces: WriteNewLine takes indentationLevel × 4 of them, so nesting level
        /// 2 writes eight spaces after the line break.
        /// </summary>
        private static readonly char[] indentation = new [] { ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ',
            ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ',
            ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ',
            ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ',
            ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' '};
        private readonly TextWriter textWriter;
        /// <summary>
        /// Template reused by WriteTimeValue: quotes at indexes 0 and 9 and colons at 3 and 6 stay
        /// fixed, and only the digit slots are overwritten on each call.
        /// </summary>
        private readonly char[] timeBuffer = new [] { '"', '0', '0', ':', '0', '0', ':', '0', '0', '"' };

        private int indentationLevel;
        private bool isCommaRequired;
        /// <summary>
        /// Defaults to true, so the single-argument constructor produces indented output.
        /// </summary>
        private readonly bool isPrettyPrintEnabled = true;

        public JsonWriter(TextWriter textWriter)
        {
            this.textWriter = textWriter ?? throw new ArgumentNullException(nameof(textWriter));
        }

        public JsonWriter(TextWriter textWriter, bool isPrettyPrintEnabled) : this(textWriter)
        {
            this.isPrettyPrintEnabled = isPrettyPrintEnabled;
        }

        private void WriteNewLine()
        {
            // In compact mode no line breaks or indentation are written anywhere, so the whole
            // document comes out on one line.
            if (!isPrettyPrintEnabled)
            {
                return;
            }

            textWriter.WriteLine();
            textWriter.Write(indentation, 0, indentationLevel * 4);
        }

        public void WriteNewMemberOrElement()
        {
            // Call this before each value or member: it writes the separating comma when a
            // previous sibling was finished, then moves to a fresh indented line.
            if (isCommaRequired)
            {
                textWriter.Write(',');
            }
            WriteNewLine();
        }

        public void WriteObjectStart()
        {
            textWriter.Write('{');
            ++indentationLevel;
            // Cleared so the first member inside does not get a leading comma.
            isCommaRequired = false;
        }

        public void WriteObjectEnd()
        {
            // The level drops before the line break so the closing brace sits at the enclosing
            // indentation. Setting the flag afterwards makes a following sibling get its comma.
            --indentationLevel;
            WriteNewLine();
            textWriter.Write('}');
            isCommaRequired = true;
        }

        public void WriteArrayStart()
        {
            textWriter.Write('[');
            ++indentationLevel;
            isCommaRequired = false;
        }

        public void WriteArrayEnd()
        {
            --indentationLevel;
            WriteNewLine();
            textWriter.Write(']');
            isCommaRequired = true;
        }

        /// <summary>
        /// Unlike WriteArray, which writes nothing for an empty sequence, this always writes the
        /// member. In pretty mode it gives the name, then the opening bracket on the next line,
        /// then the closing bracket on a line of its own at the same indentation.
        /// </summary>
        public void WriteEmptyArray(string name)
        {
            WriteNewMemberOrElement();
            WriteName(name);
            WriteNewLine();
            WriteArrayStart();
            WriteArrayEnd();
        }

        public void WriteArray<T>(string name, IEnumerable<T> values, Action<T> writeValue)
        {
            // The name is validated before values is looked at, so an empty name throws even when
            // the sequence is null.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullOrEmptyException(nameof(name));
            }
            if (writeValue == null)
            {
                throw new ArgumentNullException(nameof(writeValue));
            }

            // A null or empty sequence writes nothing, so the member is left out entirely.
            if (values == null)
            {
                return;
            }

            using (IEnumerator<T> enumerator = values.GetEnumerator())
            {
                // Advancing once before any output finds out whether the sequence is empty without
                // enumerating it a second time.
                if(!enumerator.MoveNext())
                    return;
                WriteNewMemberOrElement();
                WriteName(name);
                // In pretty mode the opening bracket goes on its own line beneath the name.
                WriteNewLine();

                WriteArrayStart();
                do
                {
                    WriteNewMemberOrElement();
                    writeValue(enumerator.Current);
                    // Set after every element so the next one gets its comma, whatever the
                    // callback left in the flag.
                    isCommaRequired = true;
                } while(enumerator.MoveNext());
            }
            WriteArrayEnd();
        }

        private void WriteString(string value)
        {
            textWriter.Write('"');
            char[] chars = value.ToCharArray();
            for (int i = 0; chars.Length > i; ++i)
            {
                char c = chars[i];

                switch (c)
                {
                    case '\"': textWriter.Write("\\\""); break;

                    case '\\': textWriter.Write("\\\\"); break;

                    case '\b': textWriter.Write("\\b"); break;

                    case '\f': textWriter.Write("\\f"); break;

                    case '\n': textWriter.Write("\\n"); break;

                    case '\r': textWriter.Write("\\r"); break;

                    case '\t': textWriter.Write("\\t"); break;

                    case '\v':
                    default:
                    {
                        if (c < ' ')
                        {
                            textWriter.Write("\\u");
                            textWriter.Write(((int)c).ToString("X4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            textWriter.Write(c);
                        }
                        break;
                    }
                }
            }
            textWriter.Write('"');
        }

        /// <summary>
        /// Integers are formatted in the invariant culture so no culture-specific signs or
        /// separators reach the output.
        /// </summary>
        private void WriteNumber(long value) =>
            textWriter.Write(value.ToString(CultureInfo.InvariantCulture));
        private void WriteNumber(int value) =>
            textWriter.Write(value.ToString(CultureInfo.InvariantCulture));
        private void WriteNumber(ulong value) =>
            textWriter.Write(value.ToString(CultureInfo.InvariantCulture));
        /// <summary>
        /// Doubles are written in scientific notation with 17 digits after the point, so 1.5
        /// becomes 1.50000000000000000E+000.
        /// </summary>
        private void WriteNumber(double value) =>
            textWriter.Write(value.ToString("E17", CultureInfo.InvariantCulture));
        private void WriteNumber(ushort value) =>
            textWriter.Write(value.ToString(CultureInfo.InvariantCulture));
        private void WriteNumber(decimal value) =>
            textWriter.Write(value.ToString(CultureInfo.InvariantCulture));
        private void WriteNumber(short value) =>
            textWriter.Write(value.ToString(CultureInfo.InvariantCulture));
        private void WriteNumber(byte value) =>
            textWriter.Write(value.ToString(CultureInfo.InvariantCulture));
        private void WriteNumber(Number value) =>
            textWriter.Write(value.ToString(CultureInfo.InvariantCulture));

        private void WriteBool(bool value) => textWriter.Write(value ? "true" : "false");
        private void WriteNullValue() => textWriter.Write("null");
        /// <summary>
        /// A byte array becomes a quoted Base64 string.
        /// </summary>
        private void WriteBytes(byte[] value)
        {
            textWriter.Write('"');
            textWriter.Write(Convert.ToBase64String(value));
            textWriter.Write('"');
        }

        /// <summary>
        /// The quotes are literal parts of the format string, so the result is a quoted
        /// year-month-day string in the invariant culture, with any time of day dropped.
        /// </summary>
        private void WriteDateValue(DateTime date) =>
            textWriter.Write(date.ToString("'\"'yyyy-MM-dd'\"'", CultureInfo.InvariantCulture));

        private void WriteTimeValue(TimeSpan time)
        {
            // Days are folded into the hours, so a span of one day, two hours, three minutes and
            // four seconds is written as "26:03:04". The ++i expressions run left to right,
            // filling indexes 1 and 2, then skipping the colon at 3 to fill 4 and 5, and the colon
            // at 6 to fill 7 and 8.
            int twoDigits = (time.Days * 24) + time.Hours;
            int i = 0;
            WriteTwoDigitsTo(in twoDigits, ref timeBuffer[++i], ref timeBuffer[++i]);
            ++i;
            twoDigits = time.Minutes;
            WriteTwoDigitsTo(in twoDigits, ref timeBuffer[++i], ref timeBuffer[++i]);
            ++i;
            twoDigits = time.Seconds;
            WriteTwoDigitsTo(in twoDigits, ref timeBuffer[++i], ref timeBuffer[++i]);
            textWriter.Write(timeBuffer);
        }

        /// <summary>
        /// Splits a value into tens and units, for example 37 into '3' and '7'. checked makes a
        /// digit outside the byte range throw OverflowException instead of wrapping.
        /// </summary>
        private void WriteTwoDigitsTo(in int twoDigits, ref char first, ref char second)
        {
            int factor = twoDigits / 10;
            const int baseValue = 10;
            int remainder = twoDigits - (factor * baseValue);
            first = StringHelper.ToAsciiDigit(checked((byte)factor));
            second = StringHelper.ToAsciiDigit(checked((byte)remainder));
        }

        public void Write(string value)
        {
            // Unnamed writers write their own separator, and a null here becomes a literal null
            // instead of being skipped.
            WriteNewMemberOrElement();
            if (value == null)
            {
                WriteNullValue();
            }
            else
            {
                WriteString(value);
            }
            isCommaRequired = true;
        }

        public void Write(long? nullable)
        {
            WriteNewMemberOrElement();
            if (nullable.HasValue)
            {
                WriteNumber(nullable.Value);
            }
            else
            {
                WriteNullValue();
            }
            isCommaRequired = true;
        }

        public void Write(int? nullable)
        {
            WriteNewMemberOrElement();
            if (nullable.HasValue)
            {
                WriteNumber(nullable.Value);
            }
            else
            {
                WriteNullValue();
            }
            isCommaRequired = true;
        }
        
        public void Write(ulong? nullable)
        {
            WriteNewMemberOrElement();
            if (nullable.HasValue)
            {
                WriteNumber(nullable.Value);
            }
            else
            {
                WriteNullValue();
            }
            isCommaRequired = true;
        }

        public void Write(double? nullable)
        {
            WriteNewMemberOrElement();
            if (nullable.HasValue)
            {
                WriteNumber(nullable.Value);
            }
            else
            {
                WriteNullValue();
            }
            isCommaRequired = true;
        }
        
        public void Write(decimal? nullable)
        {
            WriteNewMemberOrElement();
            if (nullable.HasValue)
            {
                WriteNumber(nullable.Value);
            }
            else
            {
                WriteNullValue();
            }
            isCommaRequired = true;
        }

        public void Write(short? nullable)
        {
            WriteNewMemberOrElement();
            if (nullable.HasValue)
            {
                WriteNumber(nullable.Value);
            }
            else
            {
                WriteNullValue();
            }
            isCommaRequired = true;
        }

        public void Write(byte? nullable)
        {
            WriteNewMemberOrElement();
            if (nullable.HasValue)
            {
                WriteNumber(nullable.Value);
            }
            else
            {
                WriteNullValue();
            }
            isCommaRequired = true;
        }
        
        public void WriteTheoNumber(Number? nullable)
        {
            WriteNewMemberOrElement();
            if (nullable.HasValue)
            {
                // The Number value is formatted through its own ToString with the invariant
                // culture.
                WriteNumber(nullable.Value);
            }
            else
            {
                WriteNullValue();
            }
            isCommaRequired = true;
        }

        public void Write(bool? nullable)
        {
            WriteNewMemberOrElement();
            if (nullable.HasValue)
            {
                WriteBool(nullable.Value);
            }
            else
            {
                WriteNullValue();
            }
            isCommaRequired = true;
        }

        public void Write(byte[] bytes)
        {
            WriteNewMemberOrElement();
            if (bytes == null)
            {
                WriteNullValue();
            }
            else
            {
                WriteBytes(bytes);
            }
            isCommaRequired = true;
        }

        /// <summary>
        /// The date goes through WriteDateValue, so any time of day is dropped.
        /// </summary>
        public void WriteDate(DateTime? date)
        {
            WriteNewMemberOrElement();
            if (!date.HasValue)
            {
                WriteNullValue();
            }
            else
            {
                WriteDateValue(date.Value);
            }
            isCommaRequired = true;
        }

        /// <summary>
        /// The TimeSpan is not nullable here, so a value is always written.
        /// </summary>
        public void WriteTime(TimeSpan time)
        {
            WriteNewMemberOrElement();
            WriteTimeValue(time);
            isCommaRequired = true;
        }

        /// <summary>
        /// Writes only the quoted key and the colon, with a following space in pretty mode. The
        /// caller writes the separator first through WriteNewMemberOrElement, and clearing the flag
        /// keeps the value after the name from getting a comma.
        /// </summary>
        public void WriteName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullOrEmptyException(nameof(name));
            }
            WriteString(name);
            if (isPrettyPrintEnabled)
            {
                textWriter.Write(": ");
            }
            else
            {
                textWriter.Write(":");
            }
            isCommaRequired = false;
        }

        /// <summary>
        /// Unlike the other named overloads, this writes the member with an explicit null.
        /// </summary>
        public void WriteNull(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullOrEmptyException(nameof(name));
            }
            WriteNewMemberOrElement();
            WriteName(name);
            WriteNullValue();
            isCommaRequired = true;
        }

        /// <summary>
        /// Shared by the named reference overloads: a null reference writes nothing, so the member
        /// is left out instead of written as null. The name is validated first, so an empty name
        /// throws even for a null value.
        /// </summary>
        private void Write<T>(string name, T reference, Action<T> writeValue) where T : class
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullOrEmptyException(nameof(name));
            }
            if (reference == null)
            {
                return;
            }
            WriteNewMemberOrElement();
            WriteName(name);
            writeValue(reference);
            isCommaRequired = true;
        }

        /// <summary>
        /// Same pattern for nullable structs: a missing value leaves the member out.
        /// </summary>
        private void Write<T>(string name, T? nullable, Action<T> writeValue) where T : struct
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullOrEmptyException(nameof(name));
            }
            if (!nullable.HasValue)
            {
                return;
            }
            WriteNewMemberOrElement();
            WriteName(name);
            writeValue(nullable.Value);
            isCommaRequired = true;
        }

        public void Write(string name, string value) => Write(name, value, WriteString);

        public void Write(string name, IEnumerable<string> values) =>
            WriteArray(name, values, value =>
            {
                if (value == null)
                {
                    WriteNullValue();
                }
                else
                {
                    WriteString(value);
                }
            });

        /// <summary>
        /// Each non-null element writes itself through WriteJson with this same writer, so its own
        /// object or array calls nest at the current indentation level.
        /// </summary>
        public void Write<T>(string name, IEnumerable<T> values) where T: IJsonSerializable =>
            WriteArray(name, values, value =>
            {
                if (value == null)
                {
                    WriteNullValue();
                }
                else
                {
                    value.WriteJson(this);
                }
            });

        public void Write(string name, int? nullable) => Write(name, nullable, WriteNumber);
        public void Write(string name, long? nullable) => Write(name, nullable, WriteNumber);
        public void Write(string name, ushort? nullable) => Write(name, nullable, WriteNumber);
        public void WriteTheoNumber(string name, Number? nullable) => Write(name, nullable, WriteNumber);
        public void Write(string name, double? nullable) => Write(name, nullable, WriteNumber);
        public void Write(string name, decimal? nullable) => Write(name, nullable, WriteNumber);
        public void Write(string name, ulong? nullable) => Write(name, nullable, WriteNumber);
        public void Write(string name, short? nullable) => Write(name, nullable, WriteNumber);
        public void Write(string name, byte? nullable) => Write(name, nullable, WriteNumber);
        public void Write(string name, IEnumerable<int> values) => WriteArray(name, values, WriteNumber);
        public void Write(string name, bool? nullable) => Write(name, nullable, WriteBool);
        public void Write(string name, byte[] value) => Write(name, value, WriteBytes);

        public void Write(string name, Enum value)
        {
            // Enums are written by name through ToString, and a null enum is left out like a null
            // string.
            Write(name, value?.ToString());
        }

        public void WriteEnums<T>(string name, IEnumerable<T> values)
        {
            // T has no enum constraint in the signature, so it is checked at runtime, and a
            // non-enum element type throws before anything is written.
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("must be an IEnumerable of enums", nameof(values));
            }
            WriteArray(name, values, value => WriteString(value.ToString()));
        }

        /// <summary>
        /// The lambda ignores its argument and uses the captured value, which by the time it runs
        /// has passed the null check in the helper.
        /// </summary>
        public void Write(string name, IJsonSerializable value) =>
            Write(name, value, _ => value?.WriteJson(this));

        public void Write(string name, IEnumerable<IJsonSerializable> values) =>
            WriteArray(name, values, value =>
            {
                if (value == null)
                {
                    WriteNullValue();
                }
                else
                {
                    value.WriteJson(this);
                }
            });

        /// <summary>
        /// Converts to UTC before formatting, giving a quoted compact timestamp with milliseconds
        /// and a trailing Z.
        /// </summary>
        public void WriteTimestamp(string name, DateTime? nullable) =>
            Write(name, nullable, value =>
                textWriter.Write(value.ToUniversalTime().ToString("'\"'yyyyMMdd'T'HHmmss.fff'Z\"'",
                    CultureInfo.InvariantCulture)));

        /// <summary>
        /// The duration text comes from StringHelper.ToIso8601Duration and is only wrapped in
        /// quotes here.
        /// </summary>
        public void WriteDuration(string name, TimeSpan? nullable) =>
            Write(name, nullable, value => textWriter.Write("\"" + StringHelper.ToIso8601Duration(value) + "\""));

        public void WriteDate(string name, DateTime? nullable) => Write(name, nullable, WriteDateValue);
        public void WriteTime(string name, TimeSpan? nullable) => Write(name, nullable, WriteTimeValue);

        /// <summary>
        /// Writes with pretty printing on, flushes the StringWriter and returns its contents; the
        /// inner block only limits the scope of the writer variable.
        /// </summary>
        public static string ToJson(IJsonSerializable value)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));

            using (StringWriter s = new StringWriter(CultureInfo.InvariantCulture))
            {
                {
                    JsonWriter jsonWriter = new JsonWriter(s);
                    value.WriteJson(jsonWriter);
                }
                s.Flush();
                return s.ToString();
            }
        }

        /// <summary>
        /// An empty sequence returns an empty string rather than "[]". Otherwise it writes a
        /// top-level array element by element, in the same way as WriteArray but without a member
        /// name. It can reach the new writer's private WriteNullValue and isCommaRequired because
        /// both belong to this class.
        /// </summary>
        public static string ToJson(IEnumerable<IJsonSerializable> values)
        {
            if (values == null) throw new ArgumentNullException(nameof(values));

            using (IEnumerator<IJsonSerializable> enumerator = values.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                    return string.Empty;
                using (StringWriter s = new StringWriter(CultureInfo.InvariantCulture))
                {
                    JsonWriter jsonWriter = new JsonWriter(s);
                    jsonWriter.WriteArrayStart();
                    do
                    {
                        IJsonSerializable current = enumerator.Current;
                        jsonWriter.WriteNewMemberOrElement();
                        if (current == null)
                        {
                            jsonWriter.WriteNullValue();
                        }
                        else
                        {
                            current.WriteJson(jsonWriter);
                        }
                        jsonWriter.isCommaRequired = true;
                    } while(enumerator.MoveNext());
                    jsonWriter.WriteArrayEnd();
                    s.Flush();
                    return s.ToString();
                }
            }
        }

        /// <summary>
        /// For a non-nullable value type, value == null is false, so only references and nullable
        /// values can fail this check.
        /// </summary>
        public static string ToJson<T>(T value) where T: IJsonSerializable
        {
            if (value == null) throw new ArgumentNullException(nameof(value));

            using (StringWriter s = new StringWriter(CultureInfo.InvariantCulture))
            {
                {
                    JsonWriter jsonWriter = new JsonWriter(s);
                    value.WriteJson(jsonWriter);
                }
                s.Flush();
                return s.ToString();
            }
        }

        public static void ToFile(IJsonSerializable value, string path)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullOrEmptyException(nameof(path));
            }

            // FileMode.Create replaces any existing file, and FileShare.None keeps other handles
            // from opening it while it is written.
            FileStream fileStream =
                IoHelper.OpenFileRetryWrite(path, FileMode.Create, FileShare.None);

            TextWriter textWriter;
            try
            {
                textWriter = new StreamWriter(fileStream, Encoding.Utf8NoPreamble.Instance);
            }
            catch
            {
                // If creating the StreamWriter fails, the stream is disposed here because no
                // writer owns it yet.
                fileStream.Dispose();
                throw;
            }

            // The StreamWriter owns the file stream, so disposing it in finally also closes the
            // file whether or not serialization succeeded.
            try
            {
                value.WriteJson(new JsonWriter(textWriter));
                textWriter.Flush();
            }
            finally
            {
                textWriter.Dispose();
            }
        }
    }
}
