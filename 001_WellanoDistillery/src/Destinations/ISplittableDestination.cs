namespace Wellano.Distillery.Destinations {
    using System.IO;

    /// <summary>
    ///     Splittable version of a <see cref="IDestination" />. Its output may be split into multiple parts.
    /// </summary>
    public interface ISplittableDestination : IDestination {
        /// <summary>
        ///     Prepares this destination for part of its results.
        /// </summary>
        /// <param name="outputStream">Output stream to redirect results to.</param>
        void PreparePart(Stream outputStream);

        /// <summary>
        ///     Called when a part is finished.
        /// </summary>
        void FinalizePart();
    }
}
