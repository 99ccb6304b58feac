/*
 * Finds locally installed Visual Studio instances through the setup configuration COM API and
 * yields one VisualStudioPluginDestination per instance. DetectInstancesAndCreateComponents first
 * sets up the static fields query and installedInstancesMaybePresent, then walks the instances one
 * at a time, skipping any without the Local state flag. Each destination carries a release year
 * derived from the version. When the SSRS extension folder is missing under the install path, it
 * also carries a message saying the extension must be installed.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Setup.Configuration;
using System.Runtime.InteropServices;
using SsrsSetup.Components;

namespace SsrsSetup.Installers
{
	static class VisualStudioInstanceDetector
	{
		private const int RegdbEClassnotreg = unchecked((int) 0x80040154);

		[DllImport("Microsoft.VisualStudio.Setup.Configuration.Native.dll", ExactSpelling = true)]
		private static extern int GetSetupConfiguration(
			[MarshalAs(UnmanagedType.Interface), Out] out ISetupConfiguration configuration, IntPtr reserved);

		private const string RelativeExtensionPath = @"Common7\IDE\CommonExtensions\Microsoft\SSRS\";

		private static bool installedInstancesMaybePresent = true;

		private static ISetupConfiguration query;

		/// <summary>
		/// Lazy iterator, so the query is created on the first MoveNext rather than at the call;
		/// with no usable query it yields nothing.
		/// </summary>
		public static IEnumerable<VisualStudioPluginDestination> DetectInstancesAndCreateComponents()
		{
			TryToCreateSetupConfigurationQuery();
			if (!installedInstancesMaybePresent)
			{
				yield break;
			}
			var query2 = (ISetupConfiguration2)query;
			IEnumSetupInstances enumSetupInstances = query2.EnumAllInstances();
			foreach (var visualStudioComponent in ComponentsForInstances(enumSetupInstances))
			{
				yield return visualStudioComponent;
			}
		}

		/// <summary>
		/// Resets the flag on each call. If the COM class is not registered, it falls back to the
		/// native export and clears the flag when the DLL is absent, or when the call returns a
		/// negative HRESULT, which is then thrown as a COMException.
		/// </summary>
		private static void TryToCreateSetupConfigurationQuery()
		{
			installedInstancesMaybePresent = true;
			try
			{
				query = new SetupConfiguration();
			}
			catch (COMException e) when (RegdbEClassnotreg == e.ErrorCode)
			{
				//REGDB_E_CLASSNOTREG
				try
				{
					int result = GetSetupConfiguration(out query, IntPtr.Zero);
					if (result < 0)
					{
						installedInstancesMaybePresent = false;
						throw new COMException("GetSetupConfiguration failed", result);
					}
				}
				catch (DllNotFoundException)
				{
					installedInstancesMaybePresent = false;
				}
			}
		}

		/// <summary>
		/// Pulls one instance per Next call and stops once fetched is zero.
		/// </summary>
		private static IEnumerable<VisualStudioPluginDestination> ComponentsForInstances(IEnumSetupInstances enumSetupInstances)
		{
			for (;;)
			{
				var instances = new ISetupInstance[1];
				enumSetupInstances.Next(1, instances, out int fetched);
				if (fetched <= 0)
				{
					yield break;
				}
				var instance = instances[0];
				if (InstanceIsRelevantForSetup(instance))
				{
					yield return CreateInstanceComponent(instance);
				}
			}
		}

		private static VisualStudioPluginDestination CreateInstanceComponent(ISetupInstance instance)
		{
			ISetupInstance2 instance2 = (ISetupInstance2) instance;
			string productVersion = instance.GetInstallationVersion();
			string path = instance2.GetInstallationPath();
			bool instanceIsReadyForInstallation = IsReadyForInstallation(path);
			string releaseYear = GetVisualStudioReleaseYear(productVersion);
			if (instanceIsReadyForInstallation)
			{
				return new VisualStudioPluginDestination(releaseYear, path);
			}
			return new VisualStudioPluginDestination(releaseYear, path,
				$"\"Microsoft Reporting Services Projects\" Extension is missing in Visual Studio. Please install the Extension and try again.");
		}

		private static bool InstanceIsRelevantForSetup(ISetupInstance instance)
		{
			var state = ((ISetupInstance2) instance).GetState();
			return InstanceState.Local == (state & InstanceState.Local);
		}

		/// <summary>
		/// Maps the major version prefix, so "16.11.5" gives "2019"; any major version other than
		/// 15, 16 or 17 gives "unknown".
		/// </summary>
		private static string GetVisualStudioReleaseYear(string version)
		{
			return version.StartsWith("17.") ? "2022" :
				version.StartsWith("16.") ? "2019" :
				version.StartsWith("15.") ? "2017" : "unknown";
		}

		private static bool IsReadyForInstallation(string path)
		{
			// We could have detected a "Visual Studio Installer" product that doesn't contain "Common7\IDE\CommonExtensions\Microsoft\SSRS\" if someone just installed and installed the Tools Pack.
			return System.IO.Directory.Exists(
				System.IO.Path.Combine(path, RelativeExtensionPath));
		}
	}
}
