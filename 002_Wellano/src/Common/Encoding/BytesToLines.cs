/*
 * Lets DataToLines split raw bytes into lines; TokenSize 1 makes its Buffer.BlockCopy copy one
 * byte per element.
 */
namespace Wellano.Common.Encoding
{
    internal class BytesToLines : DataToLines<byte>
    {
        /// <inheritdoc/>
        protected override byte Cr { get; } = 0x0d;

        /// <inheritdoc/>
        protected override byte Lf { get; } = 0x0a;

        /// <inheritdoc/>
        protected override int TokenSize { get; } = 1;
    }
}
