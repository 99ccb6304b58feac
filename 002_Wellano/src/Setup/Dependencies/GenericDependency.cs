using System;
using System.Threading.Tasks;
using Wellano.Setup.Gui;

namespace Wellano.Setup.Dependencies
{
    /// <summary>
    ///     A simple generic dependency that just takes one or more actions and executes.
    /// </summary>
    /// <remarks>
    ///     Useful if the sequence of actions is only used once in the whole setup and thus does not need to be a full class on
    ///     its own.
    /// </remarks>
    internal sealed class GenericDependency : IDependency
    {
        private readonly Func<bool> predicate;
        private readonly Func<ProgressReporter, Task> installFunc;
        private readonly Func<ProgressReporter, Task> uninstallFunc;

        /// <summary>
        /// The step always runs. Both actions are gated by the same predicate, so the private
        /// constructor is the only place that could skip them.
        /// </summary>
        public GenericDependency(Func<ProgressReporter, Task> installFunc, Func<ProgressReporter, Task> uninstallFunc) :
            this(installFunc, uninstallFunc, () => true)
        {
        }

        private GenericDependency(Func<ProgressReporter, Task> installFunc, Func<ProgressReporter, Task> uninstallFunc,
            Func<bool> predicate)
        {
            this.installFunc = installFunc;
            this.uninstallFunc = uninstallFunc;
            this.predicate = predicate;
        }

        public async Task InstallAsync(ProgressReporter progressReporter)
        {
            // When the predicate is false the install action is skipped entirely and the task
            // completes at once.
            if (predicate())
            {
                await installFunc(progressReporter);
            }
        }

        public async Task UninstallAsync(ProgressReporter progressReporter)
        {
            // Uninstall uses the same predicate as install.
            if (predicate())
            {
                await uninstallFunc(progressReporter);
            }
        }
    }
}
