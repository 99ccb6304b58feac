/*
 * A mutable holder that pairs an installation page with its advance-button text and elevation
 * flag.
 */
namespace Wellano.Setup.Gui
{
    class PageContainer
    {
        public InstallationPage InstallationPage { get; set; }

        public string AdvancedButtonText { get; set; }

        public bool ContinuationShouldElevateIfRequired { get; set; }
    }
}
