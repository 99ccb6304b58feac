/*
 * Flattens the component tree into name-to-selection pairs and reads and writes them as a flat
 * JSON object of booleans.
 */
using System.Collections.Generic;
using Wellano.Json;

namespace Wellano.Setup.Serialization
{
	/// <summary>
	/// The selection of every component in the tree by name, as kept in selection.json.
	/// </summary>
	internal sealed class SelectedComponentDictionary : Dictionary<string, bool>, IJsonSerializable
	{
		public static SelectedComponentDictionary CreateFromProductComponents(IEnumerable<ProductComponent> components)
		{
			var dictionary = new SelectedComponentDictionary();
			dictionary.Add(components);
			return dictionary;
		}

		/// <summary>
		/// Walks the tree depth first; two components with the same name share one entry and the
		/// later one wins.
		/// </summary>
		private void Add(IEnumerable<ProductComponent> components)
		{
			foreach (var component in components)
			{
				this[component.Name] = component.IsSelected;
				Add(component.Children);
			}
		}

		public bool ReadJson(JsonReader reader)
		{
			if (!reader.ReadObjectStart())
			{
				return false;
			}

			// Reads pairs until ReadName returns null at the end of the object; a repeated name
			// keeps its last value.
			for (string name; null != (name = reader.ReadName());)
			{
				this[name] = reader.ReadBoolean();
			}

			return true;
		}

		public void WriteJson(JsonWriter writer)
		{
			writer.WriteObjectStart();
			foreach (var pair in this)
			{
				writer.Write(pair.Key, pair.Value);
			}

			writer.WriteObjectEnd();
		}
	}
}
