/*
 * Tests CardFrameAutoLayout on 100 x 75 cards linked into series, where a link either joins the
 * same group or starts a different one. The cases place a new card to the right or below and push
 * cards that an added card overlaps. They also check that cards hidden by a folded group stay put.
 * Finally, a folded group is laid out card by card with LayoutOutOfConnection, each call taking
 * the previous card's bounds.
 */
using DravoNia.Series;
using DravoNia.UI.Desktop;
using Windows.Foundation;
using Xunit;

namespace QuataTix.Tests.Desktop
{
    public class CardFrameAutoLayoutTests
    {
        // A 100 x 75 card centred on Position, linked through the Series rules.
        sealed class Card : ICardViewModel
        {
            public Card(double x, double y) { Position = new Point(x, y); }
            public bool IsFolded { get; set; }
            public ISocket<ICardViewModel> Socket { get; set; }
            public IConnector<ICardViewModel> Connector { get; set; }
            public void NotifyGroupConnectionChanged() { }
            public NodeState State => ((ICardViewModel)this).GetNodeState();
            public CardEntranceTransition EntranceTransition { get; set; }
            public string EntranceSpot { get; set; }
            public Point EntrancePoint { get; set; }
            public Point Position { get; set; }
            public void SetPositionWithoutNotification(Point position) { Position = position; }
            public Size ContentSize => new Size(100, 75);
            public double DesktopArea => 7500;
            public bool DisplayLabel => false;
            public string Label => null;
            public bool SuspendViewportAdjusting => false;
            public Size ViewSize { get; set; }
        }

        /// <summary>
        /// A refused connection fails the test during setup rather than later in its asserts.
        /// </summary>
        static void Link(ICardViewModel from, ICardViewModel to, bool sameGroup) =>
            Assert.True(from.TryConnectTo(to, sameGroup ? ConnectingOption.AsSameGroup : ConnectingOption.AsDifferentGroup));

        [Fact]
        public void NewCardGoesOneCardAndAGapToTheRight()
        {
            var current = new Card(50, 37.5);
            var adding = new Card(0, 0);
            CardFrameAutoLayout.SetDesktopPositionOnRight(current, adding);
            // The centre moves 175.5 right, the 100 width plus a 75.5 gap, at the same height. The
            // bottom position for a 100 x 75 rect at the origin is expected at x 50, y 169.125.
            Assert.Equal(new Point(225.5, 37.5), adding.Position);
            Assert.Equal(new Point(50, 169.125), CardFrameAutoLayout.GetBottomBesidePosition(new Rect(0, 0, 100, 75), 75));
        }

        [Fact]
        public void OverlappedGroupOfAnotherSeriesPartMovesWhole()
        {
            var a = new Card(0, 0); var b = new Card(200, 0); var c = new Card(400, 0); var d = new Card(600, 0);
            // The b to c link starts a different group, so c and d form the other group. The added
            // card at 400 overlaps c, so c and d both shift 175.5 while a and b stay.
            Link(a, b, true); Link(b, c, false); Link(c, d, true);
            var adding = new Card(400, 0);

            CardFrameAutoLayout.AvoidDesktopPosition(a, adding);

            Assert.Equal(new Point(0, 0), a.Position);
            Assert.Equal(new Point(200, 0), b.Position);
            Assert.Equal(new Point(575.5, 0), c.Position);
            Assert.Equal(new Point(775.5, 0), d.Position);
        }

        [Fact]
        public void InOwnGroupOnlyCardsLevelWithAndRightOfTheOverlapMove()
        {
            var a = new Card(0, 0); var b = new Card(200, 0); var c = new Card(400, 0); var d = new Card(200, 300);
            // Cards a, b and c share a group and d joins another one below. The added card
            // overlaps b, so b and c shift 175.5 while d, at another height, stays.
            Link(a, b, true); Link(b, c, true); Link(c, d, false);
            var adding = new Card(200, 0);

            CardFrameAutoLayout.AvoidDesktopPosition(a, adding);

            Assert.Equal(new Point(0, 0), a.Position);
            Assert.Equal(new Point(375.5, 0), b.Position);
            Assert.Equal(new Point(575.5, 0), c.Position);
            Assert.Equal(new Point(200, 300), d.Position);
        }

        [Fact]
        public void HiddenFoldedCardsDoNotPush()
        {
            var a = new Card(0, 0); var b = new Card(400, 0);
            // Folding a's group hides b, so an added card on b's spot leaves b in place.
            Link(a, b, true);
            ((ICardViewModel)a).FoldGroup();

            CardFrameAutoLayout.AvoidDesktopPosition(a, new Card(400, 0));

            Assert.Equal(new Point(400, 0), b.Position);
        }

        [Fact]
        public void FoldedGroupIsLaidOutBelowItsTopThenSideBySide()
        {
            var a = new Card(50, 37.5); var b = new Card(0, 0); var c = new Card(0, 0);
            Link(a, b, true); Link(b, c, true);
            ((ICardViewModel)a).FoldGroup();

            // The folded top only places the card after it.
            Assert.Equal(Rect.Empty, CardFrameAutoLayout.LayoutOutOfConnection(a, Rect.Empty));
            // b is placed 175.5 to the right of a's centre, the same spot
            // SetDesktopPositionOnRight gives a new card.
            Assert.Equal(new Point(225.5, 37.5), b.Position);

            var bBounds = CardFrameAutoLayout.LayoutOutOfConnection(b, Rect.Empty);
            // b goes to the bottom position computed earlier for a 100 x 75 rect at the origin,
            // and c, given b's bounds, goes 175.5 to the right of b.
            Assert.Equal(new Point(50, 169.125), b.Position);
            CardFrameAutoLayout.LayoutOutOfConnection(c, bBounds);
            Assert.Equal(new Point(225.5, 169.125), c.Position);
        }

        [Fact]
        public void UnfoldedCardIsLeftWhereItIs()
        {
            var a = new Card(10, 20);
            // An unfolded card returns Rect.Empty and keeps its position.
            Assert.Equal(Rect.Empty, CardFrameAutoLayout.LayoutOutOfConnection(a, new Rect(0, 0, 100, 75)));
            Assert.Equal(new Point(10, 20), a.Position);
        }
    }
}
