/*
 * Reports full-screen document operations: previews, the current page, a flush, and handing
 * ownership to the author and taking it back.
 */
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.ViewModels.Cards;
using System.Threading.Tasks;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Reporters
{
    public interface IFullscreenDocumentOperationReporter
    {
        Task FlushAsync();
        void DelegateOwnershipToAuthor();
        void TakeBackOwnership();
        void ReportBeginPreview(IDocumentPageTag documentPageTag);
        void ReportEndPreview();
        /// <summary>
        /// Pairs the page tag with the card view model shown for it.
        /// </summary>
        void ReportCurrentPage(IDocumentPageTag documentPageTag, CardViewModel cardViewModel);
    }
}
