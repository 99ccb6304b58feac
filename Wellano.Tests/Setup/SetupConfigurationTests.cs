/*
 * Covers argument parsing in SetupConfiguration.FromArguments and the exit behaviour of
 * SetupRunner.Run. Options are flags or flag-value pairs, and --state-json carries Base64 text
 * that is decoded into StateJson. A missing or malformed value comes out as the plain framework
 * exception from indexing or parsing.
 */
using System;
using Wellano.Setup;
using Wellano.Setup.Config;
using Wellano.Setup.Error;
using Xunit;

namespace Wellano.Tests.Setup
{
	public class SetupConfigurationTests
	{
		[Fact]
		public void FromArgumentsReadsEveryOptionAndDecodesTheState()
		{
			var configuration = SetupConfiguration.FromArguments(
				new[] { "--unattended", "--hidden", "--uninstall", "--page-index", "3", "--state-json", "eyJyb290UGF0aCI6IngifQ==" });

			Assert.True(configuration.IsConsole);
			Assert.True(configuration.IsUninstall);
			Assert.Equal(3, configuration.PageIndex);
			Assert.Equal("{\"rootPath\":\"x\"}", configuration.StateJson);

			var wizard = SetupConfiguration.FromArguments(new string[0]);
			Assert.False(wizard.IsConsole);
			// With no arguments the optional values stay null rather than taking defaults.
			Assert.Null(wizard.PageIndex);
			Assert.Null(wizard.StateJson);
		}

		[Fact]
		public void FromArgumentsRejectsAMissingOrMalformedValue()
		{
			// A flag at the end with no value reads past the argument array.
			Assert.Throws<IndexOutOfRangeException>(() => SetupConfiguration.FromArguments(new[] { "--page-index" }));
			Assert.Throws<FormatException>(() => SetupConfiguration.FromArguments(new[] { "--state-json", "not base64!" }));
		}

		[Fact]
		public void RunEndsQuietlyWithOneOnCancellationButLetsAMalformedArgumentThrough()
		{
			// A ForceSetupToCancelException from the delegate becomes exit code 1. The second call
			// must raise the FormatException from parsing "x", not the delegate's
			// InvalidOperationException.
			Assert.Equal(1, SetupRunner.Run(new[] { "--unattended" }, () => throw new ForceSetupToCancelException()));
			Assert.Throws<FormatException>(() => SetupRunner.Run(new[] { "--page-index", "x" }, () => throw new InvalidOperationException()));
		}
	}
}
