/*
 * Builds a destination object name from the extraction name, the SAP object name or a custom text.
 * A timestamp and a suffix may be added, and the result passes through a NameConverter. Settings
 * at their default are kept as null and serialized that way. When a script evaluator is attached
 * and custom mode is chosen, the text is evaluated as a script before conversion. CopyForGUI
 * returns a separate copy that shares the converter and the evaluator.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Wellano.Common;
using Wellano.Distillery.Common;
using Wellano.Extractors.Conversion;
using Wellano.Json;
using XtractKernel.Scripting;

namespace Wellano.Distillery.Destinations
{
    public sealed class NameGenerator : JsonSerializableObject, IGUIState
    {
        public XtractScriptEvaluator ScriptEvaluator { get; private set; }

        private NameConverter NameConverter { get; }
        
        private string ExtractionName { get; }
        
        private string SapObjectName { get; }

        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Serialized in JSON")]
        private string customName;
        
        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Serialized in JSON")]
        private ObjectNamingMode? objectNamingMode;
        
        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Serialized in JSON")]
        private bool? appendsTimestamp;
        
        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Serialized in JSON")]
        private string suffix;

        public string CustomName
        {
            // Empty and null are both stored as null and both read back as an empty string; Suffix
            // follows the same rule.
            get => customName ?? string.Empty;
            set => customName = string.IsNullOrEmpty( value ) ? null : value;
        }

        public ObjectNamingMode ObjectNamingMode
        {
            get => objectNamingMode ?? ObjectNamingMode.ExtractionName;
            // Setting ExtractionName, the default mode, clears the field to null, and the getter
            // maps null back to ExtractionName.
            set => objectNamingMode = value == ObjectNamingMode.ExtractionName ? null : (ObjectNamingMode?)value;
        }

        public bool AppendsTimestamp
        {
            // A null value, as after construction, counts as false.
            get => appendsTimestamp == true;
            set => appendsTimestamp = value;
        }

        public string Suffix
        {
            get => suffix ?? string.Empty;
            set => suffix = string.IsNullOrEmpty( value ) ? null : value;
        }

        /// <summary>
        /// Serialized fields are copied as they are, nulls included, so the copy writes the same
        /// JSON. The converter and evaluator references are shared, not cloned.
        /// </summary>
        private NameGenerator(in NameGenerator template)
        {
            NameConverter      = template.NameConverter;
            ExtractionName     = template.ExtractionName;
            SapObjectName      = template.SapObjectName;
            customName         = template.customName;
            objectNamingMode   = template.objectNamingMode;
            appendsTimestamp   = template.appendsTimestamp;
            suffix             = template.suffix;
            ScriptEvaluator    = template.ScriptEvaluator;
        }

        public NameGenerator(in NameConverter nameConverter, in string sapObjectName, in string extractionName, in string suffix)
        {
            if( string.IsNullOrEmpty( sapObjectName ) )
                throw new ArgumentNullOrEmptyException( nameof(sapObjectName) );

            if( string.IsNullOrEmpty( extractionName ) )
                throw new ArgumentNullOrEmptyException( nameof(extractionName) );

            this.NameConverter = nameConverter;
            this.ExtractionName = extractionName;
            this.SapObjectName = sapObjectName;
            // This goes through the Suffix setter, so an empty suffix is stored as null. The
            // suffix comes only from this argument and is not part of the JSON fields.
            this.Suffix = suffix;
        }

        public IGUIState CopyForGUI => new NameGenerator(this);

        public void UseScriptEvaluator(XtractScriptEvaluator scriptEvaluator)
        {
            ScriptEvaluator = scriptEvaluator ?? throw new ArgumentNullException(nameof(scriptEvaluator));
        }

        public string GenerateName(in DateTime dateTime)
        {
            string baseName;
            switch( ObjectNamingMode )
            {
                case ObjectNamingMode.SAPObject:
                {
                    baseName = SapObjectName;
                    break;
                }
                case ObjectNamingMode.Custom:
                {
                    baseName = CustomName;
                    break;
                }
                default:
                {
                    baseName = ExtractionName;
                    break;
                }
            }

            if( AppendsTimestamp )
            {
                // Adds underscore-separated year, month, day, hour, minute, second and
                // milliseconds, so a base of "Orders" takes the form
                // "Orders_yyyy_MM_dd_HH_mm_ss_fff".
                baseName += dateTime.ToString( "_yyyy_MM_dd_HH_mm_ss_fff" );
            }

            // The timestamp is added before evaluation, so in custom mode the script sees it as
            // part of its text. Initialize runs again on every call.
            if( ObjectNamingMode == ObjectNamingMode.Custom && ScriptEvaluator is not null )
            {
                baseName = ScriptEvaluator.Initialize().Eval( baseName );
            }

            // The suffix is appended after any script evaluation, so it never reaches the script.
            return NameConverter.Convert( baseName + Suffix );
        }

        public override void ReadJsonProperty( JsonReader reader, string member )
        {
            // Values are read through the public setters, so empty text or the default mode read
            // from JSON becomes null again.
            switch( member )
            {
                case "customName":
                    CustomName = reader.ReadString();
                    break;

                case "objectNamingMode":
                    ObjectNamingMode = reader.ReadEnum<ObjectNamingMode>();
                    break;

                case "appendsTimestamp":
                    AppendsTimestamp = reader.ReadBoolean();
                    break;

                default:
                    base.ReadJsonProperty( reader, member );
                    break;
            }
        }

        public override void WriteJsonFields( JsonWriter writer )
        {
            base.WriteJsonFields( writer );
            writer.Write( "customName", customName );
            writer.Write( "objectNamingMode", objectNamingMode );
            writer.Write( "appendsTimestamp", appendsTimestamp );
        }
    }
}
