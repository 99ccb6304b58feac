using System;
using System.Collections.Generic;
using Wellano.Common;
using Wellano.Extractors.Common;
using Wellano.Extractors.Entities;
using Wellano.Extractors.Table.Sap;

namespace Wellano.Distillery.Common
{
    public static class InactiveSerialNumbers
    {
        /// <summary>
        /// Array.Empty gives a shared, fixed-size empty list, so adding to it through IList throws
        /// NotSupportedException.
        /// </summary>
        public static IList<string> List { get; } = Array.Empty<string>();
    }
}
