namespace Wellano.Distillery.Common {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using Wellano.Logging;
    using Wellano.Persistence;

    /// <summary>
    ///     Collection of <see cref="IRunParameter" /> instances.
    /// </summary>
    public sealed class RunParameterCollection : Collection<IRunParameter> {
        /// <summary>
        ///     The log source for messages from this class.
        /// </summary>
        private const string LogSource = "RunParameter";

        /// <summary>
        ///     Initializes a new instance of the <see cref="RunParameterCollection" /> class.
        /// </summary>
        public RunParameterCollection() {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="RunParameterCollection" /> class.
        /// </summary>
        /// <param name="extraction">Extraction whose configuration should be read. Must not be <see langword="null" />.</param>
        /// <param name="sources">Additional sources for particular type of source only. Must not be <see langword="null" />.</param>
        /// <param name="destinations">
        ///     Additional destinations for particular type of destination only. Must not be
        ///     <see langword="null" />.
        /// </param>
        public RunParameterCollection(Extraction extraction, IEnumerable<string> sources, IEnumerable<string> destinations)
            : base(
                   new IRunParameter[] {
                       new RunParameterFlag(
                           "preview",
                           "Enable/disable preview mode",
                           "IsPreview",
                           extraction.IsPreview),
                       new RunParameterList(
                           "source",
                           "Sets the name of the source",
                           "Source",
                           extraction.Source.ItemName,
                           sources),
                       new RunParameterList(
                           "destination",
                           "Sets the name of the destination",
                           "Destination",
                           extraction.Destination.ItemName,
                           destinations)
                   }
               ) { }

        /// <summary>
        ///     Initializes a new instance of the <see cref="RunParameterCollection" /> class.
        /// </summary>
        /// <param name="extraction">Extraction whose configuration should be read. Must not be <see langword="null" />.</param>
        public RunParameterCollection(Extraction extraction)
            : base(
                   new IRunParameter[] {
                       new RunParameterFlag(
                           "preview",
                           "Enable/disable preview mode",
                           "IsPreview",
                           extraction.IsPreview),
                       new RunParameterText(
                           "source",
                           "Sets the name of the source",
                           "Source",
                           extraction.Source.ItemName),
                       new RunParameterText(
                           "destination",
                           "Sets the name of the destination",
                           "Destination",
                           extraction.Destination.ItemName)
                   }
               ) { }

        /// <summary>
        ///     Initializes a new instance of the <see cref="RunParameterCollection" /> class.
        /// </summary>
        /// <param name="source">Source to get configuration from. Must not be <see langword="null" />.</param>
        public RunParameterCollection(Source source)
            : base(
                   new IRunParameter[] {
                       new RunParameterText(
                           "lang",
                           "Logon Language",
                           nameof(Source.Language),
                           source.Language)
                   }
               ) { }

        /// <summary>
        ///     Overrides this collection using given set of arguments.
        /// </summary>
        /// <param name="arguments">The arguments to override this collection with. Must not be <see langword="null" />.</param>
        /// <param name="instance">
        ///     Optional instance. In the case of pull extractions this must the extraction. In the case of push
        ///     destinations this must be <see langword="null" />.
        /// </param>
        /// <param name="logger">The logger. Must not be <see langword="null" />.</param>
        /// <remarks>
        ///     This method iterates all parameters from this collection and tries to find their counterpart in <paramref name="arguments" />.
        ///     If found, the value is (1) assigned to this parameter and (2) assigned to a same-named property of the
        ///     <paramref name="instance" />.
        /// </remarks>
        // ReSharper disable once ParameterTypeCanBeEnumerable.Global - API
        public void Override(NameValueCollection arguments, object instance, LoggerBase logger) {
            // A null or empty set of arguments leaves the parameter values and the instance
            // untouched.
            if (arguments == null || 0 == arguments.Count) {
                return; // nothing to override
            }

            foreach (var parameter in this) {
                // NameValueCollection lookups are case-insensitive by default. When a key is
                // repeated, its values come back joined by commas.
                var value = arguments[parameter.Name];
                if (null == value) {
                    // An absent key keeps the current value. It is not reset to the default.
                    continue;
                }

                // TryParse stores the value on success. On failure the previous value remains in
                // place.
                if (parameter.TryParse(value)) {
                    if (instance != null) {
                        // Instance properties change only for pull extractions. Push destinations
                        // pass null and read the values through ReplaceVariable.
                        parameter.OverrideProperty(instance);
                    }

                    // Only the parsed value is logged, so a flag given as "1" is logged as True.
                    logger.Log(LogSource, LogLevel.Info, "Parameter '{0}' overriden (new value: '{1}')", new object[] { parameter.Name, parameter.Value });
                } else {
                    logger.Log(LogSource, LogLevel.Info, "Override for parameter '{0}' ignored (invalid value: '{1}')", new object[] { parameter.Name, value });
                }
            }
        }

        /// <summary>
        ///     Parses parameter from the value parsed from database, e.g. <c>@Query_WHERE.Sql</c>, and adds the custom parameter.
        /// </summary>
        /// <param name="value">Raw value to parse, e.g. from database.</param>
        public void AddVariable(string value) {
            // A null or empty value adds nothing.
            if (string.IsNullOrEmpty(value)) {
                return;
            }

            // Only names starting with "@" become parameters. Example: "@Query_WHERE.Sql" adds
            // "Query_WHERE.Sql".
            if (value.StartsWith("@")) {
                // Duplicates are not checked, so the same variable can be added more than once.
                AddCustomParameter(value.Substring(1));
            }
        }

        /// <summary>
        ///     Adds a custom parameter with given name.
        /// </summary>
        /// <param name="variableName">Name, without leading "<c>@</c>".</param>
        public void AddCustomParameter(string variableName) {
            // propertyName is null, so OverrideProperty sets no property for custom parameters.
            // The default value is an empty string.
            Add(new RunParameterText(variableName, string.Empty, null, string.Empty));
        }
    }
}
