/*
 * Serves as a list entry whose two texts are filled with sample strings in the constructor. The
 * other flags are settable, so each instance can show a different state, as the group placeholder
 * does.
 */
using DravoNia.Compat;
using DravoNia.UI;
using QuataTix.ViewModels.Common;
using System.Windows.Input;


namespace QuataTix.DesignViewModels.Controls
{
    public sealed class ListItemDesignViewModel : IListItemViewModel
    {
        public ListItemDesignViewModel()
        {
            this.ItemText = "ItemText Here";
            this.ItemSubText = "ItemSubText Here";
        }

        public string ItemText { get; set; }

        public string ItemSubText { get; set; }

        public bool IsCommand { get; set; }

        /// <summary>
        /// Get-only and never assigned, so clicks run nothing.
        /// </summary>
        public ICommand ClickCommand { get; }


        /// <summary>
        /// Ignores the mode and returns true for every value, so the item is enabled in each list
        /// view mode.
        /// </summary>
        public bool IsEnabled(CompatListViewMode mode)
        {
            return true;
        }


        public bool IsItemChecked { get; set; }

        public bool HasNext { get; set; }


        public bool IsSelected { get; set; }

        public bool IsChoice { get; set; }
    }
}
