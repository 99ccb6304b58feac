using System.Collections.Generic;
using Wellano.Extractors.Common;

namespace Wellano.Extractors.Odp
{
    /// <summary>
    /// Definition of an ODP extraction: its fields in output order.
    /// </summary>
    public sealed class OdpDefinition
    {
        public IList<OdpField> Fields { get; } = new List<OdpField>();
    }

    public sealed class OdpField
    {
        public OdpField(string name) => Name = name;

        public string Name { get; }

        public IList<Selection> Selections { get; } = new List<Selection>();
    }
}
