/*
 * Copies saved selections from a SelectedComponentDictionary onto a component tree, matching each
 * component by Name. A component with no entry keeps its IsSelected, and its children are skipped.
 */
using System.Collections.Generic;
using Wellano.Setup.Serialization;

namespace Wellano.Setup.Components
{
    internal static class ProductComponentExtension
    {
        public static void ApplySelection(this IEnumerable<ProductComponent> components, SelectedComponentDictionary dictionary)
        {
            foreach (var component in components)
            {
                if (dictionary.TryGetValue(component.Name, out var selected))
                {
                    if (!component.IsOptional)
                    {
                        // Even if a mandatory component is deselected in the setup config we set it back to selected.                        
                        component.IsSelected = true;
                    }
                    else
                    {
                        component.IsSelected = selected;
                    }

                    // Children are visited even after a parent is deselected, so each child's own
                    // entry still applies.
                    component.Children.ApplySelection(dictionary);
                }
            }
        }
    }
}
