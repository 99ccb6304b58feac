using System;
using Xunit;

namespace Wellano.Tests.SsrsSetup
{
	public class ProgramTests
	{
		[Fact]
		public void InstalledCopyResolvesWellanoCommonFromItsResources()
		{
			// The installed copy has no Wellano.Common.dll beside it; Main's resolver answers it from the exe.
			var name = typeof(Json.JsonReader).Assembly.FullName;

			var assembly = global::SsrsSetup.Program.ResolveEmbeddedAssembly(null, new ResolveEventArgs(name));

			Assert.Equal(name, assembly.FullName);
			Assert.NotNull(assembly.GetType("Wellano.Json.JsonReader"));
			Assert.Null(global::SsrsSetup.Program.ResolveEmbeddedAssembly(null, new ResolveEventArgs("Unknown, Version=1.0.0.0")));
		}
	}
}
