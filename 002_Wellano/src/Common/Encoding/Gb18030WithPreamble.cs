namespace Wellano.Common.Encoding
{
    /// <summary>
    /// Class that wraps the public encoding.
    /// </summary>
    internal sealed class Gb18030WithPreamble : CodepageWrapper
    {
        /// <summary>
        /// The preamble bytes written for this encoding; they are returned instead of the wrapped
        /// encoding's preamble.
        /// </summary>
        private static readonly byte[] preamble = { 0x84, 0x31, 0x95, 0x33 };

        /// <summary>
        /// Prevents a default instance of the <see cref="Gb18030WithPreamble" /> class from being created.
        /// </summary>
        private Gb18030WithPreamble()
            : base(54936)
        {
        }

        /// <summary>
        /// Gets a <see cref="Gb18030WithPreamble"/> instance that does not ignore invalid bytes.
        /// </summary>
        /// <value>A GB18030 instance that applies a Byte Order Mask and does not ignore invalid bytes.</value>
        public static Gb18030WithPreamble Instance { get; } = new Gb18030WithPreamble();

        /// <summary>
        ///  Gets the preamble of the encoding.
        /// </summary>
        /// <returns>
        /// the preamble bytes if any.
        /// </returns>
        public override byte[] GetPreamble() => preamble;

        /// <summary>
        /// Gets a friendly name of the encoding if available.
        /// </summary>
        public override string EncodingName => "GB18030 with preamble";
    }
}
