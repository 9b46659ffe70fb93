using System;

namespace DravoNia.Compat
{
	/// <summary>
	/// The selection modes in which an item is enabled; a bit per CompatListViewSelectionMode.
	/// </summary>
	[Flags]
	public enum CompatListViewItemCaps
	{
		Click = CompatListViewSelectionMode.ItemClick,
		CheckBox = CompatListViewSelectionMode.MultiSelectCheckLeft,
		InSelect = CompatListViewSelectionMode.MultiSelectCheckRight,
		Delete = CompatListViewSelectionMode.SingleSelectDelete,
		Tap = Click,
		Primary = Click,
		// Renaming runs in the item click mode.
		Rename = Click,
		// Moving runs in the left check box mode.
		Move = CheckBox,
		InEdit = Delete,
		// Picked singly, by click or in the single select mode.
		Select = Click | Delete,
		MultiSelect = CheckBox | InSelect,
		MultipleSelection = MultiSelect,
		NavigationCompletely = Click | CheckBox | InSelect | Delete
	}
}
