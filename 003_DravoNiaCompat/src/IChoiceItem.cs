namespace DravoNia.Compat
{
	/// <summary>
	/// Item that can be a choice row, shown with the choice style.
	/// </summary>
	public interface IChoiceItem
	{
		bool IsChoice { get; }
	}
}
