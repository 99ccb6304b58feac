/*
 * Runs setup as a WPF window; Run blocks until the main window closes.
 */
using System.Windows;
using Wellano.Setup.Gui;

namespace Wellano.Setup
{
	internal static class GuiHandler
	{
		public static void RunGui(IInstallationInfo installationInfo, SetupState state, int pageIndex, bool isUninstall)
		{
			var application = new Application();

			var mainWindow = new MainWindow(installationInfo, state, pageIndex, isUninstall);
			application.Run(mainWindow);
		}
	}
}
