/*
 * A pull reader over a TextReader that never looks ahead more than one character. Callers walk an
 * object with ReadObjectStart, then ReadName in a loop, and for each name either a typed Read
 * method or nothing, since ReadName skips a value left unread. Each value read starts with
 * BeginValue, which consumes the separating comma or, right after a name, clears isValuePending.
 * isCommaRequired carries the comma rule between calls, and depth lets ReadArray tell whether a
 * callback has already closed its array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Wellano.Common;
using Encoding = Wellano.Common.Encoding;

namespace Wellano.Json
{
    /// <summary>
    /// Reads the JSON that JsonWriter writes, one token at a time. Malformed input throws
    /// JsonException.
    /// </summary>
    public sealed class JsonReader
    {
        /// <summary>
        /// The form StringHelper.ToIso8601Duration writes, e.g. "PT26H03M04.005S"; a negative span
        /// has a minus sign on each part.
        /// </summary>
        private static readonly Regex durationPattern =
            new Regex(@"^PT(-?\d+)H(-?\d+)M(-?\d+)\.(-?\d+)S$", RegexOptions.CultureInvariant);

        /// <summary>
        /// Not disposed here; the caller that created it owns it, as FromFile does with its using
        /// block.
        /// </summary>
        private readonly TextReader textReader;
        /// <summary>
        /// Shared by ReadValueToken, ReadStringContent and ReadName, and cleared before each token,
        /// so a token must be turned into a string before the next read.
        /// </summary>
        private readonly StringBuilder buffer = new StringBuilder();

        /// <summary>
        /// Count of objects and arrays opened and not yet closed.
        /// </summary>
        private int depth;
        /// <summary>
        /// Set after a complete value, so the next member or element must come after a comma. It
        /// is cleared after an opening bracket, a comma or a name.
        /// </summary>
        private bool isCommaRequired;
        /// <summary>
        /// Set after a name whose value has not been read yet; ReadName skips such a value.
        /// </summary>
        private bool isValuePending;

        public JsonReader(TextReader textReader)
        {
            this.textReader = textReader ?? throw new ArgumentNullException(nameof(textReader));
        }

        /// <summary>
        /// The file may hold null at the top level, in which case the result is default(T). Only
        /// the first value is read.
        /// </summary>
        public static T FromFile<T>(string path) where T : IJsonSerializable, new()
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullOrEmptyException(nameof(path));
            }

            // With this StreamReader constructor a byte order mark at the start is still detected
            // and skipped, so files written with or without one both read.
            using (var textReader = new StreamReader(IoHelper.OpenFileRetryRead(path, FileShare.Read),
                Encoding.Utf8NoPreamble.Instance))
            {
                return new JsonReader(textReader).ReadObject<T>();
            }
        }

        /// <summary>
        /// Consumes JSON whitespace and returns the next character without consuming it, or -1 at
        /// the end of input.
        /// </summary>
        private int PeekNonSpace()
        {
            int c = textReader.Peek();
            while (' ' == c || '\t' == c || '\r' == c || '\n' == c)
            {
                textReader.Read();
                c = textReader.Peek();
            }
            return c;
        }

        /// <summary>
        /// Peek and Read return -1 at the end, which gets its own message instead of a cast to a
        /// character.
        /// </summary>
        private static JsonException Unexpected(int c) => -1 == c
            ? new JsonException("Unexpected end of JSON input")
            : new JsonException($"Unexpected character '{(char) c}' in JSON input");

        /// <summary>
        /// Skips whitespace and consumes exactly one character, which must match.
        /// </summary>
        private void Expect(char expected)
        {
            int c = PeekNonSpace();
            if (expected != c)
            {
                throw Unexpected(c);
            }
            textReader.Read();
        }

        /// <summary>
        /// Reads the comma before a member or element, unless the value follows a name.
        /// </summary>
        private void BeginValue()
        {
            // After a name, the colon has already been read, so no comma may come. Otherwise a
            // comma is needed only after an earlier value: in [1,2], reading 1 sets
            // isCommaRequired, so reading 2 expects ','.
            if (isValuePending)
            {
                isValuePending = false;
                return;
            }
            if (isCommaRequired)
            {
                Expect(',');
                isCommaRequired = false;
            }
        }

        /// <summary>
        /// Leaves the input untouched when the bracket is absent, so callers can try '{' then '['
        /// then a token. The first member or element needs no comma.
        /// </summary>
        private bool TryReadStart(char start)
        {
            if (start != PeekNonSpace())
            {
                return false;
            }
            textReader.Read();
            ++depth;
            isCommaRequired = false;
            return true;
        }

        /// <summary>
        /// The closed object or array is itself a complete value in its parent, so what follows it
        /// needs a comma.
        /// </summary>
        private bool TryReadEnd(char end)
        {
            if (end != PeekNonSpace())
            {
                return false;
            }
            textReader.Read();
            --depth;
            isCommaRequired = true;
            return true;
        }

        /// <summary>
        /// Reads a string or a literal (number, true, false, null) after BeginValue.
        /// </summary>
        private string ReadValueToken(out bool isString)
        {
            // For a literal, characters are taken while they can belong to a number or keyword.
            // "-12.5e+3" is read whole, and reading stops at ',', '}', ']' or whitespace.
            buffer.Clear();
            int c = PeekNonSpace();
            isString = '"' == c;
            if (isString)
            {
                textReader.Read();
                ReadStringContent();
            }
            else
            {
                // c comes first from PeekNonSpace, so leading whitespace is skipped. Later peeks
                // use the raw reader, so whitespace ends the literal.
                while (-1 != c && (char.IsLetterOrDigit((char) c) || '-' == c || '+' == c || '.' == c))
                {
                    buffer.Append((char) textReader.Read());
                    c = textReader.Peek();
                }
                // Nothing matched, e.g. a ',' or '}' where a value belongs, or the end of input.
                if (0 == buffer.Length)
                {
                    throw Unexpected(c);
                }
            }
            isCommaRequired = true;
            return buffer.ToString();
        }

        private string ReadToken(out bool isString)
        {
            BeginValue();
            return ReadValueToken(out isString);
        }

        /// <summary>
        /// Called after the opening quote has been consumed. Decoded characters are appended to
        /// buffer until the closing quote, which is consumed.
        /// </summary>
        private void ReadStringContent()
        {
            while (true)
            {
                int c = textReader.Read();
                switch (c)
                {
                    case -1: throw new JsonException("Unterminated string in JSON input");

                    case '"': return;

                    case '\\':
                    {
                        int e = textReader.Read();
                        switch (e)
                        {
                            case '"': buffer.Append('"'); break;

                            case '\\': buffer.Append('\\'); break;

                            case '/': buffer.Append('/'); break;

                            case 'b': buffer.Append('\b'); break;

                            case 'f': buffer.Append('\f'); break;

                            case 'n': buffer.Append('\n'); break;

                            case 'r': buffer.Append('\r'); break;

                            case 't': buffer.Append('\t'); break;

                            case 'u':
                            {
                                var hex = new char[4];
                                if (4 != textReader.ReadBlock(hex, 0, 4)
                                    || !int.TryParse(new string(hex), NumberStyles.AllowHexSpecifier,
                                        CultureInfo.InvariantCulture, out int code))
                                {
                                    throw new JsonException("Invalid \\u escape in JSON string");
                                }
                                buffer.Append((char) code);
                                break;
                            }

                            // An unknown escape letter, or -1 when the input ends right after the
                            // backslash.
                            default: throw Unexpected(e);
                        }
                        break;
                    }

                    default: buffer.Append((char) c); break;
                }
            }
        }

        /// <summary>
        /// A quoted "null" is the string null, not JSON null.
        /// </summary>
        private static bool IsNull(string token, bool isString) => !isString && "null" == token;

        /// <summary>
        /// Returns true on '{' and false on null.
        /// </summary>
        public bool ReadObjectStart()
        {
            // The comma is consumed before '{' is tried. A non-object token must then be the
            // literal null.
            BeginValue();
            if (TryReadStart('{'))
            {
                return true;
            }
            string token = ReadValueToken(out bool isString);
            if (!IsNull(token, isString))
            {
                throw new JsonException($"Object expected instead of '{token}'");
            }
            return false;
        }

        /// <summary>
        /// Returns the next member's name, or null after the object's '}'. A value left unread
        /// after the previous name is skipped first.
        /// </summary>
        public string ReadName()
        {
            // If the caller ignored the previous member's value, it is skipped here so the reader
            // is positioned at ',' or '}'. '}' is checked before the comma, so an empty object
            // returns null at once. In {"a":1,"b":2}, reading 1 sets isCommaRequired, so the
            // second ReadName expects ',' before "b".
            if (isValuePending)
            {
                Skip();
            }
            if (TryReadEnd('}'))
            {
                return null;
            }
            if (isCommaRequired)
            {
                Expect(',');
            }
            Expect('"');
            buffer.Clear();
            ReadStringContent();
            string name = buffer.ToString();
            Expect(':');
            // The value after the colon needs no comma, and isValuePending makes its BeginValue
            // accept that.
            isCommaRequired = false;
            isValuePending = true;
            return name;
        }

        /// <summary>
        /// Skips the next value with everything it holds.
        /// </summary>
        public void Skip()
        {
            // For an object, each ReadName marks a value pending and the recursive Skip consumes
            // it. Arrays go through ReadArrayEnd. A bare token must be a string, a keyword or
            // something double.TryParse accepts, such as 1e5.
            BeginValue();
            if (TryReadStart('{'))
            {
                while (null != ReadName())
                {
                    Skip();
                }
            }
            else if (TryReadStart('['))
            {
                ReadArrayEnd();
            }
            else
            {
                string token = ReadValueToken(out bool isString);
                if (!isString && "true" != token && "false" != token && "null" != token
                    && !double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                {
                    throw new JsonException($"Invalid literal '{token}'");
                }
            }
        }

        /// <summary>
        /// Returns null on null.
        /// </summary>
        public string ReadString()
        {
            string token = ReadToken(out bool isString);
            if (isString)
            {
                return token;
            }
            if (IsNull(token, false))
            {
                return null;
            }
            throw new JsonException($"String expected instead of '{token}'");
        }

        public bool ReadBoolean()
        {
            string token = ReadToken(out bool isString);
            if (!isString && "true" == token)
            {
                return true;
            }
            if (!isString && "false" == token)
            {
                return false;
            }
            throw new JsonException($"Boolean expected instead of '{token}'");
        }

        /// <summary>
        /// Only a leading sign is allowed, so "1.0", "1e3" or a value beyond the Int32 range throw.
        /// </summary>
        public int ReadInt32()
        {
            string token = ReadToken(out bool isString);
            if (isString || !int.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture,
                    out int value))
            {
                throw new JsonException($"Int32 expected instead of '{token}'");
            }
            return value;
        }

        /// <summary>
        /// Reads the name JsonWriter writes through ToString; flags are names joined by commas.
        /// </summary>
        public T ReadEnum<T>() where T : struct, Enum
        {
            // Enum.IsDefined with a string checks names only and is case-sensitive, so "3" or
            // "read" is rejected even where Enum.Parse would accept it. "Read, Write" splits into
            // "Read" and " Write", and Trim removes the space before the check.
            string token = ReadString();
            if (token == null)
            {
                throw new JsonException($"{typeof(T).Name} expected instead of null");
            }
            foreach (string name in token.Split(','))
            {
                if (!Enum.IsDefined(typeof(T), name.Trim()))
                {
                    throw new JsonException($"Unknown {typeof(T).Name} '{token}'");
                }
            }
            return (T) Enum.Parse(typeof(T), token);
        }

        /// <summary>
        /// Reads the form JsonWriter.WriteDuration writes; null gives null.
        /// </summary>
        public TimeSpan? ReadDuration()
        {
            string token = ReadString();
            if (token == null)
            {
                return null;
            }
            // Each group is parsed as a whole number. The fourth is taken as milliseconds, so
            // "04.005" is 4 s + 5 ms, and the pattern relies on three digits there.
            Match match = durationPattern.Match(token);
            if (!match.Success)
            {
                throw new JsonException($"Duration expected instead of '{token}'");
            }
            try
            {
                // Overflow from long.Parse, from building a TimeSpan or from adding them is raised
                // inside the try, and is turned into JsonException.
                return checked(TimeSpan.FromHours(ParseGroup(match, 1))
                    + TimeSpan.FromMinutes(ParseGroup(match, 2))
                    + TimeSpan.FromSeconds(ParseGroup(match, 3))
                    + TimeSpan.FromMilliseconds(ParseGroup(match, 4)));
            }
            catch (OverflowException e)
            {
                throw new JsonException($"Duration out of range '{token}'", e);
            }
        }

        private static long ParseGroup(Match match, int group) =>
            long.Parse(match.Groups[group].Value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);

        /// <summary>
        /// Reads the UTC form JsonWriter.WriteTimestamp writes, e.g. "20200131T120000.000Z"; null
        /// gives null.
        /// </summary>
        public DateTime? ReadTimestamp()
        {
            string token = ReadString();
            if (token == null)
            {
                return null;
            }
            // The trailing Z is literal text in the format. AssumeUniversal with AdjustToUniversal
            // gives a value of kind Utc with the clock time unchanged.
            if (!DateTime.TryParseExact(token, "yyyyMMdd'T'HHmmss.fff'Z'", CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime value))
            {
                throw new JsonException($"Timestamp expected instead of '{token}'");
            }
            return value;
        }

        /// <summary>
        /// Reads an array with readElement for each element; null gives null.
        /// </summary>
        private IList<T> ReadList<T>(Func<T> readElement)
        {
            // The element reader does its own BeginValue, which handles commas between elements.
            // ']' is checked before each element, so [] gives an empty list.
            BeginValue();
            if (TryReadStart('['))
            {
                var list = new List<T>();
                while (!TryReadEnd(']'))
                {
                    list.Add(readElement());
                }
                return list;
            }
            string token = ReadValueToken(out bool isString);
            if (!IsNull(token, isString))
            {
                throw new JsonException($"Array expected instead of '{token}'");
            }
            return null;
        }

        public IList<string> ReadStrings() => ReadList(ReadString);

        /// <summary>
        /// Returns the default value on null.
        /// </summary>
        public T ReadObject<T>() where T : IJsonSerializable, new()
        {
            // The instance decides how to read itself. On null, default(T) is returned, which is
            // null for class types.
            var value = new T();
            return value.ReadJson(this) ? value : default(T);
        }

        public IList<T> ReadObjects<T>() where T : IJsonSerializable, new() => ReadList(ReadObject<T>);

        /// <summary>
        /// Calls readElement for each element. It may end the array early by calling ReadArrayEnd
        /// and returning false.
        /// </summary>
        public void ReadArray(Func<JsonReader, bool> readElement)
        {
            if (readElement == null)
            {
                throw new ArgumentNullException(nameof(readElement));
            }

            BeginValue();
            if (!TryReadStart('['))
            {
                string token = ReadValueToken(out bool isString);
                if (!IsNull(token, isString))
                {
                    throw new JsonException($"Array expected instead of '{token}'");
                }
                return;
            }

            // The depth inside the array. If the callback called ReadArrayEnd, depth drops below
            // level and the ']' is already consumed, so the loop must stop. A false without that
            // call simply continues.
            int level = depth;
            while (!TryReadEnd(']'))
            {
                if (!readElement(this) && depth < level)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Skips the remaining elements of the current array and reads its ']'.
        /// </summary>
        public void ReadArrayEnd()
        {
            // Elements already read leave isCommaRequired set, so each Skip first consumes the
            // comma before the next element.
            while (!TryReadEnd(']'))
            {
                Skip();
            }
        }
    }
}
