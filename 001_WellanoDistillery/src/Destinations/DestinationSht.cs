namespace Wellano.Distillery.Destinations {
    using System.IO;

    /// <summary>
    ///     Enum to determine what action to take if the file already exists.
    /// </summary>
    public enum ExistingFileAction {
        /// <summary>
        ///     None (noop)
        /// </summary>
        None = 0,
        /// <summary>
        ///     Will do an overwrite of existing file.
        /// </summary>
        Replace,
        /// <summary>
        ///     Will throw an error and the run will be aborted.
        /// </summary>
        Abort
    }

    /// <summary>
    ///     File size limit type for row based destintions
    /// </summary>
    public enum FileSizeUnit {
        /// <summary>
        ///     File size in MB is used as the threshold
        /// </summary>
        MB,

        /// <summary>
        ///     Line count is used at the threshold
        /// </summary>
        Lines
    }
}
