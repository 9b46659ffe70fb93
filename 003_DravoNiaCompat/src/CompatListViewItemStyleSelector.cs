/*
 * Chooses an item container style: CommandStyle for items flagged as commands, else ChoiceStyle
 * for items flagged as choices, else DefaultStyle. A null style property is skipped, and command
 * wins when an item is both.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.Compat
{
	public class CompatListViewItemStyleSelector : StyleSelector
	{
		public Style DefaultStyle { get; set; }

		public Style CommandStyle { get; set; }

		public Style ChoiceStyle { get; set; }

		protected override Style SelectStyleCore(object item, DependencyObject container)
		{
			var commandItem = item as ICommandItem;
			if (CommandStyle != null && commandItem != null && commandItem.IsCommand) return CommandStyle;
			var choiceItem = item as IChoiceItem;
			if (ChoiceStyle != null && choiceItem != null && choiceItem.IsChoice) return ChoiceStyle;

			return DefaultStyle;
		}
	}
}
