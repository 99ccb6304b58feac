namespace Wellano.Distillery.Common {
    using System;
    using Wellano.Persistence;

    /// <summary>
    ///     A single run parameter. Property names will be taken from type names, but converted to lower case. Following
    ///     conversions are performed: <list type="bullet">
    ///         <item>
    ///             <term>
    ///                 <see cref="string" />
    ///             </term>
    ///             <description>Text</description>
    ///         </item>
    ///         <item>
    ///             <term>
    ///                 <see cref="bool" />
    ///             </term>
    ///             <description>Flag</description>
    ///         </item>
    ///         <item>
    ///             <term>
    ///                 <see cref="int" />
    ///             </term>
    ///             <description>Number</description>
    ///         </item>
    ///         <item>
    ///             <term>
    ///                 <see langword="enum" />
    ///             </term>
    ///             <description>Enum</description>
    ///         </item>
    ///         <item>
    ///             <term>
    ///                 <see cref="ValidPath" />
    ///             </term>
    ///             <description>Text (is treated as <see cref="string" /> in input, stores as <see cref="ValidPath" />)</description>
    ///         </item>
    ///         <item>
    ///             <term>
    ///                 Everything else
    ///             </term>
    ///             <description>Text</description>
    ///         </item>
    ///     </list>
    /// </summary>
    /// <remarks>
    ///     Command-line parameters may define variables (usages of variables are defined by "template" file). Names of the
    ///     variables begin with <c>@</c> sign, pull connections don't support variables.
    /// </remarks>
    public interface IRunParameter {
        /// <summary>
        ///     Gets parameter name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }

        /// <summary>
        ///     Gets parameter type.
        /// </summary>
        /// <value>The type.</value>
        string Type { get; }

        /// <summary>
        ///     Gets parameter purpose and effect.
        /// </summary>
        /// <value>The description.</value>
        string Description { get; }

        /// <summary>
        ///     Gets parameter value.
        /// </summary>
        /// <value>The value.</value>
        object Value { get; }

        /// <summary>
        ///     Attempts to parse the given string and tries to assign the value.
        /// </summary>
        /// <param name="s">The string to parse.</param>
        /// <returns>
        ///     <see langword="true" /> if the value was parsed and stored in an internal field with <see cref="Value" />
        ///     accessibility; otherwise, <see langword="false" />.
        /// </returns>
        bool TryParse(string s);

        /// <summary>
        ///     Resets the parameter to its default value.
        /// </summary>
        void ResetToDefault();

        /// <summary>
        ///     Replaces the variable at given position in given string with current value of this parameter.
        /// </summary>
        /// <param name="value">The original string to change.</param>
        /// <returns>String with variable replaced.</returns>
        string ReplaceVariable(string value);

        /// <summary>
        ///     Overrides property of given instance according to current value of this parameter.
        /// </summary>
        /// <param name="instance">The instance. Must not be <see langword="null" />.</param>
        void OverrideProperty(object instance);
    }
}
