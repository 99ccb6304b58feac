using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Wellano.Json;
using Wellano.Setup.Gui;

namespace Wellano.Setup
{
    /// <summary>
    /// The state of the setup.  This object is also stored into the package.json.
    /// </summary>
    [SuppressMessage(category: "ReSharper", checkId: "FieldCanBeMadeReadOnly.Local")]
    [SuppressMessage(category: "ReSharper", checkId: "BaseMethodCallWithDefaultParameter")]
    [SuppressMessage(category: "ReSharper", checkId: "VirtualMemberNeverOverriden.Global")]
    [SuppressMessage(category: "ReSharper", checkId: "EmptyConstructor")]
    internal class SetupState : JsonSerializableObject
    {
         /// <summary>
         /// The root installation directory.  Fabric directory is
         /// determined by the logic of the setup.
         /// </summary>
        public string RootInstallationDirectory { get; set; }

        /// <summary>
        /// The components of the product.
        /// </summary>
        public IList<ProductComponent> Components { get; }

        /// <summary>
        /// Fixed at construction; reading JSON fills this instance instead of replacing it.
        /// </summary>
        private readonly ProductSpecificState specific;

        /// <summary>
        /// The product specific state.
        /// </summary>
        public ProductSpecificState Specific
        {
            get => specific;
        }

        /// <summary>
        /// If the setup is executed in uninstall mode.
        /// </summary>
        public bool IsUninstall { get; }

        /// <summary>
        /// The (optional) process handles for running addons as subprocesses, so that
        /// the parent can wait for the subprocesses to shutdown.
        /// </summary>
        public List<System.Diagnostics.Process> RunningSubProcesses { get; set; }
            = new List<System.Diagnostics.Process>();

        private SetupState(string rootInstallationDirectory, ProductSpecificState specificState, IList<ProductComponent> components, bool isUninstall)
        {
            RootInstallationDirectory = rootInstallationDirectory;
            Components = components;
            specific = specificState;
            IsUninstall = isUninstall;
        }

        public static SetupState FromInstallationInfo(IInstallationInfo installationInfo, bool isUninstall)
        {
            // A location found in the registry beats the defaults; otherwise the admin or the
            // per-user default is chosen by the current privilege.
            bool hasInstallLocation = RegistryHelper.TryFindInstallationLocation(ProductConstants.Name, out var installLocation);
            return new SetupState(hasInstallLocation ? installLocation
                                      : PrivilegeChecker.IsAdministrator() ? installationInfo.DefaultInstallationLocationAdmin
                                      : installationInfo.DefaultInstallationLocationUser,
                                  installationInfo.CreateSetupState(),
                                  installationInfo.Components, isUninstall);
        }

        /// <summary>
        /// Returns whether installation or uninstallation requires
        /// administrator privileges.
        /// </summary>
        /// <returns>True, if either is the case.</returns>
        public bool DetermineElevationRequired()
        {
            bool anySelectedComponentRequiresElevation = Components.Any(c => c.IsSelected && c.RequiresAdministratorPrivileges);
            bool canWriteToRootDirectory = PrivilegeChecker.CheckCanWriteDirectory(RootInstallationDirectory);
            bool specificElevationRequired = Specific?.DetermineElevationRequired() ?? false;

            // An administrator never needs more elevation; otherwise one reason is enough, such as
            // an unwritable root directory.
            return !PrivilegeChecker.IsAdministrator() &&
                   (!canWriteToRootDirectory ||
                    anySelectedComponentRequiresElevation ||
                    specificElevationRequired);
        }

        public override void WriteJsonFields(JsonWriter writer)
        {
            base.WriteJsonFields(writer: writer);

            writer.Write("rootPath", RootInstallationDirectory);
            writer.Write("specific", Specific);
            writer.Write("components", Components);
        }

        public override void ReadJsonProperty(JsonReader reader, string member)
        {
            switch (member)
            {
                case "rootPath":
                    RootInstallationDirectory = reader.ReadString();
                    break;

                case "specific":
                    // With no product-specific state the "specific" value is skipped without being
                    // read; this relies on the reader handling that.
                    Specific?.ReadJson(reader);
                    break;

                case "components":
                    // Components are matched by position, like the children of a component;
                    // surplus saved entries end the array.
                    int index = 0;
                    reader.ReadArray(r =>
                    {
                        if (index >= Components.Count)
                        {
                            r.ReadArrayEnd();
                            return false;
                        }
                        return Components[index++].ReadJson(r);
                    });
                    break;

                default:
                    base.ReadJsonProperty(reader, member);
                    break;
            }
        }
    }
}
