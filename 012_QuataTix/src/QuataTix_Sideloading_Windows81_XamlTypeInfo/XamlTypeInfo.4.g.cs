#pragma warning disable 1591

namespace QuataTix.QuataTix_Sideloading_Windows81_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private object get_670_AddCourseViewContentTemplateSelector_ConflictSubjectTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance;
            return that.ConflictSubjectTemplate;
        }
        private void set_670_AddCourseViewContentTemplateSelector_ConflictSubjectTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance;
            that.ConflictSubjectTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_671_AddCourseViewContentTemplateSelector_ConfirmPageTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance;
            return that.ConfirmPageTemplate;
        }
        private void set_671_AddCourseViewContentTemplateSelector_ConfirmPageTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance;
            that.ConfirmPageTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_672_AddCourseViewContentTemplateSelector_UnknownTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance;
            return that.UnknownTemplate;
        }
        private void set_672_AddCourseViewContentTemplateSelector_UnknownTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance;
            that.UnknownTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_673_AddCourseViewContentTemplateSelector_UserGroupListPageTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance;
            return that.UserGroupListPageTemplate;
        }
        private void set_673_AddCourseViewContentTemplateSelector_UserGroupListPageTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance;
            that.UserGroupListPageTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_674_HeaderPanel_Part(object instance)
        {
            return global::QuataTix.UI.Controls.HeaderPanel.GetPart((global::Windows.UI.Xaml.DependencyObject)instance);
        }
        private void set_674_HeaderPanel_Part(object instance, object Value)
        {
            global::QuataTix.UI.Controls.HeaderPanel.SetPart((global::Windows.UI.Xaml.DependencyObject)instance, (global::QuataTix.UI.Controls.HeaderPart)Value);
        }
        private object get_675_FullscreenDocumentPreviewDialog_BottomPadding(object instance)
        {
            var that = (global::QuataTix.Views.Controls.FullscreenDocumentPreviewDialog)instance;
            return that.BottomPadding;
        }
        private void set_675_FullscreenDocumentPreviewDialog_BottomPadding(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.FullscreenDocumentPreviewDialog)instance;
            that.BottomPadding = (double)Value;
        }
        private object get_676_FullscreenDocumentPreviewDialog_BottomPaddingForPlayer(object instance)
        {
            var that = (global::QuataTix.Views.Controls.FullscreenDocumentPreviewDialog)instance;
            return that.BottomPaddingForPlayer;
        }
        private void set_676_FullscreenDocumentPreviewDialog_BottomPaddingForPlayer(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.FullscreenDocumentPreviewDialog)instance;
            that.BottomPaddingForPlayer = (double)Value;
        }
        private object get_677_CompareDocumentDialog_BottomPadding(object instance)
        {
            var that = (global::QuataTix.Views.Controls.CompareDocumentDialog)instance;
            return that.BottomPadding;
        }
        private void set_677_CompareDocumentDialog_BottomPadding(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.CompareDocumentDialog)instance;
            that.BottomPadding = (double)Value;
        }
        private object get_678_CompareDocumentDialog_BottomPaddingForPlayer(object instance)
        {
            var that = (global::QuataTix.Views.Controls.CompareDocumentDialog)instance;
            return that.BottomPaddingForPlayer;
        }
        private void set_678_CompareDocumentDialog_BottomPaddingForPlayer(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.CompareDocumentDialog)instance;
            that.BottomPaddingForPlayer = (double)Value;
        }
        private object get_679_CommandProxy_Command(object instance)
        {
            var that = (global::QuataTix.UI.Operators.CommandProxy)instance;
            return that.Command;
        }
        private void set_679_CommandProxy_Command(object instance, object Value)
        {
            var that = (global::QuataTix.UI.Operators.CommandProxy)instance;
            that.Command = (global::System.Windows.Input.ICommand)Value;
        }
        private object get_680_CardTemplateSelector_UnknownTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.CardTemplateSelector)instance;
            return that.UnknownTemplate;
        }
        private void set_680_CardTemplateSelector_UnknownTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.CardTemplateSelector)instance;
            that.UnknownTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_681_CardTemplateSelector_PictureTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.CardTemplateSelector)instance;
            return that.PictureTemplate;
        }
        private void set_681_CardTemplateSelector_PictureTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.CardTemplateSelector)instance;
            that.PictureTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_682_CardTemplateSelector_VideoTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.CardTemplateSelector)instance;
            return that.VideoTemplate;
        }
        private void set_682_CardTemplateSelector_VideoTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.CardTemplateSelector)instance;
            that.VideoTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_683_CardTemplateSelector_PdfPageTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.CardTemplateSelector)instance;
            return that.PdfPageTemplate;
        }
        private void set_683_CardTemplateSelector_PdfPageTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.CardTemplateSelector)instance;
            that.PdfPageTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_684_CardTemplateSelector_WebPageTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.CardTemplateSelector)instance;
            return that.WebPageTemplate;
        }
        private void set_684_CardTemplateSelector_WebPageTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.CardTemplateSelector)instance;
            that.WebPageTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_685_CardTemplateSelector_TitleTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.CardTemplateSelector)instance;
            return that.TitleTemplate;
        }
        private void set_685_CardTemplateSelector_TitleTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.CardTemplateSelector)instance;
            that.TitleTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_686_CardTemplateSelector_DrawnTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.CardTemplateSelector)instance;
            return that.DrawnTemplate;
        }
        private void set_686_CardTemplateSelector_DrawnTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.CardTemplateSelector)instance;
            that.DrawnTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_687_CardTemplateSelector_MapTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.CardTemplateSelector)instance;
            return that.MapTemplate;
        }
        private void set_687_CardTemplateSelector_MapTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.CardTemplateSelector)instance;
            that.MapTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_688_CardTemplateSelector_AudioTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.CardTemplateSelector)instance;
            return that.AudioTemplate;
        }
        private void set_688_CardTemplateSelector_AudioTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.CardTemplateSelector)instance;
            that.AudioTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_689_DocumentPreviewDialog_BottomPadding(object instance)
        {
            var that = (global::QuataTix.Views.Controls.DocumentPreviewDialog)instance;
            return that.BottomPadding;
        }
        private void set_689_DocumentPreviewDialog_BottomPadding(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.DocumentPreviewDialog)instance;
            that.BottomPadding = (double)Value;
        }
        private object get_690_DrawColorItem_Color(object instance)
        {
            var that = (global::QuataTix.Views.Controls.DrawColorItem)instance;
            return that.Color;
        }
        private void set_690_DrawColorItem_Color(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.DrawColorItem)instance;
            that.Color = (global::Windows.UI.Color)Value;
        }
        private object get_691_DrawColorItem_Row(object instance)
        {
            var that = (global::QuataTix.Views.Controls.DrawColorItem)instance;
            return that.Row;
        }
        private void set_691_DrawColorItem_Row(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.DrawColorItem)instance;
            that.Row = (int)Value;
        }
        private object get_692_DrawColorItem_Column(object instance)
        {
            var that = (global::QuataTix.Views.Controls.DrawColorItem)instance;
            return that.Column;
        }
        private void set_692_DrawColorItem_Column(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.DrawColorItem)instance;
            that.Column = (int)Value;
        }
        private object get_693_DrawColorItem_ColumnSpan(object instance)
        {
            var that = (global::QuataTix.Views.Controls.DrawColorItem)instance;
            return that.ColumnSpan;
        }
        private void set_693_DrawColorItem_ColumnSpan(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.DrawColorItem)instance;
            that.ColumnSpan = (int)Value;
        }
        private object get_694_DrawColorItem_RowSpan(object instance)
        {
            var that = (global::QuataTix.Views.Controls.DrawColorItem)instance;
            return that.RowSpan;
        }
        private void set_694_DrawColorItem_RowSpan(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.DrawColorItem)instance;
            that.RowSpan = (int)Value;
        }
        private object get_695_DrawWidthItem_Width(object instance)
        {
            var that = (global::QuataTix.Views.Controls.DrawWidthItem)instance;
            return that.Width;
        }
        private void set_695_DrawWidthItem_Width(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.DrawWidthItem)instance;
            that.Width = (double)Value;
        }
        private object get_696_DrawToolItem_Tool(object instance)
        {
            var that = (global::QuataTix.Views.Controls.DrawToolItem)instance;
            return that.Tool;
        }
        private void set_696_DrawToolItem_Tool(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.DrawToolItem)instance;
            that.Tool = (global::QuataTix.UI.DX.DrawingTool)Value;
        }
        private object get_697_DrawToolItem_Source(object instance)
        {
            var that = (global::QuataTix.Views.Controls.DrawToolItem)instance;
            return that.Source;
        }
        private void set_697_DrawToolItem_Source(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.DrawToolItem)instance;
            that.Source = (global::Windows.UI.Xaml.Media.ImageSource)Value;
        }
        private object get_698_DrawPaletteView_SelectedTool(object instance)
        {
            var that = (global::QuataTix.Views.Controls.DrawPaletteView)instance;
            return that.SelectedTool;
        }
        private void set_698_DrawPaletteView_SelectedTool(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.DrawPaletteView)instance;
            that.SelectedTool = (global::QuataTix.UI.DX.DrawingTool)Value;
        }
        private object get_699_DrawPaletteView_SelectedColor(object instance)
        {
            var that = (global::QuataTix.Views.Controls.DrawPaletteView)instance;
            return that.SelectedColor;
        }
        private void set_699_DrawPaletteView_SelectedColor(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.DrawPaletteView)instance;
            that.SelectedColor = (global::Windows.UI.Color)Value;
        }
        private object get_700_DrawPaletteView_SelectedWidth(object instance)
        {
            var that = (global::QuataTix.Views.Controls.DrawPaletteView)instance;
            return that.SelectedWidth;
        }
        private void set_700_DrawPaletteView_SelectedWidth(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.DrawPaletteView)instance;
            that.SelectedWidth = (double)Value;
        }
        private object get_701_TestRole_Expected(object instance)
        {
            var that = (global::QuataTix.UI.Converters.TestRole)instance;
            return that.Expected;
        }
        private void set_701_TestRole_Expected(object instance, object Value)
        {
            var that = (global::QuataTix.UI.Converters.TestRole)instance;
            that.Expected = (global::QuataTix.Models.Remote.Role)Value;
        }
        private object get_702_DrawingSettingsProxy_DrawingSettings(object instance)
        {
            var that = (global::QuataTix.Views.Controls.DrawingSettingsProxy)instance;
            return that.DrawingSettings;
        }
        private void set_702_DrawingSettingsProxy_DrawingSettings(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.DrawingSettingsProxy)instance;
            that.DrawingSettings = (global::QuataTix.ViewModels.Edit.DrawingSettingsViewModel)Value;
        }
        private object get_703_MapCardBrowser_BottomPadding(object instance)
        {
            var that = (global::QuataTix.Views.Controls.MapCardBrowser)instance;
            return that.BottomPadding;
        }
        private void set_703_MapCardBrowser_BottomPadding(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.MapCardBrowser)instance;
            that.BottomPadding = (double)Value;
        }
        private object get_704_EditView_BottomPadding(object instance)
        {
            var that = (global::QuataTix.Views.Controls.EditView)instance;
            return that.BottomPadding;
        }
        private void set_704_EditView_BottomPadding(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.EditView)instance;
            that.BottomPadding = (double)Value;
        }
        private object get_705_EditView_BottomPaddingForMap(object instance)
        {
            var that = (global::QuataTix.Views.Controls.EditView)instance;
            return that.BottomPaddingForMap;
        }
        private void set_705_EditView_BottomPaddingForMap(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.EditView)instance;
            that.BottomPaddingForMap = (double)Value;
        }
        private object get_706_LiteMenuFlyout_IsOpened(object instance)
        {
            var that = (global::QuataTix.UI.Flyouts.LiteMenuFlyout)instance;
            return that.IsOpened;
        }
        private void set_706_LiteMenuFlyout_IsOpened(object instance, object Value)
        {
            var that = (global::QuataTix.UI.Flyouts.LiteMenuFlyout)instance;
            that.IsOpened = (bool)Value;
        }
        private object get_707_FullscreenReceiverView_BottomPadding(object instance)
        {
            var that = (global::QuataTix.Views.Controls.FullscreenReceiverView)instance;
            return that.BottomPadding;
        }
        private void set_707_FullscreenReceiverView_BottomPadding(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.FullscreenReceiverView)instance;
            that.BottomPadding = (double)Value;
        }
        private object get_708_FullscreenReceiverView_BottomPaddingForPlayer(object instance)
        {
            var that = (global::QuataTix.Views.Controls.FullscreenReceiverView)instance;
            return that.BottomPaddingForPlayer;
        }
        private void set_708_FullscreenReceiverView_BottomPaddingForPlayer(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.FullscreenReceiverView)instance;
            that.BottomPaddingForPlayer = (double)Value;
        }
        private object get_709_CompatListView_ViewMode(object instance)
        {
            var that = (global::DravoNia.Compat.CompatListView)instance;
            return that.ViewMode;
        }
        private void set_709_CompatListView_ViewMode(object instance, object Value)
        {
            var that = (global::DravoNia.Compat.CompatListView)instance;
            that.ViewMode = (global::DravoNia.Compat.CompatListViewMode)Value;
        }
        private object get_710_CompatListView_ItemCommandStyleMargin(object instance)
        {
            var that = (global::DravoNia.Compat.CompatListView)instance;
            return that.ItemCommandStyleMargin;
        }
        private void set_710_CompatListView_ItemCommandStyleMargin(object instance, object Value)
        {
            var that = (global::DravoNia.Compat.CompatListView)instance;
            that.ItemCommandStyleMargin = (global::Windows.UI.Xaml.Thickness)Value;
        }
        private object get_711_CompatListView_ItemDeleteButtonText(object instance)
        {
            var that = (global::DravoNia.Compat.CompatListView)instance;
            return that.ItemDeleteButtonText;
        }
        private void set_711_CompatListView_ItemDeleteButtonText(object instance, object Value)
        {
            var that = (global::DravoNia.Compat.CompatListView)instance;
            that.ItemDeleteButtonText = (string)Value;
        }
        private object get_712_CompatListView_ItemDeleteCommand(object instance)
        {
            var that = (global::DravoNia.Compat.CompatListView)instance;
            return that.ItemDeleteCommand;
        }
        private void set_712_CompatListView_ItemDeleteCommand(object instance, object Value)
        {
            var that = (global::DravoNia.Compat.CompatListView)instance;
            that.ItemDeleteCommand = (global::System.Windows.Input.ICommand)Value;
        }
        private object get_713_CompatListView_ItemChoiceStyleMargin(object instance)
        {
            var that = (global::DravoNia.Compat.CompatListView)instance;
            return that.ItemChoiceStyleMargin;
        }
        private void set_713_CompatListView_ItemChoiceStyleMargin(object instance, object Value)
        {
            var that = (global::DravoNia.Compat.CompatListView)instance;
            that.ItemChoiceStyleMargin = (global::Windows.UI.Xaml.Thickness)Value;
        }
        private object get_714_CompatListView_ItemClickCommand(object instance)
        {
            var that = (global::DravoNia.Compat.CompatListView)instance;
            return that.ItemClickCommand;
        }
        private void set_714_CompatListView_ItemClickCommand(object instance, object Value)
        {
            var that = (global::DravoNia.Compat.CompatListView)instance;
            that.ItemClickCommand = (global::System.Windows.Input.ICommand)Value;
        }
        private object get_715_CompatListView_ItemClickCommandParameterConverter(object instance)
        {
            var that = (global::DravoNia.Compat.CompatListView)instance;
            return that.ItemClickCommandParameterConverter;
        }
        private void set_715_CompatListView_ItemClickCommandParameterConverter(object instance, object Value)
        {
            var that = (global::DravoNia.Compat.CompatListView)instance;
            that.ItemClickCommandParameterConverter = Value;
        }
        private object get_716_CompatListView_ItemDeleteCommandParameterConverter(object instance)
        {
            var that = (global::DravoNia.Compat.CompatListView)instance;
            return that.ItemDeleteCommandParameterConverter;
        }
        private void set_716_CompatListView_ItemDeleteCommandParameterConverter(object instance, object Value)
        {
            var that = (global::DravoNia.Compat.CompatListView)instance;
            that.ItemDeleteCommandParameterConverter = Value;
        }
        private object get_717_StringProxy_Value(object instance)
        {
            var that = (global::QuataTix.UI.Operators.StringProxy)instance;
            return that.Value;
        }
        private void set_717_StringProxy_Value(object instance, object Value)
        {
            var that = (global::QuataTix.UI.Operators.StringProxy)instance;
            that.Value = (string)Value;
        }
        private object get_718_DravoNiaCameraDialog_BottomPadding(object instance)
        {
            var that = (global::QuataTix.Views.Controls.DravoNiaCameraDialog)instance;
            return that.BottomPadding;
        }
        private void set_718_DravoNiaCameraDialog_BottomPadding(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.DravoNiaCameraDialog)instance;
            that.BottomPadding = (double)Value;
        }
        private void set_719_MaterialBoxItemTemplateSelector_UnknownTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.MaterialBoxItemTemplateSelector)instance;
            that.UnknownTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private void set_720_MaterialBoxItemTemplateSelector_PrivateFolderTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.MaterialBoxItemTemplateSelector)instance;
            that.PrivateFolderTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private void set_721_MaterialBoxItemTemplateSelector_SharedInSchoolFolderTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.MaterialBoxItemTemplateSelector)instance;
            that.SharedInSchoolFolderTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private void set_722_MaterialBoxItemTemplateSelector_SharedInCourseFolderTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.MaterialBoxItemTemplateSelector)instance;
            that.SharedInCourseFolderTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private void set_723_MaterialBoxItemTemplateSelector_AssetTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.MaterialBoxItemTemplateSelector)instance;
            that.AssetTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private void set_724_MaterialBoxItemTemplateSelector_AudioAssetTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.MaterialBoxItemTemplateSelector)instance;
            that.AudioAssetTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private void set_725_MaterialBoxItemTemplateSelector_DocumentTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.MaterialBoxItemTemplateSelector)instance;
            that.DocumentTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private void set_726_MaterialBoxItemTemplateSelector_UnsupportedItemTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.MaterialBoxItemTemplateSelector)instance;
            that.UnsupportedItemTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_727_DataTemplateProxy_Value(object instance)
        {
            var that = (global::QuataTix.UI.Operators.DataTemplateProxy)instance;
            return that.Value;
        }
        private void set_727_DataTemplateProxy_Value(object instance, object Value)
        {
            var that = (global::QuataTix.UI.Operators.DataTemplateProxy)instance;
            that.Value = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_728_MaterialThumbnailRectResolver_Margin(object instance)
        {
            var that = (global::QuataTix.Views.Controls.MaterialThumbnailRectResolver)instance;
            return that.Margin;
        }
        private void set_728_MaterialThumbnailRectResolver_Margin(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.MaterialThumbnailRectResolver)instance;
            that.Margin = (global::Windows.UI.Xaml.Thickness)Value;
        }
        private object get_729_MaterialThumbnailRectResolver_Size(object instance)
        {
            var that = (global::QuataTix.Views.Controls.MaterialThumbnailRectResolver)instance;
            return that.Size;
        }
        private void set_729_MaterialThumbnailRectResolver_Size(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.MaterialThumbnailRectResolver)instance;
            that.Size = (global::Windows.Foundation.Size)Value;
        }
        private object get_730_MaterialBox_HeaderTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.MaterialBox)instance;
            return that.HeaderTemplate;
        }
        private void set_730_MaterialBox_HeaderTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.MaterialBox)instance;
            that.HeaderTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_731_MaterialBox_FooterTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.MaterialBox)instance;
            return that.FooterTemplate;
        }
        private void set_731_MaterialBox_FooterTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.MaterialBox)instance;
            that.FooterTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_732_MaterialBox_PageBackground(object instance)
        {
            var that = (global::QuataTix.Views.Controls.MaterialBox)instance;
            return that.PageBackground;
        }
        private void set_732_MaterialBox_PageBackground(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.MaterialBox)instance;
            that.PageBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        private object get_733_TextValidator_InitialText(object instance)
        {
            var that = (global::QuataTix.UI.Converters.TextValidator)instance;
            return that.InitialText;
        }
        private void set_733_TextValidator_InitialText(object instance, object Value)
        {
            var that = (global::QuataTix.UI.Converters.TextValidator)instance;
            that.InitialText = (string)Value;
        }
        private object get_734_TextValidator_ShouldChanged(object instance)
        {
            var that = (global::QuataTix.UI.Converters.TextValidator)instance;
            return that.ShouldChanged;
        }
        private void set_734_TextValidator_ShouldChanged(object instance, object Value)
        {
            var that = (global::QuataTix.UI.Converters.TextValidator)instance;
            that.ShouldChanged = (bool)Value;
        }
        private object get_735_TextValidator_ForRemoteFileName(object instance)
        {
            var that = (global::QuataTix.UI.Converters.TextValidator)instance;
            return that.ForRemoteFileName;
        }
        private void set_735_TextValidator_ForRemoteFileName(object instance, object Value)
        {
            var that = (global::QuataTix.UI.Converters.TextValidator)instance;
            that.ForRemoteFileName = (bool)Value;
        }
        private object get_736_ContainsInvalidRemoteFileNameCharValidator_IsEnabled(object instance)
        {
            var that = (global::QuataTix.UI.Converters.ContainsInvalidRemoteFileNameCharValidator)instance;
            return that.IsEnabled;
        }
        private void set_736_ContainsInvalidRemoteFileNameCharValidator_IsEnabled(object instance, object Value)
        {
            var that = (global::QuataTix.UI.Converters.ContainsInvalidRemoteFileNameCharValidator)instance;
            that.IsEnabled = (bool)Value;
        }
        private object get_737_ScreenLockPanel_UnlockCommand(object instance)
        {
            var that = (global::QuataTix.Views.Controls.ScreenLockPanel)instance;
            return that.UnlockCommand;
        }
        private void set_737_ScreenLockPanel_UnlockCommand(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.ScreenLockPanel)instance;
            that.UnlockCommand = (global::System.Windows.Input.ICommand)Value;
        }
        private object get_738_ScreenReceiverView_BottomPadding(object instance)
        {
            var that = (global::QuataTix.Views.Controls.ScreenReceiverView)instance;
            return that.BottomPadding;
        }
        private void set_738_ScreenReceiverView_BottomPadding(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.ScreenReceiverView)instance;
            that.BottomPadding = (double)Value;
        }
        private object get_739_ScreenReceiverView_BottomPaddingForPlayer(object instance)
        {
            var that = (global::QuataTix.Views.Controls.ScreenReceiverView)instance;
            return that.BottomPaddingForPlayer;
        }
        private void set_739_ScreenReceiverView_BottomPaddingForPlayer(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.ScreenReceiverView)instance;
            that.BottomPaddingForPlayer = (double)Value;
        }
        private object get_740_SelectNotePageTemplateSelector_UnknownTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.SelectNotePageTemplateSelector)instance;
            return that.UnknownTemplate;
        }
        private void set_740_SelectNotePageTemplateSelector_UnknownTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.SelectNotePageTemplateSelector)instance;
            that.UnknownTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_741_SelectNotePageTemplateSelector_ListPageContentTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.SelectNotePageTemplateSelector)instance;
            return that.ListPageContentTemplate;
        }
        private void set_741_SelectNotePageTemplateSelector_ListPageContentTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.SelectNotePageTemplateSelector)instance;
            that.ListPageContentTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_742_SelectNotePageTemplateSelector_NoteListTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.SelectNotePageTemplateSelector)instance;
            return that.NoteListTemplate;
        }
        private void set_742_SelectNotePageTemplateSelector_NoteListTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.SelectNotePageTemplateSelector)instance;
            that.NoteListTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_743_SelectNotePageTemplateSelector_OwnCourseListTemplate(object instance)
        {
            var that = (global::QuataTix.Views.Controls.SelectNotePageTemplateSelector)instance;
            return that.OwnCourseListTemplate;
        }
        private void set_743_SelectNotePageTemplateSelector_OwnCourseListTemplate(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.SelectNotePageTemplateSelector)instance;
            that.OwnCourseListTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_744_SubmissionPreviewDialog_BottomPadding(object instance)
        {
            var that = (global::QuataTix.Views.Controls.SubmissionPreviewDialog)instance;
            return that.BottomPadding;
        }
        private void set_744_SubmissionPreviewDialog_BottomPadding(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.SubmissionPreviewDialog)instance;
            that.BottomPadding = (double)Value;
        }
        private object get_745_SubmissionPreviewDialog_BottomPaddingForPlayer(object instance)
        {
            var that = (global::QuataTix.Views.Controls.SubmissionPreviewDialog)instance;
            return that.BottomPaddingForPlayer;
        }
        private void set_745_SubmissionPreviewDialog_BottomPaddingForPlayer(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.SubmissionPreviewDialog)instance;
            that.BottomPaddingForPlayer = (double)Value;
        }
        private object get_746_UIElementLocationPicker_Source(object instance)
        {
            var that = (global::QuataTix.UI.Operators.UIElementLocationPicker)instance;
            return that.Source;
        }
        private void set_746_UIElementLocationPicker_Source(object instance, object Value)
        {
            var that = (global::QuataTix.UI.Operators.UIElementLocationPicker)instance;
            that.Source = (global::Windows.UI.Xaml.UIElement)Value;
        }
        private object get_747_SubmitDocumentBrushProvider_AbsentBrush(object instance)
        {
            var that = (global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance;
            return that.AbsentBrush;
        }
        private void set_747_SubmitDocumentBrushProvider_AbsentBrush(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance;
            that.AbsentBrush = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        private object get_748_SubmitDocumentBrushProvider_HasNoDocumentBrush(object instance)
        {
            var that = (global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance;
            return that.HasNoDocumentBrush;
        }
        private void set_748_SubmitDocumentBrushProvider_HasNoDocumentBrush(object instance, object Value)
        {
            var that = (global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance;
            that.HasNoDocumentBrush = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        private object get_749_SubmitDocumentBrushProvider_HasDocumentBrush(object instance)
        {
            var that = (global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance;
            return that.HasDocumentBrush;
        }
    }
}

#pragma warning restore 1591
