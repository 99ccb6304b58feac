/*
 * Final setup page, which cannot be cancelled or reverted. Leaving it marks setup complete and
 * ends the process with exit code zero.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;

namespace Wellano.Setup.Gui
{
    partial class InstallationCompletedPage : IComponentConnector
    {
        public override bool CanCancel { get; } = false;

        public override bool CanRevert { get; } = false;

        public InstallationCompletedPage()
        {
            InitializeComponent();
        }

        public override Task<bool> ExitAsync()
        {
            SetupGuiManager.IsCompleted = true;
            Environment.Exit(0);

            // Environment.Exit does not return, so this result is never observed.
            return Task.FromResult(false);
        }
    }
}
