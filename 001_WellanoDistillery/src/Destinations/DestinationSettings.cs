/*
 * Holds the shared configuration of a destination, persisted as JSON: column name style, SAP date
 * conversion, run context and a name generator. Subclasses supply the name converter, suffix,
 * valid date range and date format. InitNameGenerator and InitSapDateConversion build the
 * NameGenerator and SapDateConverter from those values. Reading JSON fills the existing
 * SapDateConverter in place, so it must be assigned, for example by InitSapDateConversion, before
 * ReadJsonProperty meets "sapDateConverter".
 */
using System;
using Wellano.Common;
using Wellano.Distillery.Common;
using Wellano.Extractors.Common;
using Wellano.Extractors.Conversion;
using Wellano.Json;
using Wellano.Logging;

namespace Wellano.Distillery.Destinations
{
    public abstract class DestinationSettings : JsonSerializableObject
    {
        public static readonly char ColumnNameConverterSeparator = '_';
        /// <summary>
        /// Every instance shares this one legacy converter through the static field, while
        /// ColumnNameConverter below is created per instance.
        /// </summary>
        private static readonly ColumnNameConverterLegacy columnNameConverterLegacy = new ColumnNameConverterLegacy( new NameConverter(maxLength : 128), ColumnNameConverterSeparator );

        /// <summary>
        /// The style is not stored here; it is read from and written to ColumnNameConverter, so a
        /// subclass that overrides that property also changes what this one touches.
        /// </summary>
        public ColumnNameStyle ColumnNameKind
        {
            get => ColumnNameConverter.ColumnNameStyle;
            set => ColumnNameConverter.ColumnNameStyle = value;
        }

        public virtual ColumnNameConverterLegacy ColumnNameConverterLegacy => columnNameConverterLegacy;
        
        public RunStatistics                   Run         { get; set; }

        public LoggerBase                      Logger      { get; set; }
        public NameGenerator                   NameGenerator { get; set; }
        public virtual SapDateConverter        SapDateConverter { get; set; }

        public abstract IDestinationSettingsUserControl NewUserControl();

        protected abstract NameConverter NameConverter { get; }

        protected abstract string NameSuffix { get; }
        
        protected abstract DateTime DateMinValid { get; }

        protected abstract DateTime DateMaxValid { get; }

        protected abstract string DateFormat { get; }

        protected virtual DateTime? InvalidDateReplacement => null;

        public RunParameterCollection        CustomParameters { get; set; }

        public virtual ColumnNameConverter ColumnNameConverter { get; } = new ColumnNameConverter( new NameConverter(maxLength : 128), ColumnNameConverterSeparator );

        public virtual ColumnMapping         ColumnMapping { get; set; }
        
        public IExtractionDefinition ExtractionDefinition { get; set; }
        
        public virtual void InitNameGenerator( string sapObjectName, string extractionName )
        {
            // A subclass that returns no name converter gets no new NameGenerator, so the property
            // keeps null or its earlier value.
            if( NameConverter != null )
            {
                NameGenerator = new NameGenerator( NameConverter, sapObjectName, extractionName, NameSuffix );
            }
        }

        public void InitSapDateConversion()
        {
            SapDateConverter = new SapDateConverter( DateMinValid, DateMaxValid, DateFormat )
                               {
                                   InvalidDateReplacement = InvalidDateReplacement
                               };
        }

        /// <summary>
        /// Only the runtime type is compared. Two instances of one subclass match even if all their
        /// settings differ, while a subclass and a class derived from it do not.
        /// </summary>
        public virtual bool IsCompatible( DestinationSettings other )
        {
            if( other == null )
                return false;

            if( other.GetType() != this.GetType() )
                return false;

            return true;
        }

        public override void ReadJsonProperty( JsonReader reader, string member )
        {
            switch( member )
            {
                case "columnNameKind":
                {
                    var   styleName  = reader.ReadString();
                    // An unknown or missing style name falls back to the enum's default value
                    // instead of failing the read.
                    var   ok         = Enum.TryParse( styleName, out ColumnNameStyle columnNameStyle );
                    ColumnNameKind = ok ? columnNameStyle : default;
                
                    break;
                }
                
                case "sapDateConverter":
                    // A false result from ReadJson means the value was not an object, and it is
                    // reported as a JsonException.
                    if( !SapDateConverter.ReadJson( reader ) )
                        throw new JsonException( "expected start of object" );
                    break;
                
                default:
                    base.ReadJsonProperty( reader, member );
                    break;
            }
        }

        public override void WriteJsonFields(JsonWriter writer)
        {
            base.WriteJsonFields(writer);
            writer.Write("columnNameKind",      ColumnNameKind);
            writer.Write("sapDateConverter",    SapDateConverter);

        }
    }
}
