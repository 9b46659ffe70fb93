/*
 * Creates title cards authored by the signed-in user, each with a solid background colour and a
 * drawing canvas sized from the window size. The first overload uses top-start alignment and
 * leaves the font size unset. The second lets the caller set both alignments and the font size.
 * Both overloads build the card synchronously and return it as an already completed task.
 */
using QuataTix.Formatting;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Remote;
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace QuataTix.Services.Sessions.Dispensers
{
    public sealed class TitleCardDispenser : IDisposable
    {
        /// <summary>
        /// The author tag is read from this user on each payout, not cached.
        /// </summary>
        private readonly ISignedInUser _signedInUser;

        public TitleCardDispenser(ISignedInUser signedInUser)
        {
            _signedInUser = signedInUser;
        }

        public Task<TitleCard> PayoutAsync(SolidColorBrush background, SolidColorBrush foreground, Size windowSize)
        {
            var author = _signedInUser.PersonalUser.ToTag();
            var content = new ColorContent(windowSize) { Background = background };
            var drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(windowSize));
            var titleGadget = new TitleGadget
            {
                Foreground = foreground,
                HorizontalAlignment = TextAlignment.Start,
                VerticalAlignment = VerticalAlignment.Top,
            };
            // Task.FromResult wraps a result that is already built, so awaiting this task never
            // yields.
            return Task.FromResult(new TitleCard
            {
                Author = author,
                Content = content,
                TitleGadget = titleGadget,
                DrawnGadget = drawnGadget,
            });
        }

        /// <summary>
        /// Same as the first overload, except that both alignments and the font size come from the
        /// caller.
        /// </summary>
        public Task<TitleCard> PayoutAsync(SolidColorBrush background, SolidColorBrush foreground, TextAlignment horizontalAlignment, VerticalAlignment verticalAlignment, double fontSize, Size windowSize)
        {
            var author = _signedInUser.PersonalUser.ToTag();
            var content = new ColorContent(windowSize) { Background = background };
            var drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(windowSize));
            var titleGadget = new TitleGadget
            {
                Foreground = foreground,
                HorizontalAlignment = horizontalAlignment,
                VerticalAlignment = verticalAlignment,
                FontSize = fontSize,
            };
            return Task.FromResult(new TitleCard
            {
                Author = author,
                Content = content,
                TitleGadget = titleGadget,
                DrawnGadget = drawnGadget,
            });
        }

        /// <summary>
        /// Nothing to release, because the only field is a user reference that the dispenser does
        /// not own.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
