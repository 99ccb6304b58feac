// Stand-in for the report server's interfaces assembly, which is not on this machine and no registry serves:
// only the extension and query-designer types and members that the data extension (003_XUDataExtension) uses.
using System;
using System.Windows.Forms;
using Microsoft.ReportingServices.DataProcessing;

namespace Microsoft.ReportingServices.Interfaces
{
	public interface IExtension
	{
		string LocalizedName { get; }
		void SetConfiguration(string configuration);
	}

	public delegate void EnableEventHandler(object sender, EventArgs e);

	public interface IQueryDesigner : IExtension, IDisposable
	{
		IDbConnection Connection { get; set; }
		IDbCommand Command { get; set; }
		Control QueryDesigner { get; }
		Control ToolBar { get; }
		IServiceProvider ServiceProvider { get; set; }
		event EnableEventHandler EnableAltDesignerChanged;
		bool InitializeQueryDesigner();
		void OnActivateView();
		void OnDeactivateView();
	}
}
