/*
 * Adapts Microsoft.Win32 registry keys to the IRegistryKey and IRegistry interfaces.
 * RegistryWrapper returns a new wrapper around a root hive on each property read. OpenSubKey puts
 * each opened child key in its own wrapper, and the caller disposes that wrapper to release the
 * key.
 */
using System;
using Microsoft.Win32;

namespace Wellano.Setup.Alteryx
{
    internal class RegistryKeyWrapper : IRegistryKey, IDisposable
    {
        private readonly RegistryKey inner;

        internal RegistryKeyWrapper(RegistryKey inner)
        {
            this.inner = inner;
        }

        public void Dispose()
        {
            inner.Dispose();
        }

        public IRegistryKey OpenSubKey(string name)
        {
            // RegistryKey.OpenSubKey opens the key read-only and returns null when it is missing;
            // that null is passed on unwrapped.
            var @value = inner.OpenSubKey(name);
            if (value != null)
            {
                return new RegistryKeyWrapper(value);
            }

            return null;
        }

        public string[] GetSubKeyNames()
        {
            return inner.GetSubKeyNames();
        }

        public object GetValue(string name)
        {
            // Returns null when no value has this name.
            return inner.GetValue(name);
        }
    }

    internal sealed class RegistryWrapper : IRegistry
    {
        public IRegistryKey LocalMachine => new RegistryKeyWrapper(Registry.LocalMachine);

        public IRegistryKey CurrentUser => new RegistryKeyWrapper(Registry.CurrentUser);
    }
}
