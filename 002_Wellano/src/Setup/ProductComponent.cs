using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Wellano.Json;
using Wellano.Setup.Gui;

namespace Wellano.Setup
{
    /// <summary>
    /// Base for installable parts: it holds the selection, the elevation flag and the children, and
    /// saves the selection tree as JSON.
    /// </summary>
    [SuppressMessage(category: "ReSharper", checkId: "PartialMethodWithSinglePart")]
    [SuppressMessage(category: "ReSharper", checkId: "InheritdocConsiderUsage")]
    internal abstract class ProductComponent : JsonSerializableObject
    {
        private readonly bool isSelectedDefault;
        private bool requiresAdministratorPrivileges;

        /// <summary>
        /// The name which describes the component.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// True, if the component is selected for installation.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// True if the <see cref="IsSelected">selection state</see> was changed
        /// either in the package or in the setup.
        /// </summary>
        public bool HasSelectionChanged => isSelectedDefault != IsSelected || Children.Any(c => c.HasSelectionChanged);

        /// <summary>
        /// True, if the component is optional and can be omitted from installation.
        /// </summary>
        public bool IsOptional { get; }

        /// <summary>
        /// True, if this component or any of its children requires administrator privileges for installation/uninstallation.
        /// </summary>
        public bool RequiresAdministratorPrivileges
        {
            // Only selected children add to the elevation need; a deselected child never forces
            // elevation.
            get =>
                requiresAdministratorPrivileges || Children.Any(c => c.IsSelected && c.RequiresAdministratorPrivileges);
            set => requiresAdministratorPrivileges = value;
        }

        /// <summary>
        /// The list of children to the component.
        /// </summary>
        [SuppressMessage(category: "ReSharper", checkId: "HeuristicUnreachableCode")]
        [SuppressMessage(category: "ReSharper", checkId: "AssignNullToNotNullAttribute")]
        [SuppressMessage(category: "ReSharper", checkId: "UnusedMember.Global")]
        public IList<ProductComponent> Children { get; } = new List<ProductComponent>();

        protected ProductComponent(string name, bool defaultSelection, bool isOptional)
        {
            // An empty name throws too, although the exception type names only null.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));
            Name = name;
            // Kept apart from IsSelected so HasSelectionChanged can compare against the initial
            // choice.
            isSelectedDefault = defaultSelection;
            IsSelected = defaultSelection;
            IsOptional = isOptional;
        }

        protected ProductComponent(string name, bool defaultSelection, bool isOptional, IList<ProductComponent> children)
            : this(name: name, defaultSelection: defaultSelection, isOptional: isOptional)
        {
            // Replaces the empty default list, so this exact list is the one read from and written
            // to JSON.
            Children = children;
        }

        /// <summary>
        /// Determines the default value for <see cref="IsSelected">its
        /// initial selection state</see>.
        /// </summary>
        public virtual Task DetermineDefaultIsSelectedAsync(SetupState state)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Determines the default value for the <see cref="IsSelected">selection state</see>
        /// if the application is started unattended.
        /// </summary>
        public virtual Task DetermineUnattendedDefaultIsSelectedAsync(SetupState state)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Determines whether the setup for the component completed successfully.
        /// If the setup was not successfully completed, the uninstall needs to be
        /// performed before the setup can be retried.
        /// </summary>
        public virtual Task<bool> DetermineIfComponentWasSuccessfullyInstalledAsync()
        {
            // Base components count as installed by default, so no uninstall is needed before a
            // retry.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Installs the component.
        /// </summary>
        public virtual Task InstallAsync(SetupState state, ProgressReporter progressReporter)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Uninstalls the component.
        /// </summary>
        public virtual Task UninstallAsync(SetupState state, ProgressReporter progressReporter)
        {
            return Task.CompletedTask;
        }

        public override void WriteJsonFields(JsonWriter writer)
        {
            base.WriteJsonFields(writer: writer);

            writer.Write("selected", IsSelected);
            writer.Write("children", Children);
        }

        public override void ReadJsonProperty(JsonReader reader, string member)
        {
            switch (member)
            {
                case "selected":
                    IsSelected = reader.ReadBoolean();
                    break;

                case "children":
                    // Children are matched by position, not by name, so reordering children breaks
                    // restoring a saved selection.
                    int index = 0;
                    reader.ReadArray(r =>
                    {
                        // Extra saved entries beyond the known children end the array early and
                        // are ignored.
                        if (index >= Children.Count)
                        {
                            r.ReadArrayEnd();
                            return false;
                        }
                        return Children[index++].ReadJson(r);
                    });
                    break;

                default:
                    base.ReadJsonProperty(reader, member);
                    break;
            }
        }
    }
}
