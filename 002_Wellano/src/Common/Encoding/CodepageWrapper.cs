using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;

namespace Wellano.Common.Encoding
{
    /// <summary>
    /// Encoding that passes every call on to the system encoding for a code page, so subclasses can
    /// change the name or the preamble.
    /// </summary>
    internal class CodepageWrapper : System.Text.Encoding
    {
        private readonly System.Text.Encoding encoding;

        public CodepageWrapper(int codepage)
            : base(codepage)
        {
            // Fetches the system encoding for the code page; this throws if the code page is not
            // available.
            encoding = System.Text.Encoding.GetEncoding(codepage);

            // sets base to private member
            typeof(System.Text.Encoding).GetField("encoderFallback", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(this, encoding.EncoderFallback);
            // The base constructor gives default fallbacks; setting the private base fields
            // through reflection makes this wrapper report the same fallbacks as the encoding it
            // wraps. This depends on those field names in the framework's Encoding class.
            typeof(System.Text.Encoding).GetField("decoderFallback", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(this, encoding.DecoderFallback);
        }

        /// <summary>When overridden in a derived class, calculates the number of bytes produced by encoding a set of characters from the specified character array.</summary>
        /// <param name="chars">The character array containing the set of characters to encode./// </param>
        /// <param name="index">The index of the first character to encode.</param>
        /// <param name="count">The number of characters to encode.</param>
        /// <returns>The number of bytes produced by encoding the specified characters.</returns>
        public override int GetByteCount(char[] chars, int index, int count) => encoding.GetByteCount(chars, index, count);

        /// <summary>When overridden in a derived class, encodes a set of characters from the specified character array into the specified byte array.</summary>
        /// <param name="chars">The character array containing the set of characters to encode. </param>
        /// <param name="charIndex">The index of the first character to encode.</param>
        /// <param name="charCount">The number of characters to encode.</param>
        /// <param name="bytes">The byte array to contain the resulting sequence of bytes.</param>
        /// <param name="byteIndex">The index at which to start writing the resulting sequence of bytes.</param>
        /// <returns>The actual number of bytes written into bytes.</returns>
        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex) =>
            encoding.GetBytes(chars, charIndex, charCount, bytes, byteIndex);

        /// <summary>When overridden in a derived class, calculates the number of characters produced by decoding a sequence of bytes from the specified byte array.</summary>
        /// <param name="bytes">The byte array containing the sequence of bytes to decode./// </param>
        /// <param name="index">The index of the first byte to decode.</param>
        /// <param name="count">The number of bytes to decode.</param>
        /// <returns>The number of characters produced by decoding the specified sequence of bytes.</returns>
        public override int GetCharCount(byte[] bytes, int index, int count) => encoding.GetCharCount(bytes, index, count);

        /// <summary>When overridden in a derived class, decodes a sequence of bytes from the specified byte array into the specified character array.</summary>
        /// <param name="bytes">The byte array containing the sequence of bytes to decode. </param>
        /// <param name="byteIndex">The index of the first byte to decode.</param>
        /// <param name="byteCount">The number of bytes to decode.</param>
        /// <param name="chars">The character array to contain the resulting set of characters. </param>
        /// <param name="charIndex">The index at which to start writing the resulting set of characters.</param>
        /// <returns>The actual number of characters written into chars.</returns>
        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex) =>
            encoding.GetChars(bytes, byteIndex, byteCount, chars, charIndex);

        /// <summary>When overridden in a derived class, calculates the maximum number of bytes produced by encoding the specified number of characters.</summary>
        /// <param name="charCount">The number of characters to encode.</param>
        /// <returns>The maximum number of bytes produced by encoding the specified number of characters.</returns>
        public override int GetMaxByteCount(int charCount) => encoding.GetMaxByteCount(charCount);

        /// <summary>When overridden in a derived class, calculates the maximum number of characters produced by decoding the specified number of bytes.</summary>
        /// <param name="byteCount">The number of bytes to decode.</param>
        /// <returns>The maximum number of characters produced by decoding the specified number of bytes.</returns>
        public override int GetMaxCharCount(int byteCount) => encoding.GetMaxCharCount(byteCount);

        /// <summary>When overridden in a derived class, gets a value indicating the name of the encoding used to store data to be sent to the client.</summary>
        /// <returns>The name of the encoding used to store data to be sent to the client.</returns>
        public override string BodyName => encoding.BodyName;

