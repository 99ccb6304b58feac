/*
 * Queries and controls Windows services by name and reports progress through a ProgressReporter.
 * Start mode is read and written directly in each service's registry entry, while state changes go
 * through ServiceController with a 15-second wait.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Win32;
using Wellano.Setup.Gui;

namespace Wellano.Setup
{
	internal static class ServiceHelper
	{
		public static void SetAutomaticStart(string serviceName)
		{
			// 2 is the registry Start value for automatic start. SetKeyValue writes under
			// HKEY_LOCAL_MACHINE, where service entries live.
			const int serviceAutomatic = 2;

			RegistryHelper.SetKeyValue(@"SYSTEM\CurrentControlSet\Services\" + serviceName, "Start", serviceAutomatic, RegistryValueKind.DWord);
		}

		public static ServiceStartMode GetServiceStartMode(string serviceName)
		{
			using var serviceKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + serviceName, writable: false);

			if (serviceKey == null)
			{
				throw new ArgumentException("Failed to open key");
			}

			// The raw Start value maps onto ServiceStartMode, so 2 reads back as Automatic.
			return (ServiceStartMode)serviceKey.GetValue("Start");
		}

		public static bool Exists(string serviceName)
		{
			var services = ServiceController.GetServices();

			try
			{
				return services.Any(c => c.ServiceName == serviceName);
			}
			finally
			{
				// GetServices creates a controller for each installed service, and each one is
				// disposed after the lookup.
				foreach (var c in services)
				{
					c.Dispose();
				}
			}
		}

		public static ServiceController Service(string serviceName)
		{
			var services = ServiceController.GetServices();
			try
			{
				var result = services.FirstOrDefault(c => c.ServiceName == serviceName);

				if (result != null)
				{
					return result;
				}

				throw new InvalidOperationException("Service " + serviceName + " not found");
			}
			finally
			{
				// Every controller except the match is disposed. The returned controller belongs
				// to the caller, who must dispose it.
				foreach (var serviceController in services)
				{
					if (serviceController.ServiceName != serviceName)
					{
						serviceController.Dispose();
					}
				}
			}
		}

		public static void Start(string serviceName, ProgressReporter progressReporter)
		{
			using var controller = new ServiceController(serviceName);
			try
			{
				progressReporter.Report("Starting " + serviceName + "...");
				controller.Start();

				// A StartPending service gets 15 seconds to reach Running, or WaitForStatus throws
				// a timeout. Any status other than StartPending or Running also counts as a
				// timeout.
				switch (controller.Status)
				{
					case ServiceControllerStatus.StartPending:
						// no returns, fall through to wait
						controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(15));
						goto case ServiceControllerStatus.Running;
					default:
						throw new System.ServiceProcess.TimeoutException();
					case ServiceControllerStatus.Running:
						progressReporter.Report(serviceName + " started");
						break;
				}
			}
			catch (InvalidOperationException)
			{
				// Start failures are reported and prompted, not rethrown, so setup continues.
				progressReporter.Report(serviceName + " failed to start");
				progressReporter.Prompt(serviceName + " failed to start");
			}
			catch (System.ServiceProcess.TimeoutException)
			{
				progressReporter.Report(serviceName + " could not be started");
				progressReporter.Prompt(serviceName + " could not be started");
			}
		}

		public static void Stop(string serviceName, ProgressReporter progressReporter)
		{
			using var controller = new ServiceController(serviceName);

			try
			{
				var status = controller.Status;

				// Services that are already stopped or stopping are left without waiting. A
				// missing service raises InvalidOperationException, which is reported as
				// nonexistent.
				if (ServiceControllerStatus.Stopped != status && ServiceControllerStatus.StopPending != status)
				{
					progressReporter.Report($"Stopping {serviceName}...");
					controller.Stop();

					controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(15));

					progressReporter.Report(serviceName + " stopped");
				}
			}
			catch (InvalidOperationException)
			{
				progressReporter.Report(serviceName + " does not exist");
			}
		}

		public static bool ServiceNotStopped(string serviceName)
		{
			using var controller = new ServiceController(serviceName);

			try
			{
				return controller.Status != ServiceControllerStatus.Stopped;
			}
			catch (InvalidOperationException)
			{
				// A service that cannot be queried, such as one not installed, counts as stopped.
				return false;
			}
		}
	}
}
