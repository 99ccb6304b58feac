namespace Wellano.Json
{
    /// <summary>
    /// A value that reads itself from a JsonReader and writes itself to a JsonWriter.
    /// </summary>
    public interface IJsonSerializable
    {
        /// <summary>
        /// Returns false when the JSON holds null in place of the value.
        /// </summary>
        bool ReadJson(JsonReader reader);

        void WriteJson(JsonWriter writer);
    }
}
