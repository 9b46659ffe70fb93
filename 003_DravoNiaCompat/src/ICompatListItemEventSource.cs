using System;

namespace DravoNia.Compat
{
	/// <summary>
	/// Item whose answer to ICompatListItem.IsEnabled can change within one view mode.
	/// </summary>
	public interface ICompatListItemEventSource
	{
		event EventHandler EnableChanged;
	}
}
