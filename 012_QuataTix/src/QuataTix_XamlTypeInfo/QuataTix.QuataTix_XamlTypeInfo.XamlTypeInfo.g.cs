namespace QuataTix.QuataTix_XamlTypeInfo {
    using System;
    using System.CodeDom.Compiler;
    
    
    internal partial class XamlTypeInfoProvider {
        
        private object get_572_VolumeSlider_IsMuted (object instance) {
            return ((global::QuataTix.Views.Controls.VolumeSlider)instance).IsMuted;
        }
        
        private void set_572_VolumeSlider_IsMuted (object instance, object Value) {
            ((global::QuataTix.Views.Controls.VolumeSlider)instance).IsMuted = (global::System.Boolean)Value;
        }
        
        private object get_573_VolumeControlPanel_IsMuted (object instance) {
            return ((global::QuataTix.Views.Controls.VolumeControlPanel)instance).IsMuted;
        }
        
        private void set_573_VolumeControlPanel_IsMuted (object instance, object Value) {
            ((global::QuataTix.Views.Controls.VolumeControlPanel)instance).IsMuted = (global::System.Boolean)Value;
        }
        
        private object get_574_VolumeControlPanel_Volume (object instance) {
            return ((global::QuataTix.Views.Controls.VolumeControlPanel)instance).Volume;
        }
        
        private void set_574_VolumeControlPanel_Volume (object instance, object Value) {
            ((global::QuataTix.Views.Controls.VolumeControlPanel)instance).Volume = (global::System.Double)Value;
        }
        
        private object get_575_DraggablePin_InfoBoxText (object instance) {
            return ((global::QuataTix.Views.Controls.DraggablePin)instance).InfoBoxText;
        }
        
        private void set_575_DraggablePin_InfoBoxText (object instance, object Value) {
            ((global::QuataTix.Views.Controls.DraggablePin)instance).InfoBoxText = (global::System.String)Value;
        }
        
        private object get_576_DraggablePin_IsInfoBoxTextModified (object instance) {
            return ((global::QuataTix.Views.Controls.DraggablePin)instance).IsInfoBoxTextModified;
        }
        
        private void set_576_DraggablePin_IsInfoBoxTextModified (object instance, object Value) {
            ((global::QuataTix.Views.Controls.DraggablePin)instance).IsInfoBoxTextModified = (global::System.Boolean)Value;
        }
        
        private object get_577_DraggablePin_Draggable (object instance) {
            return ((global::QuataTix.Views.Controls.DraggablePin)instance).Draggable;
        }
        
        private void set_577_DraggablePin_Draggable (object instance, object Value) {
            ((global::QuataTix.Views.Controls.DraggablePin)instance).Draggable = (global::System.Boolean)Value;
        }
        
        private object get_578_DraggablePin_IsVisibleInfoBox (object instance) {
            return ((global::QuataTix.Views.Controls.DraggablePin)instance).IsVisibleInfoBox;
        }
        
        private void set_578_DraggablePin_IsVisibleInfoBox (object instance, object Value) {
            ((global::QuataTix.Views.Controls.DraggablePin)instance).IsVisibleInfoBox = (global::System.Boolean)Value;
        }
        
        private object get_579_DraggablePin_IsSelected (object instance) {
            return ((global::QuataTix.Views.Controls.DraggablePin)instance).IsSelected;
        }
        
        private void set_579_DraggablePin_IsSelected (object instance, object Value) {
            ((global::QuataTix.Views.Controls.DraggablePin)instance).IsSelected = (global::System.Boolean)Value;
        }
        
        private object get_580_PlayControlPanel_IsPlaying (object instance) {
            return ((global::QuataTix.Views.Controls.PlayControlPanel)instance).IsPlaying;
        }
        
        private void set_580_PlayControlPanel_IsPlaying (object instance, object Value) {
            ((global::QuataTix.Views.Controls.PlayControlPanel)instance).IsPlaying = (global::System.Boolean)Value;
        }
        
        private object get_581_PlayControlPanel_DurationSeconds (object instance) {
            return ((global::QuataTix.Views.Controls.PlayControlPanel)instance).DurationSeconds;
        }
        
        private void set_581_PlayControlPanel_DurationSeconds (object instance, object Value) {
            ((global::QuataTix.Views.Controls.PlayControlPanel)instance).DurationSeconds = (global::System.Double)Value;
        }
        
        private object get_582_PlayControlPanel_CurrentSeconds (object instance) {
            return ((global::QuataTix.Views.Controls.PlayControlPanel)instance).CurrentSeconds;
        }
        
        private void set_582_PlayControlPanel_CurrentSeconds (object instance, object Value) {
            ((global::QuataTix.Views.Controls.PlayControlPanel)instance).CurrentSeconds = (global::System.Double)Value;
        }
        
        private object get_583_PlayControlPanel_ClipDurationSeconds (object instance) {
            return ((global::QuataTix.Views.Controls.PlayControlPanel)instance).ClipDurationSeconds;
        }
        
        private object get_584_PlayControlPanel_DisplayCurrentSeconds (object instance) {
            return ((global::QuataTix.Views.Controls.PlayControlPanel)instance).DisplayCurrentSeconds;
        }
        
        private object get_585_PlayControlPanel_InSeconds (object instance) {
            return ((global::QuataTix.Views.Controls.PlayControlPanel)instance).InSeconds;
        }
        
        private void set_585_PlayControlPanel_InSeconds (object instance, object Value) {
            ((global::QuataTix.Views.Controls.PlayControlPanel)instance).InSeconds = (global::System.Double)Value;
        }
        
        private object get_586_PlayControlPanel_OutSeconds (object instance) {
            return ((global::QuataTix.Views.Controls.PlayControlPanel)instance).OutSeconds;
        }
        
        private void set_586_PlayControlPanel_OutSeconds (object instance, object Value) {
            ((global::QuataTix.Views.Controls.PlayControlPanel)instance).OutSeconds = (global::System.Double)Value;
        }
        
        private object get_587_PlayControlPanel_BeginSeekingCommand (object instance) {
            return ((global::QuataTix.Views.Controls.PlayControlPanel)instance).BeginSeekingCommand;
        }
        
        private void set_587_PlayControlPanel_BeginSeekingCommand (object instance, object Value) {
            ((global::QuataTix.Views.Controls.PlayControlPanel)instance).BeginSeekingCommand = (global::System.Windows.Input.ICommand)Value;
        }
        
        private object get_588_PlayControlPanel_EndSeekingCommand (object instance) {
            return ((global::QuataTix.Views.Controls.PlayControlPanel)instance).EndSeekingCommand;
        }
        
        private void set_588_PlayControlPanel_EndSeekingCommand (object instance, object Value) {
            ((global::QuataTix.Views.Controls.PlayControlPanel)instance).EndSeekingCommand = (global::System.Windows.Input.ICommand)Value;
        }
        
        private object get_589_PlayControlPanel_IsSeeking (object instance) {
            return ((global::QuataTix.Views.Controls.PlayControlPanel)instance).IsSeeking;
        }
        
        private void set_589_PlayControlPanel_IsSeeking (object instance, object Value) {
            ((global::QuataTix.Views.Controls.PlayControlPanel)instance).IsSeeking = (global::System.Boolean)Value;
        }
        
        private object get_590_PlayControlPanel_TogglePlayCommand (object instance) {
            return ((global::QuataTix.Views.Controls.PlayControlPanel)instance).TogglePlayCommand;
        }
        
        private void set_590_PlayControlPanel_TogglePlayCommand (object instance, object Value) {
            ((global::QuataTix.Views.Controls.PlayControlPanel)instance).TogglePlayCommand = (global::System.Windows.Input.ICommand)Value;
        }
        
        private object get_591_LiteProgressBar_TemplateSettings (object instance) {
            return ((global::DravoNia.UI.Lite.LiteProgressBar)instance).TemplateSettings;
        }
        
        private object get_592_MakeRange_Minimum (object instance) {
            return ((global::DravoNia.UI.Lite.MakeRange)instance).Minimum;
        }
        
        private void set_592_MakeRange_Minimum (object instance, object Value) {
            ((global::DravoNia.UI.Lite.MakeRange)instance).Minimum = (global::System.Double)Value;
        }
        
        private object get_593_MakeRange_Maximum (object instance) {
            return ((global::DravoNia.UI.Lite.MakeRange)instance).Maximum;
        }
        
        private void set_593_MakeRange_Maximum (object instance, object Value) {
            ((global::DravoNia.UI.Lite.MakeRange)instance).Maximum = (global::System.Double)Value;
        }
        
        private object get_594_MakeRange_Range (object instance) {
            return ((global::DravoNia.UI.Lite.MakeRange)instance).Range;
        }
        
        private object get_595_CardSeriesThumbnailView_TouchControlCommand (object instance) {
            return ((global::DravoNia.UI.Desktop.CardSeriesThumbnailView)instance).TouchControlCommand;
        }
        
        private void set_595_CardSeriesThumbnailView_TouchControlCommand (object instance, object Value) {
            ((global::DravoNia.UI.Desktop.CardSeriesThumbnailView)instance).TouchControlCommand = (global::System.Windows.Input.ICommand)Value;
        }
        
        private object get_596_FillBox_Stretch (object instance) {
            return ((global::DravoNia.UI.Lite.FillBox)instance).Stretch;
        }
        
        private void set_596_FillBox_Stretch (object instance, object Value) {
            ((global::DravoNia.UI.Lite.FillBox)instance).Stretch = (global::Windows.UI.Xaml.Media.Stretch)Value;
        }
        
        private object get_597_FillBox_ContentSize (object instance) {
            return ((global::DravoNia.UI.Lite.FillBox)instance).ContentSize;
        }
        
        private void set_597_FillBox_ContentSize (object instance, object Value) {
            ((global::DravoNia.UI.Lite.FillBox)instance).ContentSize = (global::Windows.Foundation.Size)Value;
        }
        
        private object get_598_FillBox_TargetSize (object instance) {
            return ((global::DravoNia.UI.Lite.FillBox)instance).TargetSize;
        }
        
        private void set_598_FillBox_TargetSize (object instance, object Value) {
            ((global::DravoNia.UI.Lite.FillBox)instance).TargetSize = (global::Windows.Foundation.Size)Value;
        }
        
        private object get_599_FillBox_ClipRect (object instance) {
            return ((global::DravoNia.UI.Lite.FillBox)instance).ClipRect;
        }
        
        private object get_600_FillBox_ViewTransform (object instance) {
            return ((global::DravoNia.UI.Lite.FillBox)instance).ViewTransform;
        }
        
        private object get_601_LiteTextBox_Text (object instance) {
            return ((global::DravoNia.UI.Lite.LiteTextBox)instance).Text;
        }
        
        private void set_601_LiteTextBox_Text (object instance, object Value) {
            ((global::DravoNia.UI.Lite.LiteTextBox)instance).Text = (global::System.String)Value;
        }
        
        private object get_602_LiteTextBox_TextAlignment (object instance) {
            return ((global::DravoNia.UI.Lite.LiteTextBox)instance).TextAlignment;
        }
        
        private void set_602_LiteTextBox_TextAlignment (object instance, object Value) {
            ((global::DravoNia.UI.Lite.LiteTextBox)instance).TextAlignment = (global::Windows.UI.Xaml.TextAlignment)Value;
        }
        
        private object get_603_LiteTextBox_TextWrapping (object instance) {
            return ((global::DravoNia.UI.Lite.LiteTextBox)instance).TextWrapping;
        }
        
        private void set_603_LiteTextBox_TextWrapping (object instance, object Value) {
            ((global::DravoNia.UI.Lite.LiteTextBox)instance).TextWrapping = (global::Windows.UI.Xaml.TextWrapping)Value;
        }
        
        private object get_604_LiteTextBox_IsFocusRequested (object instance) {
            return ((global::DravoNia.UI.Lite.LiteTextBox)instance).IsFocusRequested;
        }
        
        private void set_604_LiteTextBox_IsFocusRequested (object instance, object Value) {
            ((global::DravoNia.UI.Lite.LiteTextBox)instance).IsFocusRequested = (global::System.Boolean)Value;
        }
        
        private object get_605_LiteTextBox_LineHeightRatio (object instance) {
            return ((global::DravoNia.UI.Lite.LiteTextBox)instance).LineHeightRatio;
        }
        
        private void set_605_LiteTextBox_LineHeightRatio (object instance, object Value) {
            ((global::DravoNia.UI.Lite.LiteTextBox)instance).LineHeightRatio = (global::System.Double)Value;
        }
        
        private object get_606_LiteTextBox_IsActive (object instance) {
            return ((global::DravoNia.UI.Lite.LiteTextBox)instance).IsActive;
        }
        
        private void set_606_LiteTextBox_IsActive (object instance, object Value) {
            ((global::DravoNia.UI.Lite.LiteTextBox)instance).IsActive = (global::System.Boolean)Value;
        }
        
        private object get_607_LiteTextBox_HasFocus (object instance) {
            return ((global::DravoNia.UI.Lite.LiteTextBox)instance).HasFocus;
        }
        
        private object get_608_LiteTextBox_SelectionHighlightColor (object instance) {
            return ((global::DravoNia.UI.Lite.LiteTextBox)instance).SelectionHighlightColor;
        }
        
        private void set_608_LiteTextBox_SelectionHighlightColor (object instance, object Value) {
            ((global::DravoNia.UI.Lite.LiteTextBox)instance).SelectionHighlightColor = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        
        private object get_609_EventTriggerBehavior_Actions (object instance) {
            return ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).Actions;
        }
        
        private object get_610_EventTriggerBehavior_EventName (object instance) {
            return ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).EventName;
        }
        
        private void set_610_EventTriggerBehavior_EventName (object instance, object Value) {
            ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).EventName = (global::System.String)Value;
        }
        
        private object get_611_EventTriggerBehavior_SourceObject (object instance) {
            return ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).SourceObject;
        }
        
        private void set_611_EventTriggerBehavior_SourceObject (object instance, object Value) {
            ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).SourceObject = Value;
        }
        
        private object get_612_EventTriggerBehavior_AssociatedObject (object instance) {
            return ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).AssociatedObject;
        }
        
        private object get_613_InvokeCommandAction_Command (object instance) {
            return ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).Command;
        }
        
        private void set_613_InvokeCommandAction_Command (object instance, object Value) {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).Command = (global::System.Windows.Input.ICommand)Value;
        }
        
        private object get_614_InvokeCommandAction_CommandParameter (object instance) {
            return ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).CommandParameter;
        }
        
        private void set_614_InvokeCommandAction_CommandParameter (object instance, object Value) {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).CommandParameter = Value;
        }
        
        private object get_615_InvokeCommandAction_InputConverter (object instance) {
            return ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverter;
        }
        
        private void set_615_InvokeCommandAction_InputConverter (object instance, object Value) {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverter = (global::Windows.UI.Xaml.Data.IValueConverter)Value;
        }
        
        private object get_616_InvokeCommandAction_InputConverterParameter (object instance) {
            return ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverterParameter;
        }
        
        private void set_616_InvokeCommandAction_InputConverterParameter (object instance, object Value) {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverterParameter = Value;
        }
        
        private object get_617_InvokeCommandAction_InputConverterLanguage (object instance) {
            return ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverterLanguage;
        }
        
        private void set_617_InvokeCommandAction_InputConverterLanguage (object instance, object Value) {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverterLanguage = (global::System.String)Value;
        }
        
        private object get_618_CallMethodAction_TargetObject (object instance) {
            return ((global::Microsoft.Xaml.Interactions.Core.CallMethodAction)instance).TargetObject;
        }
        
        private void set_618_CallMethodAction_TargetObject (object instance, object Value) {
            ((global::Microsoft.Xaml.Interactions.Core.CallMethodAction)instance).TargetObject = Value;
        }
        
        private object get_619_CallMethodAction_MethodName (object instance) {
            return ((global::Microsoft.Xaml.Interactions.Core.CallMethodAction)instance).MethodName;
        }
        
        private void set_619_CallMethodAction_MethodName (object instance, object Value) {
            ((global::Microsoft.Xaml.Interactions.Core.CallMethodAction)instance).MethodName = (global::System.String)Value;
        }
        
        private object get_620_TextCardTemplate_Foreground (object instance) {
            return ((global::QuataTix.ViewModels.Edit.TextCardTemplate)instance).Foreground;
        }
        
        private void set_620_TextCardTemplate_Foreground (object instance, object Value) {
            ((global::QuataTix.ViewModels.Edit.TextCardTemplate)instance).Foreground = (global::Windows.UI.Xaml.Media.SolidColorBrush)Value;
        }
        
        private object get_621_TextCardTemplate_Background (object instance) {
            return ((global::QuataTix.ViewModels.Edit.TextCardTemplate)instance).Background;
        }
        
        private void set_621_TextCardTemplate_Background (object instance, object Value) {
            ((global::QuataTix.ViewModels.Edit.TextCardTemplate)instance).Background = (global::Windows.UI.Xaml.Media.SolidColorBrush)Value;
        }
        
        private object get_622_HorizontalAlignmentTemplateSelector_LeftTemplate (object instance) {
            return ((global::QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).LeftTemplate;
        }
        
        private void set_622_HorizontalAlignmentTemplateSelector_LeftTemplate (object instance, object Value) {
            ((global::QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).LeftTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        
        private object get_623_HorizontalAlignmentTemplateSelector_CenterTemplate (object instance) {
            return ((global::QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).CenterTemplate;
        }
        
        private void set_623_HorizontalAlignmentTemplateSelector_CenterTemplate (object instance, object Value) {
            ((global::QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).CenterTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        
        private object get_624_HorizontalAlignmentTemplateSelector_RightTemplate (object instance) {
            return ((global::QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).RightTemplate;
        }
        
        private void set_624_HorizontalAlignmentTemplateSelector_RightTemplate (object instance, object Value) {
            ((global::QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).RightTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        
        private object get_625_HorizontalAlignmentTemplateSelector_UnknownTemplate (object instance) {
            return ((global::QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).UnknownTemplate;
        }
        
        private void set_625_HorizontalAlignmentTemplateSelector_UnknownTemplate (object instance, object Value) {
            ((global::QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).UnknownTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        
        private object get_626_HorizontalAlignmentTemplateSelector_StretchTemplate (object instance) {
            return ((global::QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).StretchTemplate;
        }
        
        private void set_626_HorizontalAlignmentTemplateSelector_StretchTemplate (object instance, object Value) {
            ((global::QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).StretchTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        
        private object get_627_VerticalAlignmentTemplateSelector_TopTemplate (object instance) {
            return ((global::QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).TopTemplate;
        }
        
        private void set_627_VerticalAlignmentTemplateSelector_TopTemplate (object instance, object Value) {
            ((global::QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).TopTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        
        private object get_628_VerticalAlignmentTemplateSelector_CenterTemplate (object instance) {
            return ((global::QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).CenterTemplate;
        }
        
        private void set_628_VerticalAlignmentTemplateSelector_CenterTemplate (object instance, object Value) {
            ((global::QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).CenterTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        
        private object get_629_VerticalAlignmentTemplateSelector_BottomTemplate (object instance) {
            return ((global::QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).BottomTemplate;
        }
        
        private void set_629_VerticalAlignmentTemplateSelector_BottomTemplate (object instance, object Value) {
            ((global::QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).BottomTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        
        private object get_630_VerticalAlignmentTemplateSelector_UnknownTemplate (object instance) {
            return ((global::QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).UnknownTemplate;
        }
        
        private void set_630_VerticalAlignmentTemplateSelector_UnknownTemplate (object instance, object Value) {
            ((global::QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).UnknownTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        
        private object get_631_VerticalAlignmentTemplateSelector_StretchTemplate (object instance) {
            return ((global::QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).StretchTemplate;
        }
        
        private void set_631_VerticalAlignmentTemplateSelector_StretchTemplate (object instance, object Value) {
            ((global::QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).StretchTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        
        private object get_632_BrushList_Brushes (object instance) {
            return ((global::DravoNia.UI.Lite.BrushList)instance).Brushes;
        }
        
        private void set_632_BrushList_Brushes (object instance, object Value) {
            ((global::DravoNia.UI.Lite.BrushList)instance).Brushes = (global::System.Collections.Generic.List<global::Windows.UI.Xaml.Media.Brush>)Value;
        }
        
        private object get_633_StyleList_Styles (object instance) {
            return ((global::DravoNia.UI.Lite.StyleList)instance).Styles;
        }
        
        private void set_633_StyleList_Styles (object instance, object Value) {
            ((global::DravoNia.UI.Lite.StyleList)instance).Styles = (global::System.Collections.Generic.List<global::Windows.UI.Xaml.Style>)Value;
        }
        
        private object get_634_VerticalScrollViewer_ClipRect (object instance) {
            return ((global::DravoNia.UI.Lite.VerticalScrollViewer)instance).ClipRect;
        }
        
        private void set_634_VerticalScrollViewer_ClipRect (object instance, object Value) {
            ((global::DravoNia.UI.Lite.VerticalScrollViewer)instance).ClipRect = (global::Windows.Foundation.Rect)Value;
        }
        
        private object get_635_VerticalScrollViewer_ScrollableHeight (object instance) {
            return ((global::DravoNia.UI.Lite.VerticalScrollViewer)instance).ScrollableHeight;
        }
        
        private object get_636_VerticalScrollViewer_ComputedVerticalScrollBarVisibility (object instance) {
            return ((global::DravoNia.UI.Lite.VerticalScrollViewer)instance).ComputedVerticalScrollBarVisibility;
        }
        
        private object get_637_VerticalScrollViewer_ViewportHeight (object instance) {
            return ((global::DravoNia.UI.Lite.VerticalScrollViewer)instance).ViewportHeight;
        }
        
        private object get_638_MakeRect_X (object instance) {
            return ((global::DravoNia.UI.Lite.MakeRect)instance).X;
        }
        
        private void set_638_MakeRect_X (object instance, object Value) {
            ((global::DravoNia.UI.Lite.MakeRect)instance).X = (global::System.Double)Value;
        }
        
        private object get_639_MakeRect_Y (object instance) {
            return ((global::DravoNia.UI.Lite.MakeRect)instance).Y;
        }
        
        private void set_639_MakeRect_Y (object instance, object Value) {
            ((global::DravoNia.UI.Lite.MakeRect)instance).Y = (global::System.Double)Value;
        }
        
        private object get_640_MakeRect_Width (object instance) {
            return ((global::DravoNia.UI.Lite.MakeRect)instance).Width;
        }
        
        private void set_640_MakeRect_Width (object instance, object Value) {
            ((global::DravoNia.UI.Lite.MakeRect)instance).Width = (global::System.Double)Value;
        }
        
        private object get_641_MakeRect_Height (object instance) {
            return ((global::DravoNia.UI.Lite.MakeRect)instance).Height;
        }
        
        private void set_641_MakeRect_Height (object instance, object Value) {
            ((global::DravoNia.UI.Lite.MakeRect)instance).Height = (global::System.Double)Value;
        }
        
        private object get_642_MakeRect_Rect (object instance) {
            return ((global::DravoNia.UI.Lite.MakeRect)instance).Rect;
        }
        
        private object get_643_SlideInPanel_ContentLocation (object instance) {
            return ((global::DravoNia.UI.Lite.SlideInPanel)instance).ContentLocation;
        }
        
        private void set_643_SlideInPanel_ContentLocation (object instance, object Value) {
            ((global::DravoNia.UI.Lite.SlideInPanel)instance).ContentLocation = (global::DravoNia.UI.Lite.SlideInPanelContentLocation)Value;
        }
        
        private object get_644_SlideInPanel_OnSlideInCompletedCommand (object instance) {
            return ((global::DravoNia.UI.Lite.SlideInPanel)instance).OnSlideInCompletedCommand;
        }
        
        private void set_644_SlideInPanel_OnSlideInCompletedCommand (object instance, object Value) {
            ((global::DravoNia.UI.Lite.SlideInPanel)instance).OnSlideInCompletedCommand = (global::System.Windows.Input.ICommand)Value;
        }
        
        private object get_645_SlideInPanel_SlideOutContent (object instance) {
            return ((global::DravoNia.UI.Lite.SlideInPanel)instance).SlideOutContent;
        }
        
        private void set_645_SlideInPanel_SlideOutContent (object instance, object Value) {
            ((global::DravoNia.UI.Lite.SlideInPanel)instance).SlideOutContent = Value;
        }
        
        private object get_646_SlideInPanel_InTransition (object instance) {
            return ((global::DravoNia.UI.Lite.SlideInPanel)instance).InTransition;
        }
        
        private void set_646_SlideInPanel_InTransition (object instance, object Value) {
            ((global::DravoNia.UI.Lite.SlideInPanel)instance).InTransition = (global::System.Boolean)Value;
        }
        
        private object get_647_SlideInPanel_PullingX (object instance) {
            return ((global::DravoNia.UI.Lite.SlideInPanel)instance).PullingX;
        }
        
        private object get_648_SlideInPanel_SlideOutContentOffsetX (object instance) {
            return ((global::DravoNia.UI.Lite.SlideInPanel)instance).SlideOutContentOffsetX;
        }
        
        private object get_649_DXTrajectoryPointerView_IsActive (object instance) {
            return ((global::DravoNia.UI.DX.DXTrajectoryPointerView)instance).IsActive;
        }
        
        private void set_649_DXTrajectoryPointerView_IsActive (object instance, object Value) {
            ((global::DravoNia.UI.DX.DXTrajectoryPointerView)instance).IsActive = (global::System.Boolean)Value;
        }
        
        private object get_650_DXTrajectoryPointerView_Source (object instance) {
            return ((global::DravoNia.UI.DX.DXTrajectoryPointerView)instance).Source;
        }
        
        private void set_650_DXTrajectoryPointerView_Source (object instance, object Value) {
            ((global::DravoNia.UI.DX.DXTrajectoryPointerView)instance).Source = Value;
        }
        
        private object get_651_DXTrajectoryPointerView_BufferingSeconds (object instance) {
            return ((global::DravoNia.UI.DX.DXTrajectoryPointerView)instance).BufferingSeconds;
        }
        
        private void set_651_DXTrajectoryPointerView_BufferingSeconds (object instance, object Value) {
            ((global::DravoNia.UI.DX.DXTrajectoryPointerView)instance).BufferingSeconds = (global::System.Double)Value;
        }
        
        private object get_652_DXTrajectoryPointerView_RenderPanel (object instance) {
            return ((global::DravoNia.UI.DX.DXTrajectoryPointerView)instance).RenderPanel;
        }
        
        private void set_652_DXTrajectoryPointerView_RenderPanel (object instance, object Value) {
            ((global::DravoNia.UI.DX.DXTrajectoryPointerView)instance).RenderPanel = (global::DravoNiaDX.DXVSyncPanel)Value;
        }
        
        private object get_653_DXTrajectoryPointerView_ClipRect (object instance) {
            return ((global::DravoNia.UI.DX.DXTrajectoryPointerView)instance).ClipRect;
        }
        
        private object get_654_ScreenReceiverView_BottomPadding (object instance) {
            return ((global::QuataTix.Views.Controls.ScreenReceiverView)instance).BottomPadding;
        }
        
        private void set_654_ScreenReceiverView_BottomPadding (object instance, object Value) {
            ((global::QuataTix.Views.Controls.ScreenReceiverView)instance).BottomPadding = (global::System.Double)Value;
        }
        
        private object get_655_ScreenReceiverView_BottomPaddingForPlayer (object instance) {
            return ((global::QuataTix.Views.Controls.ScreenReceiverView)instance).BottomPaddingForPlayer;
        }
        
        private void set_655_ScreenReceiverView_BottomPaddingForPlayer (object instance, object Value) {
            ((global::QuataTix.Views.Controls.ScreenReceiverView)instance).BottomPaddingForPlayer = (global::System.Double)Value;
        }
        
        private object get_656_SelectNotePageTemplateSelector_UnknownTemplate (object instance) {
            return ((global::QuataTix.Views.Controls.SelectNotePageTemplateSelector)instance).UnknownTemplate;
        }
        
        private void set_656_SelectNotePageTemplateSelector_UnknownTemplate (object instance, object Value) {
            ((global::QuataTix.Views.Controls.SelectNotePageTemplateSelector)instance).UnknownTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        
        private object get_657_SelectNotePageTemplateSelector_ListPageContentTemplate (object instance) {
            return ((global::QuataTix.Views.Controls.SelectNotePageTemplateSelector)instance).ListPageContentTemplate;
        }
        
        private void set_657_SelectNotePageTemplateSelector_ListPageContentTemplate (object instance, object Value) {
            ((global::QuataTix.Views.Controls.SelectNotePageTemplateSelector)instance).ListPageContentTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        
        private object get_658_SelectNotePageTemplateSelector_NoteListTemplate (object instance) {
            return ((global::QuataTix.Views.Controls.SelectNotePageTemplateSelector)instance).NoteListTemplate;
        }
        
        private void set_658_SelectNotePageTemplateSelector_NoteListTemplate (object instance, object Value) {
            ((global::QuataTix.Views.Controls.SelectNotePageTemplateSelector)instance).NoteListTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        
        private object get_659_SelectNotePageTemplateSelector_OwnCourseListTemplate (object instance) {
            return ((global::QuataTix.Views.Controls.SelectNotePageTemplateSelector)instance).OwnCourseListTemplate;
        }
        
        private void set_659_SelectNotePageTemplateSelector_OwnCourseListTemplate (object instance, object Value) {
            ((global::QuataTix.Views.Controls.SelectNotePageTemplateSelector)instance).OwnCourseListTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        
        private object get_660_TextValidator_InitialText (object instance) {
            return ((global::QuataTix.Converters.TextValidator)instance).InitialText;
        }
        
        private void set_660_TextValidator_InitialText (object instance, object Value) {
            ((global::QuataTix.Converters.TextValidator)instance).InitialText = (global::System.String)Value;
        }
        
        private object get_661_TextValidator_ShouldChanged (object instance) {
            return ((global::QuataTix.Converters.TextValidator)instance).ShouldChanged;
        }
    }
}
