/*
 * Chooses the DataTemplate for a material box item by testing its view model type in order:
 * folder, then asset, then document, then unsupported item, with UnknownTemplate as the fallback.
 * Folders are further split by their FolderType and assets by file extension. The templates are
 * plain properties set from markup, so any template left unset is returned as null.
 */
using System.Linq;
using DravoNia.Foundation;
using QuataTix.Models.Materials;
using QuataTix.ViewModels.DataExchange;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. Picks the template of a material box item: a folder by whom it is shared with, an asset (audio or other), a document or an unsupported file.
    /// </summary>
    public sealed class MaterialBoxItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate UnknownTemplate { get; set; }
        public DataTemplate PrivateFolderTemplate { get; set; }
        public DataTemplate SharedInSchoolFolderTemplate { get; set; }
        public DataTemplate SharedInCourseFolderTemplate { get; set; }
        public DataTemplate AssetTemplate { get; set; }
        public DataTemplate AudioAssetTemplate { get; set; }
        public DataTemplate DocumentTemplate { get; set; }
        public DataTemplate UnsupportedItemTemplate { get; set; }

        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            var folder = item as MaterialBoxFolderViewModel;
            if (folder != null)
            {
                // Both private folder types map to one template, and the three school or teacher
                // shared types map to another. Every other FolderType value falls to
                // SharedInCourseFolderTemplate.
                switch (folder.Folder.FolderType)
                {
                    case MaterialBoxFolderType.PrivateFolder:
                    case MaterialBoxFolderType.PrivateSubFolder:
                        return PrivateFolderTemplate;
                    case MaterialBoxFolderType.SharedInSchoolFolder:
                    case MaterialBoxFolderType.SharedInTeachersFolder:
                    case MaterialBoxFolderType.SharedInSchoolSubFolder:
                        return SharedInSchoolFolderTemplate;
                    default:
                        return SharedInCourseFolderTemplate;
                }
            }
            var asset = item as MaterialBoxAssetViewModel;
            if (asset != null)
            {
                // The extension is lowered with the invariant culture, so ".MP3" and ".mp3" are
                // compared in the same lower-case form against AudioFileExtensions. The
                // null-conditional keeps a null FileExtension from throwing here.
                var extension = asset.FileExtension?.ToLowerInvariant();
                return FileExtensions.AudioFileExtensions.Contains(extension) ? AudioAssetTemplate : AssetTemplate;
            }
            if (item is MaterialBoxDocumentViewModel) return DocumentTemplate;
            if (item is MaterialBoxUnsupportedItemViewModel) return UnsupportedItemTemplate;
            // Anything that matched none of the types above gets UnknownTemplate, including a null
            // item, because "as" yields null and "is" yields false for it.
            return UnknownTemplate;
        }
    }
}
