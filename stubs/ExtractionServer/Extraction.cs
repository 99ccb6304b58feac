// Stand-in for the extraction server (see Program.cs): one extraction, read from extractions/NAME.json (its
// definition) and extractions/NAME.rows.json (its source rows, dates as yyyyMMdd, times as HHmmss, bytes as hex),
// and its runs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;

namespace ExtractionServer
{
	class Extraction
	{
		public const char Separator = '▼';
		public const int PreviewRowLimit = 5;
		static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
		static readonly string[] Categories = { "extraction", "source", "custom" };

		readonly Dictionary<string, object> definition;
		readonly List<string[]> rows;
		readonly Dictionary<string, string> runStates = new Dictionary<string, string>();
		Dictionary<string, object> latestRun;

		public string Name { get; }
		public string DestinationType => definition["destinationType"] as string;
		public object[] Columns => (object[])definition["columns"];

		Extraction(string name, Dictionary<string, object> definition, List<string[]> rows)
		{
			Name = name;
			this.definition = definition;
			this.rows = rows;
		}

		public static Dictionary<string, Extraction> LoadAll(string folder)
		{
			var serializer = new JavaScriptSerializer();
			var result = new Dictionary<string, Extraction>();
			foreach (var file in Directory.GetFiles(folder, "*.json").Where(f => !f.EndsWith(".rows.json")).OrderBy(f => f))
			{
				var name = Path.GetFileNameWithoutExtension(file);
				var definition = (Dictionary<string, object>)serializer.DeserializeObject(File.ReadAllText(file));
				var rows = serializer.Deserialize<List<string[]>>(File.ReadAllText(Path.Combine(folder, name + ".rows.json")));
				result.Add(name, new Extraction(name, definition, rows));
			}

			return result;
		}

		IEnumerable<Dictionary<string, object>> ParametersIn(string category) =>
			definition.TryGetValue("parameters", out var all) && ((Dictionary<string, object>)all).TryGetValue(category, out var list)
				? ((object[])list).Cast<Dictionary<string, object>>()
				: Enumerable.Empty<Dictionary<string, object>>();

		static string Text(Dictionary<string, object> item, string member) => item.TryGetValue(member, out var value) ? value as string ?? "" : "";

		public Dictionary<string, object> Summary()
		{
			var result = new Dictionary<string, object> { ["name"] = Name };
			foreach (var member in new[] { "type", "source", "destination", "lastChange", "created" })
			{
				if (definition.TryGetValue(member, out var value)) result[member] = value;
			}

			lock (runStates)
			{
				if (latestRun != null) result["latestRun"] = latestRun;
			}

			return result;
		}

		/// <summary>The runtime parameters by category, without the server's own "filter" member.</summary>
		public Dictionary<string, object> ParameterCategories() => Categories.ToDictionary(category => category, category => (object)ParametersIn(category)
			.Select(p => new Dictionary<string, object> { ["name"] = Text(p, "name"), ["description"] = Text(p, "description"), ["type"] = Text(p, "type"), ["default"] = Text(p, "default") })
			.ToArray());

		public string State(string timestamp)
		{
			lock (runStates)
			{
				return timestamp != null && runStates.TryGetValue(timestamp, out var state) ? state : null;
			}
		}

