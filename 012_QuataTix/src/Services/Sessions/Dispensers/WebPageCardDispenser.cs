/*
 * Builds a new WebPageCard for the signed-in user, either from a URI plus a window size or from a
 * WebPageContent that has already been built. Both overloads set the current user as the card's
 * author, size the drawing gadget from the page's window size, and give the card a white,
 * bottom-centred title gadget. The work is synchronous and is returned as an already completed
 * task, and Dispose has nothing to release.
 */
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Remote;
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Popups;
using Windows.UI.Xaml;

namespace QuataTix.Services.Sessions.Dispensers
{
    /// <summary>
    /// カードの払い出し機能を提供します。
    /// </summary>
    public sealed class WebPageCardDispenser : IDisposable
    {
        private readonly ISignedInUser _signedInUser;

        /// <summary>
        /// <see cref="WebPageCardDispenser"/>クラスのインスタンスを初期化します。
        /// </summary>
        public WebPageCardDispenser(
            ISignedInUser signedInUser)
        {
            _signedInUser = signedInUser;
        }

        #region メソッド

        /// <summary>
        /// URIとウィンドウサイズからカードを払い出します。
        /// </summary>
        public Task<WebPageCard> PayoutAsync(
            Uri uri, Size windowSize)
        {
            var author = _signedInUser.PersonalUser.ToTag();
            // The third argument is null here, so this card carries no asset file, unlike the
            // content that WebPageContentDispenser produces.
            var content = new WebPageContent(uri, windowSize, null);
            // The canvas size is derived from the window size rather than taken as it is, and no
            // existing drawing is passed in.
            var drawnGadget = new DrawnGadget(
                DrawnGadget.CanvasSizeFromWindowSize(windowSize), null);
            var titleGadget = new TitleGadget()
            {
                Forecolor = Colors.White,
                HorizontalAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom
            };

            // Task.FromResult returns an already completed task, so the caller awaits nothing
            // real.
            return Task.FromResult(new WebPageCard()
            {
                Author = author,
                Content = content,
                TitleGadget = titleGadget,
                DrawnGadget = drawnGadget
            });
        }

        /// <summary>
        /// This overload serves content built elsewhere, and content.Size stands in for the window
        /// size, so a null content throws when Size is read.
        /// </summary>
        public Task<WebPageCard> PayoutAsync(WebPageContent content)
        {
            var author = _signedInUser.PersonalUser.ToTag();
            // The canvas is sized the same way as in the URI overload, but from the content's
            // stored size.
            var drawnGadget = new DrawnGadget(
                DrawnGadget.CanvasSizeFromWindowSize(content.Size), null);
            var titleGadget = new TitleGadget()
            {
                Forecolor = Colors.White,
                HorizontalAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom
            };

            return Task.FromResult(new WebPageCard()
            {
                Author = author,
                Content = content,
                TitleGadget = titleGadget,
                DrawnGadget = drawnGadget
            });
        }

        #endregion

        #region IDisposableの実装

        public void Dispose()
        {
            // NOP: 解放すべきオブジェクトがないため。
        }

        #endregion
    }
}
