namespace Wellano.Distillery.Common {
    using System;

    /// <summary>
    ///     Command-line parameter representing flag (true-false; no additional value). If command-line switch from this type is
    ///     used, the value gets true.
    /// </summary>
    public sealed class RunParameterFlag : RunParameterBase<bool> {
        /// <summary>
        ///     Initializes a new instance of the <see cref="RunParameterFlag" /> class.
        /// </summary>
        /// <param name="name">Parameter name. Must not be empty.</param>
        /// <param name="description">Parameter purpose and effect. Must not be <see langword="null" />.</param>
        /// <param name="propertyName">Property name, must not be <see langword="null" />.</param>
        /// <param name="defaultValue">Default value.</param>
        public RunParameterFlag(string name, string description, string propertyName, bool defaultValue) : base(
            name,
            description,
            propertyName,
            defaultValue) { }

        /// <summary>
        ///     Gets parameter type.
        /// </summary>
        /// <value>The type.</value>
        public override string Type => "Flag";

        /// <summary>
        ///     Attempts to parse the given string.
        /// </summary>
        /// <param name="s">The string representation of a Boolean value such as Boolean literal or number.</param>
        /// <param name="parsed">
        ///     When this method returns, contains the Boolean value equivalent to the value represented by the value
        ///     parameter, if the conversion succeeded, or <see langword="false" /> if the conversion failed.  The conversion fails
        ///     if the <paramref name="s" /> is empty, contains an invalid value, or represents a number less than
        ///     <see cref="int.MinValue" /> or greater than <see cref="int.MaxValue" />.
        /// </param>
        /// <returns>
        ///     <see langword="true" /> if the value was parsed and converted; <see langword="false" /> otherwise.
        /// </returns>
        public static bool TryParse(string s, out bool parsed) {
            // The out value must still be assigned before returning.
            if (string.IsNullOrEmpty(s)) {
                parsed = false;
                return false;
            }

            //// simple parse

            if (bool.TryParse(s, out parsed)) {
                // bool.TryParse accepts "true" and "false" in any case and tolerates surrounding
                // white space.
                return true;
            }

            if (int.TryParse(s, out var parsedInt)) {
                // Only positive numbers count as true. "0" and "-1" both give false.
                parsed = parsedInt > 0;
                return true;
            }

            //// Tcl/TK style

            s = s.Trim();
            // Trimmed here because the steps above already handle white space on their own.
            if (0 == string.Compare(s, "on", StringComparison.OrdinalIgnoreCase)
             || 0 == string.Compare(s, "yes", StringComparison.OrdinalIgnoreCase)) {
                parsed = true;
                return true;
            }

            if (0 == string.Compare(s, "off", StringComparison.OrdinalIgnoreCase)
             || 0 == string.Compare(s, "no", StringComparison.OrdinalIgnoreCase)) {
                parsed = false;
                return true;
            }

            // Any other text is rejected, and parsed keeps the value false set by bool.TryParse.
            return false;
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
                // Value is kept on failure, so an invalid switch leaves the previous setting in
                // place.
                Value = parsed;
            }

            return success;
        }
    }
}
