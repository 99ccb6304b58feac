/*
 * Parses one runtime parameter of an extraction from the server's JSON: name, description, type
 * and default value. Unknown members are passed to the base class, and writing is refused.
 */
using System;
using Wellano.Json;

namespace XUDataExtension {
	/// <summary>Represents the current value of an Extraction's runtime parameter.</summary>
	public class XuRuntimeParameter : JsonSerializableObject {
		public string Name { get; private set; } = string.Empty;

		public string Description { get; private set; } = string.Empty;

		public string Type { get; private set; } = string.Empty;

		string @default = string.Empty;

		public string Default {
			get => @default;
			// A null value becomes an empty string, so Default is never null.
			private set => @default = value ?? string.Empty;
		}

		public override void ReadJsonProperty( JsonReader reader, string member )
		{
			switch (member) {
				// Members missing from the JSON leave their property as an empty string.
				case "name":
					Name = reader.ReadString();
					break;
				case "description":
					Description = reader.ReadString();
					break;
				case "type":
					Type = reader.ReadString();
					break;
				case "default":
					Default = reader.ReadString();
					break;
				default:
					base.ReadJsonProperty( reader, member );
					break;
			}
		}

		/// <exception cref="NotSupportedException">Writing this type is not supported.</exception>
		public override void WriteJsonFields( JsonWriter writer )
		{
			throw new NotSupportedException();
		}
	}
}
