using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Wellano.Setup;
using Xunit;

namespace Wellano.Tests.Setup
{
	public static class SetupTestSupport
	{
		internal static string NewDirectory()
		{
			string directory = Path.Combine(Path.GetTempPath(), "wellano-setup-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(directory);
			return directory;
		}

		/// <summary>
		/// SetupState.FromInstallationInfo reads the product constants, whose logo is a WPF type
		/// that Mono lacks, so the state is made with its private constructor.
		/// </summary>
		internal static SetupState NewState(string root, IList<ProductComponent> components, bool isUninstall) =>
			(SetupState)Activator.CreateInstance(typeof(SetupState), BindingFlags.Instance | BindingFlags.NonPublic, null,
				new object[] { root, null, components, isUninstall }, null);

		/// <summary>
		/// The setup reads its resources from the entry assembly. The body runs in a new
		/// application domain whose entry assembly is an exe made here with the given resources.
		/// </summary>
		public static void RunWithEntryResources(IDictionary<string, byte[]> resources, Action body)
		{
			string directory = NewDirectory();
			var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("SetupEntry"), AssemblyBuilderAccess.Save, directory);
			var module = assembly.DefineDynamicModule("SetupEntry", "SetupEntry.exe");
			foreach (var resource in resources)
			{
				module.DefineManifestResource(resource.Key, new MemoryStream(resource.Value), ResourceAttributes.Public);
			}

			var type = module.DefineType("Program", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
			var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(int), new[] { typeof(string[]) });
			var il = main.GetILGenerator();
			il.Emit(OpCodes.Call, typeof(SetupTestSupport).GetMethod(nameof(RunBody)));
			il.Emit(OpCodes.Ret);
			type.CreateType();
			assembly.SetEntryPoint(main, PEFileKinds.ConsoleApplication);
			assembly.Save("SetupEntry.exe");

			var domain = AppDomain.CreateDomain("SetupEntry", null,
				new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
			try
			{
				domain.SetData("body", body);
				int exitCode = domain.ExecuteAssembly(Path.Combine(directory, "SetupEntry.exe"));
				Assert.True(exitCode == 0, (string)domain.GetData("error"));
			}
			finally
			{
				AppDomain.Unload(domain);
				Directory.Delete(directory, true);
			}
		}

		public static int RunBody()
		{
			try
			{
				((Action)AppDomain.CurrentDomain.GetData("body"))();
				return 0;
			}
			catch (Exception e)
			{
				AppDomain.CurrentDomain.SetData("error", e.ToString());
				return 1;
			}
		}
	}
}
