/*
 * Checks the identifiers that PackageInformation derives from a name and a publisher id. "A" and
 * "p1" give the family name "A_p1" and the launch id "A_p1!App", while an empty publisher id
 * yields empty strings for both.
 */
using QuataTix.Launcher;
using Windows.ApplicationModel;
using Xunit;

namespace QuataTix.Tests.Launcher
{
    public class PackageInformationTests
    {
        [Fact]
        public void LaunchIdIsFamilyNameWithApp()
        {
            var package = new PackageInformation("A", new PackageVersion(), "p1");
            Assert.Equal("A_p1", package.FamilyName);
            Assert.Equal("A_p1!App", package.ApplicationModelUserId);
        }

        [Fact]
        public void MissingPublisherGivesEmptyIds()
        {
            var package = new PackageInformation("A", new PackageVersion(), "");
            Assert.Equal(string.Empty, package.FamilyName);
            Assert.Equal(string.Empty, package.ApplicationModelUserId);
        }
    }
}
