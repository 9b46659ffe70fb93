/*
 * A mutable ICollection of material box items that also reports its load state, folder name,
 * home-folder status and empty-message visibility, plus selection and check-mark boolean view
 * models.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using System.Collections.Generic;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public interface IMaterialBoxItemCollection : ICollection<IMaterialBoxItemViewModel>
    {
        ProcessState ProcessState { get; }

        bool IsHomeFolder { get; }

        bool IsVisibleEmptyMessage { get; }

        string Name { get; }

        IBooleanViewModel IsSelecting { get; }

        IBooleanViewModel IsCheckMarkVisible { get; }
    }
}
