/*
 * Build-wide constants: a four-placeholder version format, a resource key for the display name,
 * and a default server address.
 */
namespace QuataTix
{
    public static class Build
    {
        /// <summary>
        /// With arguments 1, 2, 3, 45 this yields "1.2.3(45 s)".
        /// </summary>
        public const string VersionFormat = "{0}.{1}.{2}({3} s)";

        public const string AppDisplayNameResourceKey = "SideloadingAppDisplayName";

        public const string DefaultServerUri = "https://n.server.example/";
    }
}
