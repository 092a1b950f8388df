/*
 * Picks the tree item template for sync folder nodes: a node with a Parent gets the
 * "ChildrenTemplate" resource and a node without one gets "RootTemplate", both looked up from the
 * container.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneTia.ConfigWizard.Wizards.Models {
    public class SyncFolderSelectionTemplateSelector : DataTemplateSelector {
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {

            DataTemplate result = null;

            FrameworkElement elemnt = container as FrameworkElement;
            ISyncFolderSelectionNode model = item as ISyncFolderSelectionNode;

            if (elemnt != null && model != null) {
                if (model.Parent != null) {
                    result = elemnt.FindResource("ChildrenTemplate") as DataTemplate;
                } else {
                    result = elemnt.FindResource("RootTemplate") as DataTemplate;
                }
            }

            // Returns null when the container is not a FrameworkElement, when the item is not a
            // node, or when the resource is not a DataTemplate.
            return result;
        }
    }
}
