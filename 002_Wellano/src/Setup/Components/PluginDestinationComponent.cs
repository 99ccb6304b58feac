/*
 * Models the places a plugin could be installed. Each PluginDestination groups, under one program
 * name, the PluginDestinationComponent instances found for that program. Both public component
 * constructors make the entry optional and selected by default. The two-argument form marks the
 * path installable with a fixed status text, and the three-argument form stores a caller-given
 * status and marks it not installable.
 */
using System.Collections.Generic;
using Wellano.Setup.Gui;

namespace Wellano.Setup.Components
{
    internal class PluginDestinationComponent : ProductComponent
    {
        public bool PluginCanBeInstalled { get; }

        public string Path { get; }

        public string Status { get; }

        public PluginDestinationComponent(string name, string path) : this(name, "Plugin can be installed", true, path,
            true, true)
        {
        }

        public PluginDestinationComponent(string name, string status, string path) : this(name, status, false, path,
            true, true)
        {
        }

        /// <summary>
        /// The public overloads only choose the status text and installability flag before reaching
        /// here.
        /// </summary>
        private PluginDestinationComponent(string name, string status, bool pluginCanBeInstalled, string path,
            bool defaultSelection,
            bool isOptional) : base(name, defaultSelection, isOptional)
        {
            PluginCanBeInstalled = pluginCanBeInstalled;
            Status = status;
            Path = path;
        }
    }

    internal sealed class PluginDestination
    {
        public string ProgramName { get; }

        public IReadOnlyList<PluginDestinationComponent> Instances { get; }

        /// <summary>
        /// Instances is kept as the given list reference.
        /// </summary>
        public PluginDestination(string programName, IReadOnlyList<PluginDestinationComponent> instances)
        {
            ProgramName = programName;
            Instances = instances;
        }
    }
}
