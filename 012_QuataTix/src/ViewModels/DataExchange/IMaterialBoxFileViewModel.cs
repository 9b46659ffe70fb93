/*
 * A material box item that is a file. It adds a document id and a timestamp to the shared item
 * contract.
 */
namespace QuataTix.ViewModels.DataExchange
{
    using DravoNia.Compat;
    using DravoNia.UI;
    using System;
    using QuataTix.ViewModels.Common;

    public interface IMaterialBoxFileViewModel : IMaterialBoxItemViewModel, ICompatListItem, INavigationItem
    {
        long DocumentId { get; }

        DateTimeOffset Timestamp { get; }
    }
}
