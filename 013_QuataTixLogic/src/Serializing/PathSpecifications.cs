/*
 * Holds path limits. Export file names are capped at a length of 100.
 */
namespace QuataTix.Logic.Serializing
{
    public static class PathSpecifications
    {
        public const int MaxExportFileNameLength = 100;
    }
}
