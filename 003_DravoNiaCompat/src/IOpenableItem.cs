namespace DravoNia.Compat
{
	/// <summary>
	/// Item that shows whether it is open.
	/// </summary>
	public interface IOpenableItem
	{
		bool IsOpened { get; }
	}
}
