namespace Xtract.Common.Storage {
    using System.Data;
    using System.IO;
    using XtractKernel.Extractors;

    /// <summary>
    ///     Storage providing freely configurable properties and settings required during the runtime. Meant to be different
    ///     to <see cref="IDefinition" />, as it allows freer configuration, and poses less restrictions
    ///     on when and how the values are changed.
    /// </summary>
    public interface IStorage {
        /// <summary>
        ///     Sets the XML to init calculation.
        /// </summary>
        /// <param name="xml">The XML.</param>
        void SetXML(string xml);

        /// <summary>
        ///     Gets the property value.
        /// </summary>
        /// <param name="PropName">Name of the property.</param>
        /// <returns>Property Value</returns>
        string GetProp(string PropName);

        /// <summary>
        ///     Gets the property value integer.
        /// </summary>
        /// <param name="PropName">Name of the property.</param>
        /// <returns>Property Value</returns>
        int GetPropInt(string PropName);

        /// <summary>
        ///     Gets the property value boolean.
        /// </summary>
        /// <param name="PropName">Name of the property.</param>
        /// <returns>Property Value</returns>
        bool GetPropBool(string PropName);

        /// <summary>
        ///     Sets the property value.
        /// </summary>
        /// <param name="PropName">Name of the property.</param>
        /// <param name="PropValue">Value to set.</param>
        void SetProp(string PropName, object PropValue);

        /// <summary>
        ///     Creates the new definition.
        /// </summary>
        /// <returns>The new definition.</returns>
        IDefinition CreateDefinition();

        /// <summary>
        ///     Writes the XML to the specified path.
        /// </summary>
        /// <param name="path">The path to write to.</param>
        void WriteXml(string path);

        /// <summary>
        ///     Reads the XML from the specified path.
        /// </summary>
        /// <param name="path">The path to read from.</param>
        /// <returns>The read mode.</returns>
        XmlReadMode ReadXml(string path);

        /// <summary>
        ///     Reads the XML from the TextReader.
        /// </summary>
        /// <param name="reader">The reader to read from.</param>
        /// <returns>The read mode.</returns>
        XmlReadMode ReadXml(TextReader reader);

        /// <summary>
        ///     Returns a string containing the XML storage data.
        /// </summary>
        /// <returns>XmlString</returns>
        string GetXml();
    }
}
