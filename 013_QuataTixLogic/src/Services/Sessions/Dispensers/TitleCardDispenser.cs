/*
 * Builds title cards authored by the signed-in user, filled with a solid-colour background, an
 * empty drawn layer and a title gadget. Both overloads build the same four parts and differ only
 * in how the title gadget is configured. Their results come back as already-completed tasks, so no
 * work runs asynchronously.
 */
using System;
using Windows.Foundation;
using Windows.UI.Text;
using Windows.UI.Xaml.Media;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Remote;
using TextAlignment = Windows.UI.Xaml.TextAlignment;
using TitleGadget = QuataTix.Logic.Models.Cards.Gadgets.TitleGadget;
using VerticalAlignment = Windows.UI.Xaml.VerticalAlignment;
using TitleCard = QuataTix.Logic.Models.Cards.TitleCard;

using System.Threading.Tasks;


namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    public sealed class TitleCardDispenser:IDisposable
    {
        /// <summary>
        /// The author tag is read from this user's PersonalUser on each call, not once at
        /// construction.
        /// </summary>
        private readonly ISignedInUser _signedInUser;

        public TitleCardDispenser(ISignedInUser signedInUser)
        {
            _signedInUser = signedInUser;
        }

        /// <summary>
        /// This overload fixes the title at the left and top and does not set FontSize, so the
        /// gadget keeps its own default size.
        /// </summary>
        public Task<TitleCard> PayoutAsync(SolidColorBrush background,SolidColorBrush foreground,Size windowSize)
        {
            UserTag author = _signedInUser.PersonalUser.ToTag();
            ColorContent content = new ColorContent(windowSize) { Background = background };
            // The drawing canvas is sized by DrawnGadget.CanvasSizeFromWindowSize from the same
            // window size that the background content receives.
            DrawnGadget drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(windowSize),null);
            TitleGadget gadget = new TitleGadget() { Foreground = foreground, HorizontalAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
            return Task.FromResult(new TitleCard { Author = author, Content = content, TitleGadget = gadget, DrawnGadget = drawnGadget });
        }

        /// <summary>
        /// This overload lets the caller choose both alignments and the font size, on top of the
        /// colours and window size.
        /// </summary>
        public Task<TitleCard> PayoutAsync(SolidColorBrush background, SolidColorBrush foreground, TextAlignment horizontalAlignment, VerticalAlignment verticalAlignment,double fontSize, Size windowSize)
        {
            UserTag author = _signedInUser.PersonalUser.ToTag();
            ColorContent content = new ColorContent(windowSize) { Background = background };
            DrawnGadget drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(windowSize), null);
            TitleGadget gadget = new TitleGadget() { Foreground = foreground, HorizontalAlignment = horizontalAlignment, VerticalAlignment = verticalAlignment, FontSize = fontSize};
            return Task.FromResult(new TitleCard { Author = author, Content = content, TitleGadget = gadget, DrawnGadget = drawnGadget });
        }

        /// <summary>
        /// Nothing is owned here, so disposal does nothing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
