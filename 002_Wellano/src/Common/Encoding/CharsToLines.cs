namespace Wellano.Common.Encoding
{
    /// <summary>
    /// Splits characters on CR and LF; token size is 2 because BlockCopy counts bytes and a char is
    /// two bytes.
    /// </summary>
    internal sealed class CharsToLines : DataToLines<char>
    {
        /// <inheritdoc />
        protected override char Cr { get; } = '\r';

        /// <inheritdoc/>
        protected override char Lf { get; } = '\n';

        /// <inheritdoc/>
        protected override int TokenSize { get; } = 2;

        /// <inheritdoc />
        public CharsToLines()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="CharsToLines" /> class.</summary>
        /// <param name="rowDelimiter">
        /// The row delimiter to use.
        /// </param>
        public CharsToLines(char rowDelimiter) => Lf = rowDelimiter;
    }
}
