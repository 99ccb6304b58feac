/*
 * Holds the metadata exported alongside encrypted columns (the encrypted key, the column
 * descriptions, a BW flag, and the destination definition and settings) and writes it as one JSON
 * object. WriteJson emits the members in a fixed order and hands each column and both destination
 * objects to their own WriteJson.
 */
using Wellano.Distillery.Destinations;
using Wellano.Extractors.Common;
using Wellano.Json;
using System.Collections.Generic;

namespace Wellano.Distillery.Common
{
    /// <summary>
    /// Meta data for exported encrypted columns.
    /// </summary>
    public class ColumnEncryptionMetaData : IJsonSerializable
    {
        public IList<ResultColumn> ColumnInformation { get; set; }

        public byte[] EncryptedKey { get; set; }
        public bool IsBW { get; set; }

        public IJsonSerializable DestinationDefinition { get; set; }

        public IJsonSerializable DestinationSettings { get; set; }
        public bool ReadJson(JsonReader reader)
        {
            return false;
        }

        public virtual void WriteJson(JsonWriter writer)
        {
            writer.WriteObjectStart();
            writer.Write("encryptedKey", EncryptedKey);
            writer.WriteNewMemberOrElement();
            writer.WriteName("columnInformation");
            writer.WriteArrayStart();
            // ColumnInformation must be set before writing, since a null list throws here; an
            // empty list yields an empty array.
            if (ColumnInformation.Count > 0)
            {
                // The first column is written without a separator and each later one gets a
                // separator first, so three columns give col0, separator, col1, separator, col2.
                ResultColumn column = ColumnInformation[0];
                column.WriteJson(writer);
                for (int j = 1; j < ColumnInformation.Count; ++j)
                {
                    column = ColumnInformation[j];
                    writer.WriteNewMemberOrElement();
                    column.WriteJson(writer);
                }
            }
            writer.WriteArrayEnd();
            // DestinationDefinition must implement IDestinationDefinition; without one no type is written.
            writer.Write("destinationType", ((IDestinationDefinition)DestinationDefinition)?.Info.DefinitionName);
            if (DestinationDefinition != null)
            {
                writer.WriteNewMemberOrElement();
                writer.WriteName("destinationDefinition");
                DestinationDefinition.WriteJson(writer);
            }
            writer.Write("isBW", IsBW);
            // The destinationSettings member appears only when settings are set.
            if (DestinationSettings != null)
            {
                writer.WriteNewMemberOrElement();
                writer.WriteName("destinationSettings");
                DestinationSettings.WriteJson(writer);
            }
            writer.WriteObjectEnd();
        }
    }
}
