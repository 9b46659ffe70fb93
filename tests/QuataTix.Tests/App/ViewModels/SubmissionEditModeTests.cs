/*
 * Checks a submission row's IsEnabled per list mode: in SingleSelectDelete only a row that is
 * neither the legacy current submission nor the last item is enabled, while ItemClick enables
 * every row.
 */
using System;
using System.Linq;
using DravoNia.Compat;
using QuataTix.Models.Remote;
using QuataTix.ViewModels.DataExchange;
using Xunit;

namespace QuataTix.Tests.App.ViewModels
{
    public class SubmissionEditModeTests
    {
        [Fact]
        public void RowsThatCannotBeDeletedAreDisabledInTheDeleteModeThatEditingEnters()
        {
            var now = new DateTimeOffset(2024, 4, 1, 10, 0, 0, TimeSpan.Zero);
            SubmissionHeadlineViewModel Row(bool legacy, bool last) => new SubmissionHeadlineViewModel(new KeyResources(), null,
                new RemoteSubmissionHeadline(true, 1, "Quiz", now, null, false, null, false, RevealAnswer.No, now) { IsLegacyCurrentSubmission = legacy }) { IsLastItem = last };
            // Plain, legacy current and last rows, expected enabled, disabled and disabled for
            // delete.
            var rows = new[] { Row(false, false), Row(true, false), Row(false, true) };

            Assert.Equal(new[] { true, false, false }, rows.Select(r => r.IsEnabled(CompatListViewMode.SingleSelectDelete)));
            Assert.All(rows, r => Assert.True(r.IsEnabled(CompatListViewMode.ItemClick)));
        }
    }
}
