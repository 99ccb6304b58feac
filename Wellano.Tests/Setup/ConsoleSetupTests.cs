using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Wellano.Json;
using Wellano.Setup;
using Wellano.Setup.Error;
using Wellano.Setup.Gui;
using Wellano.Setup.Serialization;
using Xunit;

namespace Wellano.Tests.Setup
{
	public class ConsoleSetupTests
	{
		private sealed class LoggingComponent : ProductComponent
		{
			private readonly List<string> log;

			public LoggingComponent(string name, bool isOptional, List<string> log, params ProductComponent[] children)
				: base(name, true, isOptional, children.ToList())
			{
				this.log = log;
			}

			public bool FailsToUninstall { get; set; }

			public bool CancelsUnattended { get; set; }

			/// <summary>
			/// The conditional throw happens when the method is called, not when the returned task
			/// is awaited, so callers see it synchronously.
			/// </summary>
			public override Task DetermineUnattendedDefaultIsSelectedAsync(SetupState state) =>
				CancelsUnattended ? throw new ForceSetupToCancelException("nothing to install") : Task.CompletedTask;

			public override Task UninstallAsync(SetupState state, ProgressReporter progressReporter)
			{
				log.Add(Name);
				// The name is logged before the possible throw, so a failing component still
				// appears in the order check.
				return FailsToUninstall ? throw new IOException("locked") : Task.CompletedTask;
			}
		}

		private sealed class TestInstaller : ProductInstaller
		{
			public TestInstaller(SetupState state, ProgressReporter progressReporter)
				: base("Wellano Setup Test", new Version(1, 0), state, progressReporter)
			{
			}

			protected override string LicenseFileName => "wellano.license";

			protected override Task PurgePreviousInstallAsync() => Task.CompletedTask;

			protected override Task InstallInternalAsync() => Task.CompletedTask;

			protected override Task UninstallInternalAsync() => Task.CompletedTask;
		}

		private sealed class TestInfo : IInstallationInfo
		{
			public TestInfo(params ProductComponent[] components) => Components = components.ToList();

			public int InstallersCreated { get; private set; }

			/// <summary>
			/// Any console path that reads these members fails the test with NotSupportedException.
			/// </summary>
			public string DefaultInstallationLocationAdmin => throw new NotSupportedException();

			public string DefaultInstallationLocationUser => throw new NotSupportedException();

			public IList<ProductComponent> Components { get; }

			public ProductSpecificState CreateSetupState() => null;

			public ProductInstaller CreateInstaller(SetupState state, ProgressReporter progressReporter)
			{
				InstallersCreated++;
				return new TestInstaller(state, progressReporter);
			}

			public IList<PageContainer> CreatePages(bool isUninstall) => throw new NotSupportedException();
		}

		[Fact]
		public async Task UnattendedUninstallRemovesEveryComponentAndKeepsTheSavedSelection()
		{
			string root = SetupTestSupport.NewDirectory();
			string selectionFile = Path.Combine(root, "selection.json");
			// The saved selection turns both components off, although Core is built as mandatory,
			// with isOptional false.
			File.WriteAllText(selectionFile, "{\"Core\":false,\"Tools\":false}");
			var log = new List<string>();
			var core = new LoggingComponent("Core", false, log, new LoggingComponent("Core Part", true, log));
			var tools = new LoggingComponent("Tools", true, log) { FailsToUninstall = true };
			var info = new TestInfo(core, tools);
			var errors = new StringWriter();
			TextWriter previousError = Console.Error;
			string previousDirectory = Environment.CurrentDirectory;
			// The Synchronized wrapper serialises writes, so output from concurrent tasks cannot
			// interleave inside the StringWriter.
			Console.SetError(TextWriter.Synchronized(errors));
			try
			{
				await ConsoleHandler.RunConsoleAsync(info, SetupTestSupport.NewState(root, info.Components, true), true);
			}
			finally
			{
				Console.SetError(previousError);
				Environment.CurrentDirectory = previousDirectory;
			}

			// Reverse order, children first; a failing component does not stop the others.
			Assert.Equal(new[] { "Tools", "Core Part", "Core" }, log);
			// A parent setup strips the first 25 characters of each line.
			var lines = errors.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None).Where(l => l.Length > 25).Select(l => l.Substring(25));
			// Lines of 25 characters or fewer, such as the empty piece after the final newline,
			// are dropped before the prefix is cut off.
			Assert.Contains("ERROR: Failed to uninstall component Tools: locked", lines);
			Assert.Contains("Setup completed successfully", lines);

			// A mandatory component stays selected whatever the saved selection says.
			var saved = JsonReader.FromFile<SelectedComponentDictionary>(selectionFile);
			Assert.True(saved["Core"]);
			// Core Part had no entry in the file and still comes back selected.
			Assert.True(saved["Core Part"]);
			Assert.False(saved["Tools"]);
			Directory.Delete(root, true);
		}

		[Fact]
		public async Task UnattendedInstallCancelledByAComponentRunsNoInstaller()
		{
			string root = SetupTestSupport.NewDirectory();
			var info = new TestInfo(new LoggingComponent("Core", false, new List<string>()) { CancelsUnattended = true });

			// The cancellation leaves RunConsoleAsync as an exception rather than being turned
			// into an exit code.
			await Assert.ThrowsAsync<ForceSetupToCancelException>(() =>
				ConsoleHandler.RunConsoleAsync(info, SetupTestSupport.NewState(root, info.Components, false), false));

			// Cancelling during the unattended default must happen before any installer is created
			// and before anything is written to the folder.
			Assert.Equal(0, info.InstallersCreated);
			Assert.Empty(Directory.GetFiles(root));
			Directory.Delete(root, true);
		}
	}
}
