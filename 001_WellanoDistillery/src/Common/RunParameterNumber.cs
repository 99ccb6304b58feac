namespace Wellano.Distillery.Common {
    using System;

    /// <summary>
    ///     Command-line parameter representing number. Subset supporting only integers.
    /// </summary>
    public sealed class RunParameterNumber : RunParameterBase<int> {
        /// <summary>
        ///     Initializes a new instance of the <see cref="RunParameterNumber" /> class.
        /// </summary>
        /// <param name="name">Parameter name. Must not be empty.</param>
        /// <param name="description">Parameter purpose and effect. Must not be <see langword="null" />.</param>
        /// <param name="propertyName">Property name, must not be <see langword="null" />.</param>
        /// <param name="defaultValue">Default value.</param>
        public RunParameterNumber(string name, string description, string propertyName, int defaultValue) : base(name, description, propertyName, defaultValue) { }

        /// <summary>
        ///     Gets parameter type.
        /// </summary>
        /// <value>The type.</value>
        public override string Type => "Number";

        /// <summary>
        ///     Attempts to parse the given string.
        /// </summary>
        /// <param name="s">
        ///     A string containing a number to convert. The string is interpreted using the <see cref="System.Globalization.NumberStyles.Integer" />
        ///     style.
        /// </param>
        /// <param name="parsed">
        ///     When this method returns, contains the 32-bit signed integer value equivalent to the number contained in
        ///     the <paramref name="s" /> parameter, if the conversion succeeded, or zero if the conversion failed. The conversion
        ///     fails if the <paramref name="s" /> parameter is <see langword="null" /> or <see cref="string.Empty" />, is not of the
        ///     correct format, or represents a number less than <see cref="int.MinValue" /> or greater than
        ///     <see cref="int.MaxValue" />.  This parameter is passed uninitialized.
        /// </param>
        /// <returns>
        ///     <see langword="true" /> if the value was parsed and converted; otherwise, <see langword="false" />.
        /// </returns>
        public static bool TryParse(string s, out int parsed) {
            if (string.IsNullOrEmpty(s)) {
                parsed = 0;
                return false;
            }

            // int.TryParse uses the current culture and NumberStyles.Integer, so a value such as
            // "1,000" fails.
            if (!int.TryParse(s, out var parsedInt)) {
                parsed = 0;
                return false;
            }

            parsed = parsedInt;
            return true;
        }

        /// <summary>
        ///     Attempts to parse the given string and tries to assign the value.
        /// </summary>
        /// <param name="s">The string to parse.</param>
        /// <returns>
        ///     <see langword="true" /> if the value was parsed and stored in an internal field with
        ///     <seealso cref="RunParameterBase{T}.Value" /> accessibility; otherwise, <see langword="false" />.
        /// </returns>
        public override bool TryParse(string s) {
            var success = TryParse(s, out var parsed);
            if (success) {
                // Value changes only on success.
                Value = parsed;
            }

            return success;
        }
    }
}
