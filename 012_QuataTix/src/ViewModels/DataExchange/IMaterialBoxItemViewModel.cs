/*
 * Shared contract for material box entries, folders or not, with a settable name and a Validate
 * step.
 */
namespace QuataTix.ViewModels.DataExchange
{
    using DravoNia.Compat;
    using DravoNia.UI;
    using QuataTix.ViewModels.Common;

    public interface IMaterialBoxItemViewModel : ICompatListItem, INavigationItem
    {
        bool IsFolder { get; }
        string MaterialName { get; set; }
        void Validate();
    }
}
