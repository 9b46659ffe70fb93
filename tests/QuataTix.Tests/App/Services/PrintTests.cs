/*
 * Tests two print pieces: PrintProgressViewViewModel, which follows PrintTaskEvent on a Prism
 * EventAggregator, and the PrintCustomOptionDefine parsers for page selection, layout adjusting
 * and print range. The progress test needs Subscribe before its first Publish and ends by showing
 * that Unsubscribe stops further updates. The option tests use a page count of 5 and a small
 * KeyResources table, so refusal messages can be compared as plain text.
 */
using System;
using System.Threading.Tasks;
using Prism.Events;
using QuataTix.Events.Print;
using QuataTix.Services.Print;
using QuataTix.Tests.App.ViewModels;
using QuataTix.Tests.Foundation;
using QuataTix.ViewModels.Print;
using Xunit;

namespace QuataTix.Tests.App.Services
{
    // Printing as far as it runs without the Windows print system: the progress that the desktop
    // page shows for a print task, and the print dialog's own options as the print scene reads them.
    public class PrintTests
    {
        /// <summary>
        /// Only the two message formats Parse reports with; {0} and {1} take the offending numbers,
        /// so "4-6" on a 5-page document reads "pages 4-6".
        /// </summary>
        private static readonly KeyResources Texts = new KeyResources(
            ("Code_PrintInvalidPageRangeFormat", "pages {0}-{1}"),
            ("Code_PrintInvalidPageFormat", "page {0}"));

        [Fact]
        public async Task ProgressFollowsThePrintTaskUntilItEnds()
        {
            var aggregator = new EventAggregator();
            var progress = new PrintProgressViewViewModel(aggregator);
            // Without Subscribe the view model never sees the publishes below.
            progress.Subscribe();
            var printTask = aggregator.GetEvent<PrintTaskEvent>();

            printTask.Publish(new PrintTaskEventPayload(PrintTaskState.Previewing, 0, 0));
            // Wait.Until polls instead of asserting right after Publish, so the update is not
            // required to land synchronously.
            await Wait.Until(() => progress.InTask);
            Assert.False(progress.IsPrinting);

            printTask.Publish(new PrintTaskEventPayload(PrintTaskState.Printing, 10, 3));
            await Wait.Until(() => progress.IsPrinting);
            // Payload (Printing, 10, 3) shows as "3 / 10": the third argument is shown first, the
            // second after the slash.
            Assert.Equal("3 / 10", progress.ProgressMessage);

            // The print service publishes Deactive when the task completes in any way.
            printTask.Publish(new PrintTaskEventPayload(PrintTaskState.Deactive, 0, 0));
            await Wait.Until(() => !progress.InTask);
            Assert.False(progress.IsPrinting);
            // Leaving the task clears the message to empty, not to the last "3 / 10".
            Assert.Equal(string.Empty, progress.ProgressMessage);

            progress.Unsubscribe();
            printTask.Publish(new PrintTaskEventPayload(PrintTaskState.Previewing, 0, 0));
            // A fixed delay rather than Wait.Until, since the check is that nothing changes after
            // Unsubscribe.
            await Task.Delay(50);
            Assert.False(progress.InTask);
        }

        [Fact]
        public void PageSelectionGivesZeroBasedPagesInInputOrder()
        {
            Assert.True(PrintCustomOptionDefine.PageSelection.Validate(" 2-4, 1 ,2"));
            // Parse expands ranges, keeps input order and duplicates, and subtracts one from each
            // page: " 2-4, 1 ,2" gives 2,3,4,1,2 and so 1,2,3,0,1.
            Assert.Equal(new[] { 1, 2, 3, 0, 1 }, PrintCustomOptionDefine.PageSelection.Parse(" 2-4, 1 ,2", 5, Texts));
        }

        [Fact]
        public void PageSelectionOutsideTheDocumentIsRefusedWithItsMessage()
        {
            foreach (var malformed in new[] { "", "1-", "a", "1,,2", "1-2-3" })
            {
                // Validate checks only the form: empty text, an open range, a letter, an empty
                // item and a double dash all fail.
                Assert.False(PrintCustomOptionDefine.PageSelection.Validate(malformed));
            }

            // Parse checks pages against the count, 5 here: a range ending past page 5 throws with
            // the range format.
            Assert.Equal("pages 4-6", Assert.Throws<InvalidPrintPageRangeException>(() => PrintCustomOptionDefine.PageSelection.Parse("4-6", 5, Texts)).Message);
            // A range whose start equals its end is refused too, and is still reported with the
            // range format.
            Assert.Equal("pages 3-3", Assert.Throws<InvalidPrintPageRangeException>(() => PrintCustomOptionDefine.PageSelection.Parse("3-3", 5, Texts)).Message);
            // Page 0 is below the first page, and a single page is reported with the single-page
            // format.
            Assert.Equal("page 0", Assert.Throws<InvalidPrintPageRangeException>(() => PrintCustomOptionDefine.PageSelection.Parse("1,0", 5, Texts)).Message);
            Assert.Equal("page 6", Assert.Throws<InvalidPrintPageRangeException>(() => PrintCustomOptionDefine.PageSelection.Parse("6", 5, Texts)).Message);
        }

        [Fact]
        public void OptionsOtherThanTheirKnownItemsFallBackToAllPagesAdjusted()
        {
            // "Off" turns adjusting off, while null gives true.
            Assert.False(PrintCustomOptionDefine.ContentLayoutAdjusting.Parse("Off"));
            Assert.True(PrintCustomOptionDefine.ContentLayoutAdjusting.Parse(null));
            Assert.Equal(PrintRange.Current, PrintCustomOptionDefine.PrintRange.Parse("Current"));
            Assert.Equal(PrintRange.SelectRange, PrintCustomOptionDefine.PrintRange.Parse("SelectRange"));
            // Matching is case-sensitive: "current" is not a known item and falls back to All.
            Assert.Equal(PrintRange.All, PrintCustomOptionDefine.PrintRange.Parse("current"));
        }
    }
}
