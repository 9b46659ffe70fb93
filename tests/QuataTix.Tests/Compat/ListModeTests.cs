/*
 * Tests how list modes enable items. A folder view model is checked for a teacher and for a
 * student under changing modes of a BindableCompatListViewMode. A table then checks item caps
 * against selection modes, and a final test checks that each selection mode matches exactly one
 * base cap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DravoNia.Compat;
using QuataTix.Models.Materials;
using QuataTix.Models.Remote;
using QuataTix.ViewModels.DataExchange;
using Xunit;

namespace QuataTix.Tests.Compat
{
    public class ListModeTests
    {
        [Fact]
        public void RenameAndMoveModesEnableOnlyFoldersTheUserMayEdit()
        {
            // A subfolder of a home folder; the teacher's view model is expected to allow rename
            // and move, the student's not.
            var subFolder = MaterialBoxFolder.CreateHomeFolder("home", 1).CreateSubFolder("sub", 2);
            var teacher = new MaterialBoxFolderViewModel(subFolder, Role.Teacher);
            var student = new MaterialBoxFolderViewModel(subFolder, Role.Student);
            var viewMode = new BindableCompatListViewMode();
            var changed = new List<string>();
            viewMode.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // The default mode enables the folders of both roles.
            Assert.True(teacher.IsEnabled(viewMode.Mode));
            Assert.True(student.IsEnabled(viewMode.Mode));

            // A Rename mode still has the ItemClick selection mode, yet it disables the student's
            // folder, so enabling depends on more than the selection mode.
            viewMode.Mode = CompatListViewMode.ItemClickWith("Rename");
            Assert.Equal(CompatListViewSelectionMode.ItemClick, viewMode.Mode.SelectionMode);
            Assert.True(teacher.IsEnabled(viewMode.Mode));
            Assert.False(student.IsEnabled(viewMode.Mode));

            viewMode.Mode = CompatListViewMode.MultiSelectCheckLeftWith("Move");
            Assert.Equal(CompatListViewSelectionMode.MultiSelectCheckLeft, viewMode.Mode.SelectionMode);
            Assert.True(teacher.IsEnabled(viewMode.Mode));
            Assert.False(student.IsEnabled(viewMode.Mode));

            viewMode.Mode = viewMode.Mode;
            // Three assignments but only two notices: assigning the mode it already holds raises
            // no PropertyChanged.
            Assert.Equal(new[] { "Mode", "Mode" }, changed);
        }

        /// <summary>
        /// Select enables ItemClick and SingleSelectDelete, MultipleSelection enables only the two
        /// check modes, Click alone does not enable delete, and empty caps enable no mode. The Tap,
        /// CheckBox, InEdit and InSelect combination enables SingleSelectDelete.
        /// </summary>
        [Theory]
        [InlineData(CompatListViewItemCaps.Select, CompatListViewSelectionMode.ItemClick, true)]
        [InlineData(CompatListViewItemCaps.Select, CompatListViewSelectionMode.SingleSelectDelete, true)]
        [InlineData(CompatListViewItemCaps.Select, CompatListViewSelectionMode.MultiSelectCheckLeft, false)]
        [InlineData(CompatListViewItemCaps.Select, CompatListViewSelectionMode.MultiSelectCheckRight, false)]
        [InlineData(CompatListViewItemCaps.MultipleSelection, CompatListViewSelectionMode.MultiSelectCheckLeft, true)]
        [InlineData(CompatListViewItemCaps.MultipleSelection, CompatListViewSelectionMode.MultiSelectCheckRight, true)]
        [InlineData(CompatListViewItemCaps.MultipleSelection, CompatListViewSelectionMode.ItemClick, false)]
        [InlineData(CompatListViewItemCaps.MultipleSelection, CompatListViewSelectionMode.SingleSelectDelete, false)]
        [InlineData(CompatListViewItemCaps.Click, CompatListViewSelectionMode.SingleSelectDelete, false)]
        [InlineData(CompatListViewItemCaps.NavigationCompletely, CompatListViewSelectionMode.MultiSelectCheckRight, true)]
        [InlineData(CompatListViewItemCaps.Tap | CompatListViewItemCaps.CheckBox | CompatListViewItemCaps.InEdit | CompatListViewItemCaps.InSelect,
            CompatListViewSelectionMode.SingleSelectDelete, true)]
        [InlineData((CompatListViewItemCaps)0, CompatListViewSelectionMode.ItemClick, false)]
        public void CapsEnableAnItemOnlyInTheirModes(CompatListViewItemCaps caps, CompatListViewSelectionMode mode, bool enabled)
        {
            Assert.Equal(enabled, caps.IsEnabled(mode));
        }

        [Fact]
        public void EachSelectionModeIsEnabledByExactlyOneBaseCap()
        {
            var baseCaps = new[]
            {
                CompatListViewItemCaps.Click, CompatListViewItemCaps.CheckBox,
                CompatListViewItemCaps.InSelect, CompatListViewItemCaps.Delete
            };
            // Runs over every value of CompatListViewSelectionMode, so a new mode must be matched
            // by exactly one of these four caps for the test to pass.
            foreach (var mode in Enum.GetValues(typeof(CompatListViewSelectionMode)).Cast<CompatListViewSelectionMode>())
            {
                Assert.Single(baseCaps, caps => caps.IsEnabled(mode));
            }
        }
    }
}
