/*
 * Tests the ink object data sets: merging a newer set by generation through Marge and TryMarge,
 * attaching and ignoring a base, Simplify, and the double-buffered set's Flip. Data builds a 640 x
 * 480 InkObjectDataSet from a generation, a base generation, contents and garbage ids.
 */
using System;
using System.Linq;
using DravoNia.UI.DX;
using DravoNiaDX;
using Windows.Foundation;
using Windows.UI;
using Xunit;

namespace QuataTix.Tests.DX
{
    public class InkObjectDataSetTests
    {
        static IInkObject Stroke() => new ConstantWidthStroke(Guid.NewGuid(), ConstantWidthStrokeMode.Pencil, default(Color), 2f);

        static IInkObjectDataSet Data(long generation, long baseGeneration, IInkObject[] contents, params Guid[] garbage) =>
            new InkObjectDataSet(new Size(640, 480), contents, garbage, false, generation, baseGeneration);

        [Fact]
        public void MergeTakesTheNewerSetsObjectsThenItsRemovals()
        {
            var kept = Stroke();
            var removed = Stroke();
            var added = Stroke();
            var set = new EditableInkObjectDataSet();
            set.AddObjects(new[] { kept, removed });

            // Generation 4 on base -1 adds one stroke and lists removed as garbage. Contents
            // become kept then added, garbage keeps the removed id, size and generation come from
            // the data, and the set is dirty.
            set.Marge(Data(4, -1, new[] { added }, removed.Id));

            Assert.Equal(4, set.Generation);
            Assert.Equal(new Size(640, 480), set.Size);
            Assert.Equal(new[] { kept, added }, set.Contents);
            Assert.Equal(new[] { removed.Id }, set.Garbage);
            Assert.True(set.IsDirty);
        }

        [Fact]
        public void MergeRefusesDataBuiltOnANewerGenerationAndSkipsDataNoNewerThanItsOwn()
        {
            var set = new EditableInkObjectDataSet();
            set.Recycle(new Size(10, 10), 3);

            long generation;
            // Base generation 5 is newer than the set's own 3: TryMarge refuses and reports 3, and
            // Marge throws.
            Assert.False(set.TryMarge(Data(6, 5, new[] { Stroke() }), out generation));
            Assert.Equal(3, generation);
            Assert.Throws<Exception>(() => set.Marge(Data(6, 5, new[] { Stroke() })));

            // Generation 3 is no newer than 3: TryMarge succeeds but takes nothing, so contents
            // stay empty and the set stays clean.
            Assert.True(set.TryMarge(Data(3, 2, new[] { Stroke() }), out generation));
            Assert.Equal(3, generation);
            Assert.Empty(set.Contents);
            Assert.False(set.IsDirty);
        }

        [Fact]
        public void AnIgnoredBaseCannotBeAttachedAgain()
        {
            var set = new EditableInkObjectDataSet();
            set.AttachBase(new Size(10, 10), new[] { Stroke() });
            set.MakeIgnoreBase();
            // This attach is ignored after MakeIgnoreBase: the base stays null and the size stays
            // the 10 x 10 of the first attach.
            set.AttachBase(new Size(20, 20), new[] { Stroke() });

            Assert.True(set.IgnoreBase);
            Assert.Null(set.Base);
            Assert.Equal(new Size(10, 10), set.Size);
        }

        [Fact]
        public void SimplifyPutsTheBaseBeforeTheContentsThatRemainAndDropsAnIgnoredBase()
        {
            var baseStroke = Stroke();
            var kept = Stroke();
            var removed = Stroke();
            var set = new EditableInkObjectDataSet();
            set.AttachBase(new Size(10, 10), new[] { baseStroke });
            set.AddObjects(new[] { kept, removed });
            set.RemoveObject(removed.Id);

            // The result lists the base stroke before kept, drops removed and carries no garbage;
            // after MakeIgnoreBase only kept remains.
            var simple = set.Simplify();
            Assert.Equal(new[] { baseStroke, kept }, simple.Contents);
            Assert.Empty(simple.Garbage);

            set.MakeIgnoreBase();
            Assert.Equal(new[] { kept }, set.Simplify().Contents);
        }

        [Fact]
        public void FlipHandsOutTheEditedSetAndEditsGoOnInARecycledOne()
        {
            var first = Stroke();
            var second = Stroke();
            var buffered = new DoubleBufferedInkObjectDataSet();
            buffered.Marge(Data(7, -1, new[] { first }));

            var front = buffered.Flip();
            // The added stroke goes to the other buffer. The flipped front still holds only first,
            // and the next Flip hands out only second, with generation 7 and the 640 x 480 size
            // carried over.
            buffered.AddObject(second);

            Assert.Equal(new[] { first }, front.Contents);
            Assert.Equal(7, buffered.Generation);
            var next = buffered.Flip();
            Assert.Equal(new[] { second }, next.Contents);
            Assert.Equal(new Size(640, 480), next.Size);
        }
    }
}
