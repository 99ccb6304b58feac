/*
 * Reads from HKEY_LOCAL_MACHINE either one value by key and name, or the string data of every
 * named value under a key.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace SsrsSetup.Helpers
{
	public class RegistryHelper : IRegistryHelper
	{
		/// <summary>
		/// Lazy iterator: a missing key yields nothing, and the unnamed default value, non-string
		/// data and empty strings are skipped.
		/// </summary>
		public IEnumerable<string> GetValues(string name)
		{
			using (var key = Registry.LocalMachine.OpenSubKey(name))
			{
				if (key == null)
				{
					yield break;
				}
				foreach (var valueName in key.GetValueNames())
				{
					if (string.IsNullOrEmpty(valueName))
					{
						continue;
					}
					if (!(key.GetValue(valueName) is string value)
						|| string.IsNullOrEmpty(value))
					{
						continue;
					}
					yield return value;
				}
			}
		}

		/// <summary>
		/// Returns null when the key does not exist.
		/// </summary>
		public object? GetValue(string keyName, string valueName)
		{
			using (var key = Registry.LocalMachine.OpenSubKey(keyName))
			{
				return key?.GetValue(valueName);
			}
		}
	}
}
