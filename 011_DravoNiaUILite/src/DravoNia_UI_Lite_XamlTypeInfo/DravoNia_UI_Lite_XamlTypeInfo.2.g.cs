#pragma warning disable 1591

namespace DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private object get_121_LiteTextBox_HasFocus(object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteTextBox)instance).HasFocus;
        }
        private object get_122_LiteTextBox_IsFocusRequested(object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteTextBox)instance).IsFocusRequested;
        }
        private void set_122_LiteTextBox_IsFocusRequested(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.LiteTextBox)instance).IsFocusRequested = (bool)Value;
        }
        private object get_123_LiteTextBox_LineHeightRatio(object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteTextBox)instance).LineHeightRatio;
        }
        private void set_123_LiteTextBox_LineHeightRatio(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.LiteTextBox)instance).LineHeightRatio = (double)Value;
        }
        private object get_124_LiteTextBox_IsActive(object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteTextBox)instance).IsActive;
        }
        private void set_124_LiteTextBox_IsActive(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.LiteTextBox)instance).IsActive = (bool)Value;
        }
        private object get_125_DialogPanel_ContentTemplate(object instance)
        {
            return ((global::DravoNia.UI.Lite.DialogPanel)instance).ContentTemplate;
        }
        private void set_125_DialogPanel_ContentTemplate(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DialogPanel)instance).ContentTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_126_DialogPanel_IsVisibleDialog(object instance)
        {
            return ((global::DravoNia.UI.Lite.DialogPanel)instance).IsVisibleDialog;
        }
        private void set_126_DialogPanel_IsVisibleDialog(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DialogPanel)instance).IsVisibleDialog = (bool)Value;
        }
        private object get_127_DialogPanel_ContentSource(object instance)
        {
            return ((global::DravoNia.UI.Lite.DialogPanel)instance).ContentSource;
        }
        private void set_127_DialogPanel_ContentSource(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DialogPanel)instance).ContentSource = Value;
        }
        private object get_128_DialogPanel_IsShown(object instance)
        {
            return ((global::DravoNia.UI.Lite.DialogPanel)instance).IsShown;
        }
        private object get_129_DialogPanel_ContentTemplateSelector(object instance)
        {
            return ((global::DravoNia.UI.Lite.DialogPanel)instance).ContentTemplateSelector;
        }
        private void set_129_DialogPanel_ContentTemplateSelector(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DialogPanel)instance).ContentTemplateSelector = (global::Windows.UI.Xaml.Controls.DataTemplateSelector)Value;
        }
        private object get_130_DialogPanel_ContentRoot(object instance)
        {
            return ((global::DravoNia.UI.Lite.DialogPanel)instance).ContentRoot;
        }
        private object get_131_DialogPanel_HideWaitTimeSpan(object instance)
        {
            return ((global::DravoNia.UI.Lite.DialogPanel)instance).HideWaitTimeSpan;
        }
        private void set_131_DialogPanel_HideWaitTimeSpan(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DialogPanel)instance).HideWaitTimeSpan = (global::System.TimeSpan)Value;
        }
        private object get_132_EdgeInOutDialogPanel_ContentTemplate(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).ContentTemplate;
        }
        private void set_132_EdgeInOutDialogPanel_ContentTemplate(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).ContentTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_133_EdgeInOutDialogPanel_ContentBackground(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).ContentBackground;
        }
        private void set_133_EdgeInOutDialogPanel_ContentBackground(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).ContentBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        private object get_134_EdgeInOutDialogPanel_Placement(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).Placement;
        }
        private void set_134_EdgeInOutDialogPanel_Placement(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).Placement = (global::DravoNia.UI.Lite.EdgeInOutPlacement)Value;
        }
        private object get_135_EdgeInOutDialogPanel_IsAnimationSuspended(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).IsAnimationSuspended;
        }
        private object get_136_EdgeInOutDialogPanel_IsVisibleDialog(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).IsVisibleDialog;
        }
        private void set_136_EdgeInOutDialogPanel_IsVisibleDialog(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).IsVisibleDialog = (bool)Value;
        }
        private object get_137_EdgeInOutDialogPanel_ContentSource(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).ContentSource;
        }
        private void set_137_EdgeInOutDialogPanel_ContentSource(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).ContentSource = Value;
        }
        private object get_138_EdgeInOutDialogPanel_ContentTemplateSelector(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).ContentTemplateSelector;
        }
        private void set_138_EdgeInOutDialogPanel_ContentTemplateSelector(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).ContentTemplateSelector = (global::Windows.UI.Xaml.Controls.DataTemplateSelector)Value;
        }
        private object get_139_EdgeInOutDialogPanel_ContentRoot(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).ContentRoot;
        }
        private object get_140_EdgeInOutDialogPanel_OnVisibleStateChangedCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).OnVisibleStateChangedCommand;
        }
        private object get_141_EdgeInOutDialogPanel_EdgeInOutDuration(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).EdgeInOutDuration;
        }
        private void set_141_EdgeInOutDialogPanel_EdgeInOutDuration(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).EdgeInOutDuration = (global::Windows.UI.Xaml.Duration)Value;
        }
        private object get_142_FadeInOutDialogPanel_ContentTemplate(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutDialogPanel)instance).ContentTemplate;
        }
        private void set_142_FadeInOutDialogPanel_ContentTemplate(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutDialogPanel)instance).ContentTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_143_FadeInOutDialogPanel_IsAnimationSuspended(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutDialogPanel)instance).IsAnimationSuspended;
        }
        private object get_144_FadeInOutDialogPanel_IsVisibleDialog(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutDialogPanel)instance).IsVisibleDialog;
        }
        private void set_144_FadeInOutDialogPanel_IsVisibleDialog(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutDialogPanel)instance).IsVisibleDialog = (bool)Value;
        }
        private object get_145_FadeInOutDialogPanel_ContentSource(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutDialogPanel)instance).ContentSource;
        }
        private void set_145_FadeInOutDialogPanel_ContentSource(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutDialogPanel)instance).ContentSource = Value;
        }
        private object get_146_FadeInOutDialogPanel_ContentTemplateSelector(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutDialogPanel)instance).ContentTemplateSelector;
        }
        private void set_146_FadeInOutDialogPanel_ContentTemplateSelector(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutDialogPanel)instance).ContentTemplateSelector = (global::Windows.UI.Xaml.Controls.DataTemplateSelector)Value;
        }
        private object get_147_FadeInOutDialogPanel_ContentRoot(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutDialogPanel)instance).ContentRoot;
        }
        private object get_148_TapPanel_TapCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.TapPanel)instance).TapCommand;
        }
        private void set_148_TapPanel_TapCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.TapPanel)instance).TapCommand = (global::System.Windows.Input.ICommand)Value;
        }
        private object get_149_LiteProgressRing_IsActive(object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteProgressRing)instance).IsActive;
        }
        private void set_149_LiteProgressRing_IsActive(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.LiteProgressRing)instance).IsActive = (bool)Value;
        }
        private object get_150_LiteProgressRing_TemplateSettings(object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteProgressRing)instance).TemplateSettings;
        }
        private object get_151_LiteProgressBar_TemplateSettings(object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteProgressBar)instance).TemplateSettings;
        }
        private object get_152_LiteIntermediateProgressBar_IsActive(object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteIntermediateProgressBar)instance).IsActive;
        }
        private void set_152_LiteIntermediateProgressBar_IsActive(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.LiteIntermediateProgressBar)instance).IsActive = (bool)Value;
        }
        private object get_153_LiteIntermediateProgressBar_TemplateSettings(object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteIntermediateProgressBar)instance).TemplateSettings;
        }
        private object get_154_LateBindingPanel_IsVisibleContent(object instance)
        {
            return ((global::DravoNia.UI.Lite.LateBindingPanel)instance).IsVisibleContent;
        }
        private void set_154_LateBindingPanel_IsVisibleContent(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.LateBindingPanel)instance).IsVisibleContent = (bool)Value;
        }
        private object get_155_LateBindingPanel_ContentTemplate(object instance)
        {
            return ((global::DravoNia.UI.Lite.LateBindingPanel)instance).ContentTemplate;
        }
        private void set_155_LateBindingPanel_ContentTemplate(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.LateBindingPanel)instance).ContentTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_156_LateBindingPanel_ContentTemplateSelector(object instance)
        {
            return ((global::DravoNia.UI.Lite.LateBindingPanel)instance).ContentTemplateSelector;
        }
        private void set_156_LateBindingPanel_ContentTemplateSelector(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.LateBindingPanel)instance).ContentTemplateSelector = (global::Windows.UI.Xaml.Controls.DataTemplateSelector)Value;
        }
        private object get_157_LateBindingPanel_ContentRoot(object instance)
        {
            return ((global::DravoNia.UI.Lite.LateBindingPanel)instance).ContentRoot;
        }
        private void set_157_LateBindingPanel_ContentRoot(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.LateBindingPanel)instance).ContentRoot = (global::Windows.UI.Xaml.FrameworkElement)Value;
        }
        private object get_158_BrushList_Brushes(object instance)
        {
            return ((global::DravoNia.UI.Lite.BrushList)instance).Brushes;
        }
        private void set_158_BrushList_Brushes(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.BrushList)instance).Brushes = (global::System.Collections.Generic.List<global::Windows.UI.Xaml.Media.Brush>)Value;
        }
        private object get_159_RealTimeLayoutViewItem_MoveDuration(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutViewItem)instance).MoveDuration;
        }
        private object get_160_RealTimeLayoutViewItem_RemoveCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutViewItem)instance).RemoveCommand;
        }
        private object get_161_RealTimeLayoutViewItem_DragTemplateSettings(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutViewItem)instance).DragTemplateSettings;
        }
        private object get_162_RealTimeLayoutViewItem_BackgroundLayoutTemplateSettings(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutViewItem)instance).BackgroundLayoutTemplateSettings;
        }
        private object get_163_RealTimeLayoutViewItem_ContentLayoutTemplateSettings(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutViewItem)instance).ContentLayoutTemplateSettings;
        }
        private object get_164_RealTimeLayoutViewItem_CaptionBackgroundLayoutTemplateSettings(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutViewItem)instance).CaptionBackgroundLayoutTemplateSettings;
        }
        private object get_165_RealTimeLayoutViewItem_CaptionContentLayoutTemplateSettings(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutViewItem)instance).CaptionContentLayoutTemplateSettings;
        }
        private object get_166_RealTimeLayoutViewItem_ButtonLayoutTemplateSettings(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutViewItem)instance).ButtonLayoutTemplateSettings;
        }
        private object get_167_RealTimeLayoutViewItem_Order(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutViewItem)instance).Order;
        }
        private void set_167_RealTimeLayoutViewItem_Order(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.RealTimeLayoutViewItem)instance).Order = (int)Value;
        }
        private object get_168_RealTimeLayoutView_ItemTemplateSize(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).ItemTemplateSize;
        }
        private void set_168_RealTimeLayoutView_ItemTemplateSize(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).ItemTemplateSize = (global::Windows.Foundation.Size)Value;
        }
        private object get_169_RealTimeLayoutView_MinimumItemWidth(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).MinimumItemWidth;
        }
        private void set_169_RealTimeLayoutView_MinimumItemWidth(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).MinimumItemWidth = (double)Value;
        }
        private object get_170_RealTimeLayoutView_MinimumItemSize(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).MinimumItemSize;
        }
        private object get_171_RealTimeLayoutView_IsLayoutMode(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).IsLayoutMode;
        }
        private void set_171_RealTimeLayoutView_IsLayoutMode(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).IsLayoutMode = (bool)Value;
        }
        private object get_172_RealTimeLayoutView_SpotlightX(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).SpotlightX;
        }
        private object get_173_RealTimeLayoutView_SpotlightY(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).SpotlightY;
        }
        private object get_174_RealTimeLayoutView_SpotlightWidth(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).SpotlightWidth;
        }
        private object get_175_RealTimeLayoutView_SpotlightHeight(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).SpotlightHeight;
        }
        private object get_176_RealTimeLayoutView_IsLighting(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).IsLighting;
        }
        private object get_177_RealTimeLayoutView_RemoveItemCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).RemoveItemCommand;
        }
        private void set_177_RealTimeLayoutView_RemoveItemCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).RemoveItemCommand = (global::System.Windows.Input.ICommand)Value;
        }
        private object get_178_RealTimeLayoutView_AvailableSize(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).AvailableSize;
        }
        private object get_179_SelectableLayoutViewItem_Order(object instance)
        {
            return ((global::DravoNia.UI.Lite.SelectableLayoutViewItem)instance).Order;
        }
        private void set_179_SelectableLayoutViewItem_Order(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.SelectableLayoutViewItem)instance).Order = (int)Value;
        }
        private object get_180_SelectableLayoutView_ItemTemplateSize(object instance)
        {
            return ((global::DravoNia.UI.Lite.SelectableLayoutView)instance).ItemTemplateSize;
        }
        private void set_180_SelectableLayoutView_ItemTemplateSize(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.SelectableLayoutView)instance).ItemTemplateSize = (global::Windows.Foundation.Size)Value;
        }
        private object get_181_SelectableLayoutView_MinimumItemWidth(object instance)
        {
            return ((global::DravoNia.UI.Lite.SelectableLayoutView)instance).MinimumItemWidth;
        }
        private void set_181_SelectableLayoutView_MinimumItemWidth(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.SelectableLayoutView)instance).MinimumItemWidth = (double)Value;
        }
        private object get_182_SelectableLayoutView_MinimumItemSize(object instance)
        {
            return ((global::DravoNia.UI.Lite.SelectableLayoutView)instance).MinimumItemSize;
        }
        private object get_183_SelectableLayoutView_AvailableSize(object instance)
        {
            return ((global::DravoNia.UI.Lite.SelectableLayoutView)instance).AvailableSize;
        }
        private object get_184_NaturalProgressRing_IsActive(object instance)
        {
            return ((global::DravoNia.UI.Lite.NaturalProgressRing)instance).IsActive;
        }
        private void set_184_NaturalProgressRing_IsActive(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.NaturalProgressRing)instance).IsActive = (bool)Value;
        }
        private object get_185_NaturalIntermediateProgressBar_IsActive(object instance)
        {
            return ((global::DravoNia.UI.Lite.NaturalIntermediateProgressBar)instance).IsActive;
        }
        private void set_185_NaturalIntermediateProgressBar_IsActive(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.NaturalIntermediateProgressBar)instance).IsActive = (bool)Value;
        }
        private object get_186_VirtualFlipViewItem_IsSelected(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipViewItem)instance).IsSelected;
        }
        private void set_186_VirtualFlipViewItem_IsSelected(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipViewItem)instance).IsSelected = (bool)Value;
        }
        private object get_187_VirtualFlipViewItem_IsSingleViewMode(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipViewItem)instance).IsSingleViewMode;
        }
        private void set_187_VirtualFlipViewItem_IsSingleViewMode(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipViewItem)instance).IsSingleViewMode = (bool)Value;
        }
        private object get_188_VirtualFlipViewItem_IsVisible(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipViewItem)instance).IsVisible;
        }
        private object get_189_VirtualFlipView_InTransition(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).InTransition;
        }
        private void set_189_VirtualFlipView_InTransition(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).InTransition = (bool)Value;
        }
        private object get_190_VirtualFlipView_ReachLowLimitCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ReachLowLimitCommand;
        }
        private void set_190_VirtualFlipView_ReachLowLimitCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ReachLowLimitCommand = (global::System.Windows.Input.ICommand)Value;
        }
        private object get_191_VirtualFlipView_ReachHighLimitCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ReachHighLimitCommand;
        }
        private void set_191_VirtualFlipView_ReachHighLimitCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ReachHighLimitCommand = (global::System.Windows.Input.ICommand)Value;
        }
        private object get_192_VirtualFlipView_ResetLimitDetectionCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ResetLimitDetectionCommand;
        }
        private void set_192_VirtualFlipView_ResetLimitDetectionCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ResetLimitDetectionCommand = (global::System.Windows.Input.ICommand)Value;
        }
        private object get_193_VirtualFlipView_IsLowLimitReached(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).IsLowLimitReached;
        }
        private object get_194_VirtualFlipView_IsHighLimitReached(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).IsHighLimitReached;
        }
        private object get_195_VirtualFlipView_IsLimitDetectionSuspended(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).IsLimitDetectionSuspended;
        }
        private void set_195_VirtualFlipView_IsLimitDetectionSuspended(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).IsLimitDetectionSuspended = (bool)Value;
        }
        private object get_196_VirtualFlipView_IsReadOnly(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).IsReadOnly;
        }
        private void set_196_VirtualFlipView_IsReadOnly(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).IsReadOnly = (bool)Value;
        }
        private object get_197_VirtualFlipView_ItemTapCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ItemTapCommand;
        }
        private void set_197_VirtualFlipView_ItemTapCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ItemTapCommand = (global::System.Windows.Input.ICommand)Value;
        }
        private object get_198_VirtualFlipView_IsItemTapCommandEnabled(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).IsItemTapCommandEnabled;
        }
        private void set_198_VirtualFlipView_IsItemTapCommandEnabled(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).IsItemTapCommandEnabled = (bool)Value;
        }
        private object get_199_VirtualFlipView_IsAnimationSuspended(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).IsAnimationSuspended;
        }
        private void set_199_VirtualFlipView_IsAnimationSuspended(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).IsAnimationSuspended = (bool)Value;
        }
        private object get_200_VirtualFlipView_IsFlipping(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).IsFlipping;
        }
        private object get_201_VirtualFlipView_ClipBounds(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ClipBounds;
        }
        private object get_202_VirtualFlipView_CacheCount(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).CacheCount;
        }
        private void set_202_VirtualFlipView_CacheCount(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).CacheCount = (int)Value;
        }
        private object get_203_VirtualFlipView_ItemTemplate(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ItemTemplate;
        }
        private void set_203_VirtualFlipView_ItemTemplate(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ItemTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_204_VirtualFlipView_ItemTemplateSelector(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ItemTemplateSelector;
        }
        private void set_204_VirtualFlipView_ItemTemplateSelector(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ItemTemplateSelector = (global::Windows.UI.Xaml.Controls.DataTemplateSelector)Value;
        }
        private object get_205_VirtualFlipView_IsSingleViewMode(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).IsSingleViewMode;
        }
        private void set_205_VirtualFlipView_IsSingleViewMode(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).IsSingleViewMode = (bool)Value;
        }
        private object get_206_VirtualFlipView_ItemsSource(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ItemsSource;
        }
        private void set_206_VirtualFlipView_ItemsSource(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ItemsSource = Value;
        }
        private object get_207_VirtualFlipView_ItemCount(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ItemCount;
        }
        private object get_208_VirtualFlipView_SelectedIndex(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).SelectedIndex;
        }
        private void set_208_VirtualFlipView_SelectedIndex(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).SelectedIndex = (int)Value;
        }
        private object get_209_VirtualFlipView_GoToPrevSourceCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).GoToPrevSourceCommand;
        }
        private void set_209_VirtualFlipView_GoToPrevSourceCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).GoToPrevSourceCommand = (global::System.Windows.Input.ICommand)Value;
        }
        private object get_210_VirtualFlipView_GoToNextSourceCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).GoToNextSourceCommand;
        }
        private void set_210_VirtualFlipView_GoToNextSourceCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).GoToNextSourceCommand = (global::System.Windows.Input.ICommand)Value;
        }
        private object get_211_VirtualFlipView_ItemsPanel(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ItemsPanel;
        }
        private object get_212_VirtualFlipView_AvailableSize(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).AvailableSize;
        }
        private object get_213_VirtualFlipView_ItemsOwner(object instance)
        {
            return global::DravoNia.UI.Lite.VirtualFlipView.GetItemsOwner((global::Windows.UI.Xaml.UIElement)instance);
        }
        private void set_213_VirtualFlipView_ItemsOwner(object instance, object Value)
        {
            global::DravoNia.UI.Lite.VirtualFlipView.SetItemsOwner((global::Windows.UI.Xaml.UIElement)instance, (global::DravoNia.UI.Lite.VirtualFlipView)Value);
        }
        private object get_214_ThumbnailView_Stretch(object instance)
        {
            return ((global::DravoNia.UI.Lite.ThumbnailView)instance).Stretch;
        }
        private void set_214_ThumbnailView_Stretch(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.ThumbnailView)instance).Stretch = (global::Windows.UI.Xaml.Media.Stretch)Value;
        }
        private object get_215_ThumbnailView_ThumbnailSource(object instance)
        {
            return ((global::DravoNia.UI.Lite.ThumbnailView)instance).ThumbnailSource;
        }
        private void set_215_ThumbnailView_ThumbnailSource(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.ThumbnailView)instance).ThumbnailSource = Value;
        }
        private object get_216_ThumbnailView_LoadingState(object instance)
        {
            return ((global::DravoNia.UI.Lite.ThumbnailView)instance).LoadingState;
        }
        private object get_217_StaticLayoutView_LayoutTimestamp(object instance)
        {
            return ((global::DravoNia.UI.Lite.StaticLayoutView)instance).LayoutTimestamp;
        }
        private void set_217_StaticLayoutView_LayoutTimestamp(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.StaticLayoutView)instance).LayoutTimestamp = (global::System.DateTime)Value;
        }
        private object get_218_StaticLayoutView_GridSize(object instance)
        {
            return ((global::DravoNia.UI.Lite.StaticLayoutView)instance).GridSize;
        }
        private void set_218_StaticLayoutView_GridSize(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.StaticLayoutView)instance).GridSize = (global::DravoNia.UI.Lite.GridSize)Value;
        }
        private object get_219_StaticLayoutView_ExtentSize(object instance)
        {
            return ((global::DravoNia.UI.Lite.StaticLayoutView)instance).ExtentSize;
        }
        private void set_219_StaticLayoutView_ExtentSize(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.StaticLayoutView)instance).ExtentSize = (global::Windows.Foundation.Size)Value;
        }
        private object get_220_StaticLayoutView_ViewportWidth(object instance)
        {
            return ((global::DravoNia.UI.Lite.StaticLayoutView)instance).ViewportWidth;
        }
        private void set_220_StaticLayoutView_ViewportWidth(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.StaticLayoutView)instance).ViewportWidth = (double)Value;
        }
        private object get_221_StaticLayoutView_ViewportHeight(object instance)
        {
            return ((global::DravoNia.UI.Lite.StaticLayoutView)instance).ViewportHeight;
        }
        private void set_221_StaticLayoutView_ViewportHeight(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.StaticLayoutView)instance).ViewportHeight = (double)Value;
        }
        private object get_222_StaticLayoutView_VerticalOffset(object instance)
        {
            return ((global::DravoNia.UI.Lite.StaticLayoutView)instance).VerticalOffset;
        }
        private void set_222_StaticLayoutView_VerticalOffset(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.StaticLayoutView)instance).VerticalOffset = (double)Value;
        }
        private object get_223_StaticLayoutViewItem_MoveDuration(object instance)
        {
            return ((global::DravoNia.UI.Lite.StaticLayoutViewItem)instance).MoveDuration;
        }
        private object get_224_StaticLayoutViewItem_ContentLayoutTemplateSettings(object instance)
        {
            return ((global::DravoNia.UI.Lite.StaticLayoutViewItem)instance).ContentLayoutTemplateSettings;
        }
        private object get_225_StaticLayoutViewItem_CaptionBackgroundLayoutTemplateSettings(object instance)
        {
            return ((global::DravoNia.UI.Lite.StaticLayoutViewItem)instance).CaptionBackgroundLayoutTemplateSettings;
        }
        private object get_226_StaticLayoutViewItem_CaptionContentLayoutTemplateSettings(object instance)
        {
            return ((global::DravoNia.UI.Lite.StaticLayoutViewItem)instance).CaptionContentLayoutTemplateSettings;
        }
        private object get_227_StaticLayoutViewItem_Order(object instance)
        {
            return ((global::DravoNia.UI.Lite.StaticLayoutViewItem)instance).Order;
        }
        private void set_227_StaticLayoutViewItem_Order(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.StaticLayoutViewItem)instance).Order = (int)Value;
        }
        private object get_228_DynamicLabel_Source(object instance)
        {
            return ((global::DravoNia.UI.Lite.DynamicLabel)instance).Source;
        }
        private void set_228_DynamicLabel_Source(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DynamicLabel)instance).Source = Value;
        }
        private object get_229_DynamicLabel_TextBlockStyle(object instance)
        {
            return ((global::DravoNia.UI.Lite.DynamicLabel)instance).TextBlockStyle;
        }
        private void set_229_DynamicLabel_TextBlockStyle(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DynamicLabel)instance).TextBlockStyle = (global::Windows.UI.Xaml.Style)Value;
        }
        private object get_230_DynamicLabel_TextAlignment(object instance)
        {
            return ((global::DravoNia.UI.Lite.DynamicLabel)instance).TextAlignment;
        }
        private void set_230_DynamicLabel_TextAlignment(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DynamicLabel)instance).TextAlignment = (global::Windows.UI.Xaml.TextAlignment)Value;
        }
        private object get_231_DynamicLabel_LoadingState(object instance)
        {
            return ((global::DravoNia.UI.Lite.DynamicLabel)instance).LoadingState;
        }
        private object get_232_ZoomInOutPanel_ContentPadding(object instance)
        {
            return ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).ContentPadding;
        }
        private void set_232_ZoomInOutPanel_ContentPadding(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).ContentPadding = (global::Windows.UI.Xaml.Thickness)Value;
        }
        private object get_233_ZoomInOutPanel_IsAnimationSuspended(object instance)
        {
            return ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).IsAnimationSuspended;
        }
        private void set_233_ZoomInOutPanel_IsAnimationSuspended(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).IsAnimationSuspended = (bool)Value;
        }
        private object get_234_ZoomInOutPanel_OriginRect(object instance)
        {
            return ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).OriginRect;
        }
        private void set_234_ZoomInOutPanel_OriginRect(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).OriginRect = Value;
        }
        private object get_235_ZoomInOutPanel_ContentSize(object instance)
        {
            return ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).ContentSize;
        }
        private void set_235_ZoomInOutPanel_ContentSize(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).ContentSize = (global::Windows.Foundation.Size)Value;
        }
        private object get_236_ZoomInOutPanel_IsVisibleContent(object instance)
        {
            return ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).IsVisibleContent;
        }
        private void set_236_ZoomInOutPanel_IsVisibleContent(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).IsVisibleContent = (bool)Value;
        }
        private object get_237_ZoomInOutPanel_IsShown(object instance)
        {
            return ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).IsShown;
        }
        private object get_238_ZoomInOutPanel_VisibleStateCore(object instance)
        {
            return ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).VisibleStateCore;
        }
        private void set_238_ZoomInOutPanel_VisibleStateCore(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).VisibleStateCore = (int)Value;
        }
    }
}

#pragma warning restore 1591
