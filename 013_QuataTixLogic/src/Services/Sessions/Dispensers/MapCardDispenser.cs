/*
 * Builds new MapCard objects authored by the signed-in user, either from fresh map content sized
 * from the window or around existing map content. Both overloads give the card a white,
 * bottom-centred title and a drawing gadget whose canvas is derived from a size. Neither does
 * asynchronous work: each returns an already completed task through Task.FromResult.
 */
namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    using System;
    using System.Threading.Tasks;

    using Windows.Foundation;
    using Windows.UI;
    using Windows.UI.Xaml;

    using QuataTix.Logic.Models.Cards;
    using QuataTix.Logic.Models.Cards.Contents;
    using QuataTix.Logic.Models.Cards.Gadgets;
    using QuataTix.Logic.Models.Remote;

    public sealed class MapCardDispenser : IDisposable
    {
        private readonly ISignedInUser _signedInUser;

        public MapCardDispenser(ISignedInUser signedInUser)
        {
            _signedInUser = signedInUser;
        }

        public Task<MapCard> PayoutAsync(Size windowSize)
        {
            var user = _signedInUser.PersonalUser;
            var tag = user.ToTag();
            var content = new MapContent(windowSize);
            var gadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(windowSize), null);
            var titleGadget = new TitleGadget
            {
                Forecolor = Colors.White,
                HorizontalAlignment = TextAlignment.Center,
                VerticalAlignment= VerticalAlignment.Bottom
            };

            var card = new MapCard
            {
                Author = tag,
                Content = content,
                TitleGadget = titleGadget,
                DrawnGadget = gadget
            };

            return Task.FromResult(card);
        }

        /// <summary>
        /// The canvas is sized from content.Size instead of a window size, so a null content throws
        /// before any card is built.
        /// </summary>
        public Task<MapCard> PayoutAsync(MapContent content)
        {
            var user = _signedInUser.PersonalUser;
            var tag = user.ToTag();
            var gadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(content.Size), null);
            var titleGadget = new TitleGadget
            {
                Forecolor = Colors.White,
                HorizontalAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom
            };

            var card = new MapCard
            {
                Author = tag,
                Content = content,
                TitleGadget = titleGadget,
                DrawnGadget = gadget
            };

            return Task.FromResult(card);
        }

        /// <summary>
        /// Nothing is released here: the signed-in user is left untouched, unlike the transaction
        /// held by the other dispensers.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
