namespace Wellano.Setup
{
    /// <summary>
    /// The type flag of a tar header.
    /// </summary>
    internal enum TarArchiveEntryType
    {
        Normal = '0',
        Directory = '5'
    }
}
