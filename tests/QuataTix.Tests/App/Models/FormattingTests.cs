/*
 * Runs the app's formatters and format checks against fixed inputs and exact expected results:
 * grades, roles, class-group names, user names, the note-format version check and the course
 * creation year. The resource strings come from an in-memory table, so every expected text follows
 * from that table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using QuataTix.Exceptions;
using QuataTix.Formatting;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.Serializing;
using Prism.Windows.AppModel;
using Xunit;

namespace QuataTix.Tests.App.Models
{
    public class FormattingTests
    {
        /// <summary>
        /// Lookups of any key outside the table throw KeyNotFoundException from the dictionary
        /// indexer, so a formatter asking for another string fails its test.
        /// </summary>
        sealed class Resources : IResourceLoader
        {
            static readonly Dictionary<string, string> Values = new Dictionary<string, string>
            {
                ["Code_GradeOther"] = "Other grade",
                ["Code_GradeOtherShortString"] = "Other",
                ["Code_GradeFormat"] = "Grade {0}",
                ["Code_ClassFormat"] = "Class {0}{1}",
                ["Code_Students"] = "Students",
                ["Code_Teachers"] = "Teachers",
            };

            public string GetString(string resource) => Values[resource];
        }

        static readonly IResourceLoader Loader = new Resources();

        /// <summary>
        /// A null grade in the long form gives Code_GradeOther, and "0" in the short form gives its
        /// short string. "3" goes through Code_GradeFormat only in the long form, and a non-numeric
        /// grade such as "Senior" comes back unchanged.
        /// </summary>
        [Theory]
        [InlineData(null, false, "Other grade")]
        [InlineData("0", true, "Other")]
        [InlineData("3", false, "Grade 3")]
        [InlineData("3", true, "3")]
        [InlineData("Senior", false, "Senior")]
        public void GradeFormatter(string grade, bool isShort, string expected)
        {
            Assert.Equal(expected, QuataTix.Formatting.GradeFormatter.Format(Loader, grade, isShort));
        }

        /// <summary>
        /// A role outside the enum, cast from 99, gives an empty string instead of throwing.
        /// </summary>
        [Theory]
        [InlineData(Role.Student, "Students")]
        [InlineData(Role.Teacher, "Teachers")]
        [InlineData((Role)99, "")]
        public void RoleFormatter(Role role, string expected)
        {
            Assert.Equal(expected, QuataTix.Formatting.RoleFormatter.Format(Loader, role));
        }

        /// <summary>
        /// A trailing class number goes into Code_ClassFormat, so "1年2組" gives "Class 2". A class
        /// letter after the grade comes back alone, and a name with no grade in it stays as it is.
        /// </summary>
        [Theory]
        [InlineData("1年2組", "Class 2")]
        [InlineData("1ねん 3くみ A", "Class 3 A")]
        [InlineData("3rd grade - 2", "Class 2")]
        [InlineData("Grade 3 B", "B")]
        [InlineData("3-B", "B")]
        [InlineData("Science club", "Science club")]
        public void UserGroupFormatterKeepsTheClassPart(string name, string expected)
        {
            Assert.Equal(expected, UserGroupFormatter.Format(Loader, name));
        }

        /// <summary>
        /// "en" puts the first name first and "ja" the last name first. An empty or null part is
        /// dropped with no stray space, and with neither part the sign-in id's local part is used.
        /// </summary>
        [Theory]
        [InlineData("Ann", "Lee", "en", "Ann Lee")]
        [InlineData("Taro", "Yamada", "ja", "Yamada Taro")]
        [InlineData("", "Lee", "en", "Lee")]
        [InlineData("Ann", null, "en", "Ann")]
        [InlineData(null, "", "en", "ann.lee")]
        public void UserNameFormatter(string first, string last, string lang, string expected)
        {
            var user = new RemoteUser(SignInId.Parse("ann.lee@school.example"), 1, first, last, lang, Role.Student);
            Assert.Equal(expected, QuataTix.Formatting.UserNameFormatter.Format(user));
        }

        /// <summary>
        /// Passing means no exception: majors up to 2 are accepted, as are a non-numeric major and
        /// null.
        /// </summary>
        [Theory]
        [InlineData("2.0.0.0")]
        [InlineData("2.9")]
        [InlineData("1")]
        [InlineData("x.1")]
        [InlineData(null)]
        public void NoteFormatAcceptsSameOrOlderMajorAndUnreadableVersions(string version)
        {
            NoteFormat.EnsureCompatible(version);
        }

        /// <summary>
        /// Majors of 3 and above throw. "10" shows that the comparison is numeric, not textual.
        /// </summary>
        [Theory]
        [InlineData("3.0.0.0")]
        [InlineData("10")]
        public void NoteFormatRejectsANewerMajorVersion(string version)
        {
            Assert.Throws<IncompatibleNoteFormatException>(() => NoteFormat.EnsureCompatible(version));
        }

        /// <summary>
        /// DateTime.MinValue gives the fixed "2014". A UTC time late on a year's last day can fall
        /// in the next year locally, so the expected year is converted the same way and the test
        /// holds in any time zone.
        /// </summary>
        [Fact]
        public void CourseCreationYearIsLocalAndDefaultsTo2014()
        {
            Assert.Equal("2014", LocalCourseExtension.GetCourseCreationYear(DateTime.MinValue));
            var createdAt = new DateTime(2019, 12, 31, 23, 0, 0, DateTimeKind.Utc);
            Assert.Equal(createdAt.ToLocalTime().Year.ToString(CultureInfo.InvariantCulture), new LocalCourseView { CreatedAt = createdAt }.GetCourseCreationYear());
        }
    }
}
