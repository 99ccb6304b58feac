/*
 * Groups child components under one named parent and, in unattended runs that are not uninstalls,
 * cancels setup through ForceSetupToCancelException when no parent component in the setup state
 * has any children.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Wellano.Setup;
using Wellano.Setup.Error;

namespace SsrsSetup.Components
{
	internal class ParentComponent : ProductComponent
	{
		public ParentComponent(string name, IEnumerable<ProductComponent> children)
			: base(name, true, false, children.ToList())
		{
		}

		public override async Task DetermineUnattendedDefaultIsSelectedAsync(SetupState state)
		{
			if (state.IsUninstall)
			{
				// During uninstall, we can't detect anything, so we need to retain any existing installations in order that they are removed.
			}
			else
			{
				if (NoInstancesWereDetected(state))
				{
					throw new ForceSetupToCancelException("No instances were detected which are ready to install. The setup will be cancelled.\nMost likely there is no Power BI Report Server or Visual Studio installed.\nOr the \"Microsoft Reporting Services Projects\" extension is missing for Visual Studio.");
				}
			}
			await Task.CompletedTask;
		}

		/// <summary>
		/// Returns true when every ParentComponent in state.Components has an empty Children,
		/// including when there are none at all; a single parent with one child makes it false.
		/// </summary>
		private static bool NoInstancesWereDetected(SetupState state)
		{
			IEnumerable<ProductComponent> allInstances = state.Components.Where(x => x is ParentComponent);
			foreach (var instance in allInstances)
			{
				if (instance.Children.Count() > 0)
				{
					return false;
				}
			}
			return true;
		}
	}
}