        /// <summary>When overridden in a derived class, creates a shallow copy of the current <see cref="T:System.Text.Encoding" /> object.</summary>
        /// <returns>A copy of the current <see cref="T:System.Text.Encoding" /> object.</returns>
        public override object Clone() => this.encoding.Clone();

        /// <summary>When overridden in a derived class, gets the code page identifier of the current <see cref="T:System.Text.Encoding" />.</summary>
        /// <returns>The code page identifier of the current <see cref="T:System.Text.Encoding" />.</returns>
        public override int CodePage => encoding.CodePage;

        /// <summary>When overridden in a derived class, gets the human-readable description of the current encoding.</summary>
        /// <returns>The human-readable description of the current <see cref="T:System.Text.Encoding" />.</returns>
        public override string EncodingName => encoding.EncodingName;

        /// <summary>Determines whether the specified <see cref="T:System.Object" /> is equal to the current <see cref="T:System.Text.Encoding" />.</summary>
        /// <param name="value">The <see cref="T:System.Object" /> to compare with the current <see cref="T:System.Text.Encoding" />. </param>
        /// <returns>true if <paramref name="value" /> is equal to the current <see cref="T:System.Text.Encoding" />; otherwise, false.</returns>
        public override bool Equals(object value) => encoding.Equals(value);

        /// <summary>When overridden in a derived class, calculates the number of bytes produced by encoding a set of characters starting at the specified character pointer.</summary>
        /// <param name="chars">A pointer to the first character to encode.</param>
        /// <param name="count">The number of characters to encode.</param>
        /// <returns>The number of bytes produced by encoding the specified characters.</returns>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Field is private.")]
        public override unsafe int GetByteCount(char* chars, int count) => encoding.GetByteCount(chars, count);

        /// <summary>When overridden in a derived class, calculates the number of bytes produced by encoding all the characters in the specified character array.</summary>
        /// <param name="chars">The character array containing the characters to encode.</param>
        /// <returns>The number of bytes produced by encoding all the characters in the specified character array.</returns>
        public override int GetByteCount(char[] chars) => encoding.GetByteCount(chars);

        /// <summary>When overridden in a derived class, calculates the number of bytes produced by encoding the characters in the specified <see cref="T:System.String" />.</summary>
        /// <param name="s">The <see cref="T:System.String" /> containing the set of characters to encode.</param>
        /// <returns>The number of bytes produced by encoding the specified characters.</returns>
        public override int GetByteCount(string s) => encoding.GetByteCount(s);

        /// <summary>When overridden in a derived class, encodes a set of characters starting at the specified character pointer into a sequence of bytes that are stored starting at the specified byte pointer.</summary>
        /// <param name="chars">A pointer to the first character to encode.</param>
        /// <param name="charCount">The number of characters to encode.</param>
        /// <param name="bytes">A pointer to the location at which to start writing the resulting sequence of bytes.</param>
        /// <param name="byteCount">The maximum number of bytes to write.</param>
        /// <returns>The actual number of bytes written at the location indicated by the bytes parameter.</returns>
        /// <exception cref="T:System.ArgumentException">
        /// <paramref name="bytes" /> is null.
        /// -or-
        /// <paramref name="bytes" /> is not large enough to hold the complete sequence of bytes. For a reliable method of calculating the required capacity, see <see cref="Overload:System.Text.Encoding.GetByteCount" /> and <see cref="Overload:System.Text.Encoding.GetMaxCharCount" />.</exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// <paramref name="charCount" /> or <paramref name="byteCount" /> is less than zero.</exception>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Field is private.")]
        public override unsafe int GetBytes(char* chars, int charCount, byte* bytes, int byteCount) => encoding.GetBytes(chars, charCount, bytes, byteCount);

        /// <summary>When overridden in a derived class, encodes all the characters in the specified character array into a sequence of bytes.</summary>
        /// <param name="chars">The character array containing the characters to encode.</param>
        /// <returns>A byte array containing the results of encoding the specified set of characters.</returns>
        public override byte[] GetBytes(char[] chars) => encoding.GetBytes(chars);

        /// <summary>When overridden in a derived class, encodes a set of characters from the specified character array into a sequence of bytes.</summary>
        /// <param name="chars">The character array containing the set of characters to encode.</param>
        /// <param name="index">The index of the first character to encode.</param>
        /// <param name="count">The number of characters to encode.</param>
        /// <returns>A byte array containing the results of encoding the specified set of characters.</returns>
        public override byte[] GetBytes(char[] chars, int index, int count) => encoding.GetBytes(chars, index, count);

