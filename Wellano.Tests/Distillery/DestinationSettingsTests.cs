/*
 * Tests the shared rules of destination settings through TestSettings and a bare OtherSettings
 * type. The tests cover the name generator built from the name converter and suffix, SAP date
 * conversion with its replacement date, the JSON round trip and the inputs it rejects,
 * compatibility between settings, and the split size limit.
 */
using System;
using System.IO;
using Wellano.Distillery.Destinations;
using Wellano.Extractors.Common;
using Wellano.Extractors.Conversion;
using Wellano.Json;
using Xunit;

namespace Wellano.Tests.Distillery
{
    public class DestinationSettingsTests
    {
        /// <summary>
        /// A settings type with no name converter and no suffix; it shows that InitNameGenerator
        /// then leaves NameGenerator null and that IsCompatible turns down a different settings
        /// type.
        /// </summary>
        private sealed class OtherSettings : DestinationSettings
        {
            public override IDestinationSettingsUserControl NewUserControl() => null;
            protected override NameConverter NameConverter => null;
            protected override string NameSuffix => null;
            protected override DateTime DateMinValid => DateTime.MinValue;
            protected override DateTime DateMaxValid => DateTime.MaxValue;
            protected override string DateFormat => "yyyyMMdd";
        }

        [Fact]
        public void SettingsInitializeTheirPartsAndRoundTripThroughJson()
        {
            var settings = new TestSettings { ColumnNameKind = ColumnNameStyle.TextAndCode };
            // GenerateName yields the description Materials with the suffix _v1, not the table
            // name MARA.
            settings.InitNameGenerator("MARA", "Materials");
            settings.InitSapDateConversion();
            settings.SapDateConverter.IsEnabled = true;

            var read = new TestSettings();
            // As with the source settings, InitSapDateConversion runs before ReadJson.
            read.InitSapDateConversion();
            read.ReadJson(new JsonReader(new StringReader(JsonWriter.ToJson(settings))));

            Assert.Equal("Materials_v1", settings.NameGenerator.GenerateName(DateTime.Now));
            Assert.Equal(ColumnNameStyle.TextAndCode, read.ColumnNameKind);
            Assert.True(read.SapDateConverter.IsEnabled);
            // The replacement comes from the settings' InvalidDateReplacement, and 99991232 is no
            // calendar date, so it converts to 1900-01-01.
            Assert.Equal(new DateTime(1900, 1, 1), read.SapDateConverter.InvalidDateReplacement);
            Assert.Equal(new DateTime(1900, 1, 1), read.SapDateConverter.Convert("99991232"));
            // The replacement date is written in the settings' yyyyMMdd format.
            Assert.Equal("{\"columnNameKind\":\"TextAndCode\",\"sapDateConverter\":{\"isEnabled\":true,\"invalidDateReplacement\":\"19000101\"}}", Json.Compact(read));
        }

        [Fact]
        public void ReadingAndInitializingRules()
        {
            var settings = new TestSettings { ColumnNameKind = ColumnNameStyle.Raw };
            settings.InitSapDateConversion();
            // An unknown style name falls back to Code instead of failing, overwriting the earlier
            // Raw, and a null replacement stays null.
            settings.ReadJson(new JsonReader(new StringReader("{\"columnNameKind\":\"Fancy\",\"sapDateConverter\":{\"invalidDateReplacement\":null}}")));
            Assert.Equal(ColumnNameStyle.Code, settings.ColumnNameKind);
            Assert.Null(settings.SapDateConverter.InvalidDateReplacement);
            // sapDateConverter itself can't be null, and a replacement date not in yyyyMMdd fails.
            Assert.Throws<JsonException>(() => settings.ReadJson(new JsonReader(new StringReader("{\"sapDateConverter\":null}"))));
            Assert.Throws<JsonException>(() => settings.ReadJson(new JsonReader(new StringReader("{\"sapDateConverter\":{\"invalidDateReplacement\":\"31.12.9999\"}}"))));

            var other = new OtherSettings();
            other.InitNameGenerator("MARA", "Materials");
            Assert.Null(other.NameGenerator);
            Assert.True(settings.IsCompatible(new TestSettings()));
            Assert.False(settings.IsCompatible(other));
            Assert.False(settings.IsCompatible(null));
        }

        [Fact]
        public void SplitSizeCountsMegabytesOrLines()
        {
            // MB counts 1024 × 1024 bytes, so 5 gives 5242880, while Lines leaves the number as
            // given.
            Assert.Equal(5242880, new TestSettings { MaxFileSize = 5, Unit = FileSizeUnit.MB }.CalculateSizeLimit());
            Assert.Equal(5, new TestSettings { MaxFileSize = 5, Unit = FileSizeUnit.Lines }.CalculateSizeLimit());
        }
    }
}
