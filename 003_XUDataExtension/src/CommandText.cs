/*
 * Wraps the JSON model of a data set query. It parses stored query text into one CommandTextJson
 * and forwards parameter edits, validation and query-string building to it, and ToString turns it
 * back into JSON text. If stored text fails as JSON but starts with '?', it is read as a query
 * string instead, and only the extraction name is kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.ReportingServices.DataProcessing;
using Wellano.Json;

namespace XUDataExtension
{
	public class CommandText
	{
		private readonly CommandTextJson json;

		public IReadOnlyDictionary<string, CommandTextParameter> Parameters => json.Parameters;

		public string ExtractionName
		{
			get => json.ExtractionName;
			set => json.ExtractionName = value;
		}

		public CommandText()
		{
			json = new CommandTextJson();
		}

		public CommandText(string persistedJson)
		{
			try
			{
				// An empty string yields a fresh empty model instead of a JSON parse.
				json = persistedJson == string.Empty ? new CommandTextJson() : ReadJson(persistedJson);
			}
			catch (JsonException e)
			{
				// Fallback for query-string text such as '?name=Orders&max=10'. The first 'name'
				// pair sets the extraction name, pairs without exactly one '=' are skipped, and
				// every other pair is dropped, so parameters are not recovered. Without a 'name'
				// pair the model is left empty.
				if (persistedJson.StartsWith("?"))
				{
					var pairs = persistedJson.Substring(1).Split('&').Select(pair => pair.Split('='));
					foreach (string[] pair in pairs)
					{
						if (pair.Length != 2)
						{
							continue;
						}

						if (pair[0] != "name")
						{
							continue;
						}

						json = new CommandTextJson(pair[1]);
						return;
					}

					json = new CommandTextJson();
				}
				else
				{
					throw e;
				}
			}
		}

		public string ToQueryString(RsDataParametersCollection collection = null)
		{
			return json.ToQueryString(collection);
		}

		public override string ToString()
		{
			StringWriter writer = new StringWriter();
			json.WriteJson(new JsonWriter(writer));
			return writer.ToString();
		}

		public void Validate()
		{
			json.Validate();
		}

		public void AddDefaultParameter(string name, string type)
		{
			json.AddDefaultParameter(name, type);
		}

		public void UpdateParameter(string name, string type)
		{
			json.UpdateParameter(name, type);
		}

		public void AddOrUpdateParameter(string name, string type)
		{
			json.AddOrUpdateParameter(name, type);
		}

		private static CommandTextJson ReadJson(string input)
		{
			return new JsonReader(new StringReader(input)).ReadObject<CommandTextJson>();
		}
	}
}