        /// <summary>When overridden in a derived class, encodes all the characters in the specified string into a sequence of bytes.</summary>
        /// <param name="s">The string containing the characters to encode.</param>
        /// <returns>A byte array containing the results of encoding the specified set of characters.</returns>
        public override byte[] GetBytes(string s) => encoding.GetBytes(s);

        /// <summary>When overridden in a derived class, encodes a set of characters from the specified <see cref="T:System.String" /> into the specified byte array.</summary>
        /// <param name="s">The <see cref="T:System.String" /> containing the set of characters to encode.</param>
        /// <param name="charIndex">The index of the first character to encode.</param>
        /// <param name="charCount">The number of characters to encode.</param>
        /// <param name="bytes">The byte array to contain the resulting sequence of bytes.</param>
        /// <param name="byteIndex">The index at which to start writing the resulting sequence of bytes.</param>
        /// <returns>The actual number of bytes written into bytes.</returns>
        public override int GetBytes(string s, int charIndex, int charCount, byte[] bytes, int byteIndex) => encoding.GetBytes(s, charIndex, charCount, bytes, byteIndex);

        /// <summary>Calculates the number of characters produced by decoding a sequence of bytes starting at the specified byte pointer.</summary>
        /// <param name="bytes">A pointer to the first byte to decode.</param>
        /// <param name="count">The number of bytes to decode.</param>
        /// <returns>The number of characters produced by decoding the specified sequence of bytes.</returns>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Field is private.")]
        public override unsafe int GetCharCount(byte* bytes, int count) => encoding.GetCharCount(bytes, count);

        /// <summary>When overridden in a derived class, calculates the number of characters produced by decoding all the bytes in the specified byte array.</summary>
        /// <param name="bytes">The byte array containing the sequence of bytes to decode.</param>
        /// <returns>The number of characters produced by decoding the specified sequence of bytes.</returns>
        public override int GetCharCount(byte[] bytes) => encoding.GetCharCount(bytes);

        /// <summary>When overridden in a derived class, decodes a sequence of bytes starting at the specified byte pointer into a set of characters that are stored starting at the specified character pointer.</summary>
        /// <param name="bytes">A pointer to the first byte to decode.</param>
        /// <param name="byteCount">The number of bytes to decode.</param>
        /// <param name="chars">A pointer to the location at which to start writing the resulting set of characters.</param>
        /// <param name="charCount">The maximum number of characters to write.</param>
        /// <returns>The actual number of characters written at the location indicated by the chars parameter.</returns>
        /// <exception cref="T:System.ArgumentNullException">
        /// <paramref name="chars" /> is null.
        /// -or-
        /// <paramref name="chars" /> is not large enough to hold the resulting set of characters. For a reliable method of calculating the required capacity, see <see cref="Overload:System.Text.Encoding.GetCharCount" /> and <see cref="Overload:System.Text.Encoding.GetMaxCharCount" />.</exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// <paramref name="byteCount" /> or <paramref name="charCount" /> is less than zero.</exception>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Field is private.")]
        public override unsafe int GetChars(byte* bytes, int byteCount, char* chars, int charCount) => encoding.GetChars(bytes, byteCount, chars, charCount);

        /// <summary>When overridden in a derived class, decodes all the bytes in the specified byte array into a set of characters.</summary>
        /// <param name="bytes">The byte array containing the sequence of bytes to decode.</param>
        /// <returns>A character array containing the results of decoding the specified sequence of bytes.</returns>
        public override char[] GetChars(byte[] bytes) => encoding.GetChars(bytes);

        /// <summary>When overridden in a derived class, decodes a sequence of bytes from the specified byte array into a set of characters.</summary>
        /// <param name="bytes">The byte array containing the sequence of bytes to decode.</param>
        /// <param name="index">The index of the first byte to decode.</param>
        /// <param name="count">The number of bytes to decode.</param>
        /// <returns>A character array containing the results of decoding the specified sequence of bytes.</returns>
        public override char[] GetChars(byte[] bytes, int index, int count) => encoding.GetChars(bytes, index, count);

        /// <summary>When overridden in a derived class, obtains a decoder that converts an encoded sequence of bytes into a sequence of characters.</summary>
        /// <returns>A <see cref="T:System.Text.Decoder" /> that converts an encoded sequence of bytes into a sequence of characters.</returns>
        public override Decoder GetDecoder() => encoding.GetDecoder();