		/// <summary>
		/// Runs the extraction with the given runtime parameter values (the others keep their defaults) and returns
		/// its result text. An unknown parameter or a value that does not fit its type throws ArgumentException. A
		/// row that does not fit its columns ends the result there and the run as FinishedErrors.
		/// </summary>
		public string Run(IEnumerable<KeyValuePair<string, string>> arguments, out string timestamp)
		{
			var watch = Stopwatch.StartNew();
			var parameters = Categories.SelectMany(ParametersIn).ToList();
			var values = parameters.ToDictionary(p => Text(p, "name"), p => Text(p, "default"));
			foreach (var argument in arguments)
			{
				var parameter = parameters.FirstOrDefault(p => Text(p, "name") == argument.Key) ?? throw new ArgumentException($"Extraction {Name} has no parameter '{argument.Key}'.");
				var type = Text(parameter, "type");
				if ((type == "Number" && !int.TryParse(argument.Value, NumberStyles.AllowLeadingSign, Invariant, out _)) || (type == "Flag" && !bool.TryParse(argument.Value, out _)))
				{
					throw new ArgumentException($"'{argument.Value}' is not a valid {type} value for parameter '{argument.Key}'.");
				}

				values[argument.Key] = argument.Value;
			}

			var columns = Columns.Cast<Dictionary<string, object>>().ToList();
			IEnumerable<string[]> selected = rows;
			foreach (var filter in ParametersIn("custom").Where(p => Text(p, "filter") != "" && values[Text(p, "name")] != ""))
			{
				var index = columns.FindIndex(c => Text(c, "name") == Text(filter, "filter"));
				var value = values[Text(filter, "name")];
				selected = selected.Where(row => index < row.Length && row[index] == value);
			}

			var limit = values.TryGetValue("rows", out var rowLimit) && int.Parse(rowLimit, Invariant) > 0 ? int.Parse(rowLimit, Invariant) : int.MaxValue;
			var preview = values.TryGetValue("preview", out var previewFlag) && bool.Parse(previewFlag);
			if (preview) limit = Math.Min(limit, PreviewRowLimit);

			var output = new StringBuilder();
			AppendLine(output, columns.Select(c => Text(c, "name")));
			var state = "FinishedNoErrors";
			var count = 0;
			foreach (var row in selected.Take(limit))
			{
				try
				{
					if (row.Length != columns.Count) throw new FormatException($"Row {count + 1} has {row.Length} cells.");
					AppendLine(output, row.Select((cell, i) => Format(Text(columns[i], "type"), cell)));
					count++;
				}
				catch (Exception e) when (e is FormatException || e is OverflowException)
				{
					state = "FinishedErrors";
					break;
				}
			}

			lock (runStates)
			{
				var time = DateTime.UtcNow;
				do
				{
					timestamp = time.ToString("yyyyMMdd'T'HHmmss.fff'Z'", Invariant);
					time = time.AddMilliseconds(1);
				} while (runStates.ContainsKey(timestamp));

				runStates[timestamp] = state;
				if (!preview)
				{
					var duration = watch.Elapsed;
					latestRun = new Dictionary<string, object>
					{
						["duration"] = string.Format(Invariant, "PT{0:00}H{1:00}M{2:00}.{3:000}S", Math.Truncate(duration.TotalHours), duration.Minutes, duration.Seconds, duration.Milliseconds),
						["rowsCount"] = count,
						["state"] = state,
					};
				}
			}

			return output.ToString();
		}

		static void AppendLine(StringBuilder output, IEnumerable<string> cells) =>
			output.Append(string.Join(Separator.ToString(), cells.Select(Quote))).Append("\r\n");

		static string Quote(string cell) =>
			cell.IndexOfAny(new[] { Separator, '"', '\r', '\n' }) < 0 ? cell : "\"" + cell.Replace("\"", "\"\"") + "\"";

		/// <summary>Converts a source value of a column type to the form the result text carries; empty stays empty.</summary>
		static string Format(string type, string cell)
		{
			if (cell == "") return cell;
			switch (type)
			{
				case "Int":
					return int.Parse(cell, NumberStyles.AllowLeadingSign, Invariant).ToString(Invariant);
				case "Short":
					return short.Parse(cell, NumberStyles.AllowLeadingSign, Invariant).ToString(Invariant);
				case "Byte":
					return byte.Parse(cell, NumberStyles.None, Invariant).ToString(Invariant);
				case "Long":
					return long.Parse(cell, NumberStyles.AllowLeadingSign, Invariant).ToString(Invariant);
				case "Decimal":
				case "Double":
					return decimal.Parse(cell, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, Invariant).ToString(Invariant);
				case "ConvertedDate":
					return DateTime.ParseExact(cell, "yyyyMMdd", Invariant).ToString("yyyy-MM-dd", Invariant);
				case "Time":
					return DateTime.ParseExact(cell, "HHmmss", Invariant).ToString("HH:mm:ss", Invariant);
				case "ByteArrayLengthUnknown":
				case "ByteArrayLengthExact":
					if (cell.Length % 2 != 0 || !cell.All(Uri.IsHexDigit)) throw new FormatException($"'{cell}' is no hex byte string.");
					return cell.ToUpperInvariant();
				default:
					return cell;
			}
		}
	}
}
