using Windows.Storage;
using DravoNia.Foundation;

namespace QuataTix.Serializing
{
    /// <summary>
    /// Contains path-related constant values.
    /// </summary>
    public static class PathSpecifications
    {
        /// <summary>
        /// Maximum length of file name for exporting. (without extension)
        /// </summary>
        public const int MaxExportFileNameLength = 100;
    }
}
