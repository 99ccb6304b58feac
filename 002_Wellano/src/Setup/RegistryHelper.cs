/*
 * Reads and writes a product's Windows uninstall entry and single registry values. The hive
 * follows privilege: administrators use HKEY_LOCAL_MACHINE and other users HKEY_CURRENT_USER, so
 * creating and removing the entry happen in the same hive, and lookup searches that hive first.
 */
using System;
using System.Globalization;
using Microsoft.Win32;
using Wellano.Setup.Gui;

namespace Wellano.Setup
{
	internal static class RegistryHelper
	{
		private const string UninstallKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";

		private static RegistryKey GetRootKey()
		{
			return PrivilegeChecker.IsAdministrator() ? Registry.LocalMachine : Registry.CurrentUser;
		}

		public static void SetKeyValue(string keyPath, string name, object value, RegistryValueKind kind)
		{
			// This always writes under HKEY_LOCAL_MACHINE, whatever the privilege. A missing key
			// throws and is not created.
			using var key = Registry.LocalMachine.OpenSubKey(keyPath, writable: true);

			if (key == null)
			{
				throw new ArgumentException("Failed to open key");
			}

			key.SetValue(name, value, kind);
		}

		public static void RemoveUninstallRegistryKey(string name, bool throwOnMissingSubKey = true)
		{
			using var uninstallKey = GetRootKey().OpenSubKey(UninstallKeyPath, writable: true);

			// no uninstall key -> nothing to remove
			if (uninstallKey == null)
			{
				return;
			}

			// A missing product subkey throws only when throwOnMissingSubKey is true.
			uninstallKey.DeleteSubKey(name, throwOnMissingSubKey);
		}

		/// <summary>
		/// Unlike RemoveUninstallRegistryKey, callers of this helper get an ArgumentException when
		/// the uninstall key cannot be opened.
		/// </summary>
		private static RegistryKey OpenUninstallKey(RegistryKey rootKey, bool writeable)
		{
			var uninstallKey = rootKey.OpenSubKey(UninstallKeyPath, writable: writeable);

			if (uninstallKey == null)
			{
				throw new ArgumentException($"Cannot open registry key '{UninstallKeyPath}'");
			}

			return uninstallKey;
		}

		/// <summary>
		/// Searches the hive matching the current privilege first, then the other one. On failure
		/// the out value is an empty string, not null.
		/// </summary>
		public static bool TryFindInstallationLocation(string name, out string installLocation)
		{
			if (PrivilegeChecker.IsAdministrator())
			{
				var hklm = GetInstallLocation(Registry.LocalMachine, name);

				if (hklm != null)
				{
					installLocation = hklm;
					return true;
				}

				var hkcu = GetInstallLocation(Registry.CurrentUser, name);

				if (hkcu != null)
				{
					installLocation = hkcu;
					return true;
				}
			}
			else
			{
				var hkcu = GetInstallLocation(Registry.CurrentUser, name);

				if (hkcu != null)
				{
					installLocation = hkcu;
					return true;
				}

				var hklm = GetInstallLocation(Registry.LocalMachine, name);

				if (hklm != null)
				{
					installLocation = hklm;
					return true;
				}
			}

			installLocation = string.Empty;
			return false;
		}

		/// <summary>
		/// Returns null for a missing product key, a missing or empty InstallLocation, or any
		/// registry error, so callers only see non-empty paths.
		/// </summary>
		private static string? GetInstallLocation(RegistryKey rootKey, string name)
		{
			try
			{
				using var uninstallKey = OpenUninstallKey(rootKey, writeable: false);
				using var installKey = uninstallKey.OpenSubKey(name, writable: false);

				if (installKey == null)
				{
					return null;
				}

				var startPath = (string?)installKey.GetValue("InstallLocation");

				return string.IsNullOrEmpty(startPath) ? null : startPath;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static void CreateUninstallRegistryKey(string name, Version version, string installLocation, string iconPath, string uninstallPath)
		{
			var rootKey = GetRootKey();
			using var uninstallKey = OpenUninstallKey(rootKey, writeable: true);

			// An existing product key is reused and its values are overwritten, so installing
			// again updates the entry in place.
			using var productKey = uninstallKey.OpenSubKey(name, writable: true) ?? uninstallKey.CreateSubKey(name, writable: true);
			if (productKey == null)
			{
				throw new ArgumentException("Failed to open or create registry key '" + name + "'");
			}

			// The same name is both the subkey and the display name, and it is what removal and
			// lookup search for.
			productKey.SetValue("DisplayName", name);
			productKey.SetValue("DisplayVersion", version.ToString());
			productKey.SetValue("Version", version.ToString());
			productKey.SetValue("URLInfoAbout", "https://support.vendor.example");
			productKey.SetValue("HelpLink", BuildCultureSpecificHelpLink(name));
			productKey.SetValue("Publisher", "Example Vendor");
			productKey.SetValue("DisplayIcon", iconPath);
			productKey.SetValue("UninstallString", uninstallPath);
			productKey.SetValue("InstallLocation", installLocation);
		}

		/// <summary>
		/// A German UI culture gets the German help path and every other culture the English one.
		/// The name is lowercased and its spaces become hyphens, so "My Tool" becomes "my-tool".
		/// </summary>
		private static string BuildCultureSpecificHelpLink(string productName) =>
			CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de"
			? $"https://help.vendor.example/de/{productName.ToLower().Replace(" ", "-")}"
			: $"https://help.vendor.example/en/{productName.ToLower().Replace(" ", "-")}";
	}
}
