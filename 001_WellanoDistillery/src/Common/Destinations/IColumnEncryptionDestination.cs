namespace Wellano.Distillery.Common.Destinations {
    using System.Collections.Generic;
    using Wellano.Distillery.Destinations;
    using Wellano.Extractors.Common;

    /// <summary>
    ///     Needs to send the Encryption Metadata to the destination if required.
    /// </summary>
    public interface IColumnEncryptionDestination {
        /// <summary>
        ///     Sends the Encryption Metadata to the destination that it knows how to collect it (i.e Upload a File, Call an API)
        /// </summary>
        /// <param name="encryptedSessionKey">The byte[] of the encrypted Session Key.</param>
        /// <param name="plaintextColumns">Columns that the destination should encypt their data.</param>
        void UploadEncryptionMetadata(
            in byte[] encryptedSessionKey,
            in IList<ResultColumn> plaintextColumns);
    }
}
