namespace DravoNia.Compat
{
	/// <summary>
	/// Item that can be a command row, shown with the command style.
	/// </summary>
	public interface ICommandItem
	{
		bool IsCommand { get; }
	}
}
