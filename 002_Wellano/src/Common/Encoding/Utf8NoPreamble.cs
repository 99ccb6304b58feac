using System.Text;

namespace Wellano.Common.Encoding
{
    /// <summary>
    /// UTF-8 that writes no byte order mark.
    /// </summary>
    public sealed class Utf8NoPreamble : UTF8Encoding
    {
        /// <summary>
        /// Prevents a default instance of the <see cref="Utf8NoPreamble" /> class from being created.
        /// </summary>
        private Utf8NoPreamble()
            : base(false)
        {
        }

        /// <summary>
        /// Gets a <see cref="Utf8NoPreamble"/> instance.
        /// </summary>
        /// <value>A UTF-8 instance that does not apply a Byte Order Mask.</value>
        public static Utf8NoPreamble Instance { get; } = new Utf8NoPreamble();

        /// <summary>
        /// Gets a friendly name of the encoding if available.
        /// </summary>
        public override string EncodingName => "UTF-8 without preamble";
    }
}
