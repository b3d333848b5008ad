/*
 * Chooses the item template for a list of templates and folders: MessageTemplate and Folder items
 * get their named resources, and any other item gets null, which leaves WPF's default template.
 */
using System.Windows;
using System.Windows.Controls;
using Valradex.Enterprise.Framework.Entities;

namespace Valradex.Enterprise.UI.Windows {
	public class SelectTemplateTemplateSelector : DataTemplateSelector {
		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			if (item is MessageTemplate)
				return ((FrameworkElement)container).FindResource("MessageTemplateDataTemplate") as DataTemplate;
			else if (item is Folder)
				return ((FrameworkElement)container).FindResource("FolderDataTemplate") as DataTemplate;

			return null;
		}
	}
}
