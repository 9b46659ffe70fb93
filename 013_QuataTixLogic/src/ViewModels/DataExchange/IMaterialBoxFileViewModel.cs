/*
 * A material box file entry: on top of the item contract it adds a long document id and a
 * DateTimeOffset timestamp.
 */
using DravoNia.UI.Lite;
using System;
using QuataTix.Logic.ViewModels.DataExchange;
using QuataTix.Logic.Models.Documents;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public interface IMaterialBoxFileViewModel : IMaterialBoxItemViewModel, ISelectableViewModel, IClickableViewModel
    {
        long DocumentId { get; }

        DateTimeOffset Timestamp { get; }
    }
}
