using System.CodeDom.Compiler;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Shapes;
using Bing.Maps;
using DravoNia.Compat;
using Prism.Windows;
using Prism.Unity.Windows;
using DravoNia.Foundation;
using QuataTix.UI.Controls;
using QuataTix.UI.Converters;
using QuataTix.Views;
using QuataTix.Views.Controls;
using Microsoft.Xaml.Interactions.Media;
using Microsoft.Xaml.Interactivity;
namespace QuataTix.QuataTix_Sideloading_Windows81_XamlTypeInfo
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks","4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    partial class XamlTypeInfoProvider
    {
        private List<IXamlMetadataProvider> OtherProviders
        {
            get
            {
                if(_otherProviders == null)
                {
                    _otherProviders = new List<IXamlMetadataProvider>();
                    IXamlMetadataProvider provider;
                    provider = new Bing.Maps.Bing_Maps_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(provider);
                    provider = new DravoNia.Compat.DravoNia_Compat_Windows81_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(provider);
                }
                return _otherProviders;
            }
        }

        IXamlType CheckOtherMetadataProvidersForName(string typeName)
        {
            IXamlType xamlType = null;
            IXamlType CachedUnconstructibleType = null;
            foreach (var provider in OtherProviders)
            {
                xamlType = provider.GetXamlType(typeName);
                if (xamlType != null)
                {
                    if(xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                    CachedUnconstructibleType = xamlType;
                }
            }
            return CachedUnconstructibleType;
        }

        IXamlType CheckOtherMetadataProvidersForType(global::System.Type type)
        {
            IXamlType xamlType = null;
            IXamlType CachedUnconstructibleType = null;
            foreach (var provider in OtherProviders)
            {
                xamlType = provider.GetXamlType(type);
                if (xamlType != null)
                {
                    if(xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                    CachedUnconstructibleType = xamlType;
                }
            }
            return CachedUnconstructibleType;
        }

        object get_0_PrismUnityApplication_Container(object instance)
        {
            return ((Prism.Unity.Windows.PrismUnityApplication)instance).Container;
        }

        object get_1_PrismApplication_IsSuspending(object instance)
        {
            return ((Prism.Windows.PrismApplication)instance).IsSuspending;
        }

        object get_2_DateTimeFormatConverter_IsDateOnly(object instance)
        {
            return ((QuataTix.UI.Converters.DateTimeFormatConverter)instance).IsDateOnly;
        }
        void set_2_DateTimeFormatConverter_IsDateOnly(object instance, object Value)
        {
            ((QuataTix.UI.Converters.DateTimeFormatConverter)instance).IsDateOnly = (bool)Value;
        }

        object get_3_ClosedDateHeaderFormatter_IsDateOnly(object instance)
        {
            return ((QuataTix.UI.Converters.ClosedDateHeaderFormatter)instance).IsDateOnly;
        }
        void set_3_ClosedDateHeaderFormatter_IsDateOnly(object instance, object Value)
        {
            ((QuataTix.UI.Converters.ClosedDateHeaderFormatter)instance).IsDateOnly = (bool)Value;
        }

        object get_4_BooleanProxy_Value(object instance)
        {
            return ((QuataTix.UI.Operators.BooleanProxy)instance).Value;
        }
        void set_4_BooleanProxy_Value(object instance, object Value)
        {
            ((QuataTix.UI.Operators.BooleanProxy)instance).Value = (bool)Value;
        }

        object get_5_GradeStringConverter_IsShortString(object instance)
        {
            return ((QuataTix.UI.Converters.GradeStringConverter)instance).IsShortString;
        }
        void set_5_GradeStringConverter_IsShortString(object instance, object Value)
        {
            ((QuataTix.UI.Converters.GradeStringConverter)instance).IsShortString = (bool)Value;
        }

        object get_6_BrushSelector_UncheckedBrush(object instance)
        {
            return ((QuataTix.UI.Converters.BrushSelector)instance).UncheckedBrush;
        }
        void set_6_BrushSelector_UncheckedBrush(object instance, object Value)
        {
            ((QuataTix.UI.Converters.BrushSelector)instance).UncheckedBrush = (Windows.UI.Xaml.Media.Brush)Value;
        }

        object get_7_BrushSelector_CheckedBrush(object instance)
        {
            return ((QuataTix.UI.Converters.BrushSelector)instance).CheckedBrush;
        }
        void set_7_BrushSelector_CheckedBrush(object instance, object Value)
        {
            ((QuataTix.UI.Converters.BrushSelector)instance).CheckedBrush = (Windows.UI.Xaml.Media.Brush)Value;
        }

        object get_8_LiteProgressRing_IsActive(object instance)
        {
            return ((QuataTix.UI.Progress.LiteProgressRing)instance).IsActive;
        }
        void set_8_LiteProgressRing_IsActive(object instance, object Value)
        {
            ((QuataTix.UI.Progress.LiteProgressRing)instance).IsActive = (bool)Value;
        }

        object get_9_LiteProgressRing_TemplateSettings(object instance)
        {
            return ((QuataTix.UI.Progress.LiteProgressRing)instance).TemplateSettings;
        }

        object get_10_ManualToggleButton_Flyout(object instance)
        {
            return ((QuataTix.UI.Controls.ManualToggleButton)instance).Flyout;
        }
        void set_10_ManualToggleButton_Flyout(object instance, object Value)
        {
            ((QuataTix.UI.Controls.ManualToggleButton)instance).Flyout = (Windows.UI.Xaml.Controls.Primitives.FlyoutBase)Value;
        }

        object get_11_LabeledButton_Label(object instance)
        {
            return ((QuataTix.UI.Controls.LabeledButton)instance).Label;
        }
        void set_11_LabeledButton_Label(object instance, object Value)
        {
            ((QuataTix.UI.Controls.LabeledButton)instance).Label = (string)Value;
        }

        object get_12_LabeledManualToggleButton_Label(object instance)
        {
            return ((QuataTix.UI.Controls.LabeledManualToggleButton)instance).Label;
        }
        void set_12_LabeledManualToggleButton_Label(object instance, object Value)
        {
            ((QuataTix.UI.Controls.LabeledManualToggleButton)instance).Label = (string)Value;
        }

        object get_13_HorizontalAlignmentTemplateSelector_LeftTemplate(object instance)
        {
            return ((QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).LeftTemplate;
        }
        void set_13_HorizontalAlignmentTemplateSelector_LeftTemplate(object instance, object Value)
        {
            ((QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).LeftTemplate = (Windows.UI.Xaml.DataTemplate)Value;
        }

        object get_14_HorizontalAlignmentTemplateSelector_CenterTemplate(object instance)
        {
            return ((QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).CenterTemplate;
        }
        void set_14_HorizontalAlignmentTemplateSelector_CenterTemplate(object instance, object Value)
        {
            ((QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).CenterTemplate = (Windows.UI.Xaml.DataTemplate)Value;
        }

        object get_15_HorizontalAlignmentTemplateSelector_RightTemplate(object instance)
        {
            return ((QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).RightTemplate;
        }
        void set_15_HorizontalAlignmentTemplateSelector_RightTemplate(object instance, object Value)
        {
            ((QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).RightTemplate = (Windows.UI.Xaml.DataTemplate)Value;
        }

        object get_16_HorizontalAlignmentTemplateSelector_UnknownTemplate(object instance)
        {
            return ((QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).UnknownTemplate;
        }
        void set_16_HorizontalAlignmentTemplateSelector_UnknownTemplate(object instance, object Value)
        {
            ((QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).UnknownTemplate = (Windows.UI.Xaml.DataTemplate)Value;
        }

        object get_17_HorizontalAlignmentTemplateSelector_StretchTemplate(object instance)
        {
            return ((QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).StretchTemplate;
        }
        void set_17_HorizontalAlignmentTemplateSelector_StretchTemplate(object instance, object Value)
        {
            ((QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector)instance).StretchTemplate = (Windows.UI.Xaml.DataTemplate)Value;
        }

        object get_18_VerticalAlignmentTemplateSelector_TopTemplate(object instance)
        {
            return ((QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).TopTemplate;
        }
        void set_18_VerticalAlignmentTemplateSelector_TopTemplate(object instance, object Value)
        {
            ((QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).TopTemplate = (Windows.UI.Xaml.DataTemplate)Value;
        }

        object get_19_VerticalAlignmentTemplateSelector_CenterTemplate(object instance)
        {
            return ((QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).CenterTemplate;
        }
        void set_19_VerticalAlignmentTemplateSelector_CenterTemplate(object instance, object Value)
        {
            ((QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).CenterTemplate = (Windows.UI.Xaml.DataTemplate)Value;
        }

        object get_20_VerticalAlignmentTemplateSelector_BottomTemplate(object instance)
        {
            return ((QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).BottomTemplate;
        }
        void set_20_VerticalAlignmentTemplateSelector_BottomTemplate(object instance, object Value)
        {
            ((QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).BottomTemplate = (Windows.UI.Xaml.DataTemplate)Value;
        }

        object get_21_VerticalAlignmentTemplateSelector_UnknownTemplate(object instance)
        {
            return ((QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).UnknownTemplate;
        }
        void set_21_VerticalAlignmentTemplateSelector_UnknownTemplate(object instance, object Value)
        {
            ((QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).UnknownTemplate = (Windows.UI.Xaml.DataTemplate)Value;
        }

        object get_22_VerticalAlignmentTemplateSelector_StretchTemplate(object instance)
        {
            return ((QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).StretchTemplate;
        }
        void set_22_VerticalAlignmentTemplateSelector_StretchTemplate(object instance, object Value)
        {
            ((QuataTix.Views.Controls.VerticalAlignmentTemplateSelector)instance).StretchTemplate = (Windows.UI.Xaml.DataTemplate)Value;
        }

        object get_23_VolumeControlPanel_Volume(object instance)
        {
            return ((QuataTix.Views.Controls.VolumeControlPanel)instance).Volume;
        }
        void set_23_VolumeControlPanel_Volume(object instance, object Value)
        {
            ((QuataTix.Views.Controls.VolumeControlPanel)instance).Volume = (double)Value;
        }

        object get_24_VolumeControlPanel_IsMuted(object instance)
        {
            return ((QuataTix.Views.Controls.VolumeControlPanel)instance).IsMuted;
        }
        void set_24_VolumeControlPanel_IsMuted(object instance, object Value)
        {
            ((QuataTix.Views.Controls.VolumeControlPanel)instance).IsMuted = (bool)Value;
        }

        object get_25_VolumeSlider_IsMuted(object instance)
        {
            return ((QuataTix.Views.Controls.VolumeSlider)instance).IsMuted;
        }
        void set_25_VolumeSlider_IsMuted(object instance, object Value)
        {
            ((QuataTix.Views.Controls.VolumeSlider)instance).IsMuted = (bool)Value;
        }

        object get_26_Switch_Content(object instance)
        {
            return ((QuataTix.UI.Controls.Switch)instance).Content;
        }
        void set_26_Switch_Content(object instance, object Value)
        {
            ((QuataTix.UI.Controls.Switch)instance).Content = Value;
        }

        object get_27_Switch_IsChecked(object instance)
        {
            return ((QuataTix.UI.Controls.Switch)instance).IsChecked;
        }
        void set_27_Switch_IsChecked(object instance, object Value)
        {
            ((QuataTix.UI.Controls.Switch)instance).IsChecked = (bool)Value;
        }

        object get_28_Switch_CheckedContent(object instance)
        {
            return ((QuataTix.UI.Controls.Switch)instance).CheckedContent;
        }
        void set_28_Switch_CheckedContent(object instance, object Value)
        {
            ((QuataTix.UI.Controls.Switch)instance).CheckedContent = Value;
        }

        object get_29_TextCardPresetView_SelectCommand(object instance)
        {
            return ((QuataTix.Views.Controls.TextCardPresetView)instance).SelectCommand;
        }
        void set_29_TextCardPresetView_SelectCommand(object instance, object Value)
        {
            ((QuataTix.Views.Controls.TextCardPresetView)instance).SelectCommand = (global::System.Windows.Input.ICommand)Value;
        }

        object get_30_CommunicationButton_AllowSending(object instance)
        {
            return ((QuataTix.Views.Controls.CommunicationButton)instance).AllowSending;
        }
        void set_30_CommunicationButton_AllowSending(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CommunicationButton)instance).AllowSending = (bool)Value;
        }

        object get_31_CommunicationButton_IsApeal(object instance)
        {
            return ((QuataTix.Views.Controls.CommunicationButton)instance).IsApeal;
        }
        void set_31_CommunicationButton_IsApeal(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CommunicationButton)instance).IsApeal = (bool)Value;
        }

        object get_32_CommunicationButton_Label(object instance)
        {
            return ((QuataTix.Views.Controls.CommunicationButton)instance).Label;
        }
        void set_32_CommunicationButton_Label(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CommunicationButton)instance).Label = (string)Value;
        }

        object get_33_CommunicationButton_MaybeWillComing(object instance)
        {
            return ((QuataTix.Views.Controls.CommunicationButton)instance).MaybeWillComing;
        }

        object get_34_CommunicationButton_MaybeWillComingAt(object instance)
        {
            return ((QuataTix.Views.Controls.CommunicationButton)instance).MaybeWillComingAt;
        }
        void set_34_CommunicationButton_MaybeWillComingAt(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CommunicationButton)instance).MaybeWillComingAt = (global::System.DateTimeOffset)Value;
        }

        object get_35_CommunicationButton_WillComingSoon(object instance)
        {
            return ((QuataTix.Views.Controls.CommunicationButton)instance).WillComingSoon;
        }
        void set_35_CommunicationButton_WillComingSoon(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CommunicationButton)instance).WillComingSoon = (bool)Value;
        }

        object get_36_CommunicationButton_IsVisibleProgress(object instance)
        {
            return ((QuataTix.Views.Controls.CommunicationButton)instance).IsVisibleProgress;
        }
        void set_36_CommunicationButton_IsVisibleProgress(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CommunicationButton)instance).IsVisibleProgress = (bool)Value;
        }

        object get_37_CommunicationButton_ProgressPercentage(object instance)
        {
            return ((QuataTix.Views.Controls.CommunicationButton)instance).ProgressPercentage;
        }
        void set_37_CommunicationButton_ProgressPercentage(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CommunicationButton)instance).ProgressPercentage = (double)Value;
        }

        object get_38_CommunicationButton_HasQueuedItem(object instance)
        {
            return ((QuataTix.Views.Controls.CommunicationButton)instance).HasQueuedItem;
        }
        void set_38_CommunicationButton_HasQueuedItem(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CommunicationButton)instance).HasQueuedItem = (bool)Value;
        }

        object get_39_CommunicationButton_QueuedCount(object instance)
        {
            return ((QuataTix.Views.Controls.CommunicationButton)instance).QueuedCount;
        }
        void set_39_CommunicationButton_QueuedCount(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CommunicationButton)instance).QueuedCount = (int)Value;
        }

        object get_40_CommunicationButton_UnreadCount(object instance)
        {
            return ((QuataTix.Views.Controls.CommunicationButton)instance).UnreadCount;
        }
        void set_40_CommunicationButton_UnreadCount(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CommunicationButton)instance).UnreadCount = (int)Value;
        }

        object get_41_CommunicationButton_UnreadCountBackground(object instance)
        {
            return ((QuataTix.Views.Controls.CommunicationButton)instance).UnreadCountBackground;
        }
        void set_41_CommunicationButton_UnreadCountBackground(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CommunicationButton)instance).UnreadCountBackground = (Windows.UI.Xaml.Media.Brush)Value;
        }

        object get_42_CommunicationButton_ShowCheckmarkOnAllSubmitted(object instance)
        {
            return ((QuataTix.Views.Controls.CommunicationButton)instance).ShowCheckmarkOnAllSubmitted;
        }
        void set_42_CommunicationButton_ShowCheckmarkOnAllSubmitted(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CommunicationButton)instance).ShowCheckmarkOnAllSubmitted = (bool)Value;
        }

        object get_43_CommunicationButton_UnreadCountBadgeVisibility(object instance)
        {
            return ((QuataTix.Views.Controls.CommunicationButton)instance).UnreadCountBadgeVisibility;
        }
        void set_43_CommunicationButton_UnreadCountBadgeVisibility(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CommunicationButton)instance).UnreadCountBadgeVisibility = (Windows.UI.Xaml.Visibility)Value;
        }

        object get_44_CommunicationButton_HitTestElement(object instance)
        {
            return ((QuataTix.Views.Controls.CommunicationButton)instance).HitTestElement;
        }

        object get_45_TrashBox_IsVisible(object instance)
        {
            return ((QuataTix.Views.Controls.TrashBox)instance).IsVisible;
        }
        void set_45_TrashBox_IsVisible(object instance, object Value)
        {
            ((QuataTix.Views.Controls.TrashBox)instance).IsVisible = (bool)Value;
        }

        object get_46_TrashBox_IsDragOver(object instance)
        {
            return ((QuataTix.Views.Controls.TrashBox)instance).IsDragOver;
        }
        void set_46_TrashBox_IsDragOver(object instance, object Value)
        {
            ((QuataTix.Views.Controls.TrashBox)instance).IsDragOver = (bool)Value;
        }

        object get_47_SeekSlider_Range(object instance)
        {
            return ((QuataTix.Views.Controls.SeekSlider)instance).Range;
        }
        void set_47_SeekSlider_Range(object instance, object Value)
        {
            ((QuataTix.Views.Controls.SeekSlider)instance).Range = (DravoNia.Foundation.Range)Value;
        }

        object get_48_SeekSlider_InPoint(object instance)
        {
            return ((QuataTix.Views.Controls.SeekSlider)instance).InPoint;
        }
        void set_48_SeekSlider_InPoint(object instance, object Value)
        {
            ((QuataTix.Views.Controls.SeekSlider)instance).InPoint = (double)Value;
        }

        object get_49_SeekSlider_OutPoint(object instance)
        {
            return ((QuataTix.Views.Controls.SeekSlider)instance).OutPoint;
        }
        void set_49_SeekSlider_OutPoint(object instance, object Value)
        {
            ((QuataTix.Views.Controls.SeekSlider)instance).OutPoint = (double)Value;
        }

        object get_50_SeekSlider_BeginSeekingCommand(object instance)
        {
            return ((QuataTix.Views.Controls.SeekSlider)instance).BeginSeekingCommand;
        }
        void set_50_SeekSlider_BeginSeekingCommand(object instance, object Value)
        {
            ((QuataTix.Views.Controls.SeekSlider)instance).BeginSeekingCommand = (global::System.Windows.Input.ICommand)Value;
        }

        object get_51_SeekSlider_EndSeekingCommand(object instance)
        {
            return ((QuataTix.Views.Controls.SeekSlider)instance).EndSeekingCommand;
        }
        void set_51_SeekSlider_EndSeekingCommand(object instance, object Value)
        {
            ((QuataTix.Views.Controls.SeekSlider)instance).EndSeekingCommand = (global::System.Windows.Input.ICommand)Value;
        }

        object get_52_SeekSlider_DecreaseGridLength(object instance)
        {
            return ((QuataTix.Views.Controls.SeekSlider)instance).DecreaseGridLength;
        }
        void set_52_SeekSlider_DecreaseGridLength(object instance, object Value)
        {
            ((QuataTix.Views.Controls.SeekSlider)instance).DecreaseGridLength = (Windows.UI.Xaml.GridLength)Value;
        }

        object get_53_SeekSlider_IncreaseGridLength(object instance)
        {
            return ((QuataTix.Views.Controls.SeekSlider)instance).IncreaseGridLength;
        }
        void set_53_SeekSlider_IncreaseGridLength(object instance, object Value)
        {
            ((QuataTix.Views.Controls.SeekSlider)instance).IncreaseGridLength = (Windows.UI.Xaml.GridLength)Value;
        }

        object get_54_SeekSlider_LeftAtInPointGridLength(object instance)
        {
            return ((QuataTix.Views.Controls.SeekSlider)instance).LeftAtInPointGridLength;
        }
        void set_54_SeekSlider_LeftAtInPointGridLength(object instance, object Value)
        {
            ((QuataTix.Views.Controls.SeekSlider)instance).LeftAtInPointGridLength = (Windows.UI.Xaml.GridLength)Value;
        }

        object get_55_SeekSlider_RightAtOutPointGridLength(object instance)
        {
            return ((QuataTix.Views.Controls.SeekSlider)instance).RightAtOutPointGridLength;
        }
        void set_55_SeekSlider_RightAtOutPointGridLength(object instance, object Value)
        {
            ((QuataTix.Views.Controls.SeekSlider)instance).RightAtOutPointGridLength = (Windows.UI.Xaml.GridLength)Value;
        }

        object get_56_SeekSlider_DecreaseInRangeGridLength(object instance)
        {
            return ((QuataTix.Views.Controls.SeekSlider)instance).DecreaseInRangeGridLength;
        }
        void set_56_SeekSlider_DecreaseInRangeGridLength(object instance, object Value)
        {
            ((QuataTix.Views.Controls.SeekSlider)instance).DecreaseInRangeGridLength = (Windows.UI.Xaml.GridLength)Value;
        }

        object get_57_SeekSlider_IncreaseInRangeGridLength(object instance)
        {
            return ((QuataTix.Views.Controls.SeekSlider)instance).IncreaseInRangeGridLength;
        }
        void set_57_SeekSlider_IncreaseInRangeGridLength(object instance, object Value)
        {
            ((QuataTix.Views.Controls.SeekSlider)instance).IncreaseInRangeGridLength = (Windows.UI.Xaml.GridLength)Value;
        }

        object get_58_VolumePeakMeter_IndicatorTransform(object instance)
        {
            return ((QuataTix.Views.Controls.VolumePeakMeter)instance).IndicatorTransform;
        }

        object get_59_VolumePeakMeter_CautionIndicatorTransform(object instance)
        {
            return ((QuataTix.Views.Controls.VolumePeakMeter)instance).CautionIndicatorTransform;
        }

        object get_60_VolumePeakMeter_WarningIndicatorTransform(object instance)
        {
            return ((QuataTix.Views.Controls.VolumePeakMeter)instance).WarningIndicatorTransform;
        }

        object get_61_VolumePeakMeter_PeakMeter(object instance)
        {
            return ((QuataTix.Views.Controls.VolumePeakMeter)instance).PeakMeter;
        }
        void set_61_VolumePeakMeter_PeakMeter(object instance, object Value)
        {
            ((QuataTix.Views.Controls.VolumePeakMeter)instance).PeakMeter = (double)Value;
        }

        object get_62_DocumentThumbnailView_IsReadOnly(object instance)
        {
            return ((QuataTix.Views.Controls.DocumentThumbnailView)instance).IsReadOnly;
        }
        void set_62_DocumentThumbnailView_IsReadOnly(object instance, object Value)
        {
            ((QuataTix.Views.Controls.DocumentThumbnailView)instance).IsReadOnly = (bool)Value;
        }

        object get_63_DocumentThumbnailView_DocumentThumbnailSource(object instance)
        {
            return ((QuataTix.Views.Controls.DocumentThumbnailView)instance).DocumentThumbnailSource;
        }
        void set_63_DocumentThumbnailView_DocumentThumbnailSource(object instance, object Value)
        {
            ((QuataTix.Views.Controls.DocumentThumbnailView)instance).DocumentThumbnailSource = Value;
        }

        object get_64_DocumentThumbnailView_ThumbnailTapCommand(object instance)
        {
            return ((QuataTix.Views.Controls.DocumentThumbnailView)instance).ThumbnailTapCommand;
        }
        void set_64_DocumentThumbnailView_ThumbnailTapCommand(object instance, object Value)
        {
            ((QuataTix.Views.Controls.DocumentThumbnailView)instance).ThumbnailTapCommand = (global::System.Windows.Input.ICommand)Value;
        }

        object get_65_DocumentThumbnailView_IsDownloading(object instance)
        {
            return ((QuataTix.Views.Controls.DocumentThumbnailView)instance).IsDownloading;
        }

        object get_66_DocumentThumbnailView_DownloadPercentage(object instance)
        {
            return ((QuataTix.Views.Controls.DocumentThumbnailView)instance).DownloadPercentage;
        }
        void set_66_DocumentThumbnailView_DownloadPercentage(object instance, object Value)
        {
            ((QuataTix.Views.Controls.DocumentThumbnailView)instance).DownloadPercentage = (double)Value;
        }

        object get_67_DocumentThumbnailView_PreparingImage(object instance)
        {
            return ((QuataTix.Views.Controls.DocumentThumbnailView)instance).PreparingImage;
        }

        object get_68_DocumentThumbnailView_LoadingState(object instance)
        {
            return ((QuataTix.Views.Controls.DocumentThumbnailView)instance).LoadingState;
        }

        object get_69_CardTextBox_TextAlignment(object instance)
        {
            return ((QuataTix.Views.Controls.CardTextBox)instance).TextAlignment;
        }
        void set_69_CardTextBox_TextAlignment(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CardTextBox)instance).TextAlignment = (Windows.UI.Xaml.TextAlignment)Value;
        }

        object get_70_CardTextBox_Stretch(object instance)
        {
            return ((QuataTix.Views.Controls.CardTextBox)instance).Stretch;
        }
        void set_70_CardTextBox_Stretch(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CardTextBox)instance).Stretch = (Windows.UI.Xaml.Media.Stretch)Value;
        }

        object get_71_CardTextBox_ContentSize(object instance)
        {
            return ((QuataTix.Views.Controls.CardTextBox)instance).ContentSize;
        }
        void set_71_CardTextBox_ContentSize(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CardTextBox)instance).ContentSize = (Windows.Foundation.Size)Value;
        }

        object get_72_CardTextBox_TargetSize(object instance)
        {
            return ((QuataTix.Views.Controls.CardTextBox)instance).TargetSize;
        }
        void set_72_CardTextBox_TargetSize(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CardTextBox)instance).TargetSize = (Windows.Foundation.Size)Value;
        }

        object get_73_CardTextBox_IsFocusRequested(object instance)
        {
            return ((QuataTix.Views.Controls.CardTextBox)instance).IsFocusRequested;
        }
        void set_73_CardTextBox_IsFocusRequested(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CardTextBox)instance).IsFocusRequested = (bool)Value;
        }

        object get_74_CardTextBox_ContentWidth(object instance)
        {
            return ((QuataTix.Views.Controls.CardTextBox)instance).ContentWidth;
        }
        void set_74_CardTextBox_ContentWidth(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CardTextBox)instance).ContentWidth = (double)Value;
        }

        object get_75_CardTextBox_ContentHeight(object instance)
        {
            return ((QuataTix.Views.Controls.CardTextBox)instance).ContentHeight;
        }
        void set_75_CardTextBox_ContentHeight(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CardTextBox)instance).ContentHeight = (double)Value;
        }

        object get_76_CardTextBox_Text(object instance)
        {
            return ((QuataTix.Views.Controls.CardTextBox)instance).Text;
        }
        void set_76_CardTextBox_Text(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CardTextBox)instance).Text = (string)Value;
        }

        object get_77_CardTextBox_InputBoxStyle(object instance)
        {
            return ((QuataTix.Views.Controls.CardTextBox)instance).InputBoxStyle;
        }
        void set_77_CardTextBox_InputBoxStyle(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CardTextBox)instance).InputBoxStyle = (Windows.UI.Xaml.Style)Value;
        }

        object get_78_CardTextBox_HasFocus(object instance)
        {
            return ((QuataTix.Views.Controls.CardTextBox)instance).HasFocus;
        }
        void set_78_CardTextBox_HasFocus(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CardTextBox)instance).HasFocus = (bool)Value;
        }

        object get_79_CardTextBox_IsActive(object instance)
        {
            return ((QuataTix.Views.Controls.CardTextBox)instance).IsActive;
        }
        void set_79_CardTextBox_IsActive(object instance, object Value)
        {
            ((QuataTix.Views.Controls.CardTextBox)instance).IsActive = (bool)Value;
        }

        object get_80_CardTextBox_ToggleFocusCommand(object instance)
        {
            return ((QuataTix.Views.Controls.CardTextBox)instance).ToggleFocusCommand;
        }

        object get_81_SlideshowControlView_TouchCommand(object instance)
        {
            return ((QuataTix.Views.Controls.SlideshowControlView)instance).TouchCommand;
        }
        void set_81_SlideshowControlView_TouchCommand(object instance, object Value)
        {
            ((QuataTix.Views.Controls.SlideshowControlView)instance).TouchCommand = (global::System.Windows.Input.ICommand)Value;
        }

        object get_82_SlideshowControlView_IsPlaying(object instance)
        {
            return ((QuataTix.Views.Controls.SlideshowControlView)instance).IsPlaying;
        }
    }
}
