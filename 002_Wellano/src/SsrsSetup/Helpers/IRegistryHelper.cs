/*
 * Registry reads: the values under a name, or one value, which may be null.
 */
using System.Collections.Generic;

namespace SsrsSetup.Helpers
{
	public interface IRegistryHelper
	{
		IEnumerable<string> GetValues(string name);

		object? GetValue(string keyName, string valueName);
	}
}
