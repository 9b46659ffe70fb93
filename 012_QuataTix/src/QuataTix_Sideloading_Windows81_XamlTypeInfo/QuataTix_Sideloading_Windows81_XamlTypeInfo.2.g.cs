#pragma warning disable 1591

namespace QuataTix.QuataTix_Sideloading_Windows81_XamlTypeInfo
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks","4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal partial class XamlTypeInfoProvider
    {
        private object get_180_LiteFlyout_IsOpened(object instance)
        {
            return ((global::QuataTix.UI.Flyouts.LiteFlyout)instance).IsOpened;
        }
        private void set_180_LiteFlyout_IsOpened(object instance, object Value)
        {
            ((global::QuataTix.UI.Flyouts.LiteFlyout)instance).IsOpened = (global::System.Boolean)Value;
        }

        private object get_181_PlaceResevePanel_LeftReservedWidth(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).LeftReservedWidth;
        }
        private void set_181_PlaceResevePanel_LeftReservedWidth(object instance, object Value)
        {
            ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).LeftReservedWidth = (global::System.Double)Value;
        }

        private object get_182_PlaceResevePanel_IsAnimationSuspended(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).IsAnimationSuspended;
        }
        private void set_182_PlaceResevePanel_IsAnimationSuspended(object instance, object Value)
        {
            ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).IsAnimationSuspended = (global::System.Boolean)Value;
        }

        private object get_183_PlaceResevePanel_RightReservedWidth(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).RightReservedWidth;
        }
        private void set_183_PlaceResevePanel_RightReservedWidth(object instance, object Value)
        {
            ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).RightReservedWidth = (global::System.Double)Value;
        }

        private object get_184_PlaceResevePanel_BottomBackground(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).BottomBackground;
        }
        private void set_184_PlaceResevePanel_BottomBackground(object instance, object Value)
        {
            ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).BottomBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }

        private object get_185_PlaceResevePanel_TopBackground(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).TopBackground;
        }
        private void set_185_PlaceResevePanel_TopBackground(object instance, object Value)
        {
            ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).TopBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }

        private object get_186_PlaceResevePanel_LeftBackground(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).LeftBackground;
        }
        private void set_186_PlaceResevePanel_LeftBackground(object instance, object Value)
        {
            ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).LeftBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }

        private object get_187_PlaceResevePanel_RightBackground(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).RightBackground;
        }
        private void set_187_PlaceResevePanel_RightBackground(object instance, object Value)
        {
            ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).RightBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }

        private object get_188_PlaceResevePanel_BottomReservedHeight(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).BottomReservedHeight;
        }
        private void set_188_PlaceResevePanel_BottomReservedHeight(object instance, object Value)
        {
            ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).BottomReservedHeight = (global::System.Double)Value;
        }

        private object get_189_PlaceResevePanel_TopReservedHeight(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).TopReservedHeight;
        }
        private void set_189_PlaceResevePanel_TopReservedHeight(object instance, object Value)
        {
            ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).TopReservedHeight = (global::System.Double)Value;
        }

        private object get_190_PlaceResevePanel_PendingLeftLength(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).PendingLeftLength;
        }

        private object get_191_PlaceResevePanel_PendingTopLength(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).PendingTopLength;
        }

        private object get_192_PlaceResevePanel_PendingRightLength(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).PendingRightLength;
        }

        private object get_193_PlaceResevePanel_PendingBottomLength(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).PendingBottomLength;
        }

        private object get_194_PlaceResevePanel_PreviousLeftLength(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).PreviousLeftLength;
        }

        private object get_195_PlaceResevePanel_PreviousTopLength(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).PreviousTopLength;
        }

        private object get_196_PlaceResevePanel_PreviousRightLength(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).PreviousRightLength;
        }

        private object get_197_PlaceResevePanel_PreviousBottomLength(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).PreviousBottomLength;
        }

        private object get_198_PlaceResevePanel_CurrentLeftLength(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).CurrentLeftLength;
        }

        private object get_199_PlaceResevePanel_CurrentTopLength(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).CurrentTopLength;
        }

        private object get_200_PlaceResevePanel_CurrentRightLength(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).CurrentRightLength;
        }

        private object get_201_PlaceResevePanel_CurrentBottomLength(object instance)
        {
            return ((global::QuataTix.UI.Transitions.PlaceResevePanel)instance).CurrentBottomLength;
        }

        private object get_202_DXTextBlock_Text(object instance)
        {
            return ((global::QuataTix.UI.DX.DXTextBlock)instance).Text;
        }
        private void set_202_DXTextBlock_Text(object instance, object Value)
        {
            ((global::QuataTix.UI.DX.DXTextBlock)instance).Text = (global::System.String)Value;
        }

        private object get_203_DXTextBlock_TextAlignment(object instance)
        {
            return ((global::QuataTix.UI.DX.DXTextBlock)instance).TextAlignment;
        }
        private void set_203_DXTextBlock_TextAlignment(object instance, object Value)
        {
            ((global::QuataTix.UI.DX.DXTextBlock)instance).TextAlignment = (global::Windows.UI.Xaml.TextAlignment)Value;
        }

        private object get_204_DXTextBlock_TextWrapping(object instance)
        {
            return ((global::QuataTix.UI.DX.DXTextBlock)instance).TextWrapping;
        }
        private void set_204_DXTextBlock_TextWrapping(object instance, object Value)
        {
            ((global::QuataTix.UI.DX.DXTextBlock)instance).TextWrapping = (global::Windows.UI.Xaml.TextWrapping)Value;
        }

        private object get_205_DXTextBlock_FillColor(object instance)
        {
            return ((global::QuataTix.UI.DX.DXTextBlock)instance).FillColor;
        }
        private void set_205_DXTextBlock_FillColor(object instance, object Value)
        {
            ((global::QuataTix.UI.DX.DXTextBlock)instance).FillColor = (global::Windows.UI.Color)Value;
        }

        private object get_206_DXTextBlock_StrokeColor(object instance)
        {
            return ((global::QuataTix.UI.DX.DXTextBlock)instance).StrokeColor;
        }
        private void set_206_DXTextBlock_StrokeColor(object instance, object Value)
        {
            ((global::QuataTix.UI.DX.DXTextBlock)instance).StrokeColor = (global::Windows.UI.Color)Value;
        }

        private object get_207_CardSeriesThumbnailView_TouchControlCommand(object instance)
        {
            return ((global::QuataTix.UI.Desktop.CardSeriesThumbnailView)instance).TouchControlCommand;
        }
        private void set_207_CardSeriesThumbnailView_TouchControlCommand(object instance, object Value)
        {
            ((global::QuataTix.UI.Desktop.CardSeriesThumbnailView)instance).TouchControlCommand = (global::System.Windows.Input.ICommand)Value;
        }

        private object get_208_FillBox_Stretch(object instance)
        {
            return ((global::QuataTix.UI.Controls.FillBox)instance).Stretch;
        }
        private void set_208_FillBox_Stretch(object instance, object Value)
        {
            ((global::QuataTix.UI.Controls.FillBox)instance).Stretch = (global::Windows.UI.Xaml.Media.Stretch)Value;
        }

        private object get_209_FillBox_ContentSize(object instance)
        {
            return ((global::QuataTix.UI.Controls.FillBox)instance).ContentSize;
        }
        private void set_209_FillBox_ContentSize(object instance, object Value)
        {
            ((global::QuataTix.UI.Controls.FillBox)instance).ContentSize = (global::Windows.Foundation.Size)Value;
        }

        private object get_210_FillBox_TargetSize(object instance)
        {
            return ((global::QuataTix.UI.Controls.FillBox)instance).TargetSize;
        }
        private void set_210_FillBox_TargetSize(object instance, object Value)
        {
            ((global::QuataTix.UI.Controls.FillBox)instance).TargetSize = (global::Windows.Foundation.Size)Value;
        }

        private object get_211_FillBox_ClipRect(object instance)
        {
            return ((global::QuataTix.UI.Controls.FillBox)instance).ClipRect;
        }

        private object get_212_FillBox_ViewTransform(object instance)
        {
            return ((global::QuataTix.UI.Controls.FillBox)instance).ViewTransform;
        }

        private object get_213_LiteTextBox_Text(object instance)
        {
            return ((global::QuataTix.UI.Controls.LiteTextBox)instance).Text;
        }
        private void set_213_LiteTextBox_Text(object instance, object Value)
        {
            ((global::QuataTix.UI.Controls.LiteTextBox)instance).Text = (global::System.String)Value;
        }

        private object get_214_LiteTextBox_TextAlignment(object instance)
        {
            return ((global::QuataTix.UI.Controls.LiteTextBox)instance).TextAlignment;
        }
        private void set_214_LiteTextBox_TextAlignment(object instance, object Value)
        {
            ((global::QuataTix.UI.Controls.LiteTextBox)instance).TextAlignment = (global::Windows.UI.Xaml.TextAlignment)Value;
        }

        private object get_215_LiteTextBox_TextWrapping(object instance)
        {
            return ((global::QuataTix.UI.Controls.LiteTextBox)instance).TextWrapping;
        }
        private void set_215_LiteTextBox_TextWrapping(object instance, object Value)
        {
            ((global::QuataTix.UI.Controls.LiteTextBox)instance).TextWrapping = (global::Windows.UI.Xaml.TextWrapping)Value;
        }

        private object get_216_LiteTextBox_IsFocusRequested(object instance)
        {
            return ((global::QuataTix.UI.Controls.LiteTextBox)instance).IsFocusRequested;
        }
        private void set_216_LiteTextBox_IsFocusRequested(object instance, object Value)
        {
            ((global::QuataTix.UI.Controls.LiteTextBox)instance).IsFocusRequested = (global::System.Boolean)Value;
        }

        private object get_217_LiteTextBox_LineHeightRatio(object instance)
        {
            return ((global::QuataTix.UI.Controls.LiteTextBox)instance).LineHeightRatio;
        }
        private void set_217_LiteTextBox_LineHeightRatio(object instance, object Value)
        {
            ((global::QuataTix.UI.Controls.LiteTextBox)instance).LineHeightRatio = (global::System.Double)Value;
        }

        private object get_218_LiteTextBox_IsActive(object instance)
        {
            return ((global::QuataTix.UI.Controls.LiteTextBox)instance).IsActive;
        }
        private void set_218_LiteTextBox_IsActive(object instance, object Value)
        {
            ((global::QuataTix.UI.Controls.LiteTextBox)instance).IsActive = (global::System.Boolean)Value;
        }

        private object get_219_LiteTextBox_HasFocus(object instance)
        {
            return ((global::QuataTix.UI.Controls.LiteTextBox)instance).HasFocus;
        }

        private object get_220_LiteTextBox_SelectionHighlightColor(object instance)
        {
            return ((global::QuataTix.UI.Controls.LiteTextBox)instance).SelectionHighlightColor;
        }
        private void set_220_LiteTextBox_SelectionHighlightColor(object instance, object Value)
        {
            ((global::QuataTix.UI.Controls.LiteTextBox)instance).SelectionHighlightColor = (global::Windows.UI.Xaml.Media.Brush)Value;
        }

        private object get_221_VirtualFlipView_ItemsSource(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).ItemsSource;
        }
        private void set_221_VirtualFlipView_ItemsSource(object instance, object Value)
        {
            ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).ItemsSource = Value;
        }

        private object get_222_VirtualFlipView_ItemTemplate(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).ItemTemplate;
        }
        private void set_222_VirtualFlipView_ItemTemplate(object instance, object Value)
        {
            ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).ItemTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }

        private object get_223_VirtualFlipView_CacheCount(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).CacheCount;
        }
        private void set_223_VirtualFlipView_CacheCount(object instance, object Value)
        {
            ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).CacheCount = (global::System.Int32)Value;
        }

        private object get_224_VirtualFlipView_ItemTapCommand(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).ItemTapCommand;
        }
        private void set_224_VirtualFlipView_ItemTapCommand(object instance, object Value)
        {
            ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).ItemTapCommand = (global::System.Windows.Input.ICommand)Value;
        }

        private object get_225_VirtualFlipView_IsItemTapCommandEnabled(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).IsItemTapCommandEnabled;
        }
        private void set_225_VirtualFlipView_IsItemTapCommandEnabled(object instance, object Value)
        {
            ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).IsItemTapCommandEnabled = (global::System.Boolean)Value;
        }

        private object get_226_VirtualFlipView_IsReadOnly(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).IsReadOnly;
        }
        private void set_226_VirtualFlipView_IsReadOnly(object instance, object Value)
        {
            ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).IsReadOnly = (global::System.Boolean)Value;
        }

        private object get_227_VirtualFlipView_InTransition(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).InTransition;
        }
        private void set_227_VirtualFlipView_InTransition(object instance, object Value)
        {
            ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).InTransition = (global::System.Boolean)Value;
        }

        private object get_228_VirtualFlipView_ReachLowLimitCommand(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).ReachLowLimitCommand;
        }
        private void set_228_VirtualFlipView_ReachLowLimitCommand(object instance, object Value)
        {
            ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).ReachLowLimitCommand = (global::System.Windows.Input.ICommand)Value;
        }

        private object get_229_VirtualFlipView_ReachHighLimitCommand(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).ReachHighLimitCommand;
        }
        private void set_229_VirtualFlipView_ReachHighLimitCommand(object instance, object Value)
        {
            ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).ReachHighLimitCommand = (global::System.Windows.Input.ICommand)Value;
        }

        private object get_230_VirtualFlipView_ResetLimitDetectionCommand(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).ResetLimitDetectionCommand;
        }
        private void set_230_VirtualFlipView_ResetLimitDetectionCommand(object instance, object Value)
        {
            ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).ResetLimitDetectionCommand = (global::System.Windows.Input.ICommand)Value;
        }

        private object get_231_VirtualFlipView_IsLowLimitReached(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).IsLowLimitReached;
        }

        private object get_232_VirtualFlipView_IsHighLimitReached(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).IsHighLimitReached;
        }

        private object get_233_VirtualFlipView_IsLimitDetectionSuspended(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).IsLimitDetectionSuspended;
        }
        private void set_233_VirtualFlipView_IsLimitDetectionSuspended(object instance, object Value)
        {
            ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).IsLimitDetectionSuspended = (global::System.Boolean)Value;
        }

        private object get_234_VirtualFlipView_IsAnimationSuspended(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).IsAnimationSuspended;
        }
        private void set_234_VirtualFlipView_IsAnimationSuspended(object instance, object Value)
        {
            ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).IsAnimationSuspended = (global::System.Boolean)Value;
        }

        private object get_235_VirtualFlipView_IsFlipping(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).IsFlipping;
        }

        private object get_236_VirtualFlipView_ClipBounds(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).ClipBounds;
        }

        private object get_237_VirtualFlipView_ItemTemplateSelector(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).ItemTemplateSelector;
        }
        private void set_237_VirtualFlipView_ItemTemplateSelector(object instance, object Value)
        {
            ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).ItemTemplateSelector = (global::Windows.UI.Xaml.Controls.DataTemplateSelector)Value;
        }

        private object get_238_VirtualFlipView_IsSingleViewMode(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).IsSingleViewMode;
        }
        private void set_238_VirtualFlipView_IsSingleViewMode(object instance, object Value)
        {
            ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).IsSingleViewMode = (global::System.Boolean)Value;
        }

        private object get_239_VirtualFlipView_ItemCount(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).ItemCount;
        }

        private object get_240_VirtualFlipView_SelectedIndex(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).SelectedIndex;
        }
        private void set_240_VirtualFlipView_SelectedIndex(object instance, object Value)
        {
            ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).SelectedIndex = (global::System.Int32)Value;
        }

        private object get_241_VirtualFlipView_GoToPrevSourceCommand(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).GoToPrevSourceCommand;
        }
        private void set_241_VirtualFlipView_GoToPrevSourceCommand(object instance, object Value)
        {
            ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).GoToPrevSourceCommand = (global::System.Windows.Input.ICommand)Value;
        }

        private object get_242_VirtualFlipView_GoToNextSourceCommand(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).GoToNextSourceCommand;
        }
        private void set_242_VirtualFlipView_GoToNextSourceCommand(object instance, object Value)
        {
            ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).GoToNextSourceCommand = (global::System.Windows.Input.ICommand)Value;
        }

        private object get_243_VirtualFlipView_ItemsPanel(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).ItemsPanel;
        }

        private object get_244_VirtualFlipView_AvailableSize(object instance)
        {
            return ((global::QuataTix.UI.ItemsControls.VirtualFlipView)instance).AvailableSize;
        }

        private object get_245_VirtualFlipView_ItemsOwner(object instance)
        {
            return global::QuataTix.UI.ItemsControls.VirtualFlipView.GetItemsOwner((global::Windows.UI.Xaml.UIElement)instance);
        }
        private void set_245_VirtualFlipView_ItemsOwner(object instance, object Value)
        {
            global::QuataTix.UI.ItemsControls.VirtualFlipView.SetItemsOwner((global::Windows.UI.Xaml.UIElement)instance, (global::QuataTix.UI.ItemsControls.VirtualFlipView)Value);
        }

        private object get_246_LiteIntermediateProgressBar_IsActive(object instance)
        {
            return ((global::QuataTix.UI.Progress.LiteIntermediateProgressBar)instance).IsActive;
        }
        private void set_246_LiteIntermediateProgressBar_IsActive(object instance, object Value)
        {
            ((global::QuataTix.UI.Progress.LiteIntermediateProgressBar)instance).IsActive = (global::System.Boolean)Value;
        }

        private object get_247_LiteIntermediateProgressBar_TemplateSettings(object instance)
        {
            return ((global::QuataTix.UI.Progress.LiteIntermediateProgressBar)instance).TemplateSettings;
        }

        private object get_248_DXThumbnailView_ThumbnailSource(object instance)
        {
            return ((global::QuataTix.UI.DX.DXThumbnailView)instance).ThumbnailSource;
        }
        private void set_248_DXThumbnailView_ThumbnailSource(object instance, object Value)
        {
            ((global::QuataTix.UI.DX.DXThumbnailView)instance).ThumbnailSource = Value;
        }

        private object get_249_DXThumbnailView_AlwaysAsyncLoading(object instance)
        {
            return ((global::QuataTix.UI.DX.DXThumbnailView)instance).AlwaysAsyncLoading;
        }
        private void set_249_DXThumbnailView_AlwaysAsyncLoading(object instance, object Value)
        {
            ((global::QuataTix.UI.DX.DXThumbnailView)instance).AlwaysAsyncLoading = (global::System.Boolean)Value;
        }

        private object get_250_DXThumbnailView_Stretch(object instance)
        {
            return ((global::QuataTix.UI.DX.DXThumbnailView)instance).Stretch;
        }
        private void set_250_DXThumbnailView_Stretch(object instance, object Value)
        {
            ((global::QuataTix.UI.DX.DXThumbnailView)instance).Stretch = (global::Windows.UI.Xaml.Media.Stretch)Value;
        }

        private object get_251_DXThumbnailView_UseViewSize(object instance)
        {
            return ((global::QuataTix.UI.DX.DXThumbnailView)instance).UseViewSize;
        }
        private void set_251_DXThumbnailView_UseViewSize(object instance, object Value)
        {
            ((global::QuataTix.UI.DX.DXThumbnailView)instance).UseViewSize = (global::System.Boolean)Value;
        }

        private object get_252_DXThumbnailView_UseThumbnailRenderSize(object instance)
        {
            return ((global::QuataTix.UI.DX.DXThumbnailView)instance).UseThumbnailRenderSize;
        }
        private void set_252_DXThumbnailView_UseThumbnailRenderSize(object instance, object Value)
        {
            ((global::QuataTix.UI.DX.DXThumbnailView)instance).UseThumbnailRenderSize = (global::System.Boolean)Value;
        }

        private object get_253_DXThumbnailView_ThumbnailRenderSize(object instance)
        {
            return ((global::QuataTix.UI.DX.DXThumbnailView)instance).ThumbnailRenderSize;
        }
        private void set_253_DXThumbnailView_ThumbnailRenderSize(object instance, object Value)
        {
            ((global::QuataTix.UI.DX.DXThumbnailView)instance).ThumbnailRenderSize = (global::Windows.Foundation.Size)Value;
        }

        private object get_254_DXThumbnailView_IsSuspendiing(object instance)
        {
            return ((global::QuataTix.UI.DX.DXThumbnailView)instance).IsSuspendiing;
        }
        private void set_254_DXThumbnailView_IsSuspendiing(object instance, object Value)
        {
            ((global::QuataTix.UI.DX.DXThumbnailView)instance).IsSuspendiing = (global::System.Boolean)Value;
        }

        private object get_255_DXThumbnailView_LoadingState(object instance)
        {
            return ((global::QuataTix.UI.DX.DXThumbnailView)instance).LoadingState;
        }

        private object get_256_BooleanOr_Value1(object instance)
        {
            return ((global::QuataTix.UI.Operators.BooleanOr)instance).Value1;
        }
        private void set_256_BooleanOr_Value1(object instance, object Value)
        {
            ((global::QuataTix.UI.Operators.BooleanOr)instance).Value1 = (global::System.Boolean)Value;
        }

        private object get_257_BooleanOr_Value2(object instance)
        {
            return ((global::QuataTix.UI.Operators.BooleanOr)instance).Value2;
        }
        private void set_257_BooleanOr_Value2(object instance, object Value)
        {
            ((global::QuataTix.UI.Operators.BooleanOr)instance).Value2 = (global::System.Boolean)Value;
        }

        private object get_258_BooleanOr_Result(object instance)
        {
            return ((global::QuataTix.UI.Operators.BooleanOr)instance).Result;
        }
        private void set_258_BooleanOr_Result(object instance, object Value)
        {
            ((global::QuataTix.UI.Operators.BooleanOr)instance).Result = (global::System.Boolean)Value;
        }

        private object get_259_Interaction_Behaviors(object instance)
        {
            return global::Microsoft.Xaml.Interactivity.Interaction.GetBehaviors((global::Windows.UI.Xaml.DependencyObject)instance);
        }
        private void set_259_Interaction_Behaviors(object instance, object Value)
        {
            global::Microsoft.Xaml.Interactivity.Interaction.SetBehaviors((global::Windows.UI.Xaml.DependencyObject)instance, (global::Microsoft.Xaml.Interactivity.BehaviorCollection)Value);
        }

        private object get_260_EventTriggerBehavior_Actions(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).Actions;
        }

        private object get_261_EventTriggerBehavior_EventName(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).EventName;
        }
        private void set_261_EventTriggerBehavior_EventName(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).EventName = (global::System.String)Value;
        }

        private object get_262_EventTriggerBehavior_SourceObject(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).SourceObject;
        }
        private void set_262_EventTriggerBehavior_SourceObject(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).SourceObject = Value;
        }

        private object get_263_EventTriggerBehavior_AssociatedObject(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).AssociatedObject;
        }

        private object get_264_InvokeCommandAction_Command(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).Command;
        }
        private void set_264_InvokeCommandAction_Command(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).Command = (global::System.Windows.Input.ICommand)Value;
        }

        private object get_265_InvokeCommandAction_CommandParameter(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).CommandParameter;
        }
        private void set_265_InvokeCommandAction_CommandParameter(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).CommandParameter = Value;
        }

        private object get_266_InvokeCommandAction_InputConverter(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverter;
        }
        private void set_266_InvokeCommandAction_InputConverter(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverter = (global::Windows.UI.Xaml.Data.IValueConverter)Value;
        }

        private object get_267_InvokeCommandAction_InputConverterParameter(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverterParameter;
        }
        private void set_267_InvokeCommandAction_InputConverterParameter(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverterParameter = Value;
        }

        private object get_268_InvokeCommandAction_InputConverterLanguage(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverterLanguage;
        }
        private void set_268_InvokeCommandAction_InputConverterLanguage(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverterLanguage = (global::System.String)Value;
        }

        private object get_269_CallMethodAction_TargetObject(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.CallMethodAction)instance).TargetObject;
        }
        private void set_269_CallMethodAction_TargetObject(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.CallMethodAction)instance).TargetObject = Value;
        }

        private object get_270_CallMethodAction_MethodName(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.CallMethodAction)instance).MethodName;
        }
        private void set_270_CallMethodAction_MethodName(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.CallMethodAction)instance).MethodName = (global::System.String)Value;
        }

        private object get_271_TextCardTemplate_Foreground(object instance)
        {
            return ((global::QuataTix.ViewModels.Edit.TextCardTemplate)instance).Foreground;
        }
        private void set_271_TextCardTemplate_Foreground(object instance, object Value)
        {
            ((global::QuataTix.ViewModels.Edit.TextCardTemplate)instance).Foreground = (global::Windows.UI.Xaml.Media.SolidColorBrush)Value;
        }

        private object get_272_TextCardTemplate_Background(object instance)
        {
            return ((global::QuataTix.ViewModels.Edit.TextCardTemplate)instance).Background;
        }
        private void set_272_TextCardTemplate_Background(object instance, object Value)
        {
            ((global::QuataTix.ViewModels.Edit.TextCardTemplate)instance).Background = (global::Windows.UI.Xaml.Media.SolidColorBrush)Value;
        }

        private object get_273_EnsureSizePanel_EnsureWidth(object instance)
        {
            return ((global::QuataTix.UI.Controls.EnsureSizePanel)instance).EnsureWidth;
        }
    }
}
