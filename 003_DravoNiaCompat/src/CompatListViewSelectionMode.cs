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
		// Names after the list view selection modes that CompatListView sets for each mode.
		Interact = ItemClick,
		Multiple = MultiSelectCheckLeft,
		Single = SingleSelectDelete
	}
}
