namespace Wellano.Distillery.Common {
    using System;
    using System.Reflection;
    using Wellano.Persistence;

    /// <summary>
    ///     A single run parameter base by type.
    /// </summary>
    /// <typeparam name="T">Type of the parameter.</typeparam>
    public abstract class RunParameterBase<T> : IRunParameter {
        /// <summary>
        ///     Name of the property of the bound object this parameter corresponds to.
        /// </summary>
        private readonly string propertyName;

        /// <summary>
        ///     Default value for this parameter.
        /// </summary>
        private readonly T defaultValue;

        /// <summary>
        ///     Initializes a new instance of the <see cref="RunParameterBase{T}" /> class.
        /// </summary>
        /// <param name="name">Parameter name. Must not be empty.</param>
        /// <param name="description">Parameter purpose and effect. Must not be <see langword="null" />.</param>
        /// <param name="propertyName">
        ///     Name of the property of the bound object this parameter corresponds to. Must not be
        ///     <see langword="null" />.
        /// </param>
        /// <param name="defaultValue">Default value.</param>
        protected internal RunParameterBase(string name, string description, string propertyName, T defaultValue) {
            Name = name;
            Description = description;
            this.propertyName = propertyName;
            this.defaultValue = defaultValue;

            // Runs before any override, so Value always starts from the default.
            ResetToDefault();
        }

        /// <summary>
        ///     Gets parameter name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; }

        /// <summary>
        ///     Gets parameter type.
        /// </summary>
        /// <value>The type.</value>
        public abstract string Type { get; }

        /// <summary>
        ///     Gets parameter purpose and effect.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; }

        /// <summary>
        ///     Gets parameter value.
        /// </summary>
        /// <value>The value.</value>
        object IRunParameter.Value => Value;

        /// <summary>
        ///     Gets or sets parameter value.
        /// </summary>
        /// <value>The value.</value>
        public T Value { get; protected set; }

        /// <summary>
        ///     Attempts to parse the given string and tries to assign the value.
        /// </summary>
        /// <param name="s">The string to parse.</param>
        /// <returns>
        ///     <see langword="true" /> if the value was parsed and stored; otherwise, <see langword="false" />.
        /// </returns>
        public abstract bool TryParse(string s);

        /// <summary>
        ///     Resets the parameter to its default value.
        /// </summary>
        public void ResetToDefault() {
            // defaultValue is readonly and is captured once at construction, so a reset returns to
            // the configured value, not the value of the bound property.
            Value = defaultValue;
        }

        /// <summary>
        ///     Replaces the variable at given position in given string with current value of this parameter.
        /// </summary>
        /// <param name="value">The original string to change.</param>
        /// <returns>String with variable replaced.</returns>
        public string ReplaceVariable(string value) => value.Replace("@" + Name, Convert.ToString(Value));

        /// <summary>
        ///     Overrides property of given instance according to current value of this parameter.
        /// </summary>
        /// <param name="instance">The instance. Must not be <see langword="null" />.</param>
        public void OverrideProperty(object instance) {
            if (instance == null) {
                throw new ArgumentNullException(nameof(instance));
            }

            const BindingFlags PublicBinding = BindingFlags.Public | BindingFlags.Instance;
            const BindingFlags NonPublicBinding = BindingFlags.NonPublic | BindingFlags.Instance;
            const BindingFlags PublicOrNot = PublicBinding | NonPublicBinding;

            // Custom parameters have no propertyName and set no property.
            var property = propertyName == null ? null : instance.GetType().GetProperty(propertyName, PublicOrNot);
            if (null == property) {
                // A missing property is skipped silently, so a wrong propertyName gives no error.
                return; // property not found
            }

            // Hack: convert string to the expected ValidPath type.
            if (typeof(ValidPath) == property.PropertyType && Value is string raw) {
                // The Value is a string but the property holds a ValidPath, so the string is
                // converted before it is assigned.
                property.SetValue(instance, ValidPath.FromRawName(raw), null);
            } else {
                // SetValue throws when the Value type does not match the property type.
                property.SetValue(instance, Value, null);
            }
        }
    }
}
