/*
 * Tests Conversion, which chains the destination stages on an extraction result: surrogate and
 * primary keys, SAP date conversion, column encryption under an RSA-wrapped session key, and
 * mapping onto the destination's existing columns. Conversion.New takes its columns from either an
 * IExtractionDefinition or kernel metadata. Convert wraps an IResultTable so that rows come out in
 * converted order. Further tests show that nothing changes without stages and check the JSON of
 * transforms and encryption metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ERPConnect;
using Wellano.Distillery.Common;
using Wellano.Distillery.Destinations;
using Wellano.Extractors.Common;
using Wellano.Json;
using XtractKernel.Extractors;
using Xunit;

namespace Wellano.Tests.Distillery
{
    public class ConversionTests
    {
        /// <summary>
        /// Three fields, a character key, a date and a packed number, give each stage a column to
        /// act on.
        /// </summary>
        private static readonly TestExtraction Material = new TestExtraction(
            ("MATNR", "Material", AbapType.Character), ("ERSDA", "Created on", AbapType.Date), ("NETPR", "Price", AbapType.PackedNumber));

        /// <summary>
        /// Gives lowercase hex SHA-256 of the UTF-8 text, the form the surrogate key is expected
        /// in.
        /// </summary>
        private static string Sha256(string text) =>
            string.Concat(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));

        /// <summary>
        /// An encrypted cell is base64 whose first 16 bytes are the AES IV and whose rest is
        /// ciphertext under the session key, decrypted with Aes's default CBC mode and PKCS7
        /// padding.
        /// </summary>
        private static string Decrypt(string value, byte[] sessionKey)
        {
            byte[] data = Convert.FromBase64String(value);
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(sessionKey, data.Take(16).ToArray()))
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
        }

        /// <summary>
        /// InitSapDateConversion runs first so that SapDateConverter is set up when IsEnabled is
        /// assigned.
        /// </summary>
        private static TestSettings NewSettings(bool sapDates)
        {
            var settings = new TestSettings();
            settings.InitSapDateConversion();
            settings.SapDateConverter.IsEnabled = sapDates;
            return settings;
        }

        [Fact]
        public void ResultIsKeyedDateConvertedEncryptedAndMapped()
        {
            // The public half of this key pair goes into the definition, and the private half
            // decrypts the session key.
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                var settings = NewSettings(true);
                settings.ColumnMapping = new ColumnMapping { IsEnabled = true };
                // Extra has no source column and is left out of the converted columns, while Key
                // takes the surrogate key.
                foreach (var (destination, source) in new[] { ("Key", "SurrogateKey"), ("Material", "MATNR"), ("Created", "ERSDA"), ("Price", "NETPR"), ("Extra", null) })
                    settings.ColumnMapping.Mappings.Add(new ColumnMap(destination, source));
                var definition = new TestDefinition
                {
                    PubKey = rsa.ToXmlString(false),
                    ExistingColumns = new[] { "Extra", "Price", "Key", "Created", "Material" }.Select(n => new ResultColumn(n, "", "", ResultType.String, 10, 0)).ToArray()
                };
                var primaryKey = new PrimaryKeyTransform { IsSurrogateKeyEnabled = true, SelectedColumns = new HashSet<string> { "MATNR" } };
                var encryption = new EncryptionTransform { SelectedColumns = new HashSet<string> { "NETPR" } };

                var conversion = Conversion.New(Material, primaryKey, encryption, definition, settings, "SAP1");
                // Each converted row has four cells, in the destination order Price, Key, Created,
                // Material.
                var rows = ListTable.ReadAll(conversion.Convert(new ListTable(new object[] { "M1", "20240315", "12.50" }, new object[] { "M2", "00000000", "1.00-" })), 4);

                Assert.Equal(new[] { "Price", "Key", "Created", "Material" }, conversion.GetConvertedColumns().Select(c => c.Name));
                // With false, the names are the unmapped ones: the surrogate key first, then the
                // extraction's fields.
                Assert.Equal(new[] { "SurrogateKey", "MATNR", "ERSDA", "NETPR" }, conversion.GetConvertedColumns(false).Select(c => c.Name));
                // Plaintext columns are in source order before encryption, with the date already
                // converted to DateTime and the price typed Decimal. The surrogate key and the
                // selected MATNR are keys; unconverted, ERSDA is still a Date.
                Assert.Equal("String String DateTime Decimal", string.Join(" ", conversion.PlaintextColumns.Select(c => c.ResultType)));
                Assert.Equal(new[] { true, true, false, false }, conversion.PlaintextColumns.Select(c => c.IsPrimaryKey));
                Assert.Equal(ResultType.Date, conversion.UnconvertedColumns[1].ResultType);

                // The session key is RSA-encrypted with OAEP padding, which the true argument
                // selects.
                byte[] sessionKey = rsa.Decrypt(conversion.EncryptedSessionKey, true);
                // Price cells are encrypted as their original text, so 1.00- keeps its trailing
                // sign.
                Assert.Equal("12.50", Decrypt((string)rows[0][0], sessionKey));
                Assert.Equal("1.00-", Decrypt((string)rows[1][0], sessionKey));
                Assert.Equal(Sha256("SAP1\u001fM1"), rows[0][1]);
                Assert.Equal(new DateTime(2024, 3, 15), rows[0][2]);
                // 00000000 isn't a valid date, so it becomes the settings' replacement,
                // 1900-01-01.
                Assert.Equal(new DateTime(1900, 1, 1), rows[1][2]);
                Assert.Equal("M2", rows[1][3]);
            }
        }

        [Fact]
        public void WithoutStagesTheTableAndColumnsPassUnchanged()
        {
            var settings = NewSettings(false);
            // The mapping is present but disabled, so it must have no effect.
            settings.ColumnMapping = new ColumnMapping { IsEnabled = false, Mappings = { new ColumnMap("X", "MATNR") } };
            var table = new ListTable();

            // An empty PrimaryKeyTransform, no encryption and disabled date conversion leave no
            // stage. Convert then returns the same table, and the converted columns are the
            // unconverted list itself.
            var conversion = Conversion.New(Material, new PrimaryKeyTransform(), null, new TestDefinition(), settings, "SAP1");

            Assert.Same(table, conversion.Convert(table));
            Assert.Same(conversion.UnconvertedColumns, conversion.GetConvertedColumns());
            Assert.Null(conversion.PlaintextColumns);
            Assert.Null(conversion.EncryptedSessionKey);
            // Encryption without a primary key transform is refused.
            Assert.Throws<InvalidOperationException>(() => Conversion.New(Material, null, new EncryptionTransform(), new TestDefinition(), settings, "SAP1"));
        }

        [Fact]
        public void KernelMetadataGivesPrefixedColumns()
        {
            // With PrefixedCode, each '/' in the table name becomes '_' in the prefix, which is
            // joined to the code by '~'.
            var metadata = new DataTableMetadata("/BIC/T1", 2, false);
            metadata.AddColumn(new ColumnMetadata("MATNR", "Material", AbapType.Character, 18, 0, true));
            metadata.AddColumn(new ColumnMetadata("MENGE", "Quantity", AbapType.PackedNumber, 13, 3, false));
            var settings = NewSettings(false);
            settings.ColumnNameKind = ColumnNameStyle.PrefixedCode;

            var columns = Conversion.New(metadata, null, null, new TestDefinition(), settings, "SAP1").GetConvertedColumns();

            Assert.Equal(new[] { "_BIC_T1~MATNR", "_BIC_T1~MENGE" }, columns.Select(c => c.Name));
            Assert.Equal(new[] { true, false }, columns.Select(c => c.IsPrimaryKey));
            Assert.Equal(ResultType.Decimal, columns[1].ResultType);
            // GetName with the transformer's converter gives the bare code without its prefix.
            Assert.Equal("MENGE", columns[1].GetName(ColumnTransformer.ColumnNameConverter));
        }

        [Fact]
        public void TransformersFlagSelectedColumnsAndKeepTheirSelectionInJson()
        {
            // The first column starts as a key, which shows that Transform clears the flag on
            // columns that aren't selected.
            var columns = Material.NewResultColumns(ColumnTransformer.ColumnNameConverter).ToList();
            columns[0].IsPrimaryKey = true;
            var transform = new PrimaryKeyTransform { SelectedColumns = new HashSet<string> { "ERSDA" } };

            transform.Transform(columns);
            // The shallow copy has its own selection set: clearing it leaves the original's one
            // entry, and reading the copy's JSON back gives an empty selection.
            var copy = transform.CopyShallow();
            copy.SelectedColumns.Clear();
            var read = new PrimaryKeyTransform();
            read.ReadJson(new JsonReader(new System.IO.StringReader(Json.Compact(copy))));

            Assert.Equal(new[] { false, true, false }, columns.Select(c => c.IsPrimaryKey));
            Assert.Single(transform.SelectedColumns);
            Assert.Empty(read.SelectedColumns);
            // A fresh EncryptionTransform writes only isSurrogateKeyEnabled false, with no
            // selection property.
            Assert.Equal("{\"isSurrogateKeyEnabled\":false}", Json.Compact(new EncryptionTransform()));
        }

        [Fact]
        public void EncryptionMetadataIsWrittenAsJson()
        {
            var column = new ResultColumn("NETPR", "Price", "", ResultType.Decimal, 11, 2) { IsEncrypted = true };
            var metadata = new ColumnEncryptionMetaData
            {
                EncryptedKey = new byte[] { 1, 2 },
                ColumnInformation = new[] { column, column },
                DestinationDefinition = new TestDefinition(),
                DestinationSettings = new EncryptionTransform()
            };

            // Each column writes its name, type, length, decimals and flags, but not the
            // description Price.
            string col = "{\"name\":\"NETPR\",\"resultType\":\"Decimal\",\"length\":11,\"decimalCount\":2,\"isPrimaryKey\":false,\"isEncrypted\":true}";
            // destinationType is the definition's DefinitionName, and the definition and settings
            // are nested through their own WriteJson.
            Assert.Equal("{\"encryptedKey\":\"AQI=\",\"columnInformation\":[" + col + "," + col + "],\"destinationType\":\"TestDestination\","
                + "\"destinationDefinition\":{\"host\":\"localhost\"},\"isBW\":false,\"destinationSettings\":{\"isSurrogateKeyEnabled\":false}}",
                Json.Compact(metadata));

            // Null settings are left out. A null definition drops destinationType as well, so isBW
            // follows the columns directly.
            metadata.DestinationSettings = null;
            Assert.EndsWith("\"isBW\":false}", Json.Compact(metadata));
            metadata.DestinationDefinition = null;
            Assert.EndsWith("}],\"isBW\":false}", Json.Compact(metadata));
        }
    }
}
