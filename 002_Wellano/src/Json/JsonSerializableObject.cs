using System;

namespace Wellano.Json
{
    /// <summary>
    /// A JSON object whose subclasses read one member at a time and write their own fields.
    /// </summary>
    public abstract class JsonSerializableObject : IJsonSerializable
    {
        /// <summary>
        /// Reads '{', hands each member name to ReadJsonProperty until '}', and returns false on
        /// null.
        /// </summary>
        public bool ReadJson(JsonReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            if (!reader.ReadObjectStart())
            {
                return false;
            }

            for (string member; null != (member = reader.ReadName());)
            {
                ReadJsonProperty(reader, member);
            }

            return true;
        }

        /// <summary>
        /// Skips the value of a member that the subclass does not know.
        /// </summary>
        public virtual void ReadJsonProperty(JsonReader reader, string member)
        {
            reader.Skip();
        }

        public void WriteJson(JsonWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            writer.WriteObjectStart();
            WriteJsonFields(writer);
            writer.WriteObjectEnd();
        }

        /// <summary>
        /// Writes nothing; subclasses write their members and call the base first.
        /// </summary>
        public virtual void WriteJsonFields(JsonWriter writer)
        {
        }
    }
}
