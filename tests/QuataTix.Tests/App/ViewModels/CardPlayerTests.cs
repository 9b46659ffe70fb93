using System;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.ViewModels.Cards;
using Windows.Foundation;
using Xunit;

namespace QuataTix.Tests.App.ViewModels
{
    // The edit view's player bar (SlideshowControlView's default style) runs the selected card's toggle,
    // seek and in/out commands and writes the seek slider's position to its CurrentSeconds: here an audio
    // card is played, sought and trimmed as the bar drives it, and the trim reaches the card's saved content.
    public class CardPlayerTests
    {
        [Fact]
        public void PlayingSeekingAndTrimmingAnAudioCardSetsItsSavedInAndOutPoints()
        {
            var dirty = new DirtyState();
            var card = new AudioCard(Guid.NewGuid()) { Content = new AudioContent(new Size(640, 480), default, 0, 30, 1, false, null) };
            var audio = new AudioCardViewModel(card, Fake.Of<ICardContainer>(
                ("get_DirtyState", _ => dirty), ("get_ResourceLoader", _ => new KeyResources()), ("get_IsVisibleControl", _ => new BooleanViewModel())));

            audio.TogglePlayCommand.Execute(null);
            Assert.True(audio.IsPlaying);
            // the slider's drag: playback holds while it seeks, and resumes where it is let go
            audio.BeginSeekingCommand.Execute(10.0);
            Assert.True(audio.IsSeeking);
            Assert.False(audio.IsPlaying);
            audio.CurrentSeconds = 12.5;
            audio.EndSeekingCommand.Execute(null);
            Assert.False(audio.IsSeeking);
            Assert.True(audio.IsPlaying);

            audio.SetCurrentToInSecondsCommand.Execute(null);
            Assert.Equal(12.5, card.Content.InSeconds);
            Assert.True(dirty.IsDirty);
            // an out point before the in point pulls the in point back with it
            audio.CurrentSeconds = 8;
            audio.SetCurrentToOutSecondsCommand.Execute(null);
            Assert.Equal((8.0, 8.0), (card.Content.InSeconds, card.Content.OutSeconds));
            Assert.Equal((8.0, 8.0), (audio.InSeconds, audio.OutSeconds));

            audio.TogglePlayCommand.Execute(null);
            Assert.False(audio.IsPlaying);
        }
    }
}
