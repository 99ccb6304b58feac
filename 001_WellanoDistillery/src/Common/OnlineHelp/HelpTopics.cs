namespace Wellano.Distillery.Common.OnlineHelp {
    /// <summary>
    /// Enum for all helptopics used in distillery
    /// </summary>
    public enum HelpTopics {
        ///<summary>
        ///Documentation
        /// </summary>
        HelpEN = 0,

        /// <summary>
        /// Table extraction
        /// </summary>
        TableHelpEN = 1,
        /// <summary>
        /// Table Preferences
        /// </summary>
        TablePreferencesHelpEN = 2,
        /// <summary>
        /// General Options and Connection Properties
        /// </summary>
        GeneralSettingsHelpEN = 3,
        /// <summary>
        /// BAPI extraction
        /// </summary>
        BapiHelpEN = 4,
        /// <summary>
        /// Edit BAPI Structures
        /// </summary>
        BapiStructureEditHelpEN = 5,
        /// <summary>
        /// BW InfoCube extraction
        /// </summary>
        BWCubeHelpEN = 6,
        /// <summary>
        /// BW InfoCube Preferences
        /// </summary>
        BWCubePreferencesHelpEN = 7,
        /// <summary>
        /// SAP Delta Queue extraction
        /// </summary>
        DeltaQHelpEN = 8,
        /// <summary>
        /// SAP Delta Queue Options
        /// </summary>
        DeltaQPreferencesHelpEN = 9,
        /// <summary>
        /// User Management
        /// </summary>
        UserManagementHelpEN = 10,
        /// <summary>
        /// Hierarchy
        /// </summary>
        HierarchyMainHelpEN = 11,
        /// <summary>
        /// Hierarchy Preferences
        /// </summary>
        HierarchyPreferencesHelpEN = 12,
        /// <summary>
        /// ODP extraction
        /// </summary>
        OHSHelpEN = 13,
        /// <summary>
        /// ODP Preferences
        /// </summary>
        OHSPreferencesHelpEN = 14,
        /// <summary>
        /// Query extraction
        /// </summary>
        QueryHelpEN = 15,
        /// <summary>
        /// Query preferences
        /// </summary>
        QueryPreferencesHelpEN = 16,
        /// <summary>
        /// ABAP Report extraction
        /// </summary>
        ReportHelpEN = 17,
        /// <summary>
        /// ABAP Report Preferences
        /// </summary>
        ReportPreferencesHelpEN = 18,
        /// <summary>
        /// Log File
        /// </summary>
        ServerSettingsHelpEN = 19,
        /// <summary>
        /// Documentation German
        /// </summary>
        HelpDE = 20,
        /// <summary>
        /// Users and Connections
        /// </summary>
        SourceSettingsHelpEN = 21,
        /// <summary>
        /// New Extraction
        /// </summary>
        NewExtractionHelpEN = 22,
        /// <summary>
        /// Job Parameters
        /// </summary>
        GeneraltSettingsHelpEN2 = 23,
        /// <summary>
        /// SQL Server
        /// </summary>
        SQLServerHelpEN = 24,
        /// <summary>
        /// Azure Data Lake Storage Gen2
        /// </summary>
        AzureStorageHelpEN = 25,
        /// <summary>
        /// Power BI Dataset API
        /// </summary>
        PBIHelpEN = 26,
        /// <summary>
        /// Amazon S3
        /// </summary>
        AWSS3HelpEN = 27,
        /// <summary>
        /// Flat file/CSV
        /// </summary>
        FlatFileCSVHelpEN = 28,
        /// <summary>
        /// Logs
        /// </summary>
        LogsHelpEN = 29,

        /// <summary>
        /// All destinations
        /// </summary>
        Destinations = 30,
        /// <summary>
        /// Manage destinations
        /// </summary>
        ManagingDestinations = 31,
        /// <summary>
        ///Destinations Details
        /// </summary>
        DestinationDetails = 32,

        /// <summary>
        /// Values are numbered explicitly, so any stored or mapped numbers stay the same when
        /// members are added. New topics go at the end with the next number.
        /// </summary>
        AlteryxDestination = 33,
        /// <summary>
        /// https://learn.microsoft.com/en-us/azure/synapse-analytics/
        /// </summary>
        AzureDwhDestination = 34,
        /// <summary>
        /// https://learn.microsoft.com/en-us/azure/storage/blobs/
        /// </summary>
        AzureBlobDestination = 35,
        /// <summary>
        /// https://www.ibm.com/docs/en/db2
        /// </summary>
        Db2Destination = 36,
        /// <summary>
        /// https://docs.exasol.com/home.htm
        /// </summary>
        ExasolDestination = 37,
        /// <summary>
        /// https://learn.microsoft.com/en-us/dotnet/api/microsoft.visualbasic.fileio.fileopenmode
        /// </summary>
        FileCsvDestination = 38,
        /// <summary>
        /// No summary is given here. Numbering continues in sequence from the member above.
        /// </summary>
        FileJsonDestination = 39,
        /// <summary>
        /// https://cloud.google.com/storage
        /// </summary>
        GcsDestination = 40,
        /// <summary>
        /// https://help.sap.com/docs/HANA_SERVICE_CF/9c0e655c4fcd4f2e9607feed09e46834/8d153eb3fd3e4542a17f29a224d1050d.html?locale=en-US&version=Cloud
        /// </summary>
        HanaDestination = 41,
        /// <summary>
        /// https://hadoop.apache.org/docs/stable/hadoop-project-dist/hadoop-common/FileSystemShell.html#appendToFile
        /// </summary>
        HadoopDestination = 42,
        /// <summary>
        /// https://datatracker.ietf.org/doc/html/rfc4180
        /// </summary>
        CsvDestination = 43,
        /// <summary>
        /// https://www.json.org/json-en.html
        /// </summary>
        JsonDestination = 44,
        /// <summary>
        /// https://www.knime.com/knime-introductory-course/chapter16/section4/google-drive-read-and-write-operations
        /// </summary>
        KnimeDestination = 45,
        /// <summary>
        /// https://dev.mysql.com/doc/
        /// </summary>
        MySqlDestination = 46,
        /// <summary>
        /// https://docs.oracle.com/en/database/oracle/oracle-database/21/
        /// </summary>
        OracleDestination = 47,
        /// <summary>
        /// https://parquet.apache.org/
        /// </summary>
        ParquetDestination = 48,
        /// <summary>
        /// https://www.postgresql.org/docs/current/index.html
        /// </summary>
        PostgreSqlDestination = 49,
        /// <summary>
        /// https://learn.microsoft.com/en-us/power-query/connectorsdk-overview
        /// </summary>
        PowerBIConnectorDestination = 50,
        /// <summary>
        /// https://www.qlik.com/us/products/technology/sdk
        /// </summary>
        QlikDestination = 51,
        /// <summary>
        /// https://docs.aws.amazon.com/redshift/latest/dg/c_redshift-sql.html
        /// </summary>
        RedshiftDestination = 52,
        /// <summary>
        /// https://docs.aws.amazon.com/AmazonS3/latest/API/Welcome.html
        /// </summary>
        S3Destination = 53,
        /// <summary>
        /// https://developer.salesforce.com/docs/atlas.en-us.api_rest.meta/api_rest/resources_list.htm
        /// </summary>
        SalesforceDestination = 54,
        /// <summary>
        /// https://learn.microsoft.com/en-us/sharepoint/dev/sp-add-ins/sharepoint-net-server-csom-jsom-and-rest-api-index
        /// </summary>
        SharePointDestination = 55,
        /// <summary>
        /// https://learn.microsoft.com/en-us/sql/sql-server/?view=sql-server-ver16
        /// </summary>
        SqlServerDestination = 56,
        /// <summary>
        /// https://learn.microsoft.com/en-us/sql/reporting-services/report-server/access-and-deploy-reports-ssrs-native-mode-server?view=sql-server-ver16
        /// </summary>
        SsrsDestination = 57,
        /// <summary>
        /// https://docs.snowflake.com/en/
        /// </summary>
        SnowflakeDestination = 58,
        /// <summary>
        /// https://help.tableau.com/current/online/en-us/connectors.htm
        /// </summary>
        TableauDestination = 59
    }
}
