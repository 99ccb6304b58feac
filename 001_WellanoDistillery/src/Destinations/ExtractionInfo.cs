/*
 * Bundles the description of one extraction into an immutable value: its name, timestamp text,
 * extraction type, context, selected fields with their selection values, SAP object name and
 * definition.
 */
using System;
using Wellano.Common;
using Wellano.Extractors.Common;
using Wellano.Persistence;

namespace Wellano.Distillery.Destinations
{
    public readonly struct ExtractionInfo
    {
        public string ExtractionName { get; }
        public string Timestamp { get; }
        public ExtractionType Type { get; }
        public string Context { get; }
        public NamedList<FieldInfo> Fields { get; }
        public string SapObjectName { get; }
        public IExtractionDefinition ExtractionDefinition { get; }

        /// <summary>
        /// Each argument is stored as given, with no null checks. GeneralScriptEvaluator later
        /// requires ExtractionDefinition for table extractions.
        /// </summary>
        public ExtractionInfo(string extractionName, string timestamp, ExtractionType type, string context, NamedList<FieldInfo> fields, string sapObjectName, IExtractionDefinition extractionDefinition)
        {
            ExtractionName = extractionName;
            Timestamp = timestamp;
            Type = type;
            Context = context;
            Fields = fields;
            SapObjectName = sapObjectName;
            ExtractionDefinition = extractionDefinition;
        }
    }
}
