namespace Wellano.Distillery.Destinations {
    /// <summary>
    ///     Naming mode for SAP Objects
    /// </summary>
    public enum ObjectNamingMode {
        /// <summary>
        ///     No Mode will be used
        /// </summary>
        None,
        /// <summary>
        ///     A custom mode will be used
        /// </summary>
        Custom,
        /// <summary>
        ///     The Object Naming will be set to the SAP Table name
        /// </summary>
        SAPObject,
        /// <summary>
        ///     The Object Naming will be set to the extraction name
        /// </summary>
        ExtractionName
    }
}
