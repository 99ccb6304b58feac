/*
 * A run parameter of type "List" that stores one string value next to an enumerable of offered
 * values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Wellano.Distillery.Common;
using Wellano.Distillery.Destinations;
using Wellano.Extractors.Encryption;
using Wellano.Persistence;
using Wellano.Persistence.Properties;
using Wellano.Persistence.Types;

namespace Wellano.Distillery.Common
{
    public sealed class RunParameterList : RunParameterBase<String>
    {
        public override string Type => "List";

        public IEnumerable<string> Values { get; }

        public RunParameterList(string name, string description, string propertyName, string defaultValue, IEnumerable<string> values) 
            : base(name, description, propertyName, defaultValue)
        {
            Values = values;
        }

        public override bool TryParse(string s)
        {
            // Every input is accepted: null is stored as an empty string, and the value is never
            // compared with Values.
            Value = s ?? String.Empty;
            return true;
        }
    }
}
