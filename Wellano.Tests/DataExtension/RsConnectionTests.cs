/*
 * Drives the report-server data extension end to end against an extraction server. Each test opens
 * a connection with the fixture's credentials, adds command text and report parameters to a
 * command, and reads rows through IDataReader. xUnit creates the fixture once for the class and
 * shares it with every test. The expected names, types and rows come from that server's default
 * data, whose Materials and Orders extractions are used here.
 */
using System;
using System.Collections.Generic;
using Microsoft.ReportingServices.DataProcessing;
using XUDataExtension;
using Xunit;

namespace Wellano.Tests.DataExtension
{
	public class RsConnectionTests : IClassFixture<ExtractionServerFixture>
	{
		/// <summary>
		/// Materials with plant fixed to 1000 and rows bound to the report parameter Limit, so
		/// every run of this query must supply Limit.
		/// </summary>
		const string MaterialsQuery = "{\"extraction\":\"Materials\",\"parameters\":[" +
			"{\"name\":\"plant\",\"type\":\"Text\",\"behavior\":\"Constant\",\"value\":\"1000\"}," +
			"{\"name\":\"rows\",\"type\":\"Number\",\"behavior\":\"Parameterized\",\"value\":\"Limit\"}]}";

		readonly ExtractionServerFixture server;

		public RsConnectionTests(ExtractionServerFixture server) => this.server = server;

		/// <summary>
		/// Opens a new connection on each call and copies every (name, value) pair into the
		/// command's parameters. It then executes with the given behavior, which chooses between a
		/// real run and a schema-only read.
		/// </summary>
		IDataReader Execute(string commandText, CommandBehavior behavior, params (string name, object value)[] reportParameters)
		{
			var connection = server.Connection();
			connection.Open();
			var command = connection.CreateCommand();
			command.CommandText = commandText;
			foreach (var (name, value) in reportParameters)
			{
				var parameter = command.CreateParameter();
				parameter.ParameterName = name;
				parameter.Value = value;
				command.Parameters.Add(parameter);
			}

			return command.ExecuteReader(behavior);
		}

		/// <summary>
		/// Reads every remaining row into an array of FieldCount cells, using GetValue so that each
		/// cell keeps the type the reader converted it to.
		/// </summary>
		static List<object[]> ReadAll(IDataReader reader)
		{
			var rows = new List<object[]>();
			while (reader.Read())
			{
				var row = new object[reader.FieldCount];
				for (var i = 0; i < row.Length; i++) row[i] = reader.GetValue(i);
				rows.Add(row);
			}

			return rows;
		}

		[Fact]
		public void OpenAcceptsTheServersCredentialsAndReportsOthersWithoutThePassword()
		{
			server.Connection().Open();

			// A wrong password gives a 401 on the CurrentVersion request, and the message shows
			// the user name but masks the password.
			var error = Assert.Throws<HttpStatusCodeNotOk>(() => server.Connection("wrong").Open());
			Assert.Contains("401", error.Message);
			Assert.Contains(server.Url + "CurrentVersion", error.Message);
			Assert.EndsWith("UserName: reporter, Password: *****", error.Message);
		}

		[Fact]
		public void ReadsTypedRowsOfARunWithConstantAndReportBoundParameters()
		{
			// With Limit 3 the run returns three rows, whose first column holds M-01, M-02 and
			// M-05.
			using (var reader = Execute(MaterialsQuery, CommandBehavior.SingleResult, ("Limit", "3")))
			{
				Assert.Equal(8, reader.FieldCount);
				Assert.Equal("MAKTX", reader.GetName(1));
				Assert.Equal(5, reader.GetOrdinal("CREATED"));
				// Column types come from the extraction's metadata: text, integer, double, date
				// and byte array.
				Assert.Equal(new[] { typeof(string), typeof(int), typeof(double), typeof(DateTime), typeof(byte[]) },
					new[] { reader.GetFieldType(0), reader.GetFieldType(3), reader.GetFieldType(4), reader.GetFieldType(6), reader.GetFieldType(7) });

				var rows = ReadAll(reader);
				Assert.Equal(new[] { "M-01", "M-02", "M-05" }, rows.ConvertAll(row => (string)row[0]));
				// In a full row the plant column holds the constant 1000, the time column is a
				// DateTime on 1970-01-01, and the last column is bytes.
				Assert.Equal(new object[] { "M-01", "Bolt ▼ M8", "1000", 120, 0.35, new DateTime(2024, 1, 15), new DateTime(1970, 1, 1, 8, 15, 0), new byte[] { 0x0A, 0x1B } }, rows[0]);
				// Quotes inside a value come through unchanged.
				Assert.Equal("Nut \"hex\"", rows[1][1]);
				Assert.Equal(-4, rows[1][3]);
			}
		}

		[Fact]
		public void OlderQueryFormReadsAllRowsIncludingEmptyValuesAndLineBreaks()
		{
			// The older query form carries no parameters, so all seven rows come back.
			using (var reader = Execute("?name=Materials", CommandBehavior.SingleResult))
			{
				var rows = ReadAll(reader);
				Assert.Equal(7, rows.Count);
				// A CRLF inside a value stays part of the value instead of ending the row.
				Assert.Equal("Washer\r\nzinc", rows[2][1]);
				// Empty date and time fields read as null, while an empty byte field reads as an
				// empty array, as ExtractionColumn.AsType does.
				Assert.Equal(new object[] { null, null, new byte[0] }, new[] { rows[3][5], rows[3][6], rows[3][7] });
			}
		}

		[Fact]
		public void SchemaOnlyGivesTheColumnsWithoutRunning()
		{
			// SchemaOnly gives the column names, and the Orders failure that a full run would
			// report doesn't surface here.
			using (var reader = Execute("?name=Orders", CommandBehavior.SchemaOnly))
			{
				Assert.Equal(new[] { "ORDERNO", "AMOUNT" }, new[] { reader.GetName(0), reader.GetName(1) });
			}
		}

		[Fact]
		public void AFailedRunThrowsOnceItsRowsRunOut()
		{
			// Orders delivers one row before its failure surfaces: the first Read succeeds and the
			// second throws, naming the FinishedErrors state.
			using (var reader = Execute("?name=Orders", CommandBehavior.SingleResult))
			{
				Assert.True(reader.Read());
				Assert.Equal(4711, reader.GetValue(0));
				var error = Assert.Throws<ExtractionDidNotFinishSuccessfully>(() => reader.Read());
				Assert.Contains("'FinishedErrors'", error.Message);
			}
		}

		[Fact]
		public void AnInvalidOrMissingReportValueFailsTheQuery()
		{
			// An unknown extraction fails at the HTTP level, a non-numeric Limit fails type
			// validation, and a missing Limit fails the lookup, each while executing.
			Assert.Throws<HttpStatusCodeNotOk>(() => Execute("?name=Nothing", CommandBehavior.SingleResult));
			Assert.Throws<CommandTextValueInvalid>(() => Execute(MaterialsQuery, CommandBehavior.SingleResult, ("Limit", "many")));
			Assert.Throws<CommandTextParameterizedValueNotFound>(() => Execute(MaterialsQuery, CommandBehavior.SingleResult));
		}
	}
}
