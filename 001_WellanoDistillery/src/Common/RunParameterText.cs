namespace Wellano.Distillery.Common {
    /// <summary>
    ///     Command-line parameter represented by string.
    /// </summary>
    public sealed class RunParameterText : RunParameterBase<string> {
        /// <summary>
        ///     Initializes a new instance of the <see cref="RunParameterText" /> class.
        /// </summary>
        /// <param name="name">Parameter name. Must not be empty.</param>
        /// <param name="description">Parameter purpose and effect. Must not be <see langword="null" />.</param>
        /// <param name="propertyName">Property name, must not be <see langword="null" />.</param>
        /// <param name="defaultValue">Default value.</param>
        public RunParameterText(
            string name,
            string description,
            string propertyName,
            string defaultValue) : base(
            name,
            description,
            propertyName,
            defaultValue) { }

        /// <summary>
        ///     Gets parameter type.
        /// </summary>
        /// <value>The type.</value>
        public override string Type => "Text";

        /// <summary>
        ///     Attempts to parse the given string and tries to assign the value. Cannot fail.
        /// </summary>
        /// <param name="s">The string to parse.</param>
        /// <returns>Always <see langword="true" />.</returns>
        public override bool TryParse(string s) {
            // Null becomes an empty string, so Value is never null after a parse. It can be null
            // before that, when the default is null.
            Value = s ?? string.Empty;
            return true;
        }
    }
}
