/*
 * Chooses the WPF data template for each item: a Document gets the DocumentDataTemplate resource,
 * a Folder gets FolderDataTemplate, and any other item gets null.
 */
using Valradex.Enterprise.Framework.Entities;
using System.Windows;
using System.Windows.Controls;

namespace Valradex.Enterprise.UI.Windows
{
    public class SelectFileTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // FindResource searches upward from the container and throws if the key isn't found;
            // the cast requires the container to be a FrameworkElement.
            if (item is Document) return ((FrameworkElement)container).FindResource("DocumentDataTemplate") as DataTemplate;
            else if (item is Folder) return ((FrameworkElement)container).FindResource("FolderDataTemplate") as DataTemplate;
            else return null;
        }
    }
}
