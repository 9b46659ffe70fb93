#pragma warning disable 1591

namespace QuataTix.QuataTix_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        System.Collections.Generic.List<Windows.UI.Xaml.Markup.IXamlMetadataProvider> OtherProviders
        {
            get
            {
                if(_otherProviders == null)
                {
                    _otherProviders = new System.Collections.Generic.List<Windows.UI.Xaml.Markup.IXamlMetadataProvider>();
                    Windows.UI.Xaml.Markup.IXamlMetadataProvider xmlProvider;

                    xmlProvider = new Bing.Maps.Bing_Maps_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(xmlProvider);

                    xmlProvider = new DravoNia.UI.Desktop.DravoNia_UI_Desktop_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(xmlProvider);

                    xmlProvider = new DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(xmlProvider);

                    xmlProvider = new DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(xmlProvider);
                }
                return _otherProviders;
            }
        }

        private Windows.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForName(string typeName)
        {
            Windows.UI.Xaml.Markup.IXamlType xamlType = null;
            Windows.UI.Xaml.Markup.IXamlType notConstructableType = null;

            foreach (Windows.UI.Xaml.Markup.IXamlMetadataProvider provider in OtherProviders)
            {
                xamlType = provider.GetXamlType(typeName);
                if(xamlType != null)
                {
                    if(xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                    else
                    {
                        notConstructableType = xamlType;
                    }
                }
            }
            return notConstructableType;
        }

        private Windows.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForType(global::System.Type type)
        {
            Windows.UI.Xaml.Markup.IXamlType xamlType = null;
            Windows.UI.Xaml.Markup.IXamlType notConstructableType = null;

            foreach (Windows.UI.Xaml.Markup.IXamlMetadataProvider provider in OtherProviders)
            {
                xamlType = provider.GetXamlType(type);
                if(xamlType != null)
                {
                    if(xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                    else
                    {
                        notConstructableType = xamlType;
                    }
                }
            }
            return notConstructableType;
        }

        private object get_0_MvvmAppBase_IsSuspending(object instance)
        {
            return ((global::Prism.Windows.PrismApplication)instance).IsSuspending;
        }
        private object get_1_DateTimeFormatConverter_IsDateOnly(object instance)
        {
            return ((global::QuataTix.Converters.DateTimeFormatConverter)instance).IsDateOnly;
        }
        private void set_1_DateTimeFormatConverter_IsDateOnly(object instance, object Value)
        {
            ((global::QuataTix.Converters.DateTimeFormatConverter)instance).IsDateOnly = (bool)Value;
        }
        private object get_2_ClosedDateHeaderFormatter_IsDateOnly(object instance)
        {
            return ((global::QuataTix.Converters.ClosedDateHeaderFormatter)instance).IsDateOnly;
        }
        private void set_2_ClosedDateHeaderFormatter_IsDateOnly(object instance, object Value)
        {
            ((global::QuataTix.Converters.ClosedDateHeaderFormatter)instance).IsDateOnly = (bool)Value;
        }
        private object get_3_BooleanProxy_Value(object instance)
        {
            return ((global::DravoNia.UI.Lite.BooleanProxy)instance).Value;
        }
        private void set_3_BooleanProxy_Value(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.BooleanProxy)instance).Value = (bool)Value;
        }
        private object get_4_GradeStringConverter_IsShortString(object instance)
        {
            return ((global::QuataTix.Converters.GradeStringConverter)instance).IsShortString;
        }
        private void set_4_GradeStringConverter_IsShortString(object instance, object Value)
        {
            ((global::QuataTix.Converters.GradeStringConverter)instance).IsShortString = (bool)Value;
        }
        private object get_5_LiteProgressRing_IsActive(object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteProgressRing)instance).IsActive;
        }
        private void set_5_LiteProgressRing_IsActive(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.LiteProgressRing)instance).IsActive = (bool)Value;
        }
        private object get_6_LiteProgressRing_TemplateSettings(object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteProgressRing)instance).TemplateSettings;
        }
        private object get_7_VisualStateAwarePage_MinimalLayoutWidth(object instance)
        {
            return ((global::Prism.Windows.Mvvm.SessionStateAwarePage)instance).MinimalLayoutWidth;
        }
        private void set_7_VisualStateAwarePage_MinimalLayoutWidth(object instance, object Value)
        {
            ((global::Prism.Windows.Mvvm.SessionStateAwarePage)instance).MinimalLayoutWidth = (int)Value;
        }
        private object get_8_VisualStateAwarePage_GoBackCommand(object instance)
        {
            return ((global::Prism.Windows.Mvvm.SessionStateAwarePage)instance).GoBackCommand;
        }
        private void set_8_VisualStateAwarePage_GoBackCommand(object instance, object Value)
        {
            ((global::Prism.Windows.Mvvm.SessionStateAwarePage)instance).GoBackCommand = (global::Prism.Commands.DelegateCommand)Value;
        }
        private object get_9_ViewModelLocator_AutoWireViewModel(object instance)
        {
            return global::Prism.Windows.Mvvm.ViewModelLocator.GetAutoWireViewModel((global::Windows.UI.Xaml.DependencyObject)instance);
        }
        private void set_9_ViewModelLocator_AutoWireViewModel(object instance, object Value)
        {
            global::Prism.Windows.Mvvm.ViewModelLocator.SetAutoWireViewModel((global::Windows.UI.Xaml.DependencyObject)instance, (bool)Value);
        }
        private object get_10_Switch_Content(object instance)
        {
            return ((global::DravoNia.UI.Lite.Switch)instance).Content;
        }
        private void set_10_Switch_Content(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.Switch)instance).Content = Value;
        }
        private object get_11_Switch_IsChecked(object instance)
        {
            return ((global::DravoNia.UI.Lite.Switch)instance).IsChecked;
        }
        private void set_11_Switch_IsChecked(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.Switch)instance).IsChecked = (bool)Value;
        }
        private object get_12_Switch_CheckedContent(object instance)
        {
            return ((global::DravoNia.UI.Lite.Switch)instance).CheckedContent;
        }
        private void set_12_Switch_CheckedContent(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.Switch)instance).CheckedContent = Value;
        }
        private object get_13_AddCourseViewContentTemplateSelector_ListPageTemplate(object instance)
        {
            return ((global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance).ListPageTemplate;
        }
        private void set_13_AddCourseViewContentTemplateSelector_ListPageTemplate(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance).ListPageTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_14_AddCourseViewContentTemplateSelector_NewSubjectTemplate(object instance)
        {
            return ((global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance).NewSubjectTemplate;
        }
        private void set_14_AddCourseViewContentTemplateSelector_NewSubjectTemplate(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance).NewSubjectTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_15_AddCourseViewContentTemplateSelector_ConflictSubjectTemplate(object instance)
        {
            return ((global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance).ConflictSubjectTemplate;
        }
        private void set_15_AddCourseViewContentTemplateSelector_ConflictSubjectTemplate(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance).ConflictSubjectTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_16_AddCourseViewContentTemplateSelector_ConfirmPageTemplate(object instance)
        {
            return ((global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance).ConfirmPageTemplate;
        }
        private void set_16_AddCourseViewContentTemplateSelector_ConfirmPageTemplate(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance).ConfirmPageTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_17_AddCourseViewContentTemplateSelector_UnknownTemplate(object instance)
        {
            return ((global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance).UnknownTemplate;
        }
        private void set_17_AddCourseViewContentTemplateSelector_UnknownTemplate(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance).UnknownTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_18_AddCourseViewContentTemplateSelector_UserGroupListPageTemplate(object instance)
        {
            return ((global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance).UserGroupListPageTemplate;
        }
        private void set_18_AddCourseViewContentTemplateSelector_UserGroupListPageTemplate(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.AddCourseViewContentTemplateSelector)instance).UserGroupListPageTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_19_EdgeInOutPanel_Content(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).Content;
        }
        private void set_19_EdgeInOutPanel_Content(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).Content = Value;
        }
        private object get_20_EdgeInOutPanel_IsVisibleContent(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).IsVisibleContent;
        }
        private void set_20_EdgeInOutPanel_IsVisibleContent(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).IsVisibleContent = (bool)Value;
        }
        private object get_21_EdgeInOutPanel_IsDesignTimeVisible(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).IsDesignTimeVisible;
        }
        private void set_21_EdgeInOutPanel_IsDesignTimeVisible(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).IsDesignTimeVisible = (bool)Value;
        }
        private object get_22_EdgeInOutPanel_IsAnimationSuspended(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).IsAnimationSuspended;
        }
        private void set_22_EdgeInOutPanel_IsAnimationSuspended(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).IsAnimationSuspended = (bool)Value;
        }
        private object get_23_EdgeInOutPanel_Placement(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).Placement;
        }
        private void set_23_EdgeInOutPanel_Placement(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).Placement = (global::DravoNia.UI.Lite.EdgeInOutPlacement)Value;
        }
        private object get_24_EdgeInOutPanel_ReverseOut(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).ReverseOut;
        }
        private void set_24_EdgeInOutPanel_ReverseOut(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).ReverseOut = (bool)Value;
        }
        private object get_25_EdgeInOutPanel_VisibleLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).VisibleLength;
        }
        private object get_26_EdgeInOutPanel_VisibleState(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).VisibleState;
        }
        private object get_27_EdgeInOutPanel_NotifyVisibleStateCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).NotifyVisibleStateCommand;
        }
        private void set_27_EdgeInOutPanel_NotifyVisibleStateCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).NotifyVisibleStateCommand = (global::System.Windows.Input.ICommand)Value;
        }
        private object get_28_EdgeInOutPanel_EdgeInOutDuration(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).EdgeInOutDuration;
        }
        private void set_28_EdgeInOutPanel_EdgeInOutDuration(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).EdgeInOutDuration = (global::Windows.UI.Xaml.Duration)Value;
        }
        private object get_29_EdgeInOutPanel_ToggleVisibleContentCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).ToggleVisibleContentCommand;
        }
        private object get_30_DialogPanel_ContentTemplate(object instance)
        {
            return ((global::DravoNia.UI.Lite.DialogPanel)instance).ContentTemplate;
        }
        private void set_30_DialogPanel_ContentTemplate(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DialogPanel)instance).ContentTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_31_DialogPanel_ContentSource(object instance)
        {
            return ((global::DravoNia.UI.Lite.DialogPanel)instance).ContentSource;
        }
        private void set_31_DialogPanel_ContentSource(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DialogPanel)instance).ContentSource = Value;
        }
        private object get_32_DialogPanel_IsVisibleDialog(object instance)
        {
            return ((global::DravoNia.UI.Lite.DialogPanel)instance).IsVisibleDialog;
        }
        private void set_32_DialogPanel_IsVisibleDialog(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DialogPanel)instance).IsVisibleDialog = (bool)Value;
        }
        private object get_33_DialogPanel_IsShown(object instance)
        {
            return ((global::DravoNia.UI.Lite.DialogPanel)instance).IsShown;
        }
        private object get_34_DialogPanel_ContentTemplateSelector(object instance)
        {
            return ((global::DravoNia.UI.Lite.DialogPanel)instance).ContentTemplateSelector;
        }
        private void set_34_DialogPanel_ContentTemplateSelector(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DialogPanel)instance).ContentTemplateSelector = (global::Windows.UI.Xaml.Controls.DataTemplateSelector)Value;
        }
        private object get_35_DialogPanel_ContentRoot(object instance)
        {
            return ((global::DravoNia.UI.Lite.DialogPanel)instance).ContentRoot;
        }
        private object get_36_DialogPanel_HideWaitTimeSpan(object instance)
        {
            return ((global::DravoNia.UI.Lite.DialogPanel)instance).HideWaitTimeSpan;
        }
        private void set_36_DialogPanel_HideWaitTimeSpan(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DialogPanel)instance).HideWaitTimeSpan = (global::System.TimeSpan)Value;
        }
        private object get_893_FlipWizardView_SelectedIndex(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).SelectedIndex;
        }
        private void set_893_FlipWizardView_SelectedIndex(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlipWizardView)instance).SelectedIndex = (int)Value;
        }
        private object get_894_FlipWizardView_AvailableItemCount(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).AvailableItemCount;
        }
        private void set_894_FlipWizardView_AvailableItemCount(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlipWizardView)instance).AvailableItemCount = (int)Value;
        }
        private object get_895_FlipWizardView_IsReadOnly(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).IsReadOnly;
        }
        private void set_895_FlipWizardView_IsReadOnly(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlipWizardView)instance).IsReadOnly = (bool)Value;
        }
        private object get_37_NaturalProgressRing_IsActive(object instance)
        {
            return ((global::DravoNia.UI.Lite.NaturalProgressRing)instance).IsActive;
        }
        private void set_37_NaturalProgressRing_IsActive(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.NaturalProgressRing)instance).IsActive = (bool)Value;
        }
        private object get_38_PageStackView_StackDepth(object instance)
        {
            return ((global::DravoNia.UI.Lite.PageStackView)instance).StackDepth;
        }
        private void set_38_PageStackView_StackDepth(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PageStackView)instance).StackDepth = (int)Value;
        }
        private object get_39_PageStackView_Content1(object instance)
        {
            return ((global::DravoNia.UI.Lite.PageStackView)instance).Content1;
        }
        private void set_39_PageStackView_Content1(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PageStackView)instance).Content1 = Value;
        }
        private object get_40_PageStackView_Content2(object instance)
        {
            return ((global::DravoNia.UI.Lite.PageStackView)instance).Content2;
        }
        private void set_40_PageStackView_Content2(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PageStackView)instance).Content2 = Value;
        }
        private object get_41_PageStackView_ContentTemplate(object instance)
        {
            return ((global::DravoNia.UI.Lite.PageStackView)instance).ContentTemplate;
        }
        private void set_41_PageStackView_ContentTemplate(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PageStackView)instance).ContentTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_42_PageStackView_ContentTemplateSelector(object instance)
        {
            return ((global::DravoNia.UI.Lite.PageStackView)instance).ContentTemplateSelector;
        }
        private void set_42_PageStackView_ContentTemplateSelector(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PageStackView)instance).ContentTemplateSelector = (global::Windows.UI.Xaml.Controls.DataTemplateSelector)Value;
        }
        private object get_43_HeaderPanel_Part(object instance)
        {
            return global::DravoNia.UI.Lite.HeaderPanel.GetPart((global::Windows.UI.Xaml.DependencyObject)instance);
        }
        private void set_43_HeaderPanel_Part(object instance, object Value)
        {
            global::DravoNia.UI.Lite.HeaderPanel.SetPart((global::Windows.UI.Xaml.DependencyObject)instance, (global::DravoNia.UI.Lite.HeaderPart)Value);
        }
        private object get_44_PlaceResevePanel_BottomBackground(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).BottomBackground;
        }
        private void set_44_PlaceResevePanel_BottomBackground(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).BottomBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        private object get_45_PlaceResevePanel_TopBackground(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).TopBackground;
        }
        private void set_45_PlaceResevePanel_TopBackground(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).TopBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        private object get_46_PlaceResevePanel_LeftBackground(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).LeftBackground;
        }
        private void set_46_PlaceResevePanel_LeftBackground(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).LeftBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        private object get_47_PlaceResevePanel_RightBackground(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).RightBackground;
        }
        private void set_47_PlaceResevePanel_RightBackground(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).RightBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        private object get_48_PlaceResevePanel_BottomReservedHeight(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).BottomReservedHeight;
        }
        private void set_48_PlaceResevePanel_BottomReservedHeight(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).BottomReservedHeight = (double)Value;
        }
        private object get_49_PlaceResevePanel_TopReservedHeight(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).TopReservedHeight;
        }
        private void set_49_PlaceResevePanel_TopReservedHeight(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).TopReservedHeight = (double)Value;
        }
        private object get_50_PlaceResevePanel_LeftReservedWidth(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).LeftReservedWidth;
        }
        private void set_50_PlaceResevePanel_LeftReservedWidth(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).LeftReservedWidth = (double)Value;
        }
        private object get_51_PlaceResevePanel_RightReservedWidth(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).RightReservedWidth;
        }
        private void set_51_PlaceResevePanel_RightReservedWidth(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).RightReservedWidth = (double)Value;
        }
        private object get_52_PlaceResevePanel_PendingLeftLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).PendingLeftLength;
        }
        private object get_53_PlaceResevePanel_PendingTopLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).PendingTopLength;
        }
        private object get_54_PlaceResevePanel_PendingRightLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).PendingRightLength;
        }
        private object get_55_PlaceResevePanel_PendingBottomLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).PendingBottomLength;
        }
        private object get_56_PlaceResevePanel_PreviousLeftLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).PreviousLeftLength;
        }
        private object get_57_PlaceResevePanel_PreviousTopLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).PreviousTopLength;
        }
        private object get_58_PlaceResevePanel_PreviousRightLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).PreviousRightLength;
        }
        private object get_59_PlaceResevePanel_PreviousBottomLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).PreviousBottomLength;
        }
        private object get_60_PlaceResevePanel_CurrentLeftLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).CurrentLeftLength;
        }
        private object get_61_PlaceResevePanel_CurrentTopLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).CurrentTopLength;
        }
        private object get_62_PlaceResevePanel_CurrentRightLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).CurrentRightLength;
        }
        private object get_63_PlaceResevePanel_CurrentBottomLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).CurrentBottomLength;
        }
        private object get_64_PlaceResevePanel_IsAnimationSuspended(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).IsAnimationSuspended;
        }
        private void set_64_PlaceResevePanel_IsAnimationSuspended(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).IsAnimationSuspended = (bool)Value;
        }
        private object get_65_LiteListView_ItemClickCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteListView)instance).ItemClickCommand;
        }
        private void set_65_LiteListView_ItemClickCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.LiteListView)instance).ItemClickCommand = (global::System.Windows.Input.ICommand)Value;
        }
        private object get_66_LiteListView_CommandParameterConverter(object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteListView)instance).CommandParameterConverter;
        }
        private void set_66_LiteListView_CommandParameterConverter(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.LiteListView)instance).CommandParameterConverter = Value;
        }
        private object get_67_BrushSelector_CheckedBrush(object instance)
        {
            return ((global::DravoNia.UI.Lite.BrushSelector)instance).CheckedBrush;
        }
        private void set_67_BrushSelector_CheckedBrush(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.BrushSelector)instance).CheckedBrush = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        private object get_68_BrushSelector_UncheckedBrush(object instance)
        {
            return ((global::DravoNia.UI.Lite.BrushSelector)instance).UncheckedBrush;
        }
        private void set_68_BrushSelector_UncheckedBrush(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.BrushSelector)instance).UncheckedBrush = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        private object get_69_UIElementLocationPicker_Source(object instance)
        {
            return ((global::DravoNia.UI.Lite.UIElementLocationPicker)instance).Source;
        }
        private void set_69_UIElementLocationPicker_Source(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.UIElementLocationPicker)instance).Source = (global::Windows.UI.Xaml.UIElement)Value;
        }
        private object get_70_SubmitDocumentBrushProvider_AbsentBrush(object instance)
        {
            return ((global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance).AbsentBrush;
        }
        private void set_70_SubmitDocumentBrushProvider_AbsentBrush(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance).AbsentBrush = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        private object get_71_SubmitDocumentBrushProvider_HasNoDocumentBrush(object instance)
        {
            return ((global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance).HasNoDocumentBrush;
        }
        private void set_71_SubmitDocumentBrushProvider_HasNoDocumentBrush(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance).HasNoDocumentBrush = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        private object get_72_SubmitDocumentBrushProvider_HasDocumentBrush(object instance)
        {
            return ((global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance).HasDocumentBrush;
        }
        private void set_72_SubmitDocumentBrushProvider_HasDocumentBrush(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance).HasDocumentBrush = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        private object get_73_SubmitDocumentBrushProvider_InSubmission(object instance)
        {
            return ((global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance).InSubmission;
        }
        private void set_73_SubmitDocumentBrushProvider_InSubmission(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance).InSubmission = (bool)Value;
        }
        private object get_74_SubmitDocumentBrushProvider_HasDocument(object instance)
        {
            return ((global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance).HasDocument;
        }
        private void set_74_SubmitDocumentBrushProvider_HasDocument(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance).HasDocument = (bool)Value;
        }
        private object get_75_SubmitDocumentBrushProvider_IsMasked(object instance)
        {
            return ((global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance).IsMasked;
        }
        private void set_75_SubmitDocumentBrushProvider_IsMasked(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance).IsMasked = (bool)Value;
        }
        private object get_76_SubmitDocumentBrushProvider_HasNoDocumentMaskBrush(object instance)
        {
            return ((global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance).HasNoDocumentMaskBrush;
        }
        private void set_76_SubmitDocumentBrushProvider_HasNoDocumentMaskBrush(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance).HasNoDocumentMaskBrush = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        private object get_77_SubmitDocumentBrushProvider_HasDocumentMaskBrush(object instance)
        {
            return ((global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance).HasDocumentMaskBrush;
        }
        private void set_77_SubmitDocumentBrushProvider_HasDocumentMaskBrush(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance).HasDocumentMaskBrush = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        private object get_78_SubmitDocumentBrushProvider_CurrentBrush(object instance)
        {
            return ((global::QuataTix.Views.Controls.SubmitDocumentBrushProvider)instance).CurrentBrush;
        }
        private object get_79_DXThumbnailView2_ThumbnailSource(object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView2)instance).ThumbnailSource;
        }
        private void set_79_DXThumbnailView2_ThumbnailSource(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXThumbnailView2)instance).ThumbnailSource = Value;
        }
        private object get_80_DXThumbnailView2_AlwaysAsyncLoading(object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView2)instance).AlwaysAsyncLoading;
        }
        private void set_80_DXThumbnailView2_AlwaysAsyncLoading(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXThumbnailView2)instance).AlwaysAsyncLoading = (bool)Value;
        }
        private object get_81_DXThumbnailView2_Stretch(object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView2)instance).Stretch;
        }
        private void set_81_DXThumbnailView2_Stretch(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXThumbnailView2)instance).Stretch = (global::Windows.UI.Xaml.Media.Stretch)Value;
        }
        private object get_82_DXThumbnailView2_IsSuspendiing(object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView2)instance).IsSuspendiing;
        }
        private void set_82_DXThumbnailView2_IsSuspendiing(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXThumbnailView2)instance).IsSuspendiing = (bool)Value;
        }
        private object get_83_DXThumbnailView2_LoadingState(object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView2)instance).LoadingState;
        }
        private object get_84_LiteIntermediateProgressBar_IsActive(object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteIntermediateProgressBar)instance).IsActive;
        }
    }
}

#pragma warning restore 1591
