/*
 * Stands in for a single material box entry: it is never a folder, is enabled in every list view
 * mode, has no next item and no click command, and Validate does nothing; only MaterialName and
 * IsSelected can be set.
 */
using QuataTix.ViewModels.DataExchange;
using DravoNia.Compat;
using DravoNia.UI;
using Windows.UI;
using System.Windows.Input;
using QuataTix.Models.Remote;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class MaterialBoxItemDesignViewModel : IMaterialBoxItemViewModel
    {
        public bool IsFolder { get { return false; } }
        
        public string MaterialName { get; set; }

        public void Validate()
        {
        }

        public bool IsEnabled(CompatListViewMode mode)
        {
            return true;
        }

        public bool IsSelected { get; set; }
        public ICommand ClickCommand { get { return null; } }
        public bool HasNext { get { return false; } }
    }
}
