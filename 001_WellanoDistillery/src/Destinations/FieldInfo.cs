/*
 * Describes one extracted field by its settable name and its list of selection values;
 * ExtractionInfo holds these in a NamedList.
 */
using System.Collections.Generic;
using Wellano.Common;

namespace Wellano.Distillery.Destinations
{
    public sealed class FieldInfo : IHasName
    {
        public string Name { get; set; }
        public IList<SelectionInfo> Selections { get; }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public FieldInfo(string name, IList<SelectionInfo> selections)
        {
            Name = name;
            Selections = selections;
        }
    }
}
