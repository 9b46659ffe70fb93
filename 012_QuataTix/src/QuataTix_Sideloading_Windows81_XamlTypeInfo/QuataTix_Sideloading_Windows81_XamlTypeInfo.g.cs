namespace QuataTix.QuataTix_Sideloading_Windows81_XamlTypeInfo
{
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    
    internal partial class XamlTypeInfoProvider
    {
        private int LookupTypeIndexByName (string typeName)
        {
            if (_typeNameTable == null) {
                InitTypeTables();
            }
            
            for(int i=0; i<_typeNameTable.Length; i++) {
                if(string.CompareOrdinal(_typeNameTable[i], typeName) == 0) {
                    return i;
                }
            }
            return -1;
        }
        
        private int LookupTypeIndexByType (Type type)
        {
            if(_typeTable == null) {
                InitTypeTables();
            }
            
            for(int i=0; i<_typeTable.Length; i++) {
                if(type == _typeTable[i]) {
                    return i;
                }
            }
            return -1;
        }

        private object Activate_5_StringToGeometryConverter() {
            return new global::DravoNia.UI.StringToGeometryConverter();
        }

        private object Activate_7_BooleanInverter() {
            return new global::DravoNia.UI.BooleanInverter();
        }

        private object Activate_8_BooleanToVisibilityConverter() {
            return new global::DravoNia.UI.BooleanToVisibilityConverter();
        }

        private object Activate_9_BooleanNegationToVisibilityConverter() {
            return new global::DravoNia.UI.BooleanNegationToVisibilityConverter();
        }

        private object Activate_10_NotNullToVisibleConverter() {
            return new global::DravoNia.UI.NotNullToVisibleConverter();
        }

        private object Activate_11_StringNotNullAndNotEmptyToVisibleConverter() {
            return new global::DravoNia.UI.StringNotNullAndNotEmptyToVisibleConverter();
        }

        private object Activate_12_StringIsNullOrEmptyToVisibleConverter() {
            return new global::DravoNia.UI.StringIsNullOrEmptyToVisibleConverter();
        }

        private object Activate_13_IsNull() {
            return new global::DravoNia.UI.IsNull();
        }

        private object Activate_14_IsNotNull() {
            return new global::DravoNia.UI.IsNotNull();
        }

        private object Activate_15_IsMoreThanZero() {
            return new global::DravoNia.UI.IsMoreThanZero();
        }

        private object Activate_16_CountryCodeToDisplayName() {
            return new global::DravoNia.UI.CountryCodeToDisplayName();
        }

        private object Activate_17_StateCodeToDisplayName() {
            return new global::DravoNia.UI.StateCodeToDisplayName();
        }

        private object Activate_18_FirstErrorConverter() {
            return new global::DravoNia.UI.FirstErrorConverter();
        }

        private object Activate_19_TextPicker() {
            return new global::DravoNia.UI.TextPicker();
        }

        private object Activate_20_OneOrZero() {
            return new global::DravoNia.UI.OneOrZero();
        }

        private object Activate_21_HasAnyCharacter() {
            return new global::QuataTix.UI.Converters.HasAnyCharacter();
        }

        private object Activate_22_HasNoCharacter() {
            return new global::QuataTix.UI.Converters.HasNoCharacter();
        }

        private object Activate_23_DurationFormatter() {
            return new global::QuataTix.UI.Converters.DurationFormatter();
        }

        private object Activate_24_ExtendedDurationConverter() {
            return new global::QuataTix.UI.Converters.ExtendedDurationConverter();
        }

        private object Activate_25_DurationRoundFormatter() {
            return new global::QuataTix.UI.Converters.DurationRoundFormatter();
        }

        private object Activate_26_WasSubmittedOnTimeToColor() {
            return new global::QuataTix.UI.Converters.WasSubmittedOnTimeToColor();
        }

        private object Activate_27_VolumeFormatter() {
            return new global::QuataTix.UI.Converters.VolumeFormatter();
        }

        private object Activate_28_NarrationVolumeFormatter() {
            return new global::QuataTix.UI.Converters.NarrationVolumeFormatter();
        }

        private object Activate_29_NarrationVolumeSliderPositionConverter() {
            return new global::QuataTix.UI.Converters.NarrationVolumeSliderPositionConverter();
        }

        private object Activate_30_UserNameFormatConverter() {
            return new global::QuataTix.UI.Converters.UserNameFormatConverter();
        }

        private object Activate_31_RoleFormatConverter() {
            return new global::QuataTix.UI.Converters.RoleFormatConverter();
        }

        private object Activate_32_DateTimeFormatConverter() {
            return new global::QuataTix.UI.Converters.DateTimeFormatConverter();
        }

        private object Activate_34_ClosedDateHeaderFormatter() {
            return new global::QuataTix.UI.Converters.ClosedDateHeaderFormatter();
        }

        private object Activate_35_BooleanToMultipleSelectionModeConverter() {
            return new global::QuataTix.UI.Converters.BooleanToMultipleSelectionModeConverter();
        }

        private object Activate_36_BooleanToSingleSelectionModeConverter() {
            return new global::QuataTix.UI.Converters.BooleanToSingleSelectionModeConverter();
        }

        private object Activate_37_UserStatusFormatConverter() {
            return new global::QuataTix.UI.Converters.UserStatusFormatConverter();
        }

        private object Activate_38_UserStatusColorConverter() {
            return new global::QuataTix.UI.Converters.UserStatusColorConverter();
        }

        private object Activate_39_StringToFontFamilyConverter() {
            return new global::DravoNia.UI.StringToFontFamilyConverter();
        }

        private object Activate_40_IsWebPageCardViewModel() {
            return new global::QuataTix.UI.Converters.IsWebPageCardViewModel();
        }

        private object Activate_41_IsMapCardViewModel() {
            return new global::QuataTix.UI.Converters.IsMapCardViewModel();
        }

        private object Activate_42_ResourceLoader() {
            return new global::Windows.ApplicationModel.Resources.ResourceLoader();
        }

        private object Activate_43_ResourcePicker() {
            return new global::QuataTix.UI.Converters.ResourcePicker();
        }

        private object Activate_44_BooleanProxy() {
            return new global::QuataTix.UI.Operators.BooleanProxy();
        }

        private object Activate_45_GradeStringConverter() {
            return new global::QuataTix.UI.Converters.GradeStringConverter();
        }

        private object Activate_46_SubmissionPreviewModeStringer() {
            return new global::QuataTix.UI.Converters.SubmissionPreviewModeStringer();
        }

        private object Activate_47_BrushSelector() {
            return new global::QuataTix.UI.Converters.BrushSelector();
        }

        private object Activate_49_BooleanToCameraOptionIndexConverter() {
            return new global::QuataTix.UI.Converters.BooleanToCameraOptionIndexConverter();
        }

        private object Activate_50_LiteProgressRing() {
            return new global::QuataTix.UI.Progress.LiteProgressRing();
        }

        private object Activate_52_LiteProgressRingTemplateSettings() {
            return new global::QuataTix.UI.Progress.LiteProgressRingTemplateSettings();
        }

        private object Activate_56_ManualToggleButton() {
            return new global::QuataTix.UI.Controls.ManualToggleButton();
        }

        private object Activate_60_LabeledButton() {
            return new global::QuataTix.UI.Controls.LabeledButton();
        }

        private object Activate_63_LabeledManualToggleButton() {
            return new global::QuataTix.UI.Controls.LabeledManualToggleButton();
        }

        private object Activate_64_HorizontalAlignmentTemplateSelector() {
            return new global::QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector();
        }

        private object Activate_67_VerticalAlignmentTemplateSelector() {
            return new global::QuataTix.Views.Controls.VerticalAlignmentTemplateSelector();
        }

        private object Activate_68_TouchDrainContainer() {
            return new global::QuataTix.UI.Controls.TouchDrainContainer();
        }

        private object Activate_69_VolumeControlPanel() {
            return new global::QuataTix.Views.Controls.VolumeControlPanel();
        }

        private object Activate_71_VolumeSlider() {
            return new global::QuataTix.Views.Controls.VolumeSlider();
        }

        private object Activate_73_Switch() {
            return new global::QuataTix.UI.Controls.Switch();
        }

        private object Activate_74_TextCardPresetView() {
            return new global::QuataTix.Views.Controls.TextCardPresetView();
        }

        private object Activate_76_CommunicationButton() {
            return new global::QuataTix.Views.Controls.CommunicationButton();
        }

        private object Activate_82_TrashBox() {
            return new global::QuataTix.Views.Controls.TrashBox();
        }

        private object Activate_83_SeekSlider() {
            return new global::QuataTix.Views.Controls.SeekSlider();
        }

        private object Activate_86_VolumePeakMeter() {
            return new global::QuataTix.Views.Controls.VolumePeakMeter();
        }

        private object Activate_88_DocumentThumbnailView() {
            return new global::QuataTix.Views.Controls.DocumentThumbnailView();
        }

        private object Activate_90_LoadingState() {
            return new global::DravoNia.Foundation.LoadingState();
        }

        private object Activate_91_CardTextBox() {
            return new global::QuataTix.Views.Controls.CardTextBox();
        }

        private object Activate_96_SlideshowControlView() {
            return new global::QuataTix.Views.Controls.SlideshowControlView();
        }

        private object Activate_97_SeekPositionMaskView() {
            return new global::QuataTix.Views.Controls.SeekPositionMaskView();
        }

        private object Activate_98_LiteProgressBar() {
            return new global::QuataTix.UI.Progress.LiteProgressBar();
        }

        private object Activate_100_LiteProgressBarTemplateSettings() {
            return new global::QuataTix.UI.Progress.LiteProgressBarTemplateSettings();
        }

        private object Activate_101_DoubleSelect() {
            return new global::QuataTix.UI.Operators.DoubleSelect();
        }

        private object Activate_102_MakeRange() {
            return new global::QuataTix.UI.Operators.MakeRange();
        }

        private object Activate_103_DoubleMax() {
            return new global::QuataTix.UI.Operators.DoubleMax();
        }

        private object Activate_104_MakeThickness() {
            return new global::QuataTix.UI.Operators.MakeThickness();
        }

        private object Activate_106_BooleanAnd() {
            return new global::QuataTix.UI.Operators.BooleanAnd();
        }

        private object Activate_107_EdgeInOutPanel() {
            return new global::QuataTix.UI.Transitions.EdgeInOutPanel();
        }

        private object Activate_112_SlidePanel() {
            return new global::QuataTix.UI.Transitions.SlidePanel();
        }

        private object Activate_115_FadeInOutPanel() {
            return new global::QuataTix.UI.Transitions.FadeInOutPanel();
        }

        private object Activate_118_LiteFlyout() {
            return new global::QuataTix.UI.Flyouts.LiteFlyout();
        }

        private object Activate_120_PlaceResevePanel() {
            return new global::QuataTix.UI.Transitions.PlaceResevePanel();
        }

        private object Activate_121_DXTextBlock() {
            return new global::QuataTix.UI.DX.DXTextBlock();
        }

        private object Activate_124_CardSeriesThumbnailView() {
            return new global::QuataTix.UI.Desktop.CardSeriesThumbnailView();
        }

        private object Activate_127_FillBox() {
            return new global::QuataTix.UI.Controls.FillBox();
        }

        private object Activate_130_LiteTextBox() {
            return new global::QuataTix.UI.Controls.LiteTextBox();
        }

        private object Activate_131_VirtualFlipView() {
            return new global::QuataTix.UI.ItemsControls.VirtualFlipView();
        }

        private object Activate_132_VirtualFlipPanel() {
            return new global::QuataTix.UI.ItemsControls.VirtualFlipPanel();
        }

        private object Activate_135_LiteIntermediateProgressBar() {
            return new global::QuataTix.UI.Progress.LiteIntermediateProgressBar();
        }

        private object Activate_136_LiteIntermediateProgressBarTemplateSettings() {
            return new global::QuataTix.UI.Progress.LiteIntermediateProgressBarTemplateSettings();
        }

        private object Activate_137_DXThumbnailView() {
            return new global::QuataTix.UI.DX.DXThumbnailView();
        }

        private object Activate_138_BooleanOr() {
            return new global::QuataTix.UI.Operators.BooleanOr();
        }

        private object Activate_140_BehaviorCollection() {
            return new global::Microsoft.Xaml.Interactivity.BehaviorCollection();
        }

        private object Activate_142_EventTriggerBehavior() {
            return new global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior();
        }

        private object Activate_143_ActionCollection() {
            return new global::Microsoft.Xaml.Interactivity.ActionCollection();
        }

        private object Activate_144_InvokeCommandAction() {
            return new global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction();
        }

        private object Activate_146_CallMethodAction() {
            return new global::Microsoft.Xaml.Interactions.Core.CallMethodAction();
        }

        private object Activate_147_TextCardTemplate() {
            return new global::QuataTix.ViewModels.Edit.TextCardTemplate();
        }

        private object Activate_149_TextAlignmentToHorizontalAlignmentConverter() {
            return new global::DravoNia.UI.TextAlignmentToHorizontalAlignmentConverter();
        }

        private object Activate_150_DoubleSignInverter() {
            return new global::DravoNia.UI.DoubleSignInverter();
        }

        private object Activate_151_EnsureSizePanel() {
            return new global::QuataTix.UI.Controls.EnsureSizePanel();
        }

        private object Activate_152_PageStackView() {
            return new global::QuataTix.UI.Controls.PageStackView();
        }

        private object Activate_153_SpotlightPanel() {
            return new global::QuataTix.UI.Controls.SpotlightPanel();
        }

        private object Activate_154_InfoBox() {
            return new global::QuataTix.UI.Controls.InfoBox();
        }

        private object Activate_155_InfoBoxAnchor() {
            return new global::QuataTix.UI.Controls.InfoBoxAnchor();
        }

        private object Activate_157_TapPanel() {
            return new global::QuataTix.UI.Controls.TapPanel();
        }

        private object Activate_158_ThumbnailView() {
            return new global::QuataTix.UI.Controls.ThumbnailView();
        }

        private object Activate_159_FlexViewbox() {
            return new global::QuataTix.UI.Controls.FlexViewbox();
        }

        private object Activate_161_Pump() {
            return new global::QuataTix.UI.Controls.Pump();
        }

        private object Activate_162_TapeLabel() {
            return new global::QuataTix.UI.Controls.TapeLabel();
        }

        private object Activate_164_HighlightTextButton() {
            return new global::QuataTix.UI.Controls.HighlightTextButton();
        }

        private object Activate_166_VerticalScrollViewer() {
            return new global::QuataTix.UI.Controls.VerticalScrollViewer();
        }

        private object Activate_167_LateBindingPanel() {
            return new global::QuataTix.UI.Controls.LateBindingPanel();
        }

        private object Activate_168_OutlinedText() {
            return new global::QuataTix.UI.Controls.OutlinedText();
        }

        private object Activate_171_CanvasControl() {
            return new global::Microsoft.Graphics.Canvas.UI.Xaml.CanvasControl();
        }

        private object Activate_173_CanvasDevice() {
            return new global::Microsoft.Graphics.Canvas.CanvasDevice();
        }

        private object Activate_174_ClipPanel() {
            return new global::DravoNia.Compat.ClipPanel();
        }

        private object Activate_175_DoubleSum() {
            return new global::QuataTix.UI.Operators.DoubleSum();
        }

        private object Activate_176_MakePoint() {
            return new global::QuataTix.UI.Operators.MakePoint();
        }

        private object Activate_178_MakeRect() {
            return new global::QuataTix.UI.Operators.MakeRect();
        }

        private object Activate_179_DoubleHalf() {
            return new global::DravoNia.UI.DoubleHalf();
        }

        private object Activate_180_DoubleTranslator() {
            return new global::DravoNia.UI.DoubleTranslator();
        }

        private object Activate_181_CardGroupGripView() {
            return new global::QuataTix.UI.Desktop.CardGroupGripView();
        }

        private object Activate_182_CardFrameView() {
            return new global::QuataTix.UI.Desktop.CardFrameView();
        }

        private object Activate_183_CardConnectorRollView() {
            return new global::QuataTix.UI.Desktop.CardConnectorRollView();
        }

        private object Activate_184_CardConnectionView() {
            return new global::QuataTix.UI.Desktop.CardConnectionView();
        }

        private object Activate_185_CardConnectorView() {
            return new global::QuataTix.UI.Desktop.CardConnectorView();
        }

        private object Activate_190_DesktopView() {
            return new global::QuataTix.UI.Desktop.DesktopView();
        }

        private object Activate_193_EntranceSpotCollection() {
            return new global::QuataTix.UI.Desktop.EntranceSpotCollection();
        }

        private object Activate_194_EntranceSpot() {
            return new global::QuataTix.UI.Desktop.EntranceSpot();
        }

        private object Activate_195_FitAreaPanel() {
            return new global::QuataTix.UI.Controls.FitAreaPanel();
        }

        private object Activate_196_DXVSyncView() {
            return new global::QuataTix.UI.DX.DXVSyncView();
        }

        private object Activate_198_DXVSyncPanel() {
            return new global::DravoNiaDX.DXVSyncPanel();
        }

        private object Activate_202_DXThumbnailView2() {
            return new global::QuataTix.UI.DX.DXThumbnailView2();
        }

        private object Activate_203_DXTrajectoryPointerView() {
            return new global::QuataTix.UI.DX.DXTrajectoryPointerView();
        }

        private object Activate_204_DXDynamicLabel() {
            return new global::QuataTix.UI.DX.DXDynamicLabel();
        }

        private object Activate_205_DoubleProxy() {
            return new global::QuataTix.UI.Operators.DoubleProxy();
        }

        private object Activate_206_VirtualFlipViewItem() {
            return new global::QuataTix.UI.ItemsControls.VirtualFlipViewItem();
        }

        private object Activate_207_WizardViewItem() {
            return new global::QuataTix.UI.ItemsControls.WizardViewItem();
        }

        private object Activate_208_WizardView() {
            return new global::QuataTix.UI.ItemsControls.WizardView();
        }

        private object Activate_209_FlipWizardViewItem() {
            return new global::QuataTix.UI.ItemsControls.FlipWizardViewItem();
        }

        private object Activate_210_FlipWizardView() {
            return new global::QuataTix.UI.ItemsControls.FlipWizardView();
        }

        private object Activate_211_BrushList() {
            return new global::QuataTix.UI.Converters.BrushList();
        }

        private object Activate_212_List() {
            return new global::System.Collections.Generic.List<global::Windows.UI.Xaml.Media.Brush>();
        }

        private object Activate_213_RealTimeLayoutViewItem() {
            return new global::QuataTix.UI.ItemsControls.RealTimeLayoutViewItem();
        }

        private object Activate_214_DragLayoutTemplateSettings() {
            return new global::QuataTix.UI.ItemsControls.DragLayoutTemplateSettings();
        }

        private object Activate_215_ScaleTranslationLayoutTemplateSettings() {
            return new global::QuataTix.UI.Transitions.ScaleTranslationLayoutTemplateSettings();
        }

        private object Activate_216_TranslationLayoutTemplateSettings() {
            return new global::QuataTix.UI.ItemsControls.TranslationLayoutTemplateSettings();
        }

        private object Activate_217_RealTimeLayoutView() {
            return new global::QuataTix.UI.ItemsControls.RealTimeLayoutView();
        }

        private object Activate_218_SelectableLayoutViewItem() {
            return new global::QuataTix.UI.ItemsControls.SelectableLayoutViewItem();
        }

        private object Activate_220_SelectableLayoutView() {
            return new global::QuataTix.UI.ItemsControls.SelectableLayoutView();
        }

        private object Activate_222_StaticLayoutViewItem() {
            return new global::QuataTix.UI.ItemsControls.StaticLayoutViewItem();
        }

        private object Activate_223_DynamicLabel() {
            return new global::QuataTix.UI.Controls.DynamicLabel();
        }

        private object Activate_224_StaticLayoutView() {
            return new global::QuataTix.UI.ItemsControls.StaticLayoutView();
        }

        private object Activate_227_GridLayoutViewItem() {
            return new global::QuataTix.UI.ItemsControls.GridLayoutViewItem();
        }

        private object Activate_229_GridLayoutView() {
            return new global::QuataTix.UI.ItemsControls.GridLayoutView();
        }

        private object Activate_230_GridLayoutPanel() {
            return new global::QuataTix.UI.ItemsControls.GridLayoutPanel();
        }

        private object Activate_232_StaticLayoutPanel() {
            return new global::QuataTix.UI.ItemsControls.StaticLayoutPanel();
        }

        private object Activate_233_ItemsLayoutPanel() {
            return new global::QuataTix.UI.ItemsControls.ItemsLayoutPanel();
        }

        private object Activate_234_FlipWizardPanel() {
            return new global::QuataTix.UI.ItemsControls.FlipWizardPanel();
        }

        private object Activate_235_WizardPanel() {
            return new global::QuataTix.UI.ItemsControls.WizardPanel();
        }

        private object Activate_236_NaturalProgressRing() {
            return new global::QuataTix.UI.Progress.NaturalProgressRing();
        }

        private object Activate_237_NaturalIntermediateProgressBar() {
            return new global::QuataTix.UI.Progress.NaturalIntermediateProgressBar();
        }

        private object Activate_238_NavigationBulletViewItem() {
            return new global::QuataTix.UI.Progress.NavigationBulletViewItem();
        }

        private object Activate_239_NavigationBulletView() {
            return new global::QuataTix.UI.Progress.NavigationBulletView();
        }

        private object Activate_241_DialogPanel() {
            return new global::QuataTix.UI.Transitions.DialogPanel();
        }

        private object Activate_242_EdgeInOutDialogPanel() {
            return new global::QuataTix.UI.Transitions.EdgeInOutDialogPanel();
        }

        private object Activate_243_FadeInOutDialogPanel() {
            return new global::QuataTix.UI.Transitions.FadeInOutDialogPanel();
        }

        private object Activate_244_ZoomInOutPanel() {
            return new global::QuataTix.UI.Transitions.ZoomInOutPanel();
        }

        private object Activate_245_QuickZoomInOutDialogPanel() {
            return new global::QuataTix.UI.Transitions.QuickZoomInOutDialogPanel();
        }

        private object Activate_246_AppPanel() {
            return new global::QuataTix.UI.Transitions.AppPanel();
        }

        private object Activate_247_PassThroughPanel() {
            return new global::QuataTix.UI.Transitions.PassThroughPanel();
        }

        private object Activate_249_SlideInPanel() {
            return new global::QuataTix.UI.Transitions.SlideInPanel();
        }

        private object Activate_251_IntProxy() {
            return new global::QuataTix.UI.Operators.IntProxy();
        }

        private object Activate_252_StyleList() {
            return new global::QuataTix.UI.Converters.StyleList();
        }

        private object Activate_253_List() {
            return new global::System.Collections.Generic.List<global::Windows.UI.Xaml.Style>();
        }

        private object Activate_254_OutlinedDurationCounter() {
            return new global::QuataTix.UI.Controls.OutlinedDurationCounter();
        }

        private object Activate_255_OutlinedPath() {
            return new global::QuataTix.UI.Controls.OutlinedPath();
        }

        private object Activate_256_ViewModelLocator() {
            return new global::Prism.Windows.Mvvm.ViewModelLocator();
        }

        private object Activate_257_AppDetailsSettingsFlyout() {
            return new global::QuataTix.Views.AppDetailsSettingsFlyout();
        }

        private object Activate_259_SessionStateAwarePage() {
            return new global::Prism.Windows.Mvvm.SessionStateAwarePage();
        }

        private object Activate_260_AutoSignInPage() {
            return new global::QuataTix.Views.AutoSignInPage();
        }

        private object Activate_261_AddCourseViewContentTemplateSelector() {
            return new global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector();
        }

        private object Activate_262_HeaderPanel() {
            return new global::QuataTix.UI.Controls.HeaderPanel();
        }

        private object Activate_264_SelectItemPageView() {
            return new global::QuataTix.Views.Controls.SelectItemPageView();
        }

        private object Activate_265_SuggestionPageView() {
            return new global::QuataTix.Views.Controls.SuggestionPageView();
        }

        private object Activate_266_ListPageContentView() {
            return new global::QuataTix.Views.Controls.ListPageContentView();
        }

        private object Activate_267_UserGroupCodeView() {
            return new global::QuataTix.Views.Controls.UserGroupCodeView();
        }

        private object Activate_268_QueryTextDialog() {
            return new global::QuataTix.Views.Controls.QueryTextDialog();
        }

        private object Activate_269_AddCourseView() {
            return new global::QuataTix.Views.Controls.AddCourseView();
        }

        private object Activate_270_AttendanceListDialog() {
            return new global::QuataTix.Views.Controls.AttendanceListDialog();
        }

        private object Activate_271_FullscreenDocumentPreviewDialog() {
            return new global::QuataTix.Views.Controls.FullscreenDocumentPreviewDialog();
        }

        private object Activate_272_ScreenSharingStatusMiniView() {
            return new global::QuataTix.Views.Controls.ScreenSharingStatusMiniView();
        }

        private object Activate_273_CompareDocumentDialog() {
            return new global::QuataTix.Views.Controls.CompareDocumentDialog();
        }

        private object Activate_274_ComparisonReceiverView() {
            return new global::QuataTix.Views.Controls.ComparisonReceiverView();
        }

        private object Activate_275_CourseManagementToolPanel() {
            return new global::QuataTix.Views.Controls.CourseManagementToolPanel();
        }

        private object Activate_276_CommandProxy() {
            return new global::QuataTix.UI.Operators.CommandProxy();
        }

        private object Activate_277_CardTemplateSelector() {
            return new global::QuataTix.Views.Controls.CardTemplateSelector();
        }

        private object Activate_278_ModalWaitingDialogView() {
            return new global::QuataTix.Views.Controls.ModalWaitingDialogView();
        }

        private object Activate_279_DocumentPreviewDialog() {
            return new global::QuataTix.Views.Controls.DocumentPreviewDialog();
        }

        private object Activate_280_GridListBox() {
            return new global::QuataTix.Views.Controls.GridListBox();
        }

        private object Activate_282_DrawColorItem() {
            return new global::QuataTix.Views.Controls.DrawColorItem();
        }

        private object Activate_283_DrawWidthItem() {
            return new global::QuataTix.Views.Controls.DrawWidthItem();
        }

        private object Activate_284_DrawToolItem() {
            return new global::QuataTix.Views.Controls.DrawToolItem();
        }

        private object Activate_286_DrawPaletteView() {
            return new global::QuataTix.Views.Controls.DrawPaletteView();
        }

        private object Activate_287_TestRole() {
            return new global::QuataTix.UI.Converters.TestRole();
        }

        private object Activate_289_DrawingSettingsProxy() {
            return new global::QuataTix.Views.Controls.DrawingSettingsProxy();
        }

        private object Activate_290_DrawingSettingsViewModel() {
            return new global::QuataTix.ViewModels.Edit.DrawingSettingsViewModel();
        }

        private object Activate_292_ModelessWaitingDialogView() {
            return new global::QuataTix.Views.Controls.ModelessWaitingDialogView();
        }

        private object Activate_293_ScreenSharingStatusView() {
            return new global::QuataTix.Views.Controls.ScreenSharingStatusView();
        }

        private object Activate_294_SelectMaterialBoxFolderDialog() {
            return new global::QuataTix.Views.Controls.SelectMaterialBoxFolderDialog();
        }

        private object Activate_295_MapCardBrowser() {
            return new global::QuataTix.Views.Controls.MapCardBrowser();
        }

        private object Activate_296_WebCardBrowser() {
            return new global::QuataTix.Views.Controls.WebCardBrowser();
        }

        private object Activate_297_EditView() {
            return new global::QuataTix.Views.Controls.EditView();
        }

        private object Activate_298_ExpiryDateSettingDialog() {
            return new global::QuataTix.Views.Controls.ExpiryDateSettingDialog();
        }

        private object Activate_299_LiteMenuFlyout() {
            return new global::QuataTix.UI.Flyouts.LiteMenuFlyout();
        }

        private object Activate_301_FullscreenReceiverView() {
            return new global::QuataTix.Views.Controls.FullscreenReceiverView();
        }

        private object Activate_302_CompatListView() {
            return new global::DravoNia.Compat.CompatListView();
        }

        private object Activate_304_ListPageNavigationView() {
            return new global::QuataTix.Views.Controls.ListPageNavigationView();
        }

        private object Activate_305_BooleanToFlowDirectionConverter() {
            return new global::DravoNia.UI.BooleanToFlowDirectionConverter();
        }

        private object Activate_306_StringProxy() {
            return new global::QuataTix.UI.Operators.StringProxy();
        }

        private object Activate_307_DravoNiaCameraDialog() {
            return new global::QuataTix.Views.Controls.DravoNiaCameraDialog();
        }

        private object Activate_308_MaterialBoxItemTemplateSelector() {
            return new global::QuataTix.Views.Controls.MaterialBoxItemTemplateSelector();
        }

        private object Activate_309_DataTemplateProxy() {
            return new global::QuataTix.UI.Operators.DataTemplateProxy();
        }

        private object Activate_310_MaterialThumbnailRectResolver() {
            return new global::QuataTix.Views.Controls.MaterialThumbnailRectResolver();
        }

        private object Activate_311_MaterialBox() {
            return new global::QuataTix.Views.Controls.MaterialBox();
        }

        private object Activate_312_MaterialBoxDialog() {
            return new global::QuataTix.Views.Controls.MaterialBoxDialog();
        }

        private object Activate_313_MaterialBoxUnsupportedItemView() {
            return new global::QuataTix.Views.Controls.MaterialBoxUnsupportedItemView();
        }

        private object Activate_314_PasswordInputBox() {
            return new global::QuataTix.Views.Controls.PasswordInputBox();
        }

        private object Activate_315_PrintProgressView() {
            return new global::QuataTix.Views.Controls.PrintProgressView();
        }

        private object Activate_316_TextValidator() {
            return new global::QuataTix.UI.Converters.TextValidator();
        }

        private object Activate_317_ContainsInvalidRemoteFileNameCharValidator() {
            return new global::QuataTix.UI.Converters.ContainsInvalidRemoteFileNameCharValidator();
        }

        private object Activate_318_QuickLoginConfirmDialog() {
            return new global::QuataTix.Views.Controls.QuickLoginConfirmDialog();
        }

        private object Activate_319_ScreenLockPanel() {
            return new global::QuataTix.Views.Controls.ScreenLockPanel();
        }

        private object Activate_320_ScreenReceiverView() {
            return new global::QuataTix.Views.Controls.ScreenReceiverView();
        }

        private object Activate_321_ScreenSharingNotReadiedCountConverter() {
            return new global::QuataTix.UI.Converters.ScreenSharingNotReadiedCountConverter();
        }

        private object Activate_322_SelectNotePageTemplateSelector() {
            return new global::QuataTix.Views.Controls.SelectNotePageTemplateSelector();
        }

        private object Activate_323_SelectNoteView() {
            return new global::QuataTix.Views.Controls.SelectNoteView();
        }

        private object Activate_324_SelectSendModeDialog() {
            return new global::QuataTix.Views.Controls.SelectSendModeDialog();
        }

        private object Activate_325_SelectSubmissionDialog() {
            return new global::QuataTix.Views.Controls.SelectSubmissionDialog();
        }

        private object Activate_326_SendToDialog() {
            return new global::QuataTix.Views.Controls.SendToDialog();
        }

        private object Activate_327_SubmissionDialog() {
            return new global::QuataTix.Views.Controls.SubmissionDialog();
        }

        private object Activate_328_SubmitDocumentView() {
            return new global::QuataTix.Views.Controls.SubmitDocumentView();
        }

        private object Activate_329_SubmissionPreviewDialog() {
            return new global::QuataTix.Views.Controls.SubmissionPreviewDialog();
        }

        private object Activate_330_UIElementLocationPicker() {
            return new global::QuataTix.UI.Operators.UIElementLocationPicker();
        }

        private object Activate_331_SubmitDocumentBrushProvider() {
            return new global::QuataTix.Views.Controls.SubmitDocumentBrushProvider();
        }

        private object Activate_332_TeacherQuickLoginDialog() {
            return new global::QuataTix.Views.Controls.TeacherQuickLoginDialog();
        }
    }
}
