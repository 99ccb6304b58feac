using System.Text;

namespace Wellano.Common.Encoding
{
    /// <summary>
    /// Class that wraps the public encoding.
    /// </summary>
    internal sealed class Gb18030NoPreamble : CodepageWrapper
    {
        /// <summary>
        /// Prevents a default instance of the <see cref="Gb18030NoPreamble" /> class from being created.
        /// </summary>
        private Gb18030NoPreamble()
            : base(54936)
        {
        }

        /// <summary>
        /// Gets a <see cref="Gb18030NoPreamble"/> instance that does not ignore invalid bytes.
        /// </summary>
        /// <value>A GB18030 instance that does not apply a Byte Order Mask and does not ignore invalid bytes.</value>
        public static Gb18030NoPreamble Instance { get; } = new Gb18030NoPreamble();

        /// <summary>
        /// Gets a friendly name of the encoding if available.
        /// </summary>
        public override string EncodingName => "GB18030 without preamble";
    }
}
