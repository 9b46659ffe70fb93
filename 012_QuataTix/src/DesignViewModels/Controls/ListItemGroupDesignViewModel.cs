/*
 * Builds one group of four sample list items, each showing a different state: checked, with a next
 * arrow, as a command, and plain.
 */
using QuataTix.ViewModels.Common;
using System.Collections.Generic;


namespace QuataTix.DesignViewModels.Controls
{
    public sealed class ListItemGroupDesignViewModel : IListItemGroupViewModel
    {
        public ListItemGroupDesignViewModel()
        {
            // Only the flag named in each initializer is set, so each item shows exactly one
            // variant. Item 4 keeps every flag false.
            this.Items = new List<IListItemViewModel>()
            {
                new ListItemDesignViewModel() { ItemText = "Item 1", IsItemChecked = true },
                new ListItemDesignViewModel() { ItemText = "Item 2", HasNext = true },
                new ListItemDesignViewModel() { ItemText = "Item 3", IsCommand = true },
                new ListItemDesignViewModel() { ItemText = "Item 4" },
            };
        }

        public string HeaderText { get; set; }
        public IEnumerable<IListItemViewModel> Items { get; }
        /// <summary>
        /// Stays false. It is not worked out from the items, so Item 3 being a command does not
        /// change it.
        /// </summary>
        public bool HasCommand { get; }
    }
}
