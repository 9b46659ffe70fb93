/*
 * Builds an empty drawn card for the signed-in user: a window-sized colored background, a white
 * bottom-centered title and a drawing canvas sized from the window. Nothing awaits, so the card
 * returns as an already completed task.
 */
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Sessions.Dispensers
{
	public sealed class DrawnCardDispenser : IDisposable
	{
		private readonly ISignedInUser _signedInUser;

		public DrawnCardDispenser(ISignedInUser signedInUser)
		{
			_signedInUser = signedInUser;
		}

		public Task<DrawnCard> PayoutAsync(SolidColorBrush background, Size windowSize)
		{
			// The author tag is read on each call, so it matches whoever is signed in at that
			// moment.
			var author = _signedInUser.PersonalUser.ToTag();

			var content = new ColorContent(windowSize)
			{
				Background = background
			};

			var title = new TitleGadget()
			{
				Forecolor = Colors.White,
				HorizontalAlignment = TextAlignment.Center,
				VerticalAlignment = VerticalAlignment.Bottom
			};

			// The canvas size is derived through DrawnGadget rather than passed as the raw window
			// size used by the content.
			var drawn = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(windowSize), null);

			var result = new DrawnCard()
			{
				Author = author,
				Content = content,
				TitleGadget = title,
				DrawnGadget = drawn
			};
			
			return Task.FromResult(result);
		}

		public void Dispose()
		{
		}
	}
}
