namespace QuataTix.QuataTix_XamlTypeInfo
{
    using System;
    using System.Collections.Generic;

    internal partial class XamlTypeInfoProvider
    {
        private int LookupTypeIndexByName(string typeName)
        {
            if ((_typeNameTable == null))
            {
                InitTypeTables();
            }
            for (int i = 0; (i < _typeNameTable.Length); i = (i + 1))
            {
                if ((string.CompareOrdinal(_typeNameTable[i], typeName) == 0))
                {
                    return i;
                }
            }
            return -1;
        }
        private int LookupTypeIndexByType(System.Type type)
        {
            if ((_typeTable == null))
            {
                InitTypeTables();
            }
            for (int i = 0; (i < _typeTable.Length); i = (i + 1))
            {
                if ((type == _typeTable[i]))
                {
                    return i;
                }
            }
            return -1;
        }
        private object Activate_3_StringToGeometryConverter()
        {
            return new global::DravoNia.UI.StringToGeometryConverter();
        }
        private object Activate_5_BooleanInverter()
        {
            return new global::DravoNia.UI.BooleanInverter();
        }
        private object Activate_6_BooleanToVisibilityConverter()
        {
            return new global::DravoNia.UI.BooleanToVisibilityConverter();
        }
        private object Activate_7_BooleanNegationToVisibilityConverter()
        {
            return new global::DravoNia.UI.BooleanNegationToVisibilityConverter();
        }
        private object Activate_8_NotNullToVisibleConverter()
        {
            return new global::DravoNia.UI.NotNullToVisibleConverter();
        }
        private object Activate_9_StringNotNullAndNotEmptyToVisibleConverter()
        {
            return new global::DravoNia.UI.StringNotNullAndNotEmptyToVisibleConverter();
        }
        private object Activate_10_IsNull()
        {
            return new global::DravoNia.UI.IsNull();
        }
        private object Activate_11_IsNotNull()
        {
            return new global::DravoNia.UI.IsNotNull();
        }
        private object Activate_12_IsMoreThanZero()
        {
            return new global::DravoNia.UI.IsMoreThanZero();
        }
        private object Activate_13_CountryCodeToDisplayName()
        {
            return new global::DravoNia.UI.CountryCodeToDisplayName();
        }
        private object Activate_14_StateCodeToDisplayName()
        {
            return new global::DravoNia.UI.StateCodeToDisplayName();
        }
        private object Activate_15_FirstErrorConverter()
        {
            return new global::DravoNia.UI.FirstErrorConverter();
        }
        private object Activate_16_TextPicker()
        {
            return new global::DravoNia.UI.TextPicker();
        }
        private object Activate_17_OneOrZero()
        {
            return new global::DravoNia.UI.OneOrZero();
        }
        private object Activate_18_HasAnyCharacter()
        {
            return new global::QuataTix.Converters.HasAnyCharacter();
        }
        private object Activate_19_HasNoCharacter()
        {
            return new global::QuataTix.Converters.HasNoCharacter();
        }
        private object Activate_20_DurationFormatter()
        {
            return new global::QuataTix.Converters.DurationFormatter();
        }
        private object Activate_21_DurationRoundFormatter()
        {
            return new global::QuataTix.Converters.DurationRoundFormatter();
        }
        private object Activate_22_WasSubmittedOnTimeToColor()
        {
            return new global::QuataTix.Converters.WasSubmittedOnTimeToColor();
        }
        private object Activate_23_VolumeFormatter()
        {
            return new global::QuataTix.UI.Converters.VolumeFormatter();
        }
        private object Activate_24_UserNameFormatConverter()
        {
            return new global::QuataTix.Converters.UserNameFormatConverter();
        }
        private object Activate_25_RoleFormatConverter()
        {
            return new global::QuataTix.Converters.RoleFormatConverter();
        }
        private object Activate_26_DateTimeFormatConverter()
        {
            return new global::QuataTix.Converters.DateTimeFormatConverter();
        }
        private object Activate_28_ClosedDateHeaderFormatter()
        {
            return new global::QuataTix.Converters.ClosedDateHeaderFormatter();
        }
        private object Activate_29_BooleanToMultipleSelectionModeConverter()
        {
            return new global::QuataTix.Converters.BooleanToMultipleSelectionModeConverter();
        }
        private object Activate_30_BooleanToSingleSelectionModeConverter()
        {
            return new global::QuataTix.Converters.BooleanToSingleSelectionModeConverter();
        }
        private object Activate_31_UserStatusFormatConverter()
        {
            return new global::QuataTix.Converters.UserStatusFormatConverter();
        }
        private object Activate_32_UserStatusColorConverter()
        {
            return new global::QuataTix.Converters.UserStatusColorConverter();
        }
        private object Activate_33_StringToFontFamilyConverter()
        {
            return new global::DravoNia.UI.StringToFontFamilyConverter();
        }
        private object Activate_34_IsWebPageCardViewModel()
        {
            return new global::QuataTix.Converters.IsWebPageCardViewModel();
        }
        private object Activate_35_IsMapCardViewModel()
        {
            return new global::QuataTix.Converters.IsMapCardViewModel();
        }
        private object Activate_36_ResourceLoader()
        {
            return new global::Windows.ApplicationModel.Resources.ResourceLoader();
        }
        private object Activate_37_ResourcePicker()
        {
            return new global::QuataTix.Converters.ResourcePicker();
        }
        private object Activate_38_BooleanProxy()
        {
            return new global::DravoNia.UI.Lite.BooleanProxy();
        }
        private object Activate_39_GradeStringConverter()
        {
            return new global::QuataTix.Converters.GradeStringConverter();
        }
        private object Activate_40_SubmissionPreviewModeStringer()
        {
            return new global::QuataTix.Converters.SubmissionPreviewModeStringer();
        }
        private object Activate_41_LiteProgressRing()
        {
            return new global::DravoNia.UI.Lite.LiteProgressRing();
        }
        private object Activate_43_LiteProgressRingTemplateSettings()
        {
            return new global::DravoNia.UI.Lite.LiteProgressRingTemplateSettings();
        }
        private object Activate_47_VisualStateAwarePage()
        {
            return new global::Prism.Windows.Mvvm.SessionStateAwarePage();
        }
        private object Activate_52_Switch()
        {
            return new global::DravoNia.UI.Lite.Switch();
        }
        private object Activate_53_AutoSignInPage()
        {
            return new global::QuataTix.Views.AutoSignInPage();
        }
        private object Activate_54_AddCourseViewContentTemplateSelector()
        {
            return new global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector();
        }
        private object Activate_57_EdgeInOutPanel()
        {
            return new global::DravoNia.UI.Lite.EdgeInOutPanel();
        }
        private object Activate_65_SelectItemPageView()
        {
            return new global::QuataTix.Views.Controls.SelectItemPageView();
        }
        private object Activate_66_SuggestionPageView()
        {
            return new global::QuataTix.Views.Controls.SuggestionPageView();
        }
        private object Activate_67_ListPageContentView()
        {
            return new global::QuataTix.Views.Controls.ListPageContentView();
        }
        private object Activate_68_DialogPanel()
        {
            return new global::DravoNia.UI.Lite.DialogPanel();
        }
        private object Activate_71_NaturalProgressRing()
        {
            return new global::DravoNia.UI.Lite.NaturalProgressRing();
        }
        private object Activate_72_UserGroupCodeView()
        {
            return new global::QuataTix.Views.Controls.UserGroupCodeView();
        }
        private object Activate_73_QueryTextDialog()
        {
            return new global::QuataTix.Views.Controls.QueryTextDialog();
        }
        private object Activate_74_PageStackView()
        {
            return new global::DravoNia.UI.Lite.PageStackView();
        }
        private object Activate_75_HeaderPanel()
        {
            return new global::DravoNia.UI.Lite.HeaderPanel();
        }
        private object Activate_78_AddCourseView()
        {
            return new global::QuataTix.Views.Controls.AddCourseView();
        }
        private object Activate_79_ExpiryDateSettingDialog()
        {
            return new global::QuataTix.Views.Controls.ExpiryDateSettingDialog();
        }
        private object Activate_80_PlaceResevePanel()
        {
            return new global::DravoNia.UI.Lite.PlaceResevePanel();
        }
        private object Activate_83_PasswordInputBox()
        {
            return new global::QuataTix.Views.Controls.PasswordInputBox();
        }
        private object Activate_84_QuickLoginConfirmDialog()
        {
            return new global::QuataTix.Views.Controls.QuickLoginConfirmDialog();
        }
        private object Activate_85_ScreenSharingStatusMiniView()
        {
            return new global::QuataTix.Views.Controls.ScreenSharingStatusMiniView();
        }
        private object Activate_86_LiteListViewItem()
        {
            return new global::DravoNia.UI.Lite.LiteListViewItem();
        }
        private object Activate_88_LiteListView()
        {
            return new global::DravoNia.UI.Lite.LiteListView();
        }
        private object Activate_91_SelectSendModeDialog()
        {
            return new global::QuataTix.Views.Controls.SelectSendModeDialog();
        }
        private object Activate_92_BrushSelector()
        {
            return new global::DravoNia.UI.Lite.BrushSelector();
        }
        private object Activate_93_SelectSubmissionDialog()
        {
            return new global::QuataTix.Views.Controls.SelectSubmissionDialog();
        }
        private object Activate_94_UIElementLocationPicker()
        {
            return new global::DravoNia.UI.Lite.UIElementLocationPicker();
        }
        private object Activate_96_SubmitDocumentBrushProvider()
        {
            return new global::QuataTix.Views.Controls.SubmitDocumentBrushProvider();
        }
        private object Activate_97_DXThumbnailView2()
        {
            return new global::DravoNia.UI.DX.DXThumbnailView2();
        }
        private object Activate_99_LoadingState()
        {
            return new global::DravoNia.Foundation.LoadingState();
        }
        private object Activate_100_LiteIntermediateProgressBar()
        {
            return new global::DravoNia.UI.Lite.LiteIntermediateProgressBar();
        }
        private object Activate_101_LiteIntermediateProgressBarTemplateSettings()
        {
            return new global::DravoNia.UI.Lite.LiteIntermediateProgressBarTemplateSettings();
        }
        private object Activate_102_SubmitDocumentView()
        {
            return new global::QuataTix.Views.Controls.SubmitDocumentView();
        }
        private object Activate_103_NaturalIntermediateProgressBar()
        {
            return new global::DravoNia.UI.Lite.NaturalIntermediateProgressBar();
        }
        private object Activate_104_TeacherQuickLoginDialog()
        {
            return new global::QuataTix.Views.Controls.TeacherQuickLoginDialog();
        }
        private object Activate_105_StyleSwitch()
        {
            return new global::DravoNia.UI.Lite.StyleSwitch();
        }
        private object Activate_107_Timeline2EntryItemTemplateSelector()
        {
            return new global::QuataTix.Views.Controls.Timeline2EntryItemTemplateSelector();
        }
        private object Activate_108_FrameLayout()
        {
            return new global::DravoNia.UI.Lite.FrameLayout();
        }
        private object Activate_110_DXThumbnailView()
        {
            return new global::DravoNia.UI.DX.DXThumbnailView();
        }
        private object Activate_112_LiteFlyout()
        {
            return new global::DravoNia.UI.Lite.LiteFlyout();
        }
        private object Activate_114_Timeline2Dialog()
        {
            return new global::QuataTix.Views.Controls.Timeline2Dialog();
        }
        private object Activate_115_HighlightTextButton()
        {
            return new global::DravoNia.UI.Lite.HighlightTextButton();
        }
        private object Activate_119_EdgeInOutDialogPanel()
        {
            return new global::DravoNia.UI.Lite.EdgeInOutDialogPanel();
        }
        private object Activate_120_FlipWizardView()
        {
            return new global::DravoNia.UI.Lite.FlipWizardView();
        }
        private object Activate_122_NavigationBulletView()
        {
            return new global::DravoNia.UI.Lite.NavigationBulletView();
        }
        private object Activate_124_FadeInOutPanel()
        {
            return new global::DravoNia.UI.Lite.FadeInOutPanel();
        }
        private object Activate_126_EnsureSizePanel()
        {
            return new global::DravoNia.UI.Lite.EnsureSizePanel();
        }
        private object Activate_127_FlipWizardViewItem()
        {
            return new global::DravoNia.UI.Lite.FlipWizardViewItem();
        }
        private object Activate_128_ImpersonatePage()
        {
            return new global::QuataTix.Views.ImpersonatePage();
        }
        private object Activate_130_BehaviorCollection()
        {
            return new global::Microsoft.Xaml.Interactivity.BehaviorCollection();
        }
        private object Activate_132_SelectStyleBehavior()
        {
            return new global::QuataTix.UI.Behaviors.SelectStyleBehavior();
        }
        private object Activate_134_HighlightFormFieldOnErrors()
        {
            return new global::QuataTix.UI.Behaviors.HighlightFormFieldOnErrors();
        }
        private object Activate_135_ServerSettingDialog()
        {
            return new global::QuataTix.Views.ServerSettingDialog();
        }
        private object Activate_136_AppDetailsSettingsFlyout()
        {
            return new global::QuataTix.Views.AppDetailsSettingsFlyout();
        }
        private object Activate_138_TapPanel()
        {
            return new global::DravoNia.UI.Lite.TapPanel();
        }
        private object Activate_139_SelectableLayoutView()
        {
            return new global::DravoNia.UI.Lite.SelectableLayoutView();
        }
        private object Activate_140_SelectableLayoutViewItem()
        {
            return new global::DravoNia.UI.Lite.SelectableLayoutViewItem();
        }
        private object Activate_141_AttendanceListDialog()
        {
            return new global::QuataTix.Views.Controls.AttendanceListDialog();
        }
        private object Activate_142_Map()
        {
            return new global::Bing.Maps.Map();
        }
        private object Activate_143_MapUIElementCollection()
        {
            return new global::Bing.Maps.MapUIElementCollection();
        }
        private object Activate_150_MapTileLayerCollection()
        {
            return new global::Bing.Maps.MapTileLayerCollection();
        }
        private object Activate_151_MapTileLayer()
        {
            return new global::Bing.Maps.MapTileLayer();
        }
        private object Activate_152_LocationRectCollection()
        {
            return new global::Bing.Maps.LocationRectCollection();
        }
        private object Activate_153_LocationRect()
        {
            return new global::Bing.Maps.LocationRect();
        }
        private object Activate_154_Location()
        {
            return new global::Bing.Maps.Location();
        }
        private object Activate_155_MapShapeLayerCollection()
        {
            return new global::Bing.Maps.MapShapeLayerCollection();
        }
        private object Activate_156_MapShapeLayer()
        {
            return new global::Bing.Maps.MapShapeLayer();
        }
        private object Activate_157_MapShapeCollection()
        {
            return new global::Bing.Maps.MapShapeCollection();
        }
        private object Activate_159_TrafficIncidentPushpinOptions()
        {
            return new global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions();
        }
        private object Activate_160_DirectionsUIEventManager()
        {
            return new global::Bing.Maps.Directions.DirectionsUIEventManager();
        }
        private object Activate_161_DirectionsRenderOptions()
        {
            return new global::Bing.Maps.Directions.DirectionsRenderOptions();
        }
        private object Activate_164_DoubleSum()
        {
            return new global::DravoNia.UI.Lite.DoubleSum();
        }
        private object Activate_165_DoubleSelect()
        {
            return new global::DravoNia.UI.Lite.DoubleSelect();
        }
        private object Activate_166_DoubleMax()
        {
            return new global::DravoNia.UI.Lite.DoubleMax();
        }
        private object Activate_167_SlidePanel()
        {
            return new global::DravoNia.UI.Lite.SlidePanel();
        }
        private object Activate_170_BingMapView()
        {
            return new global::QuataTix.Views.Controls.BingMapView();
        }
        private object Activate_172_DoubleProxy()
        {
            return new global::DravoNia.UI.Lite.DoubleProxy();
        }
        private object Activate_173_BooleanAnd()
        {
            return new global::DravoNia.UI.Lite.BooleanAnd();
        }
        private object Activate_174_QuickZoomInOutDialogPanel()
        {
            return new global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel();
        }
        private object Activate_175_PassThroughPanel()
        {
            return new global::DravoNia.UI.Lite.PassThroughPanel();
        }
        private object Activate_177_FullscreenDocumentPreviewDialog()
        {
            return new global::QuataTix.Views.Controls.FullscreenDocumentPreviewDialog();
        }
        private object Activate_178_RealTimeLayoutView()
        {
            return new global::DravoNia.UI.Lite.RealTimeLayoutView();
        }
        private object Activate_179_CheckButton()
        {
            return new global::DravoNia.UI.Lite.CheckButton();
        }
        private object Activate_180_LiteMenuFlyout()
        {
            return new global::DravoNia.UI.Lite.LiteMenuFlyout();
        }
        private object Activate_182_DocumentThumbnailView()
        {
            return new global::QuataTix.Views.Controls.DocumentThumbnailView();
        }
        private object Activate_184_CompareDocumentDialog()
        {
            return new global::QuataTix.Views.Controls.CompareDocumentDialog();
        }
        private object Activate_185_StaticLayoutView()
        {
            return new global::DravoNia.UI.Lite.StaticLayoutView();
        }
        private object Activate_188_ComparisonReceiverView()
        {
            return new global::QuataTix.Views.Controls.ComparisonReceiverView();
        }
        private object Activate_189_ListItemViewStyleSelector()
        {
            return new global::QuataTix.Views.Controls.ListItemViewStyleSelector();
        }
        private object Activate_191_AppBarCheckButton()
        {
            return new global::DravoNia.UI.Lite.AppBarCheckButton();
        }
        private object Activate_193_CourseManagementToolPanel()
        {
            return new global::QuataTix.Views.Controls.CourseManagementToolPanel();
        }
        private object Activate_194_TestRole()
        {
            return new global::QuataTix.Converters.TestRole();
        }
        private object Activate_196_DrawingSettingsProxy()
        {
            return new global::QuataTix.Views.Controls.DrawingSettingsProxy();
        }
        private object Activate_197_DrawingSettingsViewModel()
        {
            return new global::QuataTix.ViewModels.Edit.DrawingSettingsViewModel();
        }
        private object Activate_199_CommandProxy()
        {
            return new global::DravoNia.UI.Lite.CommandProxy();
        }
        private object Activate_200_MakeThickness()
        {
            return new global::DravoNia.UI.Lite.MakeThickness();
        }
        private object Activate_202_BooleanOr()
        {
            return new global::DravoNia.UI.Lite.BooleanOr();
        }
        private object Activate_203_CardTemplateSelector()
        {
            return new global::QuataTix.Views.Controls.CardTemplateSelector();
        }
        private object Activate_204_SeekPositionMaskView()
        {
            return new global::QuataTix.Views.Controls.SeekPositionMaskView();
        }
        private object Activate_205_DXVSyncView()
        {
            return new global::DravoNia.UI.DX.DXVSyncView();
        }
        private object Activate_210_DXVSyncPanel()
        {
            return new global::DravoNiaDX.DXVSyncPanel();
        }
        private object Activate_213_CardTextBox()
        {
            return new global::QuataTix.Views.Controls.CardTextBox();
        }
        private object Activate_215_ModelessWaitingDialogView()
        {
            return new global::QuataTix.Views.Controls.ModelessWaitingDialogView();
        }
        private object Activate_216_ScreenSharingStatusView()
        {
            return new global::QuataTix.Views.Controls.ScreenSharingStatusView();
        }
        private object Activate_217_ModalWaitingDialogView()
        {
            return new global::QuataTix.Views.Controls.ModalWaitingDialogView();
        }
        private object Activate_218_MapCardBrowser()
        {
            return new global::QuataTix.Views.Controls.MapCardBrowser();
        }
        private object Activate_219_WebCardBrowser()
        {
            return new global::QuataTix.Views.Controls.WebCardBrowser();
        }
        private object Activate_220_VirtualFlipView()
        {
            return new global::DravoNia.UI.Lite.VirtualFlipView();
        }
        private object Activate_221_VirtualFlipPanel()
        {
            return new global::DravoNia.UI.Lite.VirtualFlipPanel();
        }
        private object Activate_222_SlideshowControlView()
        {
            return new global::QuataTix.Views.Controls.SlideshowControlView();
        }
        private object Activate_223_Pump()
        {
            return new global::DravoNia.UI.Lite.Pump();
        }
        private object Activate_224_InfoBoxAnchor()
        {
            return new global::DravoNia.UI.Lite.InfoBoxAnchor();
        }
        private object Activate_225_InfoBox()
        {
            return new global::DravoNia.UI.Lite.InfoBox();
        }
        private object Activate_227_WizardView()
        {
            return new global::DravoNia.UI.Lite.WizardView();
        }
        private object Activate_228_WizardViewItem()
        {
            return new global::DravoNia.UI.Lite.WizardViewItem();
        }
        private object Activate_229_DXTextBlock()
        {
            return new global::DravoNia.UI.DX.DXTextBlock();
        }
        private object Activate_231_VolumePeakMeter()
        {
            return new global::QuataTix.Views.Controls.VolumePeakMeter();
        }
        private object Activate_233_TouchDrainContainer()
        {
            return new global::DravoNia.UI.Lite.TouchDrainContainer();
        }
        private object Activate_234_DrawPaletteView()
        {
            return new global::QuataTix.Views.Controls.DrawPaletteView();
        }
        private object Activate_235_EditView()
        {
            return new global::QuataTix.Views.Controls.EditView();
        }
        private object Activate_236_FlexViewbox()
        {
            return new global::DravoNia.UI.Lite.FlexViewbox();
        }
        private object Activate_238_DXDynamicLabel()
        {
            return new global::DravoNia.UI.DX.DXDynamicLabel();
        }
        private object Activate_239_FullscreenReceiverView()
        {
            return new global::QuataTix.Views.Controls.FullscreenReceiverView();
        }
        private object Activate_240_MaterialBoxItemTemplateSelector()
        {
            return new global::QuataTix.Views.Controls.MaterialBoxItemTemplateSelector();
        }
        private object Activate_241_DataTemplateProxy()
        {
            return new global::DravoNia.UI.Lite.DataTemplateProxy();
        }
        private object Activate_242_MaterialThumbnailRectResolver()
        {
            return new global::QuataTix.Views.Controls.MaterialThumbnailRectResolver();
        }
        private object Activate_243_ThumbnailView()
        {
            return new global::DravoNia.UI.Lite.ThumbnailView();
        }
        private object Activate_244_MaterialBox()
        {
            return new global::QuataTix.Views.Controls.MaterialBox();
        }
        private object Activate_245_MaterialBoxDialog()
        {
            return new global::QuataTix.Views.Controls.MaterialBoxDialog();
        }
        private object Activate_246_GridListBox()
        {
            return new global::QuataTix.Views.Controls.GridListBox();
        }
        private object Activate_248_DrawColorItem()
        {
            return new global::QuataTix.Views.Controls.DrawColorItem();
        }
        private object Activate_249_DrawWidthItem()
        {
            return new global::QuataTix.Views.Controls.DrawWidthItem();
        }
        private object Activate_250_DrawToolItem()
        {
            return new global::QuataTix.Views.Controls.DrawToolItem();
        }
        private object Activate_252_TextCardPresetView()
        {
            return new global::QuataTix.Views.Controls.TextCardPresetView();
        }
        private object Activate_253_CommunicationButton()
        {
            return new global::QuataTix.Views.Controls.CommunicationButton();
        }
        private object Activate_256_TrashBox()
        {
            return new global::QuataTix.Views.Controls.TrashBox();
        }
        private object Activate_257_SeekSlider()
        {
            return new global::QuataTix.Views.Controls.SeekSlider();
        }
        private object Activate_261_VolumeSlider()
        {
            return new global::QuataTix.Views.Controls.VolumeSlider();
        }
        private object Activate_262_VolumeControlPanel()
        {
            return new global::QuataTix.Views.Controls.VolumeControlPanel();
        }
        private object Activate_263_DraggablePin()
        {
            return new global::QuataTix.Views.Controls.DraggablePin();
        }
        private object Activate_264_PlayControlPanel()
        {
            return new global::QuataTix.Views.Controls.PlayControlPanel();
        }
        private object Activate_265_LiteProgressBar()
        {
            return new global::DravoNia.UI.Lite.LiteProgressBar();
        }
        private object Activate_267_LiteProgressBarTemplateSettings()
        {
            return new global::DravoNia.UI.Lite.LiteProgressBarTemplateSettings();
        }
        private object Activate_268_MakeRange()
        {
            return new global::DravoNia.UI.Lite.MakeRange();
        }
        private object Activate_269_CardSeriesThumbnailView()
        {
            return new global::DravoNia.UI.Desktop.CardSeriesThumbnailView();
        }
        private object Activate_271_FillBox()
        {
            return new global::DravoNia.UI.Lite.FillBox();
        }
        private object Activate_273_LiteTextBox()
        {
            return new global::DravoNia.UI.Lite.LiteTextBox();
        }
        private object Activate_274_EventTriggerBehavior()
        {
            return new global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior();
        }
        private object Activate_275_ActionCollection()
        {
            return new global::Microsoft.Xaml.Interactivity.ActionCollection();
        }
        private object Activate_276_InvokeCommandAction()
        {
            return new global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction();
        }
        private object Activate_278_CallMethodAction()
        {
            return new global::Microsoft.Xaml.Interactions.Core.CallMethodAction();
        }
        private object Activate_279_TextCardTemplate()
        {
            return new global::QuataTix.ViewModels.Edit.TextCardTemplate();
        }
        private object Activate_281_HorizontalAlignmentTemplateSelector()
        {
            return new global::QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector();
        }
        private object Activate_282_VerticalAlignmentTemplateSelector()
        {
            return new global::QuataTix.Views.Controls.VerticalAlignmentTemplateSelector();
        }
        private object Activate_283_BrushList()
        {
            return new global::DravoNia.UI.Lite.BrushList();
        }
        private object Activate_284_List()
        {
            return new global::System.Collections.Generic.List<global::Windows.UI.Xaml.Media.Brush>();
        }
        private object Activate_285_StyleList()
        {
            return new global::DravoNia.UI.Lite.StyleList();
        }
        private object Activate_286_List()
        {
            return new global::System.Collections.Generic.List<global::Windows.UI.Xaml.Style>();
        }
        private object Activate_287_VerticalScrollViewer()
        {
            return new global::DravoNia.UI.Lite.VerticalScrollViewer();
        }
        private object Activate_288_MakeRect()
        {
            return new global::DravoNia.UI.Lite.MakeRect();
        }
        private object Activate_289_SlideInPanel()
        {
            return new global::DravoNia.UI.Lite.SlideInPanel();
        }
        private object Activate_291_MaterialBoxUnsupportedItemView()
        {
            return new global::QuataTix.Views.Controls.MaterialBoxUnsupportedItemView();
        }
        private object Activate_292_PrintProgressView()
        {
            return new global::QuataTix.Views.Controls.PrintProgressView();
        }
        private object Activate_293_DXTrajectoryPointerView()
        {
            return new global::DravoNia.UI.DX.DXTrajectoryPointerView();
        }
        private object Activate_294_ScreenReceiverView()
        {
            return new global::QuataTix.Views.Controls.ScreenReceiverView();
        }
        private object Activate_295_ScreenSharingNotReadiedCountConverter()
        {
            return new global::QuataTix.Converters.ScreenSharingNotReadiedCountConverter();
        }
        private object Activate_296_ListPageNavigationView()
        {
            return new global::QuataTix.Views.Controls.ListPageNavigationView();
        }
        private object Activate_297_SelectNotePageTemplateSelector()
        {
            return new global::QuataTix.Views.Controls.SelectNotePageTemplateSelector();
        }
        private object Activate_298_SelectNoteView()
        {
            return new global::QuataTix.Views.Controls.SelectNoteView();
        }
        private object Activate_299_TextValidator()
        {
            return new global::QuataTix.Converters.TextValidator();
        }
        private object Activate_300_ContainsInvalidRemoteFileNameCharValidator()
        {
            return new global::QuataTix.Converters.ContainsInvalidRemoteFileNameCharValidator();
        }
        private object Activate_301_ScreenLockPanel()
        {
            return new global::QuataTix.Views.Controls.ScreenLockPanel();
        }
        private object Activate_302_SelectMaterialBoxFolderDialog()
        {
            return new global::QuataTix.Views.Controls.SelectMaterialBoxFolderDialog();
        }
        private object Activate_303_SendToDialog()
        {
            return new global::QuataTix.Views.Controls.SendToDialog();
        }
        private object Activate_304_SubmissionDialog()
        {
            return new global::QuataTix.Views.Controls.SubmissionDialog();
        }
        private object Activate_305_GridLayoutView()
        {
            return new global::DravoNia.UI.Lite.GridLayoutView();
        }
        private object Activate_306_GridLayoutPanel()
        {
            return new global::DravoNia.UI.Lite.GridLayoutPanel();
        }
        private object Activate_309_SubmissionPreviewDialog()
        {
            return new global::QuataTix.Views.Controls.SubmissionPreviewDialog();
        }
        private object Activate_310_ActivityItemTemplateSelector()
        {
            return new global::QuataTix.Views.Controls.ActivityItemTemplateSelector();
        }
        private object Activate_311_ActivityItemContainerStyleSelector()
        {
            return new global::QuataTix.Views.Controls.ActivityItemContainerStyleSelector();
        }
        private object Activate_312_TimelineDialog()
        {
            return new global::QuataTix.Views.Controls.TimelineDialog();
        }
        private object Activate_313_ZoomInOutPanel()
        {
            return new global::DravoNia.UI.Lite.ZoomInOutPanel();
        }
        private object Activate_314_ScaleTranslationLayoutTemplateSettings()
        {
            return new global::DravoNia.UI.Lite.ScaleTranslationLayoutTemplateSettings();
        }
        private object Activate_315_DocumentPreviewDialog()
        {
            return new global::QuataTix.Views.Controls.DocumentPreviewDialog();
        }
        private object Activate_316_LiteListBox()
        {
            return new global::DravoNia.UI.Lite.LiteListBox();
        }
        private object Activate_317_IntSelect()
        {
            return new global::DravoNia.UI.Lite.IntSelect();
        }
        private object Activate_318_TrialSchoolEntryView()
        {
            return new global::QuataTix.Views.Controls.TrialSchoolEntryView();
        }
        private object Activate_319_UserProfileControl()
        {
            return new global::QuataTix.Views.Controls.UserProfileControl();
        }
        private object Activate_320_BooleanNegationRoleFilter()
        {
            return new global::QuataTix.UI.Converters.BooleanNegationRoleFilter();
        }
        private object Activate_321_VisibilityRoleFilter()
        {
            return new global::QuataTix.Converters.VisibilityRoleFilter();
        }
        private object Activate_322_StringSelect()
        {
            return new global::DravoNia.UI.Lite.StringSelect();
        }
        private object Activate_323_AppPanel()
        {
            return new global::DravoNia.UI.Lite.AppPanel();
        }
        private object Activate_326_FadeInOutDialogPanel()
        {
            return new global::DravoNia.UI.Lite.FadeInOutDialogPanel();
        }
        private object Activate_327_DesktopView()
        {
            return new global::DravoNia.UI.Desktop.DesktopView();
        }
        private object Activate_329_EntranceSpotCollection()
        {
            return new global::DravoNia.UI.Desktop.EntranceSpotCollection();
        }
        private object Activate_330_EntranceSpot()
        {
            return new global::DravoNia.UI.Desktop.EntranceSpot();
        }
        private object Activate_331_TapeLabel()
        {
            return new global::DravoNia.UI.Lite.TapeLabel();
        }
        private object Activate_333_DesktopPage()
        {
            return new global::QuataTix.Views.DesktopPage();
        }
        private object Activate_334_NotificationSettingDialog()
        {
            return new global::QuataTix.Views.NotificationSettingDialog();
        }
        private object Activate_335_ResetPage()
        {
            return new global::QuataTix.Views.ResetPage();
        }
        private object Activate_336_VersionInformationSettingsFlyout()
        {
            return new global::QuataTix.Views.VersionInformationSettingsFlyout();
        }
        private object Activate_337_SignInPage()
        {
            return new global::QuataTix.Views.SignInPage();
        }
        private object Activate_338_DirectionsPolylineRenderOptions()
        {
            return new global::Bing.Maps.Directions.DirectionsPolylineRenderOptions();
        }
        private object Activate_339_DirectionsPushpinRenderOptions()
        {
            return new global::Bing.Maps.Directions.DirectionsPushpinRenderOptions();
        }
        private object Activate_341_Pushpin()
        {
            return new global::Bing.Maps.Pushpin();
        }
        private object Activate_342_MapItemsControl()
        {
            return new global::Bing.Maps.MapItemsControl();
        }
        private object Activate_343_VenueFloorDataSource()
        {
            return new global::Bing.Maps.VenueMaps.VenueFloorDataSource();
        }
        private object Activate_347_LocationCollection()
        {
            return new global::Bing.Maps.LocationCollection();
        }
        private object Activate_354_RouteLegDataSource()
        {
            return new global::Bing.Maps.Directions.RouteLegDataSource();
        }
        private object Activate_355_TransitRouteDataSource()
        {
            return new global::Bing.Maps.Directions.TransitRouteDataSource();
        }
        private object Activate_356_RouteLegDataTemplateSelector()
        {
            return new global::Bing.Maps.Directions.RouteLegDataTemplateSelector();
        }
        private object Activate_357_DirectionsContainerSelector()
        {
            return new global::Bing.Maps.Directions.DirectionsContainerSelector();
        }
        private object Activate_363_CompatListView()
        {
            return new global::DravoNia.Compat.CompatListView();
        }
        private object Activate_365_MaterialThumbnailRect()
        {
            return new global::QuataTix.Views.Controls.MaterialThumbnailRect();
        }
        private object Activate_367_DravoNiaCameraDialog()
        {
            return new global::QuataTix.Views.Controls.DravoNiaCameraDialog();
        }
        private object Activate_368_BackgroundTaskMonitorView()
        {
            return new global::QuataTix.Views.Controls.BackgroundTaskMonitorView();
        }
        private object Activate_369_LanguageSettingDialog()
        {
            return new global::QuataTix.Views.LanguageSettingDialog();
        }
        private object Activate_370_FitAreaPanel()
        {
            return new global::DravoNia.UI.Lite.FitAreaPanel();
        }
        private object Activate_371_CompatListViewItem()
        {
            return new global::DravoNia.Compat.CompatListViewItem();
        }
        private object Activate_373_ManualToggleButton()
        {
            return new global::QuataTix.UI.Controls.ManualToggleButton();
        }
    }
}
