/*
 * Starts, awaits, finds and kills processes, relaunches this setup elevated, and deletes its own
 * files. Names are matched through Process.GetProcessesByName.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace Wellano.Setup
{
	internal static class ProcessRunner
	{
		public static bool IsRunning(string name)
		{
			var ps = Process.GetProcessesByName(name);
			return ps.Length != 0;
		}

		public static async Task<int> RunAsync(ProcessStartInfo processStartInfo)
		{
			var taskCompletionSource = new TaskCompletionSource<int>();

			// Without EnableRaisingEvents, Exited never fires and the awaited task never
			// completes. The exit code becomes the result.
			using var process = new Process
			{
				StartInfo = processStartInfo,
				EnableRaisingEvents = true
			};

			process.Exited += (s, e) => taskCompletionSource.SetResult(process.ExitCode);

			process.Start();

			return await taskCompletionSource.Task;
		}

		public static void KillProcess(string processName)
		{
			var ps = Process.GetProcessesByName(processName);

			foreach (var process in ps)
			{
				KillProcess(process);
			}
		}

		public static void KillProcess(Process process)
		{
			// InvalidOperationException, raised for an already exited process, is ignored. Other
			// errors appear in a message box, and the handle is always disposed.
			try
			{
				process.Kill();
				process.WaitForExit();
			}
			catch (InvalidOperationException)
			{
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message + Environment.NewLine + e.StackTrace);
			}
			finally
			{
				process.Dispose();
			}
		}

		public static bool AnyProcessRunning(IEnumerable<string> processes)
		{
			return processes.Any(IsRunning);
		}

		public static void SelfDestruct()
		{
			var assemblyLocation = Assembly.GetExecutingAssembly().Location;
			var workingDirectory = System.IO.Path.GetDirectoryName(assemblyLocation);

			// A hidden cmd waits three seconds, then deletes this assembly and removes its folder.
			// Its working directory is the Windows folder, so the shell does not occupy the folder
			// being removed.
			var psi = new ProcessStartInfo
			{
				Arguments = "/C timeout /T 3 /NOBREAK & Del \"" + assemblyLocation + "\" & rmdir \"" + workingDirectory + "\"",
				WindowStyle = ProcessWindowStyle.Hidden,
				CreateNoWindow = true,
				FileName = "cmd.exe",
				WorkingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Windows)
			};
			Process.Start(psi);
		}

		public static void ElevateSelf(IEnumerable<string> arguments)
		{
			var currentLocation = Assembly.GetEntryAssembly().Location;

			var sb = new StringBuilder();
			foreach (var arg in arguments)
			{
				// For example, --page-index and 2 become "--page-index" "2" followed by a space.
				sb.Append("\"" + arg + "\" ");
			}

			// The runas verb relaunches the entry assembly through an elevation prompt, and
			// nothing waits for it.
			var startInfo = new ProcessStartInfo
			{
				Verb = "runas",
				Arguments = sb.ToString(),
				FileName = currentLocation,
			};
			Process.Start(startInfo);
		}

		public static void ElevateSelf(string currentStateJson, int currentPageIndex, bool isUninstall)
		{
			// Base64 turns the UTF-8 JSON into one token without quotes or spaces.
			var base64Json = Convert.ToBase64String(Encoding.UTF8.GetBytes(currentStateJson));

			var arguments = new List<string>(5)
			{
				"--page-index", currentPageIndex.ToString(),
				"--state-json", base64Json,
			};

			if (isUninstall)
			{
				arguments.Add("--uninstall");
			}

			ElevateSelf(arguments);
		}
	}
}
