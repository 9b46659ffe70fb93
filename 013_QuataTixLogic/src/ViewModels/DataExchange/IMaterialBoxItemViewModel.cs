/*
 * The shared contract for material box entries: IsFolder separates folders from files,
 * MaterialName is settable, and Validate is a parameterless void hook whose checks live in
 * implementations.
 */
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public interface IMaterialBoxItemViewModel : ISelectableViewModel, IClickableViewModel
    {
        bool IsFolder { get; }

        string MaterialName { get; set; }

        void Validate();

        IBooleanViewModel IsCheckMarkVisible { get; }
    }
}
