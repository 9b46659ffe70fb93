/*
 * Reports comparison operations: begin, end, and the current grid layout with its ordered document
 * tags.
 */
using DravoNia.UI.Lite;
using System.Collections.Generic;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Reporters
{
    public interface IComparisonOperationReporter
    {
        void ReportBeginComparison();
        void ReportEndComparison();
        void ReportComparisonState(GridLayout layout, List<DocumentTagWithOrder> tags);
    }
}
