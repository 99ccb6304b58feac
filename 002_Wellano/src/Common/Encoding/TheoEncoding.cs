using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Wellano.Common.Encoding
{
    /// <summary>
    /// The text encodings offered by the encoding drop-downs, shown by their EncodingName. The
    /// instances stay the same, so a selected item can be found again in the list.
    /// </summary>
    public static class TheoEncoding
    {
        /// <summary>
        /// Encodings that write their preamble, if they have one.
        /// </summary>
        public static IList<System.Text.Encoding> EncodingsWithPreamble { get; } =
            new ReadOnlyCollection<System.Text.Encoding>(new System.Text.Encoding[]
            {
                new CodepageWrapper(65001),
                new CodepageWrapper(1200),
                Gb18030WithPreamble.Instance,
                new CodepageWrapper(1252),
                new CodepageWrapper(20127)
            });

        /// <summary>
        /// Encodings that write no preamble.
        /// </summary>
        public static IList<System.Text.Encoding> EncodingsNoPreamble { get; } =
            new ReadOnlyCollection<System.Text.Encoding>(new System.Text.Encoding[]
            {
                Utf8NoPreamble.Instance,
                Gb18030NoPreamble.Instance,
                new CodepageWrapper(1252),
                new CodepageWrapper(20127)
            });
    }
}
