/*
 * Holds a CompatListViewMode as a bindable property that starts at ItemClick and raises change
 * notification when it is set to a different value.
 */
using Prism.Mvvm;

namespace DravoNia.Compat
{
	public class BindableCompatListViewMode : BindableBase
	{
		public CompatListViewMode Mode
		{
			get
			{
				return _mode;
			}
			set
			{
				SetProperty(ref _mode, value);
			}
		}
		private CompatListViewMode _mode = CompatListViewMode.ItemClick;
	}
}
