/*
 * Tests the report query designer against the extraction server of ExtractionServerFixture. Each
 * test sets up an RsQueryDesigner with a connection and a command, as the report designer does,
 * and then drives it through its methods or through its controls on a shown form. The stored query
 * lives in Command.CommandText, either as JSON or as a ?name=... string. CommandText parses it, so
 * the tests can check which parameters and values are kept after each step.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Wellano.Tests.DataExtension;
using XUDataExtension;
using Xunit;

namespace Wellano.Tests.QueryDesigner
{
	/// <summary>
	/// All tests of the class share one server fixture, which offers the extractions Materials and
	/// Orders.
	/// </summary>
	public class QueryDesignerTests : IClassFixture<ExtractionServerFixture>
	{
		/// <summary>
		/// Stored query in JSON: extraction Materials with client fixed to the constant 100.
		/// </summary>
		const string StoredQuery = "{\"extraction\":\"Materials\",\"parameters\":[{\"name\":\"client\",\"type\":\"Number\",\"behavior\":\"Constant\",\"value\":\"100\"}]}";

		readonly ExtractionServerFixture server;

		public QueryDesignerTests(ExtractionServerFixture server) => this.server = server;

		/// <summary>As the report designer sets the query designer up: the data source's connection and the data set's command.</summary>
		RsQueryDesigner Designer(string storedQuery = "", RsConnection connection = null)
		{
			// Uses the fixture's connection unless another one is given.
			connection = connection ?? server.Connection();
			var command = connection.CreateCommand();
			command.CommandText = storedQuery;
			return new RsQueryDesigner { Connection = connection, Command = command };
		}

		/// <summary>
		/// Searches all descendants; Single makes a missing or duplicated name fail the test.
		/// </summary>
		static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

		static Form Show(RsQueryDesigner designer)
		{
			var form = new Form { Width = 900, Height = 700 };
			form.Controls.Add(designer.QueryDesigner);
			form.Show();
			// The designer is initialized only after its control is on a visible form.
			designer.InitializeQueryDesigner();
			return form;
		}

		/// <summary>Types a value into a cell and leaves it, as a user does.</summary>
		static void Edit(DataGridView grid, int row, int column, object value)
		{
			grid.CurrentCell = grid[column, row];
			grid.BeginEdit(true);
			// Starting the edit gives an editing control; a combo box takes the value as an item,
			// a text box as text.
			if (grid.EditingControl is ComboBox combo) combo.SelectedItem = value;
			else grid.EditingControl.Text = (string)value;
			// Moving the current cell commits the edit and runs the row's validation, as leaving a
			// cell does.
			grid.CurrentCell = grid[0, row];
		}

		/// <summary>Answers the values dialog once the query designer has opened it; a dialog left open is cancelled.</summary>
		static void WhenValuesDialogOpens(Action<DynamicParameterValuesForm> answer)
		{
			// ShowDialog blocks the test, so a WinForms timer, which ticks on the UI thread during
			// the modal loop, checks every 50 ms for a visible dialog.
			var timer = new Timer { Interval = 50 };
			timer.Tick += (sender, e) => {
				var dialog = Application.OpenForms.OfType<DynamicParameterValuesForm>().FirstOrDefault(form => form.Visible);
				if (dialog == null) return;
				// The timer is disposed before the answer runs, so the dialog is answered only
				// once.
				timer.Dispose();
				// If the answer leaves the dialog open, closing it cancels the dialog.
				try { answer(dialog); }
				finally { if (dialog.Visible) dialog.Close(); }
			};
			timer.Start();
		}

		/// <summary>
		/// Parses the designer's current stored query.
		/// </summary>
		static CommandText Stored(RsQueryDesigner designer) => new CommandText(designer.Command.CommandText);

		[Fact]
		public void UpdateExtractionsListsTheServersExtractionsOrGivesTheError()
		{
			var designer = Designer(StoredQuery);
			var result = designer.UpdateExtractions();
			Assert.True(result.WasSuccessful);
			Assert.Equal(new[] { "Materials", "Orders" }, result.ExtractionNames);
			// Listing the extractions keeps the stored values of an extraction that still exists.
			Assert.Equal("100", Stored(designer).Parameters["client"].Value);

			var gone = Designer(StoredQuery.Replace("Materials", "Gone"));
			Assert.True(gone.UpdateExtractions().WasSuccessful);
			// If the stored extraction no longer exists on the server, listing still succeeds but
			// clears the extraction name.
			Assert.Equal("", Stored(gone).ExtractionName);

			// Binds to a free loopback port and stops again, which leaves a URL where nothing is
			// listening.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
			probe.Stop();
			var unreachable = Designer(connection: new RsConnection { ConnectionString = "Url=" + url }).UpdateExtractions();
			Assert.False(unreachable.WasSuccessful);
			Assert.Empty(unreachable.ExtractionNames);
			// The error names the URL that was requested for the extraction list.
			Assert.Contains(url + "config/extractions/?destinationType=SqlServerReportingServices", unreachable.Error.Message);
		}

		[Fact]
		public void ChoosingAnExtractionLoadsItsParametersAndChoosingItAgainKeepsTheirValues()
		{
			var designer = Designer();
			designer.UpdateExtractions();
			designer.SelectExtractionByName("Materials");
			var result = designer.UpdateRuntimeParameters();
			Assert.True(result.WasSuccessful);
			var all = result.ExtractionParameters.Concat(result.SourceParameters).Concat(result.CustomParameters).ToList();
			// Materials has the extraction parameters rows and preview, the source parameters
			// client and language, and the custom parameter plant, in this order.
			Assert.Equal(new[] { "rows", "preview", "client", "language", "plant" }, all.Select(p => p.Name));
			// Each loaded parameter also gets an entry in the command's parameter set.
			Assert.Equal(all.Select(p => p.Name).OrderBy(n => n), ((RsCommand)designer.Command).Text.Parameters.Keys.OrderBy(n => n));
			var client = result.SourceParameters.First();
			// client starts as Number with the server default 800 and the Default behavior.
			Assert.Equal(("Number", "800", ParameterBehavior.Default), (client.Type, client.Default, client.Behavior));
			client.Behavior = ParameterBehavior.Constant;
			client.Value = "100";

			designer.SelectExtractionByName("Materials");
			// Choosing the same extraction again keeps the edited behavior and value.
			Assert.Equal("100", designer.UpdateRuntimeParameters().SourceParameters.First().Value);
			Assert.Equal("100", Stored(designer).Parameters["client"].Value);

			// Switching to another extraction stores its name and drops the earlier parameters.
			designer.SelectExtractionByName("Orders");
			Assert.Equal("Orders", Stored(designer).ExtractionName);
			Assert.Empty(Stored(designer).Parameters);
			Assert.Equal(new[] { "rows", "preview" }, designer.UpdateRuntimeParameters().ExtractionParameters.Select(p => p.Name));

			// A ?name= query for an extraction the server does not have fails, and the error names
			// the parameters URL.
			var unknown = Designer("?name=Nope").UpdateRuntimeParameters();
			Assert.False(unknown.WasSuccessful);
			Assert.Contains("config/extractions/Nope/parameters", unknown.Error.Message);
		}

		[Fact]
		public void EditingAParameterRowValidatesItUpdatesTheQueryAndDeleteResetsIt()
		{
			var designer = Designer("?name=Materials");
			using (Show(designer))
			{
				var grid = Find<DataGridView>(designer.QueryDesigner, "gridConnectionParameters");
				var query = Find<TextBox>(designer.QueryDesigner, "textBoxQueryString");
				Assert.Equal("?name=Materials", query.Text);

				// Column 4 holds the behavior and column 5 the value; a parameterized row with no
				// value is an error.
				Edit(grid, 0, 4, ParameterBehavior.Parameterized);
				Assert.Equal("Parameterized Runtime Parameter 'client' must not be empty.", grid.Rows[0].ErrorText);
				Edit(grid, 0, 5, "Client");
				Assert.Equal("", grid.Rows[0].ErrorText);
				// A parameterized value appears in the query text as a bracketed report parameter.
				Assert.Equal("?name=Materials&client=[Client]", query.Text);
				Edit(grid, 0, 4, ParameterBehavior.Constant);
				// Switching to Constant checks the existing value against the Number type again.
				Assert.Equal("'Client' can't be converted to Number.", grid.Rows[0].ErrorText);
				Edit(grid, 0, 5, "100");
				Assert.Equal("", grid.Rows[0].ErrorText);
				Assert.Equal("?name=Materials&client=100", query.Text);
				Assert.Equal("100", Stored(designer).Parameters["client"].Value);

				// Raising Delete on the grid resets the row to Default and removes the parameter
				// from the query and the stored parameters.
				typeof(Control).GetMethod("OnKeyUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { new KeyEventArgs(Keys.Delete) });
				Assert.Equal("?name=Materials", query.Text);
				Assert.Equal(ParameterBehavior.Default, grid[4, 0].Value);
				Assert.Empty(Stored(designer).Parameters);

				// A failed parameter load leaves no rows of the previous extraction to edit.
				designer.Command.CommandText = "?name=Nope";
				// The private reload runs while the query points at an unknown extraction.
				typeof(QueryDesignerControl).GetMethod("UpdateRuntimeParameters", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(designer.QueryDesigner, null);
				Assert.Equal(0, grid.RowCount);
				// The failed load also leaves the preview group disabled.
				Assert.False(Find<GroupBox>(designer.QueryDesigner, "groupPreview").Enabled);
			}
		}

		[Fact]
		public void PreviewAsksForParameterizedValuesRunsAsPreviewAndRestoresPreviewAfterwards()
		{
			// plant is parameterized, so a run must ask the dialog for its value.
			var designer = Designer("{\"extraction\":\"Materials\",\"parameters\":[{\"name\":\"plant\",\"type\":\"Text\",\"behavior\":\"Parameterized\",\"value\":\"Plant\"}]}");
			using (Show(designer))
			{
				var preview = Find<DataGridView>(designer.QueryDesigner, "gridPreview");
				CommandText duringRun = null;
				// The stored query is captured while the dialog is open, that is during the run,
				// before 1000 is entered and confirmed.
				WhenValuesDialogOpens(dialog => {
					duringRun = Stored(designer);
					Edit(Find<DataGridView>(dialog, "grid"), 0, 2, "1000");
					Find<Button>(dialog, "btnOk").PerformClick();
				});
				Find<Button>(designer.QueryDesigner, "btnPreview").PerformClick();

				// During the run preview is stored as the constant True.
				Assert.Equal((ParameterBehavior.Constant, "True"), (duringRun.Parameters["preview"].Behavior, duringRun.Parameters["preview"].Value));
				Assert.Equal(new[] { "M-01", "M-02", "M-05", "M-07" }, preview.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[0].Value));
				// The first six cells keep their types (text, int, double, date), and the
				// non-ASCII character survives.
				Assert.Equal(new object[] { "M-01", "Bolt ▼ M8", "1000", 120, 0.35, new DateTime(2024, 1, 15) }, preview.Rows[0].Cells.Cast<DataGridViewCell>().Take(6).Select(cell => cell.Value));
				// Afterwards only plant is stored: the temporary preview parameter is removed
				// again.
				Assert.Equal(new[] { "plant" }, Stored(designer).Parameters.Keys);
				Assert.Equal("?name=Materials&plant=[Plant]", Find<TextBox>(designer.QueryDesigner, "textBoxQueryString").Text);

				// Cancelling the dialog on Run is no error: the error box stays hidden and the
				// previous four rows remain.
				WhenValuesDialogOpens(dialog => Find<Button>(dialog, "btnCancel").PerformClick());
				Find<Button>(designer.QueryDesigner, "btnRun").PerformClick();
				Assert.False(Find<TextBox>(designer.QueryDesigner, "tbErrors").Visible);
				Assert.Equal(4, preview.RowCount);
			}
		}

		[Fact]
		public void ValuesDialogChecksNumberAndFlagValuesForEveryUsageAndCollectsThem()
		{
			// rows and client share the placeholder N, and preview uses F.
			var designer = Designer("{\"extraction\":\"Materials\",\"parameters\":[" +
				"{\"name\":\"rows\",\"type\":\"Number\",\"behavior\":\"Parameterized\",\"value\":\"N\"}," +
				"{\"name\":\"preview\",\"type\":\"Flag\",\"behavior\":\"Parameterized\",\"value\":\"F\"}," +
				"{\"name\":\"client\",\"type\":\"Number\",\"behavior\":\"Parameterized\",\"value\":\"N\"}]}");
			// Parameters are loaded straight from the command text, without any form.
			var result = designer.UpdateRuntimeParameters();
			var parameterized = result.ExtractionParameters.Concat(result.SourceParameters).Where(p => p.Behavior == ParameterBehavior.Parameterized);
			using (var dialog = new DynamicParameterValuesForm())
			{
				dialog.InitializeGrid(parameterized);
				dialog.Show();
				var grid = Find<DataGridView>(dialog, "grid");
				// The grid has one row for each placeholder, not for each parameter: N and F.
				Assert.Equal(new object[] { "N", "F" }, grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[0].Value));
				// A row's description lists every parameter that uses the placeholder, with its
				// text.
				Assert.Equal("rows (Row limit, 0 for all rows)\r\nclient (Client)", grid[1, 0].Value);

				Edit(grid, 0, 2, "1.5");
				// The value is checked once for each usage, so N gives two messages, one for rows
				// and one for client.
				Assert.Equal("'1.5' can't be converted to Number.\r\n'1.5' can't be converted to Number.", grid.Rows[0].ErrorText);
				Edit(grid, 0, 2, "7");
				Assert.Equal("", grid.Rows[0].ErrorText);
				Edit(grid, 1, 2, "yes");
				// yes is rejected for a Flag here, while TRUE in upper case is accepted.
				Assert.Equal("'yes' can't be converted to Flag.", grid.Rows[1].ErrorText);
				Edit(grid, 1, 2, "TRUE");
				Assert.Equal("", grid.Rows[1].ErrorText);
				// The collection holds one item per placeholder with the text that was entered.
				Assert.Equal(new[] { ("N", "7"), ("F", "TRUE") }, dialog.Collection.Items.Select(p => (p.ParameterName, (string)p.Value)));
			}
		}
	}
}
