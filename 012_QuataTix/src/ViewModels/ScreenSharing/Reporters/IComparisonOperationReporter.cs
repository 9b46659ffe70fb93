/*
 * Reports the start and end of a card comparison, and the comparison layout as a GridLayout
 * together with a list of ordered document tags.
 */
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.ScreenSharing.Reporters;
using System.Collections.Generic;
using DravoNia.UI.Lite;

namespace QuataTix.ViewModels.ScreenSharing.Reporters
{
    public interface IComparisonOperationReporter
    {
        // カード比較の開始を報告する。
        void ReportBeginComparison();

        // カード比較の終了を報告する。
        void ReportEndComparison();

        // 比較画面のレイアウトを報告する。
        void ReportComparisonState(GridLayout layout, List<DocumentTagWithOrder> tags);
    }
}
