/*
 * Calls the XAML value converters and the text validator directly, with the value, target type and
 * parameter a binding would pass, and compares each result. Most tests also pass a null or a value
 * of the wrong type and expect a neutral answer rather than an exception, such as None, 0:00, 0.0
 * or an empty string.
 */
using System;
using QuataTix.Converters;
using QuataTix.Models.Remote;
using QuataTix.UI.Converters;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

namespace QuataTix.Tests.App.ViewModels
{
    public class ConverterTests
    {
        [Fact]
        public void SelectionModeFollowsTheFlagBothWays()
        {
            var multiple = new BooleanToMultipleSelectionModeConverter();
            var single = new BooleanToSingleSelectionModeConverter();

            // Only true gives Multiple, while false and null both give None; ConvertBack answers
            // true only for Multiple, so Single maps back to false.
            Assert.Equal(ListViewSelectionMode.Multiple, multiple.Convert(true, null, null, null));
            Assert.Equal(ListViewSelectionMode.None, multiple.Convert(false, null, null, null));
            Assert.Equal(ListViewSelectionMode.None, multiple.Convert(null, null, null, null));
            Assert.Equal(true, multiple.ConvertBack(ListViewSelectionMode.Multiple, null, null, null));
            Assert.Equal(false, multiple.ConvertBack(ListViewSelectionMode.Single, null, null, null));

            Assert.Equal(ListViewSelectionMode.Single, single.Convert(true, null, null, null));
            // The string "true" is not parsed: only a boxed bool selects single mode.
            Assert.Equal(ListViewSelectionMode.None, single.Convert("true", null, null, null));
            Assert.Equal(true, single.ConvertBack(ListViewSelectionMode.Single, null, null, null));
            Assert.Equal(false, single.ConvertBack(ListViewSelectionMode.Multiple, null, null, null));
        }

        /// <summary>
        /// 59.6 s truncates to 0:59 but rounds to 60 s, or 1:00. 3599.7 rounds to 3600 s and
        /// crosses into the hour form 1:00:00. 3725 s is 1 h 2 min 5 s either way, and -61 keeps
        /// its sign.
        /// </summary>
        [Theory]
        [InlineData(59.6, "0:59", "1:00")]
        [InlineData(3725.0, "1:02:05", "1:02:05")]
        [InlineData(3599.7, "59:59", "1:00:00")]
        [InlineData(-61.0, "-1:01", "-1:01")]
        [InlineData("not a duration", "0:00", "0:00")]
        public void DurationsTruncateOrRoundToClockText(object value, string truncated, string rounded)
        {
            Assert.Equal(truncated, new DurationFormatter().Convert(value, typeof(string), null, null));
            Assert.Equal(rounded, new DurationRoundFormatter().Convert(value, typeof(string), null, null));
        }

        [Fact]
        public void DurationAcceptsTimeSpan()
        {
            // A TimeSpan is read by its seconds: 123.9 s truncates to 123 s, which is 2:03.
            Assert.Equal("2:03", new DurationFormatter().Convert(TimeSpan.FromSeconds(123.9), typeof(string), null, null));
        }

        /// <summary>
        /// Whitespace-only text counts as blank, like null, and each converter answers a Visibility
        /// or a bool according to the requested target type.
        /// </summary>
        [Theory]
        [InlineData(null, true)]
        [InlineData(" \t", true)]
        [InlineData("a", false)]
        public void BlankTextChecksAnswerInTheTargetType(string text, bool blank)
        {
            Assert.Equal(blank ? Visibility.Visible : Visibility.Collapsed, new HasNoCharacter().Convert(text, typeof(Visibility), null, null));
            Assert.Equal(blank, new HasNoCharacter().Convert(text, typeof(bool), null, null));
            Assert.Equal(blank ? Visibility.Collapsed : Visibility.Visible, new HasAnyCharacter().Convert(text, typeof(Visibility), null, null));
            Assert.Equal(!blank, new HasAnyCharacter().Convert(text, typeof(bool), null, null));
        }

        [Fact]
        public void RoleIsFormattedIntoTheParameter()
        {
            var converter = new RoleFormatConverter();
            // The parameter is a format string that receives the role's name. Without it the bare
            // name comes back, and a string that only spells a role gives an empty string.
            Assert.Equal("Code_RoleTeacher", converter.Convert(Role.Teacher, typeof(string), "Code_Role{0}", null));
            Assert.Equal("Student", converter.Convert(Role.Student, typeof(string), null, null));
            Assert.Equal(string.Empty, converter.Convert("Teacher", typeof(string), "Code_Role{0}", null));
        }

