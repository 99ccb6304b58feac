/*
 * Reads resources embedded in the entry assembly. A missing resource yields null, and lookup
 * errors are wrapped in InstallationException.
 */
using System;
using System.IO;
using System.Reflection;
using Wellano.Setup.Error;

namespace Wellano.Setup
{
	internal static class ResourceManager
	{
		private static readonly Assembly? Assembly = Assembly.GetEntryAssembly();

		public static Stream? GetResourceStream(string logicalName)
		{
			try
			{
				return Assembly?.GetManifestResourceStream(logicalName);
			}
			catch (Exception e)
			{
				throw new InstallationException($"Failed to find resource '{logicalName}'", e);
			}
		}

		/// <summary>
		/// Throws instead of returning null, so a caller of Eula always gets a stream.
		/// </summary>
		public static Stream Eula => GetResourceStream("eula.rtf") ?? throw new FileNotFoundException("'eula.rtf' missing in resources");
	}
}
