/*
 * Turns setup command-line arguments into an immutable value with a console flag, an uninstall
 * flag, an optional starting page and decoded state text. Flags must match exactly, and unknown
 * arguments are skipped.
 */
using System;
using System.Text;

namespace Wellano.Setup.Config
{
    struct SetupConfiguration
    {
        public bool IsConsole { get; }

        public bool IsUninstall { get; }

        public int? PageIndex { get; }

        public string StateJson { get; }

        /// <summary>
        /// The parsed unattended flag is stored as IsConsole.
        /// </summary>
        SetupConfiguration(bool isUnattended, bool isUninstall, int? pageIndex, string stateJson)
        {
            IsConsole = isUnattended;
            IsUninstall = isUninstall;
            PageIndex = pageIndex;
            StateJson = stateJson;
        }

        public static SetupConfiguration FromArguments(string[] args)
        {
            var isUnattended = false;
            var isUninstall = false;
            int? pageIndex = default;
            string stateJson = null;

            // If a flag repeats, its last occurrence wins.
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--unattended":
                        isUnattended = true;

                        break;

                    case "--uninstall":
                        isUninstall = true;

                        break;

                    // The flag takes the next argument as its value by advancing i. A missing
                    // value throws IndexOutOfRangeException, and a non-numeric one throws
                    // FormatException.
                    case "--page-index":
                        pageIndex = int.Parse(args[++i]);

                        break;

                    // The state arrives Base64-encoded and is decoded as UTF-8. For example,
                    // "e30=" becomes "{}".
                    case "--state-json":
                        var stateJsonString = args[++i];
                        stateJson = Encoding.UTF8.GetString(Convert.FromBase64String(stateJsonString));

                        break;
                }
            }

            return new SetupConfiguration(isUnattended, isUninstall, pageIndex, stateJson);
        }
    }
}
