namespace SsrsSetup.Helpers
{
	/// <summary>
	/// Describes a data extension as it is registered in a report server or report designer configuration file.
	/// </summary>
	internal sealed class RsDataExtension
	{
		public RsDataExtension(string name, string filename, string dataExtensionType, string designerExtensionType,
			string assemblyName, string version, string publicKeyToken)
		{
			Name = name;
			Filename = filename;
			DataExtensionType = dataExtensionType;
			DesignerExtensionType = designerExtensionType;
			AssemblyName = assemblyName;
			Version = version;
			PublicKeyToken = publicKeyToken;
		}

		public string Name { get; }

		public string Filename { get; }

		public string DataExtensionType { get; }

		public string DesignerExtensionType { get; }

		public string AssemblyName { get; }

		public string Version { get; }

		public string PublicKeyToken { get; }
	}

	/// <summary>
	/// The data extension this repository builds (003_XUDataExtension); it is one unsigned assembly, so every
	/// interface version is served by the same file.
	/// </summary>
	internal static class RsDataExtensions
	{
		private static RsDataExtension XUDataExtension() => new RsDataExtension("XUDataExtension", "XUDataExtension.dll",
			"XUDataExtension.RsConnection", "XUDataExtension.RsQueryDesigner", "XUDataExtension", "1.0.0.0", "null");

		public static RsDataExtension ForInterfaceVersion2020_01 { get; } = XUDataExtension();

		public static RsDataExtension ForInterfaceVersion2020_05 { get; } = XUDataExtension();

		public static RsDataExtension ForInterfaceVersion2023_05 { get; } = XUDataExtension();
	}
}
