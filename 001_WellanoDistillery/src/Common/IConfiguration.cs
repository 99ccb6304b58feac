namespace Wellano.Distillery.Common {
    using System.Collections.Specialized;
    using JetBrains.Annotations;
    using Wellano.Distillery.Destinations;
    using Wellano.Logging;
    using Wellano.Licensing;

    /// <summary>
    ///     Common configuration postulated by this application.
    /// </summary>
    public interface IConfiguration {
        /// <summary>
        ///     Gets licensed Distillery component name value (from the license module registry to use).
        /// </summary>
        LicenseComponent ComponentName { get; }

        /// <summary>
        ///     Gets a value indicating whether the preview should retrieve real data from the database (i.e., not just empty column
        ///     names).
        /// </summary>
        /// <value><c>true</c> if get data from database in preview; otherwise, <c>false</c>.</value>
        bool UseRealDataForPreview { get; }

        /// <summary>
        ///     Gets or sets the rows to be extracted when in preview (if supported by particular destination).
        /// </summary>
        /// <value>The preview rows count. If zero, the destination may want to use a default setting.</value>
        int PreviewRowsCount { get; set; }

        /// <summary>
        ///     Gets a value indicating whether cache clearance should be performed in the View -> Server/Database and Report ->
        ///     Metadata modes. I.e., reconstruct the content.xtr and all MD###XX##### files.
        /// </summary>
        /// <value><c>true</c> if reread requested; otherwise, <c>false</c>.</value>
        bool ClearCacheRequested { get; }

        /// <summary>
        ///     Gets a value indicating whether cache should be enabled.
        /// </summary>
        /// <value><c>true</c> if is cache enabled; otherwise, <c>false</c>.</value>
        bool CacheEnabled { get; }

        /// <summary>
        ///     Gets basic parameters.
        /// </summary>
        RunParameterCollection BasicParameters { get; }

        /// <summary>
        ///     Gets parameters defined in definition (XML file, job directory).
        /// </summary>
        RunParameterCollection DefinitionParameters { get; }

        /// <summary>
        ///     Gets custom parameters defined by variables (usages of which are defined in definition).
        /// </summary>
        RunParameterCollection CustomParameters { get; }

        /// <summary>
        ///     Gets the column transformation settings, that is common settings for transforming column values (table, query, BWCube)
        /// </summary>
        ColumnPositionTransformation Transformation { get; }

        /// <summary>
        ///     Overrides basic parameters. Done on bootstrap.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <param name="logger">The logger.</param>
        void OverrideBasicParameters([NotNull] NameValueCollection arguments, [NotNull] LoggerBase logger);

        /// <summary>
        ///     Overrides other parameters. Done when reading the job definition.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <param name="destinationDefinition">The destination definition.</param>
        /// <param name="logger">The logger.</param>
        void OverrideOtherParameters(NameValueCollection arguments, IDestinationDefinition destinationDefinition, LoggerBase logger);

        /// <summary>
        ///     Adjusts the configuration for live data preview.
        /// </summary>
        void AdjustForLiveDataPreview();
    }
}
