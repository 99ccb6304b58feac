namespace Wellano.Distillery.Destinations {
    /// <summary>
    ///     Interface for converters
    /// </summary>
    public interface IConverter {
        /// <summary>
        ///     Convert the value according to the type.
        /// </summary>
        /// <param name="value">A value that should be converted.</param>
        /// <param name="abapType">The <see cref="ERPConnect.AbapType" /> of this value.</param>
        /// <param name="isDate">
        ///     Bool Parameter that indicates if the AbapType was converted to
        ///     <see cref="System.DateTime" />
        /// </param>
        /// <returns>The converted value.</returns>
        object Convert(object value, ERPConnect.AbapType abapType, bool isDate);

        /// <summary>
        ///     Does the conversion based the type of the columnIndex.
        /// </summary>
        /// <param name="columnIndex">Position of the column</param>
        /// <param name="value">value to convert</param>
        /// <returns>The converted value.</returns>
        object Convert(int columnIndex, object value);
    }
}
