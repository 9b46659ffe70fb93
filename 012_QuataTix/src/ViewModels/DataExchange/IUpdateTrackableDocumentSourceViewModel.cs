using DravoNia.UI.Lite;

namespace QuataTix.ViewModels.DataExchange
{
    /// <summary>
    /// A document source whose thumbnail is rebuilt when ContentTimestamp changes and checked
    /// again when ValidationTimestamp changes.
    /// </summary>
    public interface IUpdateTrackableDocumentSourceViewModel : IDocumentSourceViewModel, IUpdateTrackable
    {
    }
}
