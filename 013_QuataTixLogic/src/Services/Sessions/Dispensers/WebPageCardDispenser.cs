/*
 * Builds web page cards authored by the signed-in user, pairing web page content with an empty
 * drawn layer and a title gadget. The title gadget is white and sits centred at the bottom. One
 * overload creates the content from a URI and a window size. The other wraps content built
 * elsewhere and derives the canvas from that content's Size. Results come back as
 * already-completed tasks.
 */
using System;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Remote;

using System.Threading.Tasks;


namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    public sealed class WebPageCardDispenser : IDisposable
    {
        private readonly ISignedInUser _signedInUser;

        public WebPageCardDispenser(ISignedInUser signedInUser)
        {
            _signedInUser = signedInUser;
        }

        /// <summary>
        /// The content gets a null third argument here, so this card has no asset file attached,
        /// unlike content made by WebPageContentDispenser.
        /// </summary>
        public Task<WebPageCard> PayoutAsync(Uri uri, Size windowSize)
        {
            UserTag author = _signedInUser.PersonalUser.ToTag();
            WebPageContent content = new WebPageContent(uri, windowSize, null);
            DrawnGadget drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(windowSize), null);
            TitleGadget gadget = new TitleGadget() { Forecolor = Colors.White, HorizontalAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom };
            return Task.FromResult(new WebPageCard { Author = author, Content = content, TitleGadget = gadget, DrawnGadget = drawnGadget });
        }

        public Task<WebPageCard> PayoutAsync(WebPageContent content)
        {
            UserTag author = _signedInUser.PersonalUser.ToTag();
            // The canvas follows the supplied content's Size, so a card built from content of
            // 1024x768 gets the canvas that CanvasSizeFromWindowSize returns for 1024x768.
            DrawnGadget drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(content.Size), null);

            TitleGadget gadget = new TitleGadget() { Forecolor = Colors.White, HorizontalAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom };
            return Task.FromResult(new WebPageCard { Author =  author, Content = content, TitleGadget = gadget, DrawnGadget = drawnGadget });
        }

        /// <summary>
        /// Nothing is owned here, so disposal does nothing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
