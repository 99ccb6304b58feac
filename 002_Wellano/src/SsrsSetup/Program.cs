using System;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using Wellano.Setup;

namespace SsrsSetup
{
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			// The copy registered as the uninstaller stands alone in the installation folder.
			AppDomain.CurrentDomain.AssemblyResolve += ResolveEmbeddedAssembly;
			ProductConstants.Initialize("XUDataExtension", typeof(Program).Assembly.GetName().Version, new DrawingImage());
			return SetupRunner.Run(args, () => new SsrsInstallationInfo());
		}

		/// <summary>
		/// Loads an assembly that is not found beside the exe from its resource SsrsSetup.Resources.&lt;name&gt;.dll.
		/// </summary>
		internal static Assembly ResolveEmbeddedAssembly(object sender, ResolveEventArgs args)
		{
			using var stream = typeof(Program).Assembly.GetManifestResourceStream($"SsrsSetup.Resources.{new AssemblyName(args.Name).Name}.dll");
			if (stream == null)
				return null;
			using var buffer = new MemoryStream();
			stream.CopyTo(buffer);
			return Assembly.Load(buffer.ToArray());
		}
	}
}
