/*
 * Pairs a selection mode with an arbitrary caller state in an immutable object, which list items
 * receive through SetViewMode and use to choose their enabled state and visual states.
 */
namespace DravoNia.Compat
{
	public class CompatListViewMode
	{
		public CompatListViewSelectionMode SelectionMode { get; }
		public object UserState { get; }

		public CompatListViewMode(CompatListViewSelectionMode selectionMode, object userState)
		{
			SelectionMode = selectionMode;
			UserState = userState;
		}

		/// <summary>
		/// These shared instances carry no user state. This class does not override equality, so
		/// two modes built from the same values compare unequal.
		/// </summary>
		public static readonly CompatListViewMode ItemClick = new CompatListViewMode(CompatListViewSelectionMode.ItemClick, null);
		public static readonly CompatListViewMode MultiSelectCheckLeft = new CompatListViewMode(CompatListViewSelectionMode.MultiSelectCheckLeft, null);
		public static readonly CompatListViewMode MultiSelectCheckRight = new CompatListViewMode(CompatListViewSelectionMode.MultiSelectCheckRight, null);
		public static readonly CompatListViewMode SingleSelectDelete = new CompatListViewMode(CompatListViewSelectionMode.SingleSelectDelete, null);

		/// <summary>
		/// Each With factory builds a new instance per call, carrying the given state alongside its
		/// fixed selection mode.
		/// </summary>
		public static CompatListViewMode ItemClickWith(object userState)
		{
			return new CompatListViewMode(CompatListViewSelectionMode.ItemClick, userState);
		}
		public static CompatListViewMode MultiSelectCheckLeftWith(object userState)
		{
			return new CompatListViewMode(CompatListViewSelectionMode.MultiSelectCheckLeft, userState);
		}
		public static CompatListViewMode MultiSelectCheckRightWith(object userState)
		{
			return new CompatListViewMode(CompatListViewSelectionMode.MultiSelectCheckRight, userState);
		}
		public static CompatListViewMode SingleSelectDeleteWith(object userState)
		{
			return new CompatListViewMode(CompatListViewSelectionMode.SingleSelectDelete, userState);
		}
	}
}
