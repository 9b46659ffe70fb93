/*
 * Exposes a select-item page with fixed texts and two sample items. The items are built from
 * ListItemViewModel rather than from the list item placeholder in this folder.
 */
using System.Collections.Generic;
using QuataTix.ViewModels.Common;


namespace QuataTix.DesignViewModels.Controls
{
    public sealed class SelectItemPageDesignViewModel : ISelectItemPageViewModel
    {
        public SelectItemPageDesignViewModel()
        {
            // Both entries share the same text, so the two rows show the same label.
            Items = new List<IListItemViewModel>()
            {
                new ListItemViewModel(){ ItemText = "ItemTextHere" },
                new ListItemViewModel(){ ItemText = "ItemTextHere" },
            };
        }


        #region ISelectItemPageViewModel Members

        public string Title
        {
            get { return "Title Here"; }
        }

        /// <summary>
        /// Empty string rather than sample text, while Message is filled and HasMessage is true.
        /// </summary>
        public string Subtitle
        {
            get { return string.Empty; }
        }

        public bool HasMessage
        {
            get { return true; }
        }

        public string Message
        {
            get { return "Message Here"; }
        }

        /// <summary>
        /// Get-only and assigned once in the constructor, so the list object never changes.
        /// </summary>
        public IEnumerable<IListItemViewModel> Items { get; }

        #endregion
    }
}