        /// <summary>
        /// Blank is invalid. When a change is required, the initial name is rejected and a new one
        /// accepted; otherwise the same name passes. ':' and '|' fail only for remote file names,
        /// and a space never does.
        /// </summary>
        [Theory]
        [InlineData(" ", null, false, false, false)]
        [InlineData("name", "name", true, false, false)]
        [InlineData("renamed", "name", true, false, true)]
        [InlineData("name", "name", false, false, true)]
        [InlineData("a:b", null, false, true, false)]
        [InlineData("a|b", "x", false, true, false)]
        [InlineData("a:b", "x", true, true, false)]
        [InlineData("a:b", null, false, false, true)]
        [InlineData("plain name", null, false, true, true)]
        public void TextValidatorRules(string name, string initial, bool shouldChange, bool remoteFileName, bool valid)
        {
            Assert.Equal(valid, TextValidator.IsValid(name, initial, shouldChange, remoteFileName));
        }

        [Fact]
        public void UserStatusColors()
        {
            var converter = new UserStatusColorConverter();
            // LoggedOut has a colour of its own, and the two course problems share one.
            Assert.Equal(Color.FromArgb(0xFF, 0xFF, 0x80, 0x80), converter.Convert(RemoteUserStatus.LoggedOut, typeof(Color), null, null));
            Assert.Equal(Color.FromArgb(0xFF, 0xFF, 0xFF, 0x80), converter.Convert(RemoteUserStatus.InvalidCourse, typeof(Color), null, null));
            Assert.Equal(Color.FromArgb(0xFF, 0xFF, 0xFF, 0x80), converter.Convert(RemoteUserStatus.NoCourse, typeof(Color), null, null));
            // A null status gives an empty string instead of a Color.
            Assert.Equal(string.Empty, converter.Convert(null, typeof(Color), null, null));
        }

        [Fact]
        public void UserNamesFollowEachUsersLanguage()
        {
            var japanese = new RemoteUser(new SignInId("s1", "school"), 1, "Taro", "Yamada", "ja", Role.Student);
            var english = new RemoteUser(new SignInId("s2", "school"), 2, "Ann", "Lee", "en", Role.Teacher);
            var unnamed = new RemoteUser(new SignInId("s3", "school"), 3, null, "", "en", Role.Student);
            var converter = new UserNameFormatConverter();

            // The Japanese user is shown family name first and the English one given name first. A
            // user with no names falls back to the sign-in name, a list is joined with ", ", and a
            // non-user gives an empty string.
            Assert.Equal("Yamada Taro", converter.Convert(japanese, typeof(string), null, null));
            Assert.Equal("Yamada Taro, Ann Lee, s3", converter.Convert(new[] { japanese, english, unnamed }, typeof(string), null, null));
            Assert.Equal(string.Empty, converter.Convert(42, typeof(string), null, null));
        }

        [Theory]
        [InlineData(0.25, 0.25)]
        [InlineData(1.0, 0.5)]
        [InlineData(4.0, 2.0 / 3.0)]
        public void NarrationVolumeMapsToSliderAndBack(double amplifier, double position)
        {
            var converter = new NarrationVolumeSliderPositionConverter();
            // Both directions are compared to nine decimal places, since 2/3 has no exact double.
            Assert.Equal(position, (double)converter.Convert(amplifier, typeof(double), null, null), 9);
            Assert.Equal(amplifier, (double)converter.ConvertBack(position, typeof(double), null, null), 9);
        }

        [Fact]
        public void NarrationVolumeBelowTheCutoffIsSilent()
        {
            var converter = new NarrationVolumeSliderPositionConverter();
            // 0.0625 is below the cutoff and maps to position 0, position 0 maps back to silence,
            // and a non-number also gives 0.0.
            Assert.Equal(0.0, converter.Convert(0.0625, typeof(double), null, null));
            Assert.Equal(0.0, converter.ConvertBack(0.0, typeof(double), null, null));
            Assert.Equal(0.0, converter.Convert("loud", typeof(double), null, null));
        }

        [Fact]
        public void VolumeIsShownAsRoundedPercent()
        {
            // 0.456 becomes 45.6 and is rounded to "46".
            Assert.Equal("46", new VolumeFormatter().Convert(0.456, typeof(string), null, null));
            Assert.Equal(string.Empty, new VolumeFormatter().Convert(null, typeof(string), null, null));
        }
    }
}
