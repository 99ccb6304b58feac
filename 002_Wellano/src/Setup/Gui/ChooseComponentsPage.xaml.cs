/*
 * Builds the component-selection tree for setup. It first tries to apply a saved selection file
 * from the installation root to the component list; if reading or applying it fails for any
 * reason, the error is ignored and the defaults stand. Each component then becomes a tree item
 * with a check box, built recursively for its children. Checking or unchecking a box updates the
 * component's selection, enables or disables its direct child items, and recomputes whether
 * continuing needs elevation.
 */
using System.IO;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Markup;
using Wellano.Json;
using Wellano.Setup.Components;
using Wellano.Setup.Serialization;

namespace Wellano.Setup.Gui
{
    partial class ChooseComponentsPage : IComponentConnector
    {
        public ChooseComponentsPage()
        {
            InitializeComponent();
        }

        private async Task<TreeViewItem> CreateTreeViewItemForComponentAsync(ProductComponent component)
        {
            // Defaults have to be settled before the check box reads IsSelected. A component that
            // is not optional gets a disabled box, so its state cannot be changed.
            await component.DetermineDefaultIsSelectedAsync(SetupState);
            var componentCheckBox        = new CheckBox { Content = component.Name, IsChecked = component.IsSelected, IsEnabled = component.IsOptional };
            var componentItem            = new TreeViewItem
            {
                Header = componentCheckBox,
                Focusable = false,
                IsExpanded = true
            };

            void SetComponentSelection(bool state)
            {
                component.IsSelected = state;
                // Only the direct child items are set here; deeper descendants are not touched by
                // this loop.
                foreach (TreeViewItem childItem in componentItem.Items)
                    childItem.IsEnabled = state;
                SetupGuiManager.ContinuationRequiresElevation = SetupState.DetermineElevationRequired();
            }

            componentCheckBox.Checked   += (sender, args) => SetComponentSelection(true);
            componentCheckBox.Unchecked += (sender, args) => SetComponentSelection(false);
            foreach (var child in component.Children)
            {
                var childItem = await CreateTreeViewItemForComponentAsync(child);
                // A parent that starts unselected starts with its children disabled.
                childItem.IsEnabled = component.IsSelected;
                componentItem.Items.Add(childItem);
            }

            return componentItem;
        }

        protected override async Task InitializeInternalAsync()
        {
            var savedSelectionFilePath = Path.Combine(SetupState.RootInstallationDirectory, "selection.json");
            try
            {
                var savedSelection = JsonReader.FromFile<SelectedComponentDictionary>(savedSelectionFilePath);
                SetupState.Components.ApplySelection(savedSelection);
            }
            catch
            {
                // ignored
            }

            // Clearing first means a second run of initialization does not add another copy of
            // every top-level item.
            ComponentsTreeView.Items.Clear();
            foreach (var component in SetupState.Components)
            {
                 ComponentsTreeView.Items.Add(await CreateTreeViewItemForComponentAsync(component));
            }
        }
    }
}
