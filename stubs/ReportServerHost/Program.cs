// Stand-in for the report server, which is not on this machine: it does with the data extension
// (XUDataExtension.RsConnection) what the report server does to fill a data set, and prints the result.
// Usage: ReportServerHost [-u USER -p PASSWORD] [-t SECONDS] CONNECTION_STRING QUERY [PARAMETER=VALUE ...]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.ReportingServices.DataProcessing;
using XUDataExtension;

namespace ReportServerHost
{
	static class Program
	{
		static int Main(string[] args)
		{
			var options = new Dictionary<string, string>();
			var rest = new List<string>();
			for (var i = 0; i < args.Length; i++)
			{
				if (args[i].Length == 2 && args[i][0] == '-' && i + 1 < args.Length) options[args[i]] = args[++i];
				else rest.Add(args[i]);
			}

			if (rest.Count < 2 || rest.Skip(2).Any(p => !p.Contains("=")))
			{
				Console.Error.WriteLine("Usage: ReportServerHost [-u USER -p PASSWORD] [-t SECONDS] CONNECTION_STRING QUERY [PARAMETER=VALUE ...]");
				return 2;
			}

			try
			{
				using (var connection = new RsConnection())
				{
					connection.ConnectionString = rest[0];
					if (options.TryGetValue("-u", out var user)) connection.UserName = user;
					if (options.TryGetValue("-p", out var password)) connection.Password = password;
					if (options.TryGetValue("-t", out var timeout)) connection.ConnectionTimeout = int.Parse(timeout);
					connection.Open();

					var command = connection.CreateCommand();
					command.CommandText = rest[1];
					foreach (var assignment in rest.Skip(2))
					{
						var parameter = command.CreateParameter();
						parameter.ParameterName = assignment.Substring(0, assignment.IndexOf('='));
						parameter.Value = assignment.Substring(assignment.IndexOf('=') + 1);
						command.Parameters.Add(parameter);
					}

					using (var reader = command.ExecuteReader(CommandBehavior.SingleResult))
					{
						Console.WriteLine(string.Join("\t", Enumerable.Range(0, reader.FieldCount).Select(i => $"{reader.GetName(i)} ({reader.GetFieldType(i).Name})")));
						while (reader.Read())
						{
							Console.WriteLine(string.Join("\t", Enumerable.Range(0, reader.FieldCount).Select(i => Show(reader.GetValue(i)))));
						}
					}
				}

				return 0;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e.Message);
				return 1;
			}
		}

		static string Show(object value)
		{
			switch (value)
			{
				case null:
					return "NULL";
				case byte[] bytes:
					return "0x" + BitConverter.ToString(bytes).Replace("-", "");
				case DateTime time:
					return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				case string text:
					return text.Replace("\r", "\\r").Replace("\n", "\\n");
				default:
					return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}
	}
}
