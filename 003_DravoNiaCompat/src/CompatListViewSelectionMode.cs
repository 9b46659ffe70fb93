namespace DravoNia.Compat
{
	/// <summary>
	/// How a CompatListView is used. Each value is one bit, equal to its CompatListViewItemCaps bit.
	/// </summary>
	public enum CompatListViewSelectionMode
	{
		ItemClick = 1,
		MultiSelectCheckLeft = 2,
		MultiSelectCheckRight = 4,
		SingleSelectDelete = 8,
		// The callers' names: Interact and Single are the click mode, where an item is clicked and
		// picked singly (renaming, the add-course list outside deletion); Multiple is the check box mode.
		Interact = ItemClick,
		Multiple = MultiSelectCheckLeft,
		Single = ItemClick
	}
}
