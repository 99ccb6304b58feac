namespace Wellano.Distillery.Common {
    using System;

    /// <summary>
    ///     Command-line parameter represented by enum.
    /// </summary>
    public sealed class RunParameterEnum<T> : RunParameterBase<T> where T : struct, IConvertible {
        /// <summary>
        ///     Initializes a new instance of the <see cref="RunParameterEnum{T}" /> class.
        /// </summary>
        /// <param name="name">Parameter name. Must not be empty.</param>
        /// <param name="description">Parameter purpose and effect. Must not be <see langword="null" />.</param>
        /// <param name="propertyName">Property name, must not be <see langword="null" />.</param>
        /// <param name="defaultValue">Default value.</param>
        public RunParameterEnum(string name, string description, string propertyName, T defaultValue) : base(
            name,
            description,
            propertyName,
            defaultValue) { }

        /// <summary>
        ///     Gets parameter type.
        /// </summary>
        /// <value>The type.</value>
        public override string Type => "Enum";

        /// <summary>
        ///     Attempts to parse the given string and tries to assign the value.
        /// </summary>
        /// <param name="s">The string to parse.</param>
        /// <returns><see langword="true" /> if the value was parsed and stored in an internal value; otherwise, <see langword="false" />.</returns>
        public override bool TryParse(string s) {
            // Returns early, so Enum.Parse never sees a null or empty string.
            if (string.IsNullOrEmpty(s)) {
                return false;
            }

            try {
                // Parsing ignores case. A numeric string is accepted even when it matches no
                // defined member, for example "42".
                Value = (T) Enum.Parse(typeof(T), s, true);
                // Value changes only on success.
                return true;
            } catch (ArgumentException) {
                // "type is not an enum type", "s is null or Empty, or does not represent a valid value in enumType",
                // "s is a string whose value is either null or a value in the set of values that are in enumType" (.NET <4), "s is null or Empty"
                // see https://msdn.microsoft.com/en-us/library/essfb559(v=vs.110).aspx
                return false;
            }
        }
    }
}
