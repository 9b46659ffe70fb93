namespace DravoNia.Compat
{
	/// <summary>
	/// Item of a CompatListView that tells in which view modes it can be used; IsSelected follows
	/// the item's selection both ways.
	/// </summary>
	public interface ICompatListItem
	{
		bool IsEnabled(CompatListViewMode mode);

		bool IsSelected { get; set; }
	}
}
