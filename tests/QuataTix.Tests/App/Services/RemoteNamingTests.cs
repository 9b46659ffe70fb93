/*
 * Tests the string extensions used to name remote items: ToUniqueName and ToUniqueNoteName pick a
 * name that clashes with none of the existing ones, EscapeInvalidFileNameChars and CanUseFileName
 * handle file names, and UserStatusFromString maps server status text to RemoteUserStatus. Each
 * Theory row gives an input and the expected output.
 */
using QuataTix.Models.Remote;
using QuataTix.Services.Remote;
using Xunit;

namespace QuataTix.Tests.App.Services
{
    public class RemoteNamingTests
    {
        [Theory]
        // no clash: the name stays as asked
        [InlineData("Memo", new string[0], "Memo")]
        [InlineData("Memo", new[] { "Other" }, "Memo")]
        // a plain name counts as number 1, the highest number of the same base wins, case and spaces aside
        [InlineData("Memo", new[] { "memo " }, "Memo(2)")]
        [InlineData("Memo", new[] { "Memo", "Memo(4)", "Memo(2)" }, "Memo(5)")]
        [InlineData("Memo(2)", new[] { "Memo(1)", "Memo(4)" }, "Memo(5)")]
        [InlineData("Memo(2)", new[] { "Other(9)" }, "Memo(2)")]
        public void NewNamesGetTheNextFreeNumber(string name, string[] existing, string expected)
        {
            // Tracing "Memo" against Memo, Memo(4), Memo(2): plain Memo counts as 1, the highest
            // is 4, so the result is Memo(5); against Other(9) the base differs and Memo(2) stays.
            Assert.Equal(expected, name.ToUniqueName(existing));
        }

        [Theory]
        [InlineData("Memo", new string[0], "Memo")]
        // the first copy takes the affix alone, later ones a number, and affixes never stack
        [InlineData("Memo", new[] { "Memo" }, "Copy Memo")]
        [InlineData("Memo", new[] { "Memo", "Copy Memo" }, "Copy Memo(2)")]
        [InlineData("Copy Memo", new[] { "Memo", "Copy Memo", "Copy Memo(3)" }, "Copy Memo(4)")]
        public void CopiedNotesTakeTheCopyAffixOnce(string name, string[] existing, string expected)
        {
            // "Memo" against Memo and Copy Memo: the affixed name is taken, so (2) is appended; an
            // already affixed name gets no second affix.
            Assert.Equal(expected, name.ToUniqueNoteName("Copy ", existing));
        }

        [Theory]
        [InlineData("Report", "Report", true)]
        [InlineData("a\r\nb\tc", "a b c", false)]
        [InlineData("a/b\\c:d*e?f\"g<h>i|j;k", "abcdefghijk", false)]
        [InlineData("", "", false)]
        [InlineData(null, "", false)]
        public void FileNamesLoseWhatTheServerRefuses(string name, string escaped, bool usable)
        {
            // Row two: the CR LF pair and the tab each end up as one space, giving "a b c"; null
            // escapes to an empty string.
            Assert.Equal(escaped, name.EscapeInvalidFileNameChars());
            // Only a name that needed no escaping is usable, and an empty or null name never is.
            Assert.Equal(usable, name.CanUseFileName());
            // Escaped output must itself pass CanUseFileName unless it is empty.
            if (!string.IsNullOrEmpty(escaped)) Assert.True(escaped.CanUseFileName());
        }

        [Theory]
        [InlineData("good", RemoteUserStatus.Good)]
        [InlineData("invalid_course", RemoteUserStatus.InvalidCourse)]
        [InlineData("is_client_background", RemoteUserStatus.IsClientBackground)]
        [InlineData("no_course", RemoteUserStatus.NoCourse)]
        [InlineData("logged_out", RemoteUserStatus.LoggedOut)]
        [InlineData("Good", RemoteUserStatus.LoggedOut)]
        [InlineData(null, RemoteUserStatus.LoggedOut)]
        public void ServerStatusNamesMapToUserStatus(string status, RemoteUserStatus expected)
        {
            // Matching is exact and case-sensitive, so "Good" and null both read as LoggedOut.
            Assert.Equal(expected, RemoteUserStatusExtension.UserStatusFromString(status));
        }
    }
}
