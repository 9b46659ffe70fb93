/*
 * Reports full screen sharing actions. These are preview start and end for a document page tag,
 * the current page with its card view model, handing shared cards to the author and taking them
 * back, and flushing shared cards. FlushAsync is the only member that returns a Task.
 */
using QuataTix.Models.Documents;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.ScreenSharing.Reporters;
using System.Threading.Tasks;

namespace QuataTix.ViewModels.ScreenSharing.Reporters
{
    public interface IFullscreenDocumentOperationReporter
    {
        // 共有中のカードをすべてフラッシュする。
        Task FlushAsync();

        // 共有中のカードを発表者に委譲する。
        void DelegateOwnershipToAuthor();

        // 共有中のカードを自分に戻す。
        void TakeBackOwnership();

        // カードプレビューの開始を報告する。
        void ReportBeginPreview(IDocumentPageTag documentPageTag);

        // カードプレビューの終了を報告する。
        void ReportEndPreview();

        // 現在表示中のカードを報告する。
        void ReportCurrentPage(IDocumentPageTag documentPageTag, CardViewModel cardViewModel);
    }
}