        /// <summary>When overridden in a derived class, obtains an encoder that converts a sequence of Unicode characters into an encoded sequence of bytes.</summary>
        /// <returns>An <see cref="T:System.Text.Encoder" /> that converts a sequence of Unicode characters into an encoded sequence of bytes.</returns>
        public override Encoder GetEncoder() => encoding.GetEncoder();

        /// <summary>Returns the hash code for this instance.</summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode() => encoding.GetHashCode();

        /// <summary>Returns a sequence of bytes that specifies the encoding used.</summary>
        /// <returns>A byte array.</returns>
        public override byte[] GetPreamble() => encoding.GetPreamble();

        /// <summary>Decodes all the bytes in the specified byte array into a string.</summary>
        /// <param name="bytes">The byte array containing the sequence of bytes to decode.</param>
        /// <returns>A <see cref="T:System.String" /> containing the results of decoding the specified sequence of bytes.</returns>
        public override string GetString(byte[] bytes) => encoding.GetString(bytes);

        /// <summary>Decodes a range of bytes from a byte array into a string.</summary>
        /// <param name="bytes">The byte array containing the sequence of bytes to decode.</param>
        /// <param name="index">The index of the first byte to decode.</param>
        /// <param name="count">The number of bytes to decode.</param>
        /// <returns>A <see cref="T:System.String" /> containing the results of decoding the specified sequence of bytes.</returns>
        public override string GetString(byte[] bytes, int index, int count) => encoding.GetString(bytes, index, count);

        /// <summary>When overridden in a derived class, gets a name for the current encoding that can be used with mail agent body tags.</summary>
        /// <returns>The mail agent body tag name for this <see cref="T:System.Text.Encoding" />.</returns>
        public override string HeaderName => encoding.HeaderName;

        /// <summary>Returns a value indicating whether a specified Unicode normalization form is always normalized.</summary>
        /// <param name="form">The Unicode normalization form to test for.</param>
        /// <returns>true if the text is always normalized after applying the specified normalization form; otherwise, false.</returns>
        public override bool IsAlwaysNormalized(NormalizationForm form) => encoding.IsAlwaysNormalized(form);

        /// <summary>When overridden in a derived class, gets a value indicating whether the current encoding can be used by browser clients for displaying content.</summary>
        /// <returns>true if the encoding can be used for displaying content; otherwise, false.</returns>
        public override bool IsBrowserDisplay => encoding.IsBrowserDisplay;

        /// <summary>When overridden in a derived class, gets a value indicating whether the current encoding can be used by browser clients for saving content.</summary>
        /// <returns>true if the current encoding can be used for saving content; otherwise, false.</returns>
        public override bool IsBrowserSave => encoding.IsBrowserSave;

        /// <summary>When overridden in a derived class, gets a value indicating whether the current encoding can be used by mail and news clients for displaying content.</summary>
        /// <returns>true if the encoding can be used for displaying content; otherwise, false.</returns>
        public override bool IsMailNewsDisplay => encoding.IsMailNewsDisplay;

        /// <summary>When overridden in a derived class, gets a value indicating whether the current encoding can be used by mail and news clients for saving content.</summary>
        /// <returns>true if the current encoding can be used for saving content; otherwise, false.</returns>
        public override bool IsMailNewsSave => encoding.IsMailNewsSave;

        /// <summary>When overridden in a derived class, gets a value indicating whether the current encoding uses single-byte code points.</summary>
        /// <returns>true if the current encoding uses single-byte code points; otherwise, false.</returns>
        public override bool IsSingleByte => encoding.IsSingleByte;

        /// <summary>Returns a string that represents the current <see cref="T:System.Object" />.</summary>
        /// <returns>A string representing the current <see cref="T:System.Object" />.</returns>
        public override string ToString() => encoding.ToString();

        /// <summary>When overridden in a derived class, gets a name for the current encoding that can be used with mail agent header tags.</summary>
        /// <returns>The mail agent header name for the current <see cref="T:System.Text.Encoding" />.</returns>
        public override string WebName => encoding.WebName;

        /// <summary>When overridden in a derived class, gets the Windows operating system code page that most closely corresponds to the current encoding.</summary>
        /// <returns>The Windows operating system code page that most closely corresponds to the current <see cref="T:System.Text.Encoding" />.</returns>
        public override int WindowsCodePage => encoding.WindowsCodePage;
    }
}
