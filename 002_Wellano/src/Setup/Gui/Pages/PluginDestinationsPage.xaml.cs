/*
 * Lists the plugin destination groups found on the computer and decides whether setup may go on,
 * which it may only when at least one instance exists and at least one instance can take the
 * plugin. When nothing is found, only a message naming the searched programs and a link to the
 * online help is shown. Otherwise the groups are inserted above that message block, which then
 * holds just the help link sentence, and a closing hint about the next page is appended.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;
using Wellano.Setup.Components;
using Wellano.Setup.Gui.Controls;

namespace Wellano.Setup.Gui.Pages
{
    /// <summary>
    /// Interaction logic for PluginDestinationsPage.xaml
    /// </summary>
    internal sealed partial class PluginDestinationsPage
    {
        #region Constructor

        public PluginDestinationsPage(IReadOnlyList<PluginDestination> destinations, string helpUrl)
        {
            InitializeComponent();

            bool installationIsNotPossible = !AnyDestinationIsReadyToInstall(destinations);
            bool noDestinationFound = !AnyDestinationFound(destinations);

            if (noDestinationFound || installationIsNotPossible) CanGoOn = false;

            if (noDestinationFound)
            {
                DisplayNoCompatibleInstancesFoundMessage(destinations, helpUrl);
            }
            else
            {
                foreach (PluginDestination destination in destinations)
                {
                    // Inserting at the message block's current index each time places each group
                    // just above it, so the groups keep the list's order and the message stays
                    // below them.
                    StackPanel.Children.Insert(
                        StackPanel.Children.IndexOf(NoDestinationsFoundTextBlock),
                        new PluginDestinationGroupControl(destination)
                    );
                }

                DisplayRequirementsMessage(helpUrl);

                StackPanel.Children.Add(new System.Windows.Controls.TextBlock {
                    Text = "On the next page, you can select into which compatible plugin destinations you want to install the plugin.",
                    TextWrapping = TextWrapping.Wrap,
                    Margin = new Thickness(0,10,0,0)
                });
            }
        }

        private void DisplayNoCompatibleInstancesFoundMessage(IReadOnlyList<PluginDestination> destinations, string helpUrl)
        {
            string destinationsDescription = $"No compatible installation(s) of {DestinationNamesAsList(destinations)} were found on this computer.\n\n";
            DisplayRequirementsMessage(helpUrl, destinationsDescription);
        }

        private void DisplayRequirementsMessage(string helpUrl, string noCompatibleInstallationsFound = null)
        {
            // A null prefix adds an empty run, so the same sentence and link serve both the found
            // and the not-found case.
            NoDestinationsFoundTextBlock.Inlines.Add(noCompatibleInstallationsFound??string.Empty);
            NoDestinationsFoundTextBlock.Inlines.Add("You can find a list of compatible versions and other requirements in our ");
            NoDestinationsFoundTextBlock.Inlines.Add(CreateOnlineHelpHyperLink(helpUrl));
            NoDestinationsFoundTextBlock.Inlines.Add(".");
        }

        private static Hyperlink CreateOnlineHelpHyperLink(string helpUrl)
        {
            var link = new Hyperlink
            {
                NavigateUri = new Uri(helpUrl),
                Inlines = { "online help" }
            };
            // Clicking the link hands its URI to Process.Start rather than navigating inside the
            // window.
            link.RequestNavigate += OpenLink;

            return link;
        }
        #endregion

        #region Methods

        private static void OpenLink(object sender, RequestNavigateEventArgs e) => Process.Start(e.Uri.ToString());
        #endregion

        #region Functions

        private static bool AnyDestinationFound(IEnumerable<PluginDestination> programs) =>
            programs.Any(parent => parent.Instances.Count > 0);

        private static bool AnyDestinationIsReadyToInstall(IEnumerable<PluginDestination> programs) =>
            programs.SelectMany(parent => parent.Instances)
                .Any(destination => destination.PluginCanBeInstalled);

        private static string DestinationNamesAsList(IReadOnlyList<PluginDestination> programs)
        {
            switch (programs.Count)
            {
                // The names are joined for the message, and an empty list has no names to join, so
                // it throws.
                case 0: throw new InvalidOperationException("At least 1 program is required.");
                case 1: return programs[0].ProgramName;
                default: return TwoOrMoreDestinationNamesAsList(programs.Select(parent => parent.ProgramName).ToList());
            }
        }

        /// <summary>
        /// All names but the last are joined with commas and the last follows "or", e.g. A, B, C
        /// gives "A, B or C" and A, B gives "A or B".
        /// </summary>
        private static string TwoOrMoreDestinationNamesAsList(IReadOnlyCollection<string> names) =>
            string.Join(", ", names.Take(names.Count - 1)) + " or " + names.Last();
        #endregion

        #region Overrides
        /// <summary>
        /// Starts as true, and only the constructor sets it to false.
        /// </summary>
        public override bool CanGoOn { get; } = true;
        #endregion
    }
}
