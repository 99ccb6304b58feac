using System.Collections.Generic;
using SsrsSetup.Components;
using SsrsSetup.Helpers;

namespace SsrsSetup.Installers
{
	/// <summary>
	/// Finds the report server instances that their setup registers in HKEY_LOCAL_MACHINE.
	/// </summary>
	static class ReportServerInstanceDetector
	{
		/// <summary>
		/// Each value of this key holds the id of one report server instance.
		/// </summary>
		private const string InstanceNamesKey = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\RS";

		public static IEnumerable<PowerBiReportServerPluginDestination> DetectInstancesAndCreateComponents(IRegistryHelper registry)
		{
			foreach (string instanceId in registry.GetValues(InstanceNamesKey))
			{
				// SQLPath is the instance's root folder; an instance without it is skipped.
				if (registry.GetValue($@"SOFTWARE\Microsoft\Microsoft SQL Server\{instanceId}\Setup", "SQLPath") is string sqlPath
					&& sqlPath.Length > 0)
				{
					string reportServerPath = System.IO.Path.Combine(sqlPath, "ReportServer") + System.IO.Path.DirectorySeparatorChar;
					yield return new PowerBiReportServerPluginDestination(reportServerPath, instanceId);
				}
			}
		}
	}
}
