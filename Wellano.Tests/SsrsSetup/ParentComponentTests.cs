/*
 * Checks when ParentComponent cancels an unattended install. The decision looks across all parents
 * in the setup state, not only the one asked. With no child instances anywhere, an install throws
 * ForceSetupToCancelException while an uninstall goes on. One Visual Studio child in another
 * parent is enough for the install to proceed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SsrsSetup.Components;
using Wellano.Setup;
using Wellano.Setup.Error;
using Wellano.Tests.Setup;
using Xunit;

namespace Wellano.Tests.SsrsSetup
{
	public class ParentComponentTests
	{
		[Fact]
		public async Task UnattendedInstallIsCancelledOnlyWhenNoParentHasAnInstance()
		{
			var reportServers = new ParentComponent("Power BI Report Server", new ProductComponent[0]);
			var noVisualStudio = new ParentComponent("Visual Studio", new ProductComponent[0]);
			var visualStudio = new ParentComponent("Visual Studio", new[] { new VisualStudioPluginDestination("2019", "vs") });

			await Assert.ThrowsAsync<ForceSetupToCancelException>(() =>
				reportServers.DetermineUnattendedDefaultIsSelectedAsync(State(false, reportServers, noVisualStudio)));
			// An uninstall must reach the earlier installations, and one instance anywhere is enough to install.
			await reportServers.DetermineUnattendedDefaultIsSelectedAsync(State(true, reportServers, noVisualStudio));
			await reportServers.DetermineUnattendedDefaultIsSelectedAsync(State(false, reportServers, visualStudio));
		}

		/// <summary>
		/// The root path is relative and never touched by these calls.
		/// </summary>
		private static SetupState State(bool isUninstall, params ProductComponent[] components) =>
			SetupTestSupport.NewState("root", new List<ProductComponent>(components), isUninstall);
	}
}
