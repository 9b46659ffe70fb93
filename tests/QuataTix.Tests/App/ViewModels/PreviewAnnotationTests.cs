using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.DataExchange;
using Prism.Events;
using Xunit;

namespace QuataTix.Tests.App.ViewModels
{
    // A teacher annotates a submitted page in the document preview: Annotate puts the page's card in annotation
    // editing, which the preview's DX view reads as IsDrawEnabled (IsDrawing) and DrawTarget; the strokes mark the
    // presenter's annotation layer changed, and the submission's SaveChangedAsync (run by Done and Send back) writes
    // that layer and reserves the page's annotation thumbnail, once.
    public class PreviewAnnotationTests
    {
        [Fact]
        public async Task AnAnnotatingPageDrawsOnItsAnnotationLayerAndTheChangedLayerIsSavedOnce()
        {
            var card = new TitleCard { Content = new ColorContent(new Windows.Foundation.Size(160, 90)), DocumentPageTag = new DocumentPageTag(41, 2, 7, null) };
            var page = new TitleCardViewModel(card, Fake.Of<ICardContainer>(
                ("get_DirtyState", _ => new DirtyState()), ("get_ResourceLoader", _ => new KeyResources()), ("get_IsVisibleControl", _ => new BooleanViewModel())));
            var dirty = new HashSet<DXDrawTarget>();
            var flushed = new List<DXDrawTarget>();
            page.SetPresenter(Fake.Of<IDXPresenter>(("get_IsLoaded", _ => true),
                ("IsDrawnDirty", a => dirty.Contains((DXDrawTarget)a[0])),
                ("ClearDrawnDirty", a => dirty.Remove((DXDrawTarget)a[0])),
                ("FlushAsync", a => { flushed.Add((DXDrawTarget)a[0]); return Task.CompletedTask; })));
            var reserved = new List<(long, int)>();
            var teacher = Fake.Of<ISignedInUser>(("GetCapabilities", _ => new ServerCapabilities(3)));
            var session = Fake.Of<INoteSession>(("get_SignedInUser", _ => teacher),
                ("ReserveUpdateDocumentAnnotationThumbnailAsync", a => { reserved.Add(((long)a[0], (int)a[1])); return Task.CompletedTask; }));
            var submission = new SubmitDocumentViewModel(new EventAggregator(), new KeyResources(), Fake.Of<ISafeCommandFactory>(), session,
                null, null, null, null, null, 7, null, new BooleanViewModel(), null, null, null, false, false, false, null);
            dirty.Add(DXDrawTarget.Annotation);

            // not annotating: the page pans, and nothing is saved
            await submission.SaveChangedAsync(page, CancellationToken.None, new ProcessState(), null);
            Assert.False(page.IsDrawing);
            Assert.Empty(flushed);

            page.IsAnnotationEditing = true;
            Assert.True(page.IsDrawing);
            Assert.Equal(DXDrawTarget.Annotation, page.DrawTarget);
            await submission.SaveChangedAsync(page, CancellationToken.None, new ProcessState(), null);
            await submission.SaveChangedAsync(page, CancellationToken.None, new ProcessState(), null);

            Assert.Equal(new[] { DXDrawTarget.Annotation }, flushed);
            Assert.Equal(new[] { (41L, 2) }, reserved);
            Assert.Empty(dirty);
        }
    }
}
