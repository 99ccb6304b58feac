/*
 * Holds a query's extraction name and its parameters keyed by name, reads and writes them as JSON,
 * and renders them as a query string. Parameters with Default behavior are filtered out when JSON
 * is read and written and when the query string is built, so only Constant and Parameterized ones
 * persist or reach the request. The add, update and add-or-update calls let callers bring the
 * parameter set in line with names and types given from outside. Existing entries keep their
 * behavior and value; only their type is converted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.ReportingServices.DataProcessing;
using Wellano.Json;

namespace XUDataExtension
{
	public class CommandTextJson : JsonSerializableObject
	{
		public IReadOnlyDictionary<string, CommandTextParameter> Parameters => parameters;

		private readonly Dictionary<string, CommandTextParameter> parameters = new Dictionary<string, CommandTextParameter>();

		public string ExtractionName { get; set; } = string.Empty;

		public CommandTextJson()
		{
		}

		public CommandTextJson(string extractionName)
		{
			ExtractionName = extractionName;
		}

		/// <summary>
		/// With a null collection each parameter renders as a preview, where Parameterized shows
		/// '[Value]'; otherwise Parameterized values are looked up in the collection. Empty
		/// assignments are left out, such as a Parameterized one whose report value is DBNull.
		/// Example: name 'Orders', Constant max=10 and Parameterized plant=P give the preview
		/// '?name=Orders&amp;max=10&amp;plant=[P]'.
		/// </summary>
		public string ToQueryString(IDataParameterCollection collection)
		{
			StringBuilder builder = new StringBuilder("?name=" + ExtractionName, 64);
			IEnumerable<string> assignments = from param in parameters.Values where param.Behavior != ParameterBehavior.Default select collection == null ? param.ToQueryStringPreview() : param.ToQueryString(collection) into assignment where assignment != string.Empty select assignment;
			foreach (string assignment in assignments)
			{
				builder.Append('&').Append(assignment);
			}

			return builder.ToString();
		}

		public void AddDefaultParameters(IEnumerable<(string name, string type)> namesAndTypes)
		{
			foreach ((string name, string type) in namesAndTypes)
			{
				AddDefaultParameter(name, type);
			}
		}

		public void AddDefaultParameter(string name, string type)
		{
			// An existing entry is left unchanged, so a repeated name keeps its first type,
			// behavior and value.
			if (parameters.ContainsKey(name))
			{
				return;
			}

			parameters.Add(name, new CommandTextParameter(name, type));
		}

		public void UpdateParameter(string name, string type)
		{
			if (!parameters.ContainsKey(name))
			{
				return;
			}

			// ConvertType may switch a Constant whose value no longer fits the new type to
			// Parameterized.
			parameters[name].ConvertType(type);
		}

		public void AddOrUpdateParameter(string name, string type)
		{
			if (parameters.ContainsKey(name))
			{
				parameters[name].ConvertType(type);
			}
			else
			{
				AddDefaultParameter(name, type);
			}
		}

		public void Validate()
		{
			// Only the exact empty string is rejected here; each parameter then runs its own
			// behavior-specific checks.
			if (ExtractionName == string.Empty)
			{
				throw new ArgumentException("Extraction name must not be empty.");
			}

			foreach (string key in Parameters.Keys)
			{
				Parameters[key].Validate();
			}
		}

		public override void ReadJsonProperty(JsonReader reader, string member)
		{
			try
			{
				switch (member)
				{
					case "extraction":
						ExtractionName = reader.ReadString();
						break;
					case "parameters":
						SetParameters(reader.ReadObjects<CommandTextParameter>());
						break;
					default:
						base.ReadJsonProperty(reader, member);
						break;
				}
			}
			catch (JsonException e)
			{
				// Lists whatever was read before the failure. Errors inside a parameter's own
				// properties arrive as CommandTextParameterJsonException, which is not a
				// JsonException, so they pass through this catch unwrapped.
				string parameterStrings = Parameters.Count == 0 ? "(none)" : string.Join("\r\n", from name in Parameters.Keys
					select Parameters[name] into parameter
					select
						$"Name: '{parameter.Name}', Type: '{parameter.Type}', Behavior: '{parameter.Behavior}', Value: '{parameter.Value}'");
				throw new Exception("There was an error reading the Query JSON: " + e.Message + ".\r\n" +
				                    "If you have made manual changes to the Query JSON, please make sure that your syntax is correct.\r\n" +
				                    "Otherwise please contact our support at support@vendor.example with your Query string and this error message.\r\n" +
				                    "The following properties of the Query string have been read so far:\r\n" +
				                    "Extraction name: '" + ExtractionName + "'\r\n" +
				                    "Parameters: " + parameterStrings);
			}
		}

		public override void WriteJsonFields(JsonWriter writer)
		{
			writer.Write("extraction", ExtractionName);
			// Default parameters are not written, which matches SetParameters skipping them on
			// read.
			writer.WriteArray("parameters", parameters.Values.Where(parameter => parameter.Behavior != ParameterBehavior.Default),
				parameter => parameter.WriteJson(writer));
		}

		private void SetParameters(IEnumerable<CommandTextParameter> collection)
		{
			// Replaces any existing entries rather than merging with them. A repeated parameter
			// name in the JSON makes Dictionary.Add throw ArgumentException.
			parameters.Clear();
			foreach (CommandTextParameter parameter in collection)
			{
				if (parameter.Behavior == ParameterBehavior.Default)
				{
					continue;
				}

				parameters.Add(parameter.Name, parameter);
			}
		}
	}
}
