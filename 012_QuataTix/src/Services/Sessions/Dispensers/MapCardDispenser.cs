/*
 * Builds a map card authored by the signed-in user, either around a new empty map sized to the
 * window or around existing map content. Each card gets a drawn overlay whose canvas is derived
 * from a size and a white, centred, bottom-aligned title. The results are wrapped in completed
 * tasks because nothing here awaits.
 */
using DravoNia.Foundation;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Cards.Gadgets;
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Xaml;

namespace QuataTix.Services.Sessions.Dispensers
{
    public sealed class MapCardDispenser : IDisposable
    {
        private readonly Models.Remote.ISignedInUser _signedInUser;

        public MapCardDispenser(Models.Remote.ISignedInUser signedInUser)
        {
            _signedInUser = signedInUser;
        }

        /// <summary>
        /// Creates new map content from the window size, so the content and the drawing canvas come
        /// from the same size.
        /// </summary>
        public Task<MapCard> PayoutAsync(Windows.Foundation.Size windowSize)
        {
            var tag = UserAuthorExtension.ToTag(_signedInUser.PersonalUser);
            var content = new MapContent(windowSize);
            var drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(windowSize), null);
            var titleGadget = new TitleGadget
            {
                Forecolor = Colors.White,
                HorizontalAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom
            };

            // The author tag is taken from the user's personal account when the card is built, not
            // when the dispenser is constructed.
            return Task.FromResult(new MapCard()
            {
                Author = tag,
                Content = content,
                TitleGadget = titleGadget,
                DrawnGadget = drawnGadget,
            });
        }

        /// <summary>
        /// Uses the content's own Size as the window size for the canvas, so a card rebuilt from
        /// saved content keeps a canvas that matches it.
        /// </summary>
        public Task<MapCard> PayoutAsync(MapContent content)
        {
            var tag = UserAuthorExtension.ToTag(_signedInUser.PersonalUser);
            var drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(content.Size), null);
            var titleGadget = new TitleGadget
            {
                Forecolor = Colors.White,
                HorizontalAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom
            };

            return Task.FromResult(new MapCard()
            {
                Author = tag,
                Content = content,
                TitleGadget = titleGadget,
                DrawnGadget = drawnGadget,
            });
        }

        /// <summary>
        /// Holds no resources; the user object passed in is neither owned nor released here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
