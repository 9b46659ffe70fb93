/*
 * Builds a drawing card from a solid brush and the window size, with no I/O. The author comes from
 * the signed-in user, the content is a plain color, and the title sits white at the bottom centre.
 * The card is returned as an already completed task, and Dispose does nothing.
 */
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Media;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Sessions.Dispensers
{
    /// <summary>
    /// ドローイングカードを調製し、配る人。
    /// </summary>
    public sealed class DrawnCardDispenser : IDisposable
    {
        /// <summary>
        /// Read only for the author tag and never disposed here.
        /// </summary>
        private readonly ISignedInUser _signedInUser;

        /// <summary>
        /// 初期化。
        /// </summary>
        /// <param name="signedInUser">サインイン済みのユーザー。</param>
        public DrawnCardDispenser(ISignedInUser signedInUser)
        {
            _signedInUser = signedInUser;
        }

        /// <summary>
        /// Returns a completed task, so awaiting it never yields.
        /// </summary>
        public Task<DrawnCard> PayoutAsync(SolidColorBrush background, Size windowSize)
        {
            var author = _signedInUser.PersonalUser.ToTag();
            var content = new ColorContent(windowSize) { Background = background };
            var titleGadget = new TitleGadget()
            {
                Forecolor = Windows.UI.Colors.White,
                HorizontalAlignment = Windows.UI.Xaml.TextAlignment.Center,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Bottom
            };
            // The canvas is sized from the window the same way as for audio cards.
            var drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(windowSize));
            var card = new DrawnCard()
            {
                Author = author,
                Content = content,
                TitleGadget = titleGadget,
                DrawnGadget = drawnGadget
            };

            return Task.FromResult(card);
        }

        /// <summary>
        /// Empty because the dispenser holds nothing that needs releasing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
