using System.Threading.Tasks;
using Wellano.Setup.Gui;

namespace Wellano.Setup.Dependencies
{
    /// <summary>
    /// A prerequisite that a component installs after its files and removes before them.
    /// </summary>
    internal interface IDependency
    {
        Task InstallAsync(ProgressReporter progressReporter);

        Task UninstallAsync(ProgressReporter progressReporter);
    }
}
