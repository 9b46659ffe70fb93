using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Services.Sessions;
using QuataTix.Tests.App.ViewModels;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.ScreenSharing;
using Xunit;

namespace QuataTix.Tests.App
{
    public class ComparisonReceiverTests
    {
        // A student receiving a comparison reports ready only once every listed document has loaded (each tile's
        // thumbnail view loads its document). Show reads the share's message, a Windows.Data.Json object, and a
        // finished load builds a CollectionViewSource: neither can be made on Linux, so the list is filled as Show
        // fills it (from the share's document cache) and only a load cut short is followed.
        [Fact]
        public async Task ComparisonStaysPreparingUntilEveryDocumentHasLoaded()
        {
            var asked = new List<object[]>();
            var session = Fake.Of<ICourseSession>(("GetDocumentDataAsync", args => { asked.Add(args); return Task.FromResult<CardClip>(null); }));
            var cache = new ScreenSharingDocumentCache(new EventAggregator(), new KeyResources(), Fake.Of<ICardClipViewModelFactory>(), session);
            var comparison = new ComparisonReceiverViewViewModel(cache);
            Assert.True(comparison.IsReadied);

            var document = cache.Get(5, 7, false);
            comparison.Documents.Add(document);
            Assert.False(comparison.IsReadied);

            // the tile's load is cancelled while downloading: the document stays unloaded and announces nothing
            var readyChanges = 0;
            document.ReadyStateChanged += (s, e) => readyChanges++;
            var cancel = new CancellationTokenSource();
            cancel.Cancel();
            await Assert.ThrowsAsync<OperationCanceledException>(() => document.PrepareDocumentDataAsync(cancel.Token, null));
            Assert.Equal(new object[] { 5L, 7L, DocumentAttachment.Latest }, asked[0][..3]);
            Assert.False(document.IsDocumentReadied);
            Assert.Null(document.DocumentView);
            Assert.Equal(0, readyChanges);
            Assert.False(comparison.IsReadied);
        }
    }
}
