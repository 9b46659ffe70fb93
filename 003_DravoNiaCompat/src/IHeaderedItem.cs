namespace DravoNia.Compat
{
	/// <summary>
	/// Item that can carry a header text above it.
	/// </summary>
	public interface IHeaderedItem
	{
		bool HasHeader { get; }

		string HeaderText { get; }
	}
}
