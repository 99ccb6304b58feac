// Stand-in for the report designer: it hosts the data extension's query designer the way the
// designer does (connection, command, InitializeQueryDesigner, QueryDesigner and ToolBar in a
// window) and on closing prints the query JSON a report stores.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using XUDataExtension;

namespace ReportDesignerHost
{
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("Usage: ReportDesignerHost.exe <connection string> [file with the stored query]");
				return 2;
			}

			var connection = new RsConnection { ConnectionString = args[0] };
			var command = connection.CreateCommand();
			command.CommandText = args.Length > 1 ? File.ReadAllText(args[1]).Trim() : "";

			var designer = new RsQueryDesigner { Connection = connection, Command = command };

			// The query designer scales its layout from this font; with a smaller one Mono leaves its buttons
			// too low to draw their captions.
			using (var window = new Form { Text = designer.LocalizedName, Width = 900, Height = 700, Font = new Font(FontFamily.GenericSansSerif, 12f) })
			{
				designer.ToolBar.Dock = DockStyle.Top;
				window.Controls.Add(designer.QueryDesigner);
				window.Controls.Add(designer.ToolBar);
				// Initialized once the window is on screen, so the extraction list can drop open.
				window.Shown += (sender, e) => designer.InitializeQueryDesigner();
				Application.Run(window);
			}

			Console.WriteLine(command.CommandText);
			return 0;
		}
	}
}
