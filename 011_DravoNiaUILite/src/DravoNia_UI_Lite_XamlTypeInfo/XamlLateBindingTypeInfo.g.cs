namespace DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private global::Windows.UI.Xaml.Markup.IXamlMember CreateXamlMember(string longMemberName)
        {
            global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember xamlMember = null;
            switch (longMemberName)
            {
            case "DravoNia.UI.Lite.BrushSelector.UncheckedBrush":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.BrushSelector");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "UncheckedBrush", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_0_BrushSelector_UncheckedBrush;
                    xamlMember.Setter = set_0_BrushSelector_UncheckedBrush;
                    break;
                }

            case "DravoNia.UI.Lite.BrushSelector.CheckedBrush":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.BrushSelector");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CheckedBrush", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_1_BrushSelector_CheckedBrush;
                    xamlMember.Setter = set_1_BrushSelector_CheckedBrush;
                    break;
                }

            case "DravoNia.UI.Lite.AppBarCheckButton.IsChecked":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppBarCheckButton");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsChecked", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_2_AppBarCheckButton_IsChecked;
                    xamlMember.Setter = set_2_AppBarCheckButton_IsChecked;
                    break;
                }

            case "DravoNia.UI.Lite.Switch.Content":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.Switch");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Content", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_3_Switch_Content;
                    xamlMember.Setter = set_3_Switch_Content;
                    break;
                }

            case "DravoNia.UI.Lite.Switch.IsChecked":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.Switch");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsChecked", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_4_Switch_IsChecked;
                    xamlMember.Setter = set_4_Switch_IsChecked;
                    break;
                }

            case "DravoNia.UI.Lite.Switch.CheckedContent":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.Switch");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CheckedContent", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_5_Switch_CheckedContent;
                    xamlMember.Setter = set_5_Switch_CheckedContent;
                    break;
                }

            case "DravoNia.UI.Lite.CheckButton.IsChecked":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.CheckButton");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsChecked", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_6_CheckButton_IsChecked;
                    xamlMember.Setter = set_6_CheckButton_IsChecked;
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutPanel.Content":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Content", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_7_EdgeInOutPanel_Content;
                    xamlMember.Setter = set_7_EdgeInOutPanel_Content;
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutPanel.Placement":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Placement", "DravoNia.UI.Lite.EdgeInOutPlacement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_8_EdgeInOutPanel_Placement;
                    xamlMember.Setter = set_8_EdgeInOutPanel_Placement;
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutPanel.IsVisibleContent":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsVisibleContent", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_9_EdgeInOutPanel_IsVisibleContent;
                    xamlMember.Setter = set_9_EdgeInOutPanel_IsVisibleContent;
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutPanel.NotifyVisibleStateCommand":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "NotifyVisibleStateCommand", "System.Windows.Input.ICommand");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_10_EdgeInOutPanel_NotifyVisibleStateCommand;
                    xamlMember.Setter = set_10_EdgeInOutPanel_NotifyVisibleStateCommand;
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutPanel.IsAnimationSuspended":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsAnimationSuspended", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_11_EdgeInOutPanel_IsAnimationSuspended;
                    xamlMember.Setter = set_11_EdgeInOutPanel_IsAnimationSuspended;
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutPanel.EdgeInOutDuration":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "EdgeInOutDuration", "Windows.UI.Xaml.Duration");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_12_EdgeInOutPanel_EdgeInOutDuration;
                    xamlMember.Setter = set_12_EdgeInOutPanel_EdgeInOutDuration;
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutPanel.IsDesignTimeVisible":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsDesignTimeVisible", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_13_EdgeInOutPanel_IsDesignTimeVisible;
                    xamlMember.Setter = set_13_EdgeInOutPanel_IsDesignTimeVisible;
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutPanel.ReverseOut":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ReverseOut", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_14_EdgeInOutPanel_ReverseOut;
                    xamlMember.Setter = set_14_EdgeInOutPanel_ReverseOut;
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutPanel.VisibleLength":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "VisibleLength", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_15_EdgeInOutPanel_VisibleLength;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutPanel.VisibleState":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "VisibleState", "DravoNia.UI.Lite.VisibleState");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_16_EdgeInOutPanel_VisibleState;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutPanel.ToggleVisibleContentCommand":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ToggleVisibleContentCommand", "System.Windows.Input.ICommand");
                    xamlMember.Getter = get_17_EdgeInOutPanel_ToggleVisibleContentCommand;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.Content":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Content", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_18_FadeInOutPanel_Content;
                    xamlMember.Setter = set_18_FadeInOutPanel_Content;
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.IsVisibleContent":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsVisibleContent", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_19_FadeInOutPanel_IsVisibleContent;
                    xamlMember.Setter = set_19_FadeInOutPanel_IsVisibleContent;
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.UseTransitions":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "UseTransitions", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_20_FadeInOutPanel_UseTransitions;
                    xamlMember.Setter = set_20_FadeInOutPanel_UseTransitions;
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.IsDesignTimeVisible":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsDesignTimeVisible", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_21_FadeInOutPanel_IsDesignTimeVisible;
                    xamlMember.Setter = set_21_FadeInOutPanel_IsDesignTimeVisible;
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.CurrentOpacity":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CurrentOpacity", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_22_FadeInOutPanel_CurrentOpacity;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.TargetOpacity":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TargetOpacity", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_23_FadeInOutPanel_TargetOpacity;
                    xamlMember.Setter = set_23_FadeInOutPanel_TargetOpacity;
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.FadeInDuration":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "FadeInDuration", "TimeSpan");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_24_FadeInOutPanel_FadeInDuration;
                    xamlMember.Setter = set_24_FadeInOutPanel_FadeInDuration;
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.FadeInDurationWithDelay":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "FadeInDurationWithDelay", "Windows.UI.Xaml.Duration");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_25_FadeInOutPanel_FadeInDurationWithDelay;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.FadeInBeginTime":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "FadeInBeginTime", "Windows.UI.Xaml.Media.Animation.KeyTime");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_26_FadeInOutPanel_FadeInBeginTime;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.FadeInEndTime":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "FadeInEndTime", "Windows.UI.Xaml.Media.Animation.KeyTime");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_27_FadeInOutPanel_FadeInEndTime;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.FadeInDelay":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "FadeInDelay", "TimeSpan");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_28_FadeInOutPanel_FadeInDelay;
                    xamlMember.Setter = set_28_FadeInOutPanel_FadeInDelay;
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.FadeOutDuration":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "FadeOutDuration", "TimeSpan");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_29_FadeInOutPanel_FadeOutDuration;
                    xamlMember.Setter = set_29_FadeInOutPanel_FadeOutDuration;
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.FadeOutDurationWithDelay":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "FadeOutDurationWithDelay", "Windows.UI.Xaml.Duration");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_30_FadeInOutPanel_FadeOutDurationWithDelay;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.FadeOutBeginTime":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "FadeOutBeginTime", "Windows.UI.Xaml.Media.Animation.KeyTime");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_31_FadeInOutPanel_FadeOutBeginTime;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.FadeOutEndTime":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "FadeOutEndTime", "Windows.UI.Xaml.Media.Animation.KeyTime");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_32_FadeInOutPanel_FadeOutEndTime;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.FadeOutDelay":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "FadeOutDelay", "TimeSpan");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_33_FadeInOutPanel_FadeOutDelay;
                    xamlMember.Setter = set_33_FadeInOutPanel_FadeOutDelay;
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.IsPlaceReserved":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsPlaceReserved", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_34_FadeInOutPanel_IsPlaceReserved;
                    xamlMember.Setter = set_34_FadeInOutPanel_IsPlaceReserved;
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.ToggleVisibleContentCommand":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ToggleVisibleContentCommand", "System.Windows.Input.ICommand");
                    xamlMember.Getter = get_35_FadeInOutPanel_ToggleVisibleContentCommand;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.InitialAnimation":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "InitialAnimation", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_36_FadeInOutPanel_InitialAnimation;
                    xamlMember.Setter = set_36_FadeInOutPanel_InitialAnimation;
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.VisibleWidth":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "VisibleWidth", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_37_FadeInOutPanel_VisibleWidth;
                    xamlMember.Setter = set_37_FadeInOutPanel_VisibleWidth;
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.VisibleHeight":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "VisibleHeight", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_38_FadeInOutPanel_VisibleHeight;
                    xamlMember.Setter = set_38_FadeInOutPanel_VisibleHeight;
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutPanel.InVisible":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "InVisible", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_39_FadeInOutPanel_InVisible;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.EnsureSizePanel.EnsureWidth":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EnsureSizePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "EnsureWidth", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_40_EnsureSizePanel_EnsureWidth;
                    xamlMember.Setter = set_40_EnsureSizePanel_EnsureWidth;
                    break;
                }

            case "DravoNia.UI.Lite.EnsureSizePanel.EnsureHeight":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EnsureSizePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "EnsureHeight", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_41_EnsureSizePanel_EnsureHeight;
                    xamlMember.Setter = set_41_EnsureSizePanel_EnsureHeight;
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.BottomBackground":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "BottomBackground", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_42_PlaceResevePanel_BottomBackground;
                    xamlMember.Setter = set_42_PlaceResevePanel_BottomBackground;
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.TopBackground":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TopBackground", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_43_PlaceResevePanel_TopBackground;
                    xamlMember.Setter = set_43_PlaceResevePanel_TopBackground;
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.LeftBackground":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "LeftBackground", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_44_PlaceResevePanel_LeftBackground;
                    xamlMember.Setter = set_44_PlaceResevePanel_LeftBackground;
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.RightBackground":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "RightBackground", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_45_PlaceResevePanel_RightBackground;
                    xamlMember.Setter = set_45_PlaceResevePanel_RightBackground;
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.BottomReservedHeight":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "BottomReservedHeight", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_46_PlaceResevePanel_BottomReservedHeight;
                    xamlMember.Setter = set_46_PlaceResevePanel_BottomReservedHeight;
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.TopReservedHeight":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TopReservedHeight", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_47_PlaceResevePanel_TopReservedHeight;
                    xamlMember.Setter = set_47_PlaceResevePanel_TopReservedHeight;
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.LeftReservedWidth":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "LeftReservedWidth", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_48_PlaceResevePanel_LeftReservedWidth;
                    xamlMember.Setter = set_48_PlaceResevePanel_LeftReservedWidth;
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.RightReservedWidth":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "RightReservedWidth", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_49_PlaceResevePanel_RightReservedWidth;
                    xamlMember.Setter = set_49_PlaceResevePanel_RightReservedWidth;
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.PendingLeftLength":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PendingLeftLength", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_50_PlaceResevePanel_PendingLeftLength;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.PendingTopLength":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PendingTopLength", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_51_PlaceResevePanel_PendingTopLength;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.PendingRightLength":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PendingRightLength", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_52_PlaceResevePanel_PendingRightLength;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.PendingBottomLength":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PendingBottomLength", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_53_PlaceResevePanel_PendingBottomLength;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.PreviousLeftLength":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PreviousLeftLength", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_54_PlaceResevePanel_PreviousLeftLength;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.PreviousTopLength":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PreviousTopLength", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_55_PlaceResevePanel_PreviousTopLength;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.PreviousRightLength":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PreviousRightLength", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_56_PlaceResevePanel_PreviousRightLength;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.PreviousBottomLength":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PreviousBottomLength", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_57_PlaceResevePanel_PreviousBottomLength;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.CurrentLeftLength":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CurrentLeftLength", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_58_PlaceResevePanel_CurrentLeftLength;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.CurrentTopLength":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CurrentTopLength", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_59_PlaceResevePanel_CurrentTopLength;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.CurrentRightLength":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CurrentRightLength", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_60_PlaceResevePanel_CurrentRightLength;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.CurrentBottomLength":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CurrentBottomLength", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_61_PlaceResevePanel_CurrentBottomLength;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PlaceResevePanel.IsAnimationSuspended":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsAnimationSuspended", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_62_PlaceResevePanel_IsAnimationSuspended;
                    xamlMember.Setter = set_62_PlaceResevePanel_IsAnimationSuspended;
                    break;
                }

            case "DravoNia.UI.Lite.SlidePanel.EnsureWidth":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlidePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "EnsureWidth", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_63_SlidePanel_EnsureWidth;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.SlidePanel.EnsureHeight":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlidePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "EnsureHeight", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_64_SlidePanel_EnsureHeight;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.SlidePanel.IsContentClipping":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlidePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsContentClipping", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_65_SlidePanel_IsContentClipping;
                    xamlMember.Setter = set_65_SlidePanel_IsContentClipping;
                    break;
                }

            case "DravoNia.UI.Lite.SlidePanel.ContentClip":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlidePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentClip", "Windows.UI.Xaml.Media.RectangleGeometry");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_66_SlidePanel_ContentClip;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.SlidePanel.IsAnimationSuspended":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlidePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsAnimationSuspended", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_67_SlidePanel_IsAnimationSuspended;
                    xamlMember.Setter = set_67_SlidePanel_IsAnimationSuspended;
                    break;
                }

            case "DravoNia.UI.Lite.SlidePanel.SlideLength":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlidePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "SlideLength", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_68_SlidePanel_SlideLength;
                    xamlMember.Setter = set_68_SlidePanel_SlideLength;
                    break;
                }

            case "DravoNia.UI.Lite.SlidePanel.Direction":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlidePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Direction", "DravoNia.UI.Lite.SlideDirection");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_69_SlidePanel_Direction;
                    xamlMember.Setter = set_69_SlidePanel_Direction;
                    break;
                }

            case "DravoNia.UI.Lite.SlidePanel.PendingTranslateX":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlidePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PendingTranslateX", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_70_SlidePanel_PendingTranslateX;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.SlidePanel.PendingTranslateY":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlidePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PendingTranslateY", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_71_SlidePanel_PendingTranslateY;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.SlidePanel.PreviousTranslateX":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlidePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PreviousTranslateX", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_72_SlidePanel_PreviousTranslateX;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.SlidePanel.PreviousTranslateY":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlidePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PreviousTranslateY", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_73_SlidePanel_PreviousTranslateY;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.SlidePanel.CurrentTranslateX":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlidePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CurrentTranslateX", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_74_SlidePanel_CurrentTranslateX;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.SlidePanel.CurrentTranslateY":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlidePanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CurrentTranslateY", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_75_SlidePanel_CurrentTranslateY;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PageStackView.ContentTemplate":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PageStackView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentTemplate", "Windows.UI.Xaml.DataTemplate");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_76_PageStackView_ContentTemplate;
                    xamlMember.Setter = set_76_PageStackView_ContentTemplate;
                    break;
                }

            case "DravoNia.UI.Lite.PageStackView.ContentTemplateSelector":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PageStackView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentTemplateSelector", "Windows.UI.Xaml.Controls.DataTemplateSelector");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_77_PageStackView_ContentTemplateSelector;
                    xamlMember.Setter = set_77_PageStackView_ContentTemplateSelector;
                    break;
                }

            case "DravoNia.UI.Lite.PageStackView.Content1":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PageStackView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Content1", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_78_PageStackView_Content1;
                    xamlMember.Setter = set_78_PageStackView_Content1;
                    break;
                }

            case "DravoNia.UI.Lite.PageStackView.Content2":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PageStackView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Content2", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_79_PageStackView_Content2;
                    xamlMember.Setter = set_79_PageStackView_Content2;
                    break;
                }

            case "DravoNia.UI.Lite.PageStackView.StackDepth":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PageStackView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "StackDepth", "Int32");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_80_PageStackView_StackDepth;
                    xamlMember.Setter = set_80_PageStackView_StackDepth;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.Content":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Content", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_81_AppPanel_Content;
                    xamlMember.Setter = set_81_AppPanel_Content;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.TopBarBackground":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TopBarBackground", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_82_AppPanel_TopBarBackground;
                    xamlMember.Setter = set_82_AppPanel_TopBarBackground;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.TopBarBorderBrush":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TopBarBorderBrush", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_83_AppPanel_TopBarBorderBrush;
                    xamlMember.Setter = set_83_AppPanel_TopBarBorderBrush;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.TopBarBorderThickness":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TopBarBorderThickness", "Windows.UI.Xaml.Thickness");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_84_AppPanel_TopBarBorderThickness;
                    xamlMember.Setter = set_84_AppPanel_TopBarBorderThickness;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.TopBarPadding":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TopBarPadding", "Windows.UI.Xaml.Thickness");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_85_AppPanel_TopBarPadding;
                    xamlMember.Setter = set_85_AppPanel_TopBarPadding;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.TopBarHorizontalContentAlignment":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TopBarHorizontalContentAlignment", "Windows.UI.Xaml.HorizontalAlignment");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_86_AppPanel_TopBarHorizontalContentAlignment;
                    xamlMember.Setter = set_86_AppPanel_TopBarHorizontalContentAlignment;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.TopBarVerticalContentAlignment":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TopBarVerticalContentAlignment", "Windows.UI.Xaml.VerticalAlignment");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_87_AppPanel_TopBarVerticalContentAlignment;
                    xamlMember.Setter = set_87_AppPanel_TopBarVerticalContentAlignment;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.BottomBarBackground":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "BottomBarBackground", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_88_AppPanel_BottomBarBackground;
                    xamlMember.Setter = set_88_AppPanel_BottomBarBackground;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.BottomBarBorderBrush":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "BottomBarBorderBrush", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_89_AppPanel_BottomBarBorderBrush;
                    xamlMember.Setter = set_89_AppPanel_BottomBarBorderBrush;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.BottomBarBorderThickness":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "BottomBarBorderThickness", "Windows.UI.Xaml.Thickness");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_90_AppPanel_BottomBarBorderThickness;
                    xamlMember.Setter = set_90_AppPanel_BottomBarBorderThickness;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.BottomBarPadding":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "BottomBarPadding", "Windows.UI.Xaml.Thickness");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_91_AppPanel_BottomBarPadding;
                    xamlMember.Setter = set_91_AppPanel_BottomBarPadding;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.BottomBarHorizontalContentAlignment":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "BottomBarHorizontalContentAlignment", "Windows.UI.Xaml.HorizontalAlignment");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_92_AppPanel_BottomBarHorizontalContentAlignment;
                    xamlMember.Setter = set_92_AppPanel_BottomBarHorizontalContentAlignment;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.BottomBarVerticalContentAlignment":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "BottomBarVerticalContentAlignment", "Windows.UI.Xaml.VerticalAlignment");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_93_AppPanel_BottomBarVerticalContentAlignment;
                    xamlMember.Setter = set_93_AppPanel_BottomBarVerticalContentAlignment;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.TopBar":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TopBar", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_94_AppPanel_TopBar;
                    xamlMember.Setter = set_94_AppPanel_TopBar;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.IsTopBarOpen":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsTopBarOpen", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_95_AppPanel_IsTopBarOpen;
                    xamlMember.Setter = set_95_AppPanel_IsTopBarOpen;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.BottomBar":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "BottomBar", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_96_AppPanel_BottomBar;
                    xamlMember.Setter = set_96_AppPanel_BottomBar;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.IsBottomBarOpen":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsBottomBarOpen", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_97_AppPanel_IsBottomBarOpen;
                    xamlMember.Setter = set_97_AppPanel_IsBottomBarOpen;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.ContentPadding":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentPadding", "Windows.UI.Xaml.Thickness");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_98_AppPanel_ContentPadding;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.TopBarVisibleHeight":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TopBarVisibleHeight", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_99_AppPanel_TopBarVisibleHeight;
                    xamlMember.Setter = set_99_AppPanel_TopBarVisibleHeight;
                    break;
                }

            case "DravoNia.UI.Lite.AppPanel.BottomBarVisibleHeight":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "BottomBarVisibleHeight", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_100_AppPanel_BottomBarVisibleHeight;
                    xamlMember.Setter = set_100_AppPanel_BottomBarVisibleHeight;
                    break;
                }

            case "DravoNia.UI.Lite.SpotlightPanel.SpotlightX":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SpotlightPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "SpotlightX", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_101_SpotlightPanel_SpotlightX;
                    xamlMember.Setter = set_101_SpotlightPanel_SpotlightX;
                    break;
                }

            case "DravoNia.UI.Lite.SpotlightPanel.SpotlightY":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SpotlightPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "SpotlightY", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_102_SpotlightPanel_SpotlightY;
                    xamlMember.Setter = set_102_SpotlightPanel_SpotlightY;
                    break;
                }

            case "DravoNia.UI.Lite.SpotlightPanel.SpotlightWidth":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SpotlightPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "SpotlightWidth", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_103_SpotlightPanel_SpotlightWidth;
                    xamlMember.Setter = set_103_SpotlightPanel_SpotlightWidth;
                    break;
                }

            case "DravoNia.UI.Lite.SpotlightPanel.SpotlightHeight":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SpotlightPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "SpotlightHeight", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_104_SpotlightPanel_SpotlightHeight;
                    xamlMember.Setter = set_104_SpotlightPanel_SpotlightHeight;
                    break;
                }

            case "DravoNia.UI.Lite.SpotlightPanel.IsLighting":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SpotlightPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsLighting", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_105_SpotlightPanel_IsLighting;
                    xamlMember.Setter = set_105_SpotlightPanel_IsLighting;
                    break;
                }

            case "DravoNia.UI.Lite.SpotlightPanel.SpotlightBrush":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SpotlightPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "SpotlightBrush", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_106_SpotlightPanel_SpotlightBrush;
                    xamlMember.Setter = set_106_SpotlightPanel_SpotlightBrush;
                    break;
                }

            case "DravoNia.UI.Lite.InfoBox.EnsureWidth":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.InfoBox");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "EnsureWidth", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_107_InfoBox_EnsureWidth;
                    xamlMember.Setter = set_107_InfoBox_EnsureWidth;
                    break;
                }

            case "DravoNia.UI.Lite.InfoBox.EnsureHalfWidth":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.InfoBox");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "EnsureHalfWidth", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_108_InfoBox_EnsureHalfWidth;
                    xamlMember.Setter = set_108_InfoBox_EnsureHalfWidth;
                    break;
                }

            case "DravoNia.UI.Lite.InfoBox.EnsureHeight":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.InfoBox");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "EnsureHeight", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_109_InfoBox_EnsureHeight;
                    xamlMember.Setter = set_109_InfoBox_EnsureHeight;
                    break;
                }

            case "DravoNia.UI.Lite.InfoBoxAnchor.InfoBox":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.InfoBoxAnchor");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "InfoBox", "DravoNia.UI.Lite.InfoBox");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_110_InfoBoxAnchor_InfoBox;
                    xamlMember.Setter = set_110_InfoBoxAnchor_InfoBox;
                    break;
                }

            case "DravoNia.UI.Lite.InfoBoxAnchor.Placement":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.InfoBoxAnchor");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Placement", "DravoNia.UI.Lite.InfoBoxPlacement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_111_InfoBoxAnchor_Placement;
                    xamlMember.Setter = set_111_InfoBoxAnchor_Placement;
                    break;
                }

            case "DravoNia.UI.Lite.FillBox.ContentSize":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FillBox");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentSize", "Windows.Foundation.Size");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_112_FillBox_ContentSize;
                    xamlMember.Setter = set_112_FillBox_ContentSize;
                    break;
                }

            case "DravoNia.UI.Lite.FillBox.TargetSize":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FillBox");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TargetSize", "Windows.Foundation.Size");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_113_FillBox_TargetSize;
                    xamlMember.Setter = set_113_FillBox_TargetSize;
                    break;
                }

            case "DravoNia.UI.Lite.FillBox.ClipRect":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FillBox");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ClipRect", "Windows.Foundation.Rect");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_114_FillBox_ClipRect;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.FillBox.ViewTransform":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FillBox");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ViewTransform", "Windows.UI.Xaml.Media.MatrixTransform");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_115_FillBox_ViewTransform;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.FillBox.Stretch":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FillBox");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Stretch", "Windows.UI.Xaml.Media.Stretch");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_116_FillBox_Stretch;
                    xamlMember.Setter = set_116_FillBox_Stretch;
                    break;
                }

            case "DravoNia.UI.Lite.LiteTextBox.Text":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.LiteTextBox");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Text", "String");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_117_LiteTextBox_Text;
                    xamlMember.Setter = set_117_LiteTextBox_Text;
                    break;
                }

            case "DravoNia.UI.Lite.LiteTextBox.TextAlignment":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.LiteTextBox");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TextAlignment", "Windows.UI.Xaml.TextAlignment");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_118_LiteTextBox_TextAlignment;
                    xamlMember.Setter = set_118_LiteTextBox_TextAlignment;
                    break;
                }

            case "DravoNia.UI.Lite.LiteTextBox.SelectionHighlightColor":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.LiteTextBox");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "SelectionHighlightColor", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_119_LiteTextBox_SelectionHighlightColor;
                    xamlMember.Setter = set_119_LiteTextBox_SelectionHighlightColor;
                    break;
                }

            case "DravoNia.UI.Lite.LiteTextBox.TextWrapping":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.LiteTextBox");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TextWrapping", "Windows.UI.Xaml.TextWrapping");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_120_LiteTextBox_TextWrapping;
                    xamlMember.Setter = set_120_LiteTextBox_TextWrapping;
                    break;
                }

            case "DravoNia.UI.Lite.LiteTextBox.HasFocus":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.LiteTextBox");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "HasFocus", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_121_LiteTextBox_HasFocus;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.LiteTextBox.IsFocusRequested":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.LiteTextBox");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsFocusRequested", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_122_LiteTextBox_IsFocusRequested;
                    xamlMember.Setter = set_122_LiteTextBox_IsFocusRequested;
                    break;
                }

            case "DravoNia.UI.Lite.LiteTextBox.LineHeightRatio":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.LiteTextBox");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "LineHeightRatio", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_123_LiteTextBox_LineHeightRatio;
                    xamlMember.Setter = set_123_LiteTextBox_LineHeightRatio;
                    break;
                }

            case "DravoNia.UI.Lite.LiteTextBox.IsActive":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.LiteTextBox");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsActive", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_124_LiteTextBox_IsActive;
                    xamlMember.Setter = set_124_LiteTextBox_IsActive;
                    break;
                }

            case "DravoNia.UI.Lite.DialogPanel.ContentTemplate":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.DialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentTemplate", "Windows.UI.Xaml.DataTemplate");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_125_DialogPanel_ContentTemplate;
                    xamlMember.Setter = set_125_DialogPanel_ContentTemplate;
                    break;
                }

            case "DravoNia.UI.Lite.DialogPanel.IsVisibleDialog":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.DialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsVisibleDialog", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_126_DialogPanel_IsVisibleDialog;
                    xamlMember.Setter = set_126_DialogPanel_IsVisibleDialog;
                    break;
                }

            case "DravoNia.UI.Lite.DialogPanel.ContentSource":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.DialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentSource", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_127_DialogPanel_ContentSource;
                    xamlMember.Setter = set_127_DialogPanel_ContentSource;
                    break;
                }

            case "DravoNia.UI.Lite.DialogPanel.IsShown":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.DialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsShown", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_128_DialogPanel_IsShown;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.DialogPanel.ContentTemplateSelector":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.DialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentTemplateSelector", "Windows.UI.Xaml.Controls.DataTemplateSelector");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_129_DialogPanel_ContentTemplateSelector;
                    xamlMember.Setter = set_129_DialogPanel_ContentTemplateSelector;
                    break;
                }

            case "DravoNia.UI.Lite.DialogPanel.ContentRoot":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.DialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentRoot", "Windows.UI.Xaml.FrameworkElement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_130_DialogPanel_ContentRoot;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.DialogPanel.HideWaitTimeSpan":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.DialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "HideWaitTimeSpan", "TimeSpan");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_131_DialogPanel_HideWaitTimeSpan;
                    xamlMember.Setter = set_131_DialogPanel_HideWaitTimeSpan;
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.ContentTemplate":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentTemplate", "Windows.UI.Xaml.DataTemplate");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_132_EdgeInOutDialogPanel_ContentTemplate;
                    xamlMember.Setter = set_132_EdgeInOutDialogPanel_ContentTemplate;
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.ContentBackground":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentBackground", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_133_EdgeInOutDialogPanel_ContentBackground;
                    xamlMember.Setter = set_133_EdgeInOutDialogPanel_ContentBackground;
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.Placement":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Placement", "DravoNia.UI.Lite.EdgeInOutPlacement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_134_EdgeInOutDialogPanel_Placement;
                    xamlMember.Setter = set_134_EdgeInOutDialogPanel_Placement;
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.IsAnimationSuspended":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsAnimationSuspended", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_135_EdgeInOutDialogPanel_IsAnimationSuspended;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.IsVisibleDialog":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsVisibleDialog", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_136_EdgeInOutDialogPanel_IsVisibleDialog;
                    xamlMember.Setter = set_136_EdgeInOutDialogPanel_IsVisibleDialog;
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.ContentSource":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentSource", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_137_EdgeInOutDialogPanel_ContentSource;
                    xamlMember.Setter = set_137_EdgeInOutDialogPanel_ContentSource;
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.ContentTemplateSelector":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentTemplateSelector", "Windows.UI.Xaml.Controls.DataTemplateSelector");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_138_EdgeInOutDialogPanel_ContentTemplateSelector;
                    xamlMember.Setter = set_138_EdgeInOutDialogPanel_ContentTemplateSelector;
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.ContentRoot":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentRoot", "Windows.UI.Xaml.FrameworkElement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_139_EdgeInOutDialogPanel_ContentRoot;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.OnVisibleStateChangedCommand":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "OnVisibleStateChangedCommand", "System.Windows.Input.ICommand");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_140_EdgeInOutDialogPanel_OnVisibleStateChangedCommand;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.EdgeInOutDuration":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "EdgeInOutDuration", "Windows.UI.Xaml.Duration");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_141_EdgeInOutDialogPanel_EdgeInOutDuration;
                    xamlMember.Setter = set_141_EdgeInOutDialogPanel_EdgeInOutDuration;
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutDialogPanel.ContentTemplate":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentTemplate", "Windows.UI.Xaml.DataTemplate");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_142_FadeInOutDialogPanel_ContentTemplate;
                    xamlMember.Setter = set_142_FadeInOutDialogPanel_ContentTemplate;
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutDialogPanel.IsAnimationSuspended":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsAnimationSuspended", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_143_FadeInOutDialogPanel_IsAnimationSuspended;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutDialogPanel.IsVisibleDialog":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsVisibleDialog", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_144_FadeInOutDialogPanel_IsVisibleDialog;
                    xamlMember.Setter = set_144_FadeInOutDialogPanel_IsVisibleDialog;
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutDialogPanel.ContentSource":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentSource", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_145_FadeInOutDialogPanel_ContentSource;
                    xamlMember.Setter = set_145_FadeInOutDialogPanel_ContentSource;
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutDialogPanel.ContentTemplateSelector":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentTemplateSelector", "Windows.UI.Xaml.Controls.DataTemplateSelector");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_146_FadeInOutDialogPanel_ContentTemplateSelector;
                    xamlMember.Setter = set_146_FadeInOutDialogPanel_ContentTemplateSelector;
                    break;
                }

            case "DravoNia.UI.Lite.FadeInOutDialogPanel.ContentRoot":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentRoot", "Windows.UI.Xaml.FrameworkElement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_147_FadeInOutDialogPanel_ContentRoot;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.TapPanel.TapCommand":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.TapPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TapCommand", "System.Windows.Input.ICommand");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_148_TapPanel_TapCommand;
                    xamlMember.Setter = set_148_TapPanel_TapCommand;
                    break;
                }

            case "DravoNia.UI.Lite.LiteProgressRing.IsActive":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.LiteProgressRing");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsActive", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_149_LiteProgressRing_IsActive;
                    xamlMember.Setter = set_149_LiteProgressRing_IsActive;
                    break;
                }

            case "DravoNia.UI.Lite.LiteProgressRing.TemplateSettings":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.LiteProgressRing");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TemplateSettings", "DravoNia.UI.Lite.LiteProgressRingTemplateSettings");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_150_LiteProgressRing_TemplateSettings;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.LiteProgressBar.TemplateSettings":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.LiteProgressBar");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TemplateSettings", "DravoNia.UI.Lite.LiteProgressBarTemplateSettings");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_151_LiteProgressBar_TemplateSettings;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.LiteIntermediateProgressBar.IsActive":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.LiteIntermediateProgressBar");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsActive", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_152_LiteIntermediateProgressBar_IsActive;
                    xamlMember.Setter = set_152_LiteIntermediateProgressBar_IsActive;
                    break;
                }

            case "DravoNia.UI.Lite.LiteIntermediateProgressBar.TemplateSettings":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.LiteIntermediateProgressBar");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TemplateSettings", "DravoNia.UI.Lite.LiteIntermediateProgressBarTemplateSettings");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_153_LiteIntermediateProgressBar_TemplateSettings;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.LateBindingPanel.IsVisibleContent":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.LateBindingPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsVisibleContent", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_154_LateBindingPanel_IsVisibleContent;
                    xamlMember.Setter = set_154_LateBindingPanel_IsVisibleContent;
                    break;
                }

            case "DravoNia.UI.Lite.LateBindingPanel.ContentTemplate":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.LateBindingPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentTemplate", "Windows.UI.Xaml.DataTemplate");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_155_LateBindingPanel_ContentTemplate;
                    xamlMember.Setter = set_155_LateBindingPanel_ContentTemplate;
                    break;
                }

            case "DravoNia.UI.Lite.LateBindingPanel.ContentTemplateSelector":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.LateBindingPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentTemplateSelector", "Windows.UI.Xaml.Controls.DataTemplateSelector");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_156_LateBindingPanel_ContentTemplateSelector;
                    xamlMember.Setter = set_156_LateBindingPanel_ContentTemplateSelector;
                    break;
                }

            case "DravoNia.UI.Lite.LateBindingPanel.ContentRoot":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.LateBindingPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentRoot", "Windows.UI.Xaml.FrameworkElement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_157_LateBindingPanel_ContentRoot;
                    xamlMember.Setter = set_157_LateBindingPanel_ContentRoot;
                    break;
                }

            case "DravoNia.UI.Lite.BrushList.Brushes":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.BrushList");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Brushes", "System.Collections.Generic.List`1<Windows.UI.Xaml.Media.Brush>");
                    xamlMember.Getter = get_158_BrushList_Brushes;
                    xamlMember.Setter = set_158_BrushList_Brushes;
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutViewItem.MoveDuration":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "MoveDuration", "Windows.UI.Xaml.Duration");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_159_RealTimeLayoutViewItem_MoveDuration;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutViewItem.RemoveCommand":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "RemoveCommand", "System.Windows.Input.ICommand");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_160_RealTimeLayoutViewItem_RemoveCommand;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutViewItem.DragTemplateSettings":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "DragTemplateSettings", "DravoNia.UI.Lite.DragLayoutTemplateSettings");
                    xamlMember.Getter = get_161_RealTimeLayoutViewItem_DragTemplateSettings;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutViewItem.BackgroundLayoutTemplateSettings":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "BackgroundLayoutTemplateSettings", "DravoNia.UI.Lite.ScaleTranslationLayoutTemplateSettings");
                    xamlMember.Getter = get_162_RealTimeLayoutViewItem_BackgroundLayoutTemplateSettings;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutViewItem.ContentLayoutTemplateSettings":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentLayoutTemplateSettings", "DravoNia.UI.Lite.ScaleTranslationLayoutTemplateSettings");
                    xamlMember.Getter = get_163_RealTimeLayoutViewItem_ContentLayoutTemplateSettings;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutViewItem.CaptionBackgroundLayoutTemplateSettings":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CaptionBackgroundLayoutTemplateSettings", "DravoNia.UI.Lite.ScaleTranslationLayoutTemplateSettings");
                    xamlMember.Getter = get_164_RealTimeLayoutViewItem_CaptionBackgroundLayoutTemplateSettings;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutViewItem.CaptionContentLayoutTemplateSettings":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CaptionContentLayoutTemplateSettings", "DravoNia.UI.Lite.TranslationLayoutTemplateSettings");
                    xamlMember.Getter = get_165_RealTimeLayoutViewItem_CaptionContentLayoutTemplateSettings;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutViewItem.ButtonLayoutTemplateSettings":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ButtonLayoutTemplateSettings", "DravoNia.UI.Lite.TranslationLayoutTemplateSettings");
                    xamlMember.Getter = get_166_RealTimeLayoutViewItem_ButtonLayoutTemplateSettings;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutViewItem.Order":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Order", "Int32");
                    xamlMember.Getter = get_167_RealTimeLayoutViewItem_Order;
                    xamlMember.Setter = set_167_RealTimeLayoutViewItem_Order;
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutView.ItemTemplateSize":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ItemTemplateSize", "Windows.Foundation.Size");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_168_RealTimeLayoutView_ItemTemplateSize;
                    xamlMember.Setter = set_168_RealTimeLayoutView_ItemTemplateSize;
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutView.MinimumItemWidth":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "MinimumItemWidth", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_169_RealTimeLayoutView_MinimumItemWidth;
                    xamlMember.Setter = set_169_RealTimeLayoutView_MinimumItemWidth;
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutView.MinimumItemSize":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "MinimumItemSize", "Windows.Foundation.Size");
                    xamlMember.Getter = get_170_RealTimeLayoutView_MinimumItemSize;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutView.IsLayoutMode":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsLayoutMode", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_171_RealTimeLayoutView_IsLayoutMode;
                    xamlMember.Setter = set_171_RealTimeLayoutView_IsLayoutMode;
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutView.SpotlightX":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "SpotlightX", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_172_RealTimeLayoutView_SpotlightX;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutView.SpotlightY":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "SpotlightY", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_173_RealTimeLayoutView_SpotlightY;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutView.SpotlightWidth":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "SpotlightWidth", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_174_RealTimeLayoutView_SpotlightWidth;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutView.SpotlightHeight":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "SpotlightHeight", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_175_RealTimeLayoutView_SpotlightHeight;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutView.IsLighting":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsLighting", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_176_RealTimeLayoutView_IsLighting;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutView.RemoveItemCommand":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "RemoveItemCommand", "System.Windows.Input.ICommand");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_177_RealTimeLayoutView_RemoveItemCommand;
                    xamlMember.Setter = set_177_RealTimeLayoutView_RemoveItemCommand;
                    break;
                }

            case "DravoNia.UI.Lite.RealTimeLayoutView.AvailableSize":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "AvailableSize", "Windows.Foundation.Size");
                    xamlMember.Getter = get_178_RealTimeLayoutView_AvailableSize;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.SelectableLayoutViewItem.Order":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SelectableLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Order", "Int32");
                    xamlMember.Getter = get_179_SelectableLayoutViewItem_Order;
                    xamlMember.Setter = set_179_SelectableLayoutViewItem_Order;
                    break;
                }

            case "DravoNia.UI.Lite.SelectableLayoutView.ItemTemplateSize":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SelectableLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ItemTemplateSize", "Windows.Foundation.Size");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_180_SelectableLayoutView_ItemTemplateSize;
                    xamlMember.Setter = set_180_SelectableLayoutView_ItemTemplateSize;
                    break;
                }

            case "DravoNia.UI.Lite.SelectableLayoutView.MinimumItemWidth":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SelectableLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "MinimumItemWidth", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_181_SelectableLayoutView_MinimumItemWidth;
                    xamlMember.Setter = set_181_SelectableLayoutView_MinimumItemWidth;
                    break;
                }

            case "DravoNia.UI.Lite.SelectableLayoutView.MinimumItemSize":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SelectableLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "MinimumItemSize", "Windows.Foundation.Size");
                    xamlMember.Getter = get_182_SelectableLayoutView_MinimumItemSize;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.SelectableLayoutView.AvailableSize":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SelectableLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "AvailableSize", "Windows.Foundation.Size");
                    xamlMember.Getter = get_183_SelectableLayoutView_AvailableSize;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.NaturalProgressRing.IsActive":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.NaturalProgressRing");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsActive", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_184_NaturalProgressRing_IsActive;
                    xamlMember.Setter = set_184_NaturalProgressRing_IsActive;
                    break;
                }

            case "DravoNia.UI.Lite.NaturalIntermediateProgressBar.IsActive":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.NaturalIntermediateProgressBar");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsActive", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_185_NaturalIntermediateProgressBar_IsActive;
                    xamlMember.Setter = set_185_NaturalIntermediateProgressBar_IsActive;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipViewItem.IsSelected":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsSelected", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_186_VirtualFlipViewItem_IsSelected;
                    xamlMember.Setter = set_186_VirtualFlipViewItem_IsSelected;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipViewItem.IsSingleViewMode":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsSingleViewMode", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_187_VirtualFlipViewItem_IsSingleViewMode;
                    xamlMember.Setter = set_187_VirtualFlipViewItem_IsSingleViewMode;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipViewItem.IsVisible":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsVisible", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_188_VirtualFlipViewItem_IsVisible;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.InTransition":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "InTransition", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_189_VirtualFlipView_InTransition;
                    xamlMember.Setter = set_189_VirtualFlipView_InTransition;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.ReachLowLimitCommand":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ReachLowLimitCommand", "System.Windows.Input.ICommand");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_190_VirtualFlipView_ReachLowLimitCommand;
                    xamlMember.Setter = set_190_VirtualFlipView_ReachLowLimitCommand;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.ReachHighLimitCommand":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ReachHighLimitCommand", "System.Windows.Input.ICommand");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_191_VirtualFlipView_ReachHighLimitCommand;
                    xamlMember.Setter = set_191_VirtualFlipView_ReachHighLimitCommand;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.ResetLimitDetectionCommand":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ResetLimitDetectionCommand", "System.Windows.Input.ICommand");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_192_VirtualFlipView_ResetLimitDetectionCommand;
                    xamlMember.Setter = set_192_VirtualFlipView_ResetLimitDetectionCommand;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.IsLowLimitReached":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsLowLimitReached", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_193_VirtualFlipView_IsLowLimitReached;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.IsHighLimitReached":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsHighLimitReached", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_194_VirtualFlipView_IsHighLimitReached;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.IsLimitDetectionSuspended":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsLimitDetectionSuspended", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_195_VirtualFlipView_IsLimitDetectionSuspended;
                    xamlMember.Setter = set_195_VirtualFlipView_IsLimitDetectionSuspended;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.IsReadOnly":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsReadOnly", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_196_VirtualFlipView_IsReadOnly;
                    xamlMember.Setter = set_196_VirtualFlipView_IsReadOnly;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.ItemTapCommand":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ItemTapCommand", "System.Windows.Input.ICommand");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_197_VirtualFlipView_ItemTapCommand;
                    xamlMember.Setter = set_197_VirtualFlipView_ItemTapCommand;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.IsItemTapCommandEnabled":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsItemTapCommandEnabled", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_198_VirtualFlipView_IsItemTapCommandEnabled;
                    xamlMember.Setter = set_198_VirtualFlipView_IsItemTapCommandEnabled;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.IsAnimationSuspended":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsAnimationSuspended", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_199_VirtualFlipView_IsAnimationSuspended;
                    xamlMember.Setter = set_199_VirtualFlipView_IsAnimationSuspended;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.IsFlipping":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsFlipping", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_200_VirtualFlipView_IsFlipping;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.ClipBounds":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ClipBounds", "Windows.Foundation.Rect");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_201_VirtualFlipView_ClipBounds;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.CacheCount":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CacheCount", "Int32");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_202_VirtualFlipView_CacheCount;
                    xamlMember.Setter = set_202_VirtualFlipView_CacheCount;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.ItemTemplate":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ItemTemplate", "Windows.UI.Xaml.DataTemplate");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_203_VirtualFlipView_ItemTemplate;
                    xamlMember.Setter = set_203_VirtualFlipView_ItemTemplate;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.ItemTemplateSelector":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ItemTemplateSelector", "Windows.UI.Xaml.Controls.DataTemplateSelector");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_204_VirtualFlipView_ItemTemplateSelector;
                    xamlMember.Setter = set_204_VirtualFlipView_ItemTemplateSelector;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.IsSingleViewMode":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsSingleViewMode", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_205_VirtualFlipView_IsSingleViewMode;
                    xamlMember.Setter = set_205_VirtualFlipView_IsSingleViewMode;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.ItemsSource":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ItemsSource", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_206_VirtualFlipView_ItemsSource;
                    xamlMember.Setter = set_206_VirtualFlipView_ItemsSource;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.ItemCount":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ItemCount", "Int32");
                    xamlMember.Getter = get_207_VirtualFlipView_ItemCount;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.SelectedIndex":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "SelectedIndex", "Int32");
                    xamlMember.Getter = get_208_VirtualFlipView_SelectedIndex;
                    xamlMember.Setter = set_208_VirtualFlipView_SelectedIndex;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.GoToPrevSourceCommand":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "GoToPrevSourceCommand", "System.Windows.Input.ICommand");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_209_VirtualFlipView_GoToPrevSourceCommand;
                    xamlMember.Setter = set_209_VirtualFlipView_GoToPrevSourceCommand;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.GoToNextSourceCommand":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "GoToNextSourceCommand", "System.Windows.Input.ICommand");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_210_VirtualFlipView_GoToNextSourceCommand;
                    xamlMember.Setter = set_210_VirtualFlipView_GoToNextSourceCommand;
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.ItemsPanel":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ItemsPanel", "DravoNia.UI.Lite.VirtualFlipPanel");
                    xamlMember.Getter = get_211_VirtualFlipView_ItemsPanel;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.AvailableSize":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "AvailableSize", "Windows.Foundation.Size");
                    xamlMember.Getter = get_212_VirtualFlipView_AvailableSize;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.VirtualFlipView.ItemsOwner":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ItemsOwner", "DravoNia.UI.Lite.VirtualFlipView");
                    xamlMember.SetTargetTypeName("Windows.UI.Xaml.UIElement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.SetIsAttachable();
                    xamlMember.Getter = get_213_VirtualFlipView_ItemsOwner;
                    xamlMember.Setter = set_213_VirtualFlipView_ItemsOwner;
                    break;
                }

            case "DravoNia.UI.Lite.ThumbnailView.Stretch":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.ThumbnailView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Stretch", "Windows.UI.Xaml.Media.Stretch");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_214_ThumbnailView_Stretch;
                    xamlMember.Setter = set_214_ThumbnailView_Stretch;
                    break;
                }

            case "DravoNia.UI.Lite.ThumbnailView.ThumbnailSource":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.ThumbnailView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ThumbnailSource", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_215_ThumbnailView_ThumbnailSource;
                    xamlMember.Setter = set_215_ThumbnailView_ThumbnailSource;
                    break;
                }

            case "DravoNia.UI.Lite.ThumbnailView.LoadingState":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.ThumbnailView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "LoadingState", "DravoNia.Foundation.LoadingState");
                    xamlMember.Getter = get_216_ThumbnailView_LoadingState;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.StaticLayoutView.LayoutTimestamp":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.StaticLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "LayoutTimestamp", "System.DateTime");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_217_StaticLayoutView_LayoutTimestamp;
                    xamlMember.Setter = set_217_StaticLayoutView_LayoutTimestamp;
                    break;
                }

            case "DravoNia.UI.Lite.StaticLayoutView.GridSize":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.StaticLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "GridSize", "DravoNia.UI.Lite.GridSize");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_218_StaticLayoutView_GridSize;
                    xamlMember.Setter = set_218_StaticLayoutView_GridSize;
                    break;
                }

            case "DravoNia.UI.Lite.StaticLayoutView.ExtentSize":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.StaticLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ExtentSize", "Windows.Foundation.Size");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_219_StaticLayoutView_ExtentSize;
                    xamlMember.Setter = set_219_StaticLayoutView_ExtentSize;
                    break;
                }

            case "DravoNia.UI.Lite.StaticLayoutView.ViewportWidth":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.StaticLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ViewportWidth", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_220_StaticLayoutView_ViewportWidth;
                    xamlMember.Setter = set_220_StaticLayoutView_ViewportWidth;
                    break;
                }

            case "DravoNia.UI.Lite.StaticLayoutView.ViewportHeight":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.StaticLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ViewportHeight", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_221_StaticLayoutView_ViewportHeight;
                    xamlMember.Setter = set_221_StaticLayoutView_ViewportHeight;
                    break;
                }

            case "DravoNia.UI.Lite.StaticLayoutView.VerticalOffset":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.StaticLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "VerticalOffset", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_222_StaticLayoutView_VerticalOffset;
                    xamlMember.Setter = set_222_StaticLayoutView_VerticalOffset;
                    break;
                }

            case "DravoNia.UI.Lite.StaticLayoutViewItem.MoveDuration":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.StaticLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "MoveDuration", "Windows.UI.Xaml.Duration");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_223_StaticLayoutViewItem_MoveDuration;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.StaticLayoutViewItem.ContentLayoutTemplateSettings":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.StaticLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentLayoutTemplateSettings", "DravoNia.UI.Lite.ScaleTranslationLayoutTemplateSettings");
                    xamlMember.Getter = get_224_StaticLayoutViewItem_ContentLayoutTemplateSettings;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.StaticLayoutViewItem.CaptionBackgroundLayoutTemplateSettings":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.StaticLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CaptionBackgroundLayoutTemplateSettings", "DravoNia.UI.Lite.ScaleTranslationLayoutTemplateSettings");
                    xamlMember.Getter = get_225_StaticLayoutViewItem_CaptionBackgroundLayoutTemplateSettings;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.StaticLayoutViewItem.CaptionContentLayoutTemplateSettings":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.StaticLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CaptionContentLayoutTemplateSettings", "DravoNia.UI.Lite.TranslationLayoutTemplateSettings");
                    xamlMember.Getter = get_226_StaticLayoutViewItem_CaptionContentLayoutTemplateSettings;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.StaticLayoutViewItem.Order":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.StaticLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Order", "Int32");
                    xamlMember.Getter = get_227_StaticLayoutViewItem_Order;
                    xamlMember.Setter = set_227_StaticLayoutViewItem_Order;
                    break;
                }

            case "DravoNia.UI.Lite.DynamicLabel.Source":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.DynamicLabel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Source", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_228_DynamicLabel_Source;
                    xamlMember.Setter = set_228_DynamicLabel_Source;
                    break;
                }

            case "DravoNia.UI.Lite.DynamicLabel.TextBlockStyle":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.DynamicLabel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TextBlockStyle", "Windows.UI.Xaml.Style");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_229_DynamicLabel_TextBlockStyle;
                    xamlMember.Setter = set_229_DynamicLabel_TextBlockStyle;
                    break;
                }

            case "DravoNia.UI.Lite.DynamicLabel.TextAlignment":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.DynamicLabel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TextAlignment", "Windows.UI.Xaml.TextAlignment");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_230_DynamicLabel_TextAlignment;
                    xamlMember.Setter = set_230_DynamicLabel_TextAlignment;
                    break;
                }

            case "DravoNia.UI.Lite.DynamicLabel.LoadingState":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.DynamicLabel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "LoadingState", "DravoNia.Foundation.LoadingState");
                    xamlMember.Getter = get_231_DynamicLabel_LoadingState;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.ZoomInOutPanel.ContentPadding":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.ZoomInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentPadding", "Windows.UI.Xaml.Thickness");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_232_ZoomInOutPanel_ContentPadding;
                    xamlMember.Setter = set_232_ZoomInOutPanel_ContentPadding;
                    break;
                }

            case "DravoNia.UI.Lite.ZoomInOutPanel.IsAnimationSuspended":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.ZoomInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsAnimationSuspended", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_233_ZoomInOutPanel_IsAnimationSuspended;
                    xamlMember.Setter = set_233_ZoomInOutPanel_IsAnimationSuspended;
                    break;
                }

            case "DravoNia.UI.Lite.ZoomInOutPanel.OriginRect":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.ZoomInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "OriginRect", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_234_ZoomInOutPanel_OriginRect;
                    xamlMember.Setter = set_234_ZoomInOutPanel_OriginRect;
                    break;
                }

            case "DravoNia.UI.Lite.ZoomInOutPanel.ContentSize":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.ZoomInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentSize", "Windows.Foundation.Size");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_235_ZoomInOutPanel_ContentSize;
                    xamlMember.Setter = set_235_ZoomInOutPanel_ContentSize;
                    break;
                }

            case "DravoNia.UI.Lite.ZoomInOutPanel.IsVisibleContent":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.ZoomInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsVisibleContent", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_236_ZoomInOutPanel_IsVisibleContent;
                    xamlMember.Setter = set_236_ZoomInOutPanel_IsVisibleContent;
                    break;
                }

            case "DravoNia.UI.Lite.ZoomInOutPanel.IsShown":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.ZoomInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsShown", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_237_ZoomInOutPanel_IsShown;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.ZoomInOutPanel.VisibleStateCore":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.ZoomInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "VisibleStateCore", "Int32");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_238_ZoomInOutPanel_VisibleStateCore;
                    xamlMember.Setter = set_238_ZoomInOutPanel_VisibleStateCore;
                    break;
                }

            case "DravoNia.UI.Lite.ZoomInOutPanel.VisibleState":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.ZoomInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "VisibleState", "DravoNia.UI.Lite.VisibleState");
                    xamlMember.Getter = get_239_ZoomInOutPanel_VisibleState;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.ZoomInOutPanel.IsClipped":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.ZoomInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsClipped", "Boolean");
                    xamlMember.Getter = get_240_ZoomInOutPanel_IsClipped;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.ZoomInOutPanel.PreviousVisibleStateCore":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.ZoomInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PreviousVisibleStateCore", "Int32");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_241_ZoomInOutPanel_PreviousVisibleStateCore;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.ZoomInOutPanel.PreviousBackgroundOpacity":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.ZoomInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PreviousBackgroundOpacity", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_242_ZoomInOutPanel_PreviousBackgroundOpacity;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.ZoomInOutPanel.TempScaleTranslationSettings":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.ZoomInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TempScaleTranslationSettings", "DravoNia.UI.Lite.ScaleTranslationLayoutTemplateSettings");
                    xamlMember.Getter = get_243_ZoomInOutPanel_TempScaleTranslationSettings;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.ZoomInOutPanel.TargetScaleTranslationSettings":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.ZoomInOutPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TargetScaleTranslationSettings", "DravoNia.UI.Lite.ScaleTranslationLayoutTemplateSettings");
                    xamlMember.Getter = get_244_ZoomInOutPanel_TargetScaleTranslationSettings;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.QuickZoomInOutDialogPanel.ContentTemplate":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.QuickZoomInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentTemplate", "Windows.UI.Xaml.DataTemplate");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_245_QuickZoomInOutDialogPanel_ContentTemplate;
                    xamlMember.Setter = set_245_QuickZoomInOutDialogPanel_ContentTemplate;
                    break;
                }

            case "DravoNia.UI.Lite.QuickZoomInOutDialogPanel.ContentSource":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.QuickZoomInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentSource", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_246_QuickZoomInOutDialogPanel_ContentSource;
                    xamlMember.Setter = set_246_QuickZoomInOutDialogPanel_ContentSource;
                    break;
                }

            case "DravoNia.UI.Lite.QuickZoomInOutDialogPanel.ContentRoot":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.QuickZoomInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentRoot", "Windows.UI.Xaml.FrameworkElement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_247_QuickZoomInOutDialogPanel_ContentRoot;
                    xamlMember.Setter = set_247_QuickZoomInOutDialogPanel_ContentRoot;
                    break;
                }

            case "DravoNia.UI.Lite.QuickZoomInOutDialogPanel.ContentTemplateSelector":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.QuickZoomInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentTemplateSelector", "Windows.UI.Xaml.Controls.DataTemplateSelector");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_248_QuickZoomInOutDialogPanel_ContentTemplateSelector;
                    xamlMember.Setter = set_248_QuickZoomInOutDialogPanel_ContentTemplateSelector;
                    break;
                }

            case "DravoNia.UI.Lite.QuickZoomInOutDialogPanel.TransitionTemplate":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.QuickZoomInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TransitionTemplate", "Windows.UI.Xaml.DataTemplate");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_249_QuickZoomInOutDialogPanel_TransitionTemplate;
                    xamlMember.Setter = set_249_QuickZoomInOutDialogPanel_TransitionTemplate;
                    break;
                }

            case "DravoNia.UI.Lite.QuickZoomInOutDialogPanel.TransitionTemplateSelector":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.QuickZoomInOutDialogPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TransitionTemplateSelector", "Windows.UI.Xaml.Controls.DataTemplateSelector");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_250_QuickZoomInOutDialogPanel_TransitionTemplateSelector;
                    xamlMember.Setter = set_250_QuickZoomInOutDialogPanel_TransitionTemplateSelector;
                    break;
                }

            case "DravoNia.UI.Lite.FlexViewbox.ViewboxLayout":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FlexViewbox");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ViewboxLayout", "DravoNia.UI.Lite.FlexViewboxLayout");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_251_FlexViewbox_ViewboxLayout;
                    xamlMember.Setter = set_251_FlexViewbox_ViewboxLayout;
                    break;
                }

            case "DravoNia.UI.Lite.PassThroughPanel.IsVisibleContent":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PassThroughPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsVisibleContent", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_252_PassThroughPanel_IsVisibleContent;
                    xamlMember.Setter = set_252_PassThroughPanel_IsVisibleContent;
                    break;
                }

            case "DravoNia.UI.Lite.PassThroughPanel.AppealTimeSpan":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PassThroughPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "AppealTimeSpan", "TimeSpan");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_253_PassThroughPanel_AppealTimeSpan;
                    xamlMember.Setter = set_253_PassThroughPanel_AppealTimeSpan;
                    break;
                }

            case "DravoNia.UI.Lite.PassThroughPanel.AppealStartKeyTime":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PassThroughPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "AppealStartKeyTime", "Windows.UI.Xaml.Media.Animation.KeyTime");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_254_PassThroughPanel_AppealStartKeyTime;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PassThroughPanel.AppealEndKeyTime":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PassThroughPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "AppealEndKeyTime", "Windows.UI.Xaml.Media.Animation.KeyTime");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_255_PassThroughPanel_AppealEndKeyTime;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PassThroughPanel.VisibleEndKeyTime":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PassThroughPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "VisibleEndKeyTime", "Windows.UI.Xaml.Media.Animation.KeyTime");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_256_PassThroughPanel_VisibleEndKeyTime;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PassThroughPanel.Duration":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PassThroughPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Duration", "Windows.UI.Xaml.Duration");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_257_PassThroughPanel_Duration;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PassThroughPanel.ContentBottomToTop":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PassThroughPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentBottomToTop", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_258_PassThroughPanel_ContentBottomToTop;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PassThroughPanel.ContentTopToBottom":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PassThroughPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentTopToBottom", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_259_PassThroughPanel_ContentTopToBottom;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PassThroughPanel.ContentRightToLeft":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PassThroughPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentRightToLeft", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_260_PassThroughPanel_ContentRightToLeft;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PassThroughPanel.ContentLeftToRight":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PassThroughPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentLeftToRight", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_261_PassThroughPanel_ContentLeftToRight;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.PassThroughPanel.EntrancePlacement":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.PassThroughPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "EntrancePlacement", "DravoNia.UI.Lite.PassThroughEntrancePlacement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_262_PassThroughPanel_EntrancePlacement;
                    xamlMember.Setter = set_262_PassThroughPanel_EntrancePlacement;
                    break;
                }

            case "DravoNia.UI.Lite.WizardViewItem.ArrangeWidth":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.WizardViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ArrangeWidth", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_263_WizardViewItem_ArrangeWidth;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.WizardView.IsAnimationSuspended":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.WizardView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsAnimationSuspended", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_264_WizardView_IsAnimationSuspended;
                    xamlMember.Setter = set_264_WizardView_IsAnimationSuspended;
                    break;
                }

            case "DravoNia.UI.Lite.WizardView.IsWizardHeader":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.WizardView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsWizardHeader", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_265_WizardView_IsWizardHeader;
                    xamlMember.Setter = set_265_WizardView_IsWizardHeader;
                    break;
                }

            case "DravoNia.UI.Lite.WizardView.ClipRect":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.WizardView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ClipRect", "Windows.Foundation.Rect");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_266_WizardView_ClipRect;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.WizardView.SelectedIndex":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.WizardView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "SelectedIndex", "Int32");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_267_WizardView_SelectedIndex;
                    xamlMember.Setter = set_267_WizardView_SelectedIndex;
                    break;
                }

            case "DravoNia.UI.Lite.WizardView.DesignTimeIndex":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.WizardView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "DesignTimeIndex", "Int32");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_268_WizardView_DesignTimeIndex;
                    xamlMember.Setter = set_268_WizardView_DesignTimeIndex;
                    break;
                }

            case "DravoNia.UI.Lite.Pump.MoveDistance":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.Pump");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "MoveDistance", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_269_Pump_MoveDistance;
                    xamlMember.Setter = set_269_Pump_MoveDistance;
                    break;
                }

            case "DravoNia.UI.Lite.Pump.Top":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.Pump");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Top", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_270_Pump_Top;
                    xamlMember.Setter = set_270_Pump_Top;
                    break;
                }

            case "DravoNia.UI.Lite.Pump.Bottom":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.Pump");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Bottom", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_271_Pump_Bottom;
                    xamlMember.Setter = set_271_Pump_Bottom;
                    break;
                }

            case "DravoNia.UI.Lite.Pump.UpKeyTime":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.Pump");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "UpKeyTime", "Windows.UI.Xaml.Media.Animation.KeyTime");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_272_Pump_UpKeyTime;
                    xamlMember.Setter = set_272_Pump_UpKeyTime;
                    break;
                }

            case "DravoNia.UI.Lite.Pump.IdleKeyTime":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.Pump");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IdleKeyTime", "Windows.UI.Xaml.Media.Animation.KeyTime");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_273_Pump_IdleKeyTime;
                    xamlMember.Setter = set_273_Pump_IdleKeyTime;
                    break;
                }

            case "DravoNia.UI.Lite.Pump.DownKeyTime":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.Pump");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "DownKeyTime", "Windows.UI.Xaml.Media.Animation.KeyTime");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_274_Pump_DownKeyTime;
                    xamlMember.Setter = set_274_Pump_DownKeyTime;
                    break;
                }

            case "DravoNia.UI.Lite.Pump.IsActive":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.Pump");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsActive", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_275_Pump_IsActive;
                    xamlMember.Setter = set_275_Pump_IsActive;
                    break;
                }

            case "DravoNia.UI.Lite.TapeLabel.Text":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.TapeLabel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Text", "String");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_276_TapeLabel_Text;
                    xamlMember.Setter = set_276_TapeLabel_Text;
                    break;
                }

            case "DravoNia.UI.Lite.TapeLabel.TapeGeometry":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.TapeLabel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TapeGeometry", "Windows.UI.Xaml.Media.Geometry");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_277_TapeLabel_TapeGeometry;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.TapeLabel.CheckmarkVisibility":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.TapeLabel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CheckmarkVisibility", "Windows.UI.Xaml.Visibility");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_278_TapeLabel_CheckmarkVisibility;
                    xamlMember.Setter = set_278_TapeLabel_CheckmarkVisibility;
                    break;
                }

            case "DravoNia.UI.Lite.HighlightTextButton.Text":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.HighlightTextButton");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Text", "String");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_279_HighlightTextButton_Text;
                    xamlMember.Setter = set_279_HighlightTextButton_Text;
                    break;
                }

            case "DravoNia.UI.Lite.HighlightTextButton.Highlight":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.HighlightTextButton");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Highlight", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_280_HighlightTextButton_Highlight;
                    xamlMember.Setter = set_280_HighlightTextButton_Highlight;
                    break;
                }

            case "DravoNia.UI.Lite.HighlightTextButton.HighlightBorderBrush":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.HighlightTextButton");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "HighlightBorderBrush", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_281_HighlightTextButton_HighlightBorderBrush;
                    xamlMember.Setter = set_281_HighlightTextButton_HighlightBorderBrush;
                    break;
                }

            case "DravoNia.UI.Lite.HighlightTextButton.HighlightForeground":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.HighlightTextButton");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "HighlightForeground", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_282_HighlightTextButton_HighlightForeground;
                    xamlMember.Setter = set_282_HighlightTextButton_HighlightForeground;
                    break;
                }

            case "DravoNia.UI.Lite.HighlightTextButton.HighlightBackground":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.HighlightTextButton");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "HighlightBackground", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_283_HighlightTextButton_HighlightBackground;
                    xamlMember.Setter = set_283_HighlightTextButton_HighlightBackground;
                    break;
                }

            case "DravoNia.UI.Lite.HighlightTextButton.CornerRadius":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.HighlightTextButton");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CornerRadius", "Windows.UI.Xaml.CornerRadius");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_284_HighlightTextButton_CornerRadius;
                    xamlMember.Setter = set_284_HighlightTextButton_CornerRadius;
                    break;
                }

            case "DravoNia.UI.Lite.HighlightTextButton.PlaceholderText":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.HighlightTextButton");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PlaceholderText", "String");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_285_HighlightTextButton_PlaceholderText;
                    xamlMember.Setter = set_285_HighlightTextButton_PlaceholderText;
                    break;
                }

            case "DravoNia.UI.Lite.HighlightTextButton.ActiveBorderBrush":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.HighlightTextButton");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ActiveBorderBrush", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_286_HighlightTextButton_ActiveBorderBrush;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.HighlightTextButton.ActiveBackground":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.HighlightTextButton");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ActiveBackground", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_287_HighlightTextButton_ActiveBackground;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.HighlightTextButton.ActiveForeground":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.HighlightTextButton");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ActiveForeground", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_288_HighlightTextButton_ActiveForeground;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.FlipWizardView.DesignTimeIndex":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "DesignTimeIndex", "Int32");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_289_FlipWizardView_DesignTimeIndex;
                    xamlMember.Setter = set_289_FlipWizardView_DesignTimeIndex;
                    break;
                }

            case "DravoNia.UI.Lite.FlipWizardView.HeaderContent":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "HeaderContent", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_290_FlipWizardView_HeaderContent;
                    xamlMember.Setter = set_290_FlipWizardView_HeaderContent;
                    break;
                }

            case "DravoNia.UI.Lite.FlipWizardView.BackgroundContent":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "BackgroundContent", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_291_FlipWizardView_BackgroundContent;
                    xamlMember.Setter = set_291_FlipWizardView_BackgroundContent;
                    break;
                }

            case "DravoNia.UI.Lite.FlipWizardView.DisplayOffset":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "DisplayOffset", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_292_FlipWizardView_DisplayOffset;
                    xamlMember.Setter = set_292_FlipWizardView_DisplayOffset;
                    break;
                }

            case "DravoNia.UI.Lite.FlipWizardView.IsReadOnly":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsReadOnly", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_293_FlipWizardView_IsReadOnly;
                    xamlMember.Setter = set_293_FlipWizardView_IsReadOnly;
                    break;
                }

            case "DravoNia.UI.Lite.FlipWizardView.IsAnimationSuspended":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsAnimationSuspended", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_294_FlipWizardView_IsAnimationSuspended;
                    xamlMember.Setter = set_294_FlipWizardView_IsAnimationSuspended;
                    break;
                }

            case "DravoNia.UI.Lite.FlipWizardView.SelectedIndex":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "SelectedIndex", "Int32");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_295_FlipWizardView_SelectedIndex;
                    xamlMember.Setter = set_295_FlipWizardView_SelectedIndex;
                    break;
                }

            case "DravoNia.UI.Lite.FlipWizardView.AvailableItemCount":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "AvailableItemCount", "Int32");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_296_FlipWizardView_AvailableItemCount;
                    xamlMember.Setter = set_296_FlipWizardView_AvailableItemCount;
                    break;
                }

            case "DravoNia.UI.Lite.FlipWizardView.ClipRect":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ClipRect", "Windows.Foundation.Rect");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_297_FlipWizardView_ClipRect;
                    xamlMember.Setter = set_297_FlipWizardView_ClipRect;
                    break;
                }

            case "DravoNia.UI.Lite.FlipWizardView.UnderContent":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "UnderContent", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_298_FlipWizardView_UnderContent;
                    xamlMember.Setter = set_298_FlipWizardView_UnderContent;
                    break;
                }

            case "DravoNia.UI.Lite.FlipWizardView.IsUnderContentEnabled":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsUnderContentEnabled", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_299_FlipWizardView_IsUnderContentEnabled;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.FlipWizardView.AvailableSize":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "AvailableSize", "Windows.Foundation.Size");
                    xamlMember.Getter = get_300_FlipWizardView_AvailableSize;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.FlipWizardView.UnderContentDisplayRaito":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "UnderContentDisplayRaito", "Double");
                    xamlMember.Getter = get_301_FlipWizardView_UnderContentDisplayRaito;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.VerticalScrollViewer.ClipRect":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VerticalScrollViewer");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ClipRect", "Windows.Foundation.Rect");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_302_VerticalScrollViewer_ClipRect;
                    xamlMember.Setter = set_302_VerticalScrollViewer_ClipRect;
                    break;
                }

            case "DravoNia.UI.Lite.VerticalScrollViewer.ScrollableHeight":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VerticalScrollViewer");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ScrollableHeight", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_303_VerticalScrollViewer_ScrollableHeight;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.VerticalScrollViewer.ComputedVerticalScrollBarVisibility":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VerticalScrollViewer");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ComputedVerticalScrollBarVisibility", "Windows.UI.Xaml.Visibility");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_304_VerticalScrollViewer_ComputedVerticalScrollBarVisibility;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.VerticalScrollViewer.ViewportHeight":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.VerticalScrollViewer");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ViewportHeight", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_305_VerticalScrollViewer_ViewportHeight;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.NavigationBulletView.ItemCount":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.NavigationBulletView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ItemCount", "Int32");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_306_NavigationBulletView_ItemCount;
                    xamlMember.Setter = set_306_NavigationBulletView_ItemCount;
                    break;
                }

            case "DravoNia.UI.Lite.NavigationBulletView.CurrentIndex":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.NavigationBulletView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CurrentIndex", "Int32");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_307_NavigationBulletView_CurrentIndex;
                    xamlMember.Setter = set_307_NavigationBulletView_CurrentIndex;
                    break;
                }

            case "DravoNia.UI.Lite.NavigationBulletView.ItemsPanel":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.NavigationBulletView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ItemsPanel", "Windows.UI.Xaml.Controls.StackPanel");
                    xamlMember.Getter = get_308_NavigationBulletView_ItemsPanel;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.NavigationBulletViewItem.SelectedForeground":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.NavigationBulletViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "SelectedForeground", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_309_NavigationBulletViewItem_SelectedForeground;
                    xamlMember.Setter = set_309_NavigationBulletViewItem_SelectedForeground;
                    break;
                }

            case "DravoNia.UI.Lite.NavigationBulletViewItem.IsSelected":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.NavigationBulletViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsSelected", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_310_NavigationBulletViewItem_IsSelected;
                    xamlMember.Setter = set_310_NavigationBulletViewItem_IsSelected;
                    break;
                }

            case "DravoNia.UI.Lite.NavigationBulletViewItem.ActiveForeground":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.NavigationBulletViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ActiveForeground", "Windows.UI.Xaml.Media.Brush");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_311_NavigationBulletViewItem_ActiveForeground;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutViewItem.IsSelectingMode":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsSelectingMode", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_312_GridLayoutViewItem_IsSelectingMode;
                    xamlMember.Setter = set_312_GridLayoutViewItem_IsSelectingMode;
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutViewItem.IsSelected":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsSelected", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_313_GridLayoutViewItem_IsSelected;
                    xamlMember.Setter = set_313_GridLayoutViewItem_IsSelected;
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutViewItem.PendingContentRect":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PendingContentRect", "Windows.Foundation.Rect");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_314_GridLayoutViewItem_PendingContentRect;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutViewItem.PreviousContentRect":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PreviousContentRect", "Windows.Foundation.Rect");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_315_GridLayoutViewItem_PreviousContentRect;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutViewItem.CurrentContentRect":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CurrentContentRect", "Windows.Foundation.Rect");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_316_GridLayoutViewItem_CurrentContentRect;
                    xamlMember.Setter = set_316_GridLayoutViewItem_CurrentContentRect;
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutViewItem.LayoutTransformDuration":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "LayoutTransformDuration", "Windows.UI.Xaml.Duration");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_317_GridLayoutViewItem_LayoutTransformDuration;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutViewItem.Item":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutViewItem");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Item", "DravoNia.UI.Lite.GridLayoutItem");
                    xamlMember.Getter = get_318_GridLayoutViewItem_Item;
                    xamlMember.Setter = set_318_GridLayoutViewItem_Item;
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.ItemsPanel":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ItemsPanel", "DravoNia.UI.Lite.GridLayoutPanel");
                    xamlMember.Getter = get_319_GridLayoutView_ItemsPanel;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.AvailableSize":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "AvailableSize", "Windows.Foundation.Size");
                    xamlMember.Getter = get_320_GridLayoutView_AvailableSize;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.BaseCellSize":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "BaseCellSize", "Windows.Foundation.Size");
                    xamlMember.Getter = get_321_GridLayoutView_BaseCellSize;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.ItemsSource":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ItemsSource", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_322_GridLayoutView_ItemsSource;
                    xamlMember.Setter = set_322_GridLayoutView_ItemsSource;
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.ItemTemplate":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ItemTemplate", "Windows.UI.Xaml.DataTemplate");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_323_GridLayoutView_ItemTemplate;
                    xamlMember.Setter = set_323_GridLayoutView_ItemTemplate;
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.ItemTemplateSelector":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ItemTemplateSelector", "Windows.UI.Xaml.Controls.DataTemplateSelector");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_324_GridLayoutView_ItemTemplateSelector;
                    xamlMember.Setter = set_324_GridLayoutView_ItemTemplateSelector;
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.SelectionCallback":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "SelectionCallback", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_325_GridLayoutView_SelectionCallback;
                    xamlMember.Setter = set_325_GridLayoutView_SelectionCallback;
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.ClipRect":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ClipRect", "Windows.Foundation.Rect");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_326_GridLayoutView_ClipRect;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.BaseItemSize":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "BaseItemSize", "Windows.Foundation.Size");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_327_GridLayoutView_BaseItemSize;
                    xamlMember.Setter = set_327_GridLayoutView_BaseItemSize;
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.MinimumCellWidth":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "MinimumCellWidth", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_328_GridLayoutView_MinimumCellWidth;
                    xamlMember.Setter = set_328_GridLayoutView_MinimumCellWidth;
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.MinimumCellSize":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "MinimumCellSize", "Windows.Foundation.Size");
                    xamlMember.Getter = get_329_GridLayoutView_MinimumCellSize;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.PendingTransform":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PendingTransform", "DravoNia.UI.ScaleTranslation");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_330_GridLayoutView_PendingTransform;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.PreviousTransform":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PreviousTransform", "DravoNia.UI.ScaleTranslation");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_331_GridLayoutView_PreviousTransform;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.CurrentTransform":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CurrentTransform", "DravoNia.UI.ScaleTranslation");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_332_GridLayoutView_CurrentTransform;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.TransformDuration":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "TransformDuration", "Windows.UI.Xaml.Duration");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_333_GridLayoutView_TransformDuration;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.PendingScroll":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PendingScroll", "Windows.Foundation.Point");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_334_GridLayoutView_PendingScroll;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.PreviousScroll":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PreviousScroll", "Windows.Foundation.Point");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_335_GridLayoutView_PreviousScroll;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.CurrentScroll":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CurrentScroll", "Windows.Foundation.Point");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_336_GridLayoutView_CurrentScroll;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.IsManipulating":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsManipulating", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_337_GridLayoutView_IsManipulating;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.IsSelectingMode":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsSelectingMode", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_338_GridLayoutView_IsSelectingMode;
                    xamlMember.Setter = set_338_GridLayoutView_IsSelectingMode;
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.OrderResolver":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "OrderResolver", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_339_GridLayoutView_OrderResolver;
                    xamlMember.Setter = set_339_GridLayoutView_OrderResolver;
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.ViewportHeight":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ViewportHeight", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_340_GridLayoutView_ViewportHeight;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.ScrollableHeight":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ScrollableHeight", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_341_GridLayoutView_ScrollableHeight;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.PendingScrollBarOffset":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PendingScrollBarOffset", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_342_GridLayoutView_PendingScrollBarOffset;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.PreviousScrollBarOffset":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PreviousScrollBarOffset", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_343_GridLayoutView_PreviousScrollBarOffset;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.CurrentScrollBarOffset":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "CurrentScrollBarOffset", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_344_GridLayoutView_CurrentScrollBarOffset;
                    xamlMember.Setter = set_344_GridLayoutView_CurrentScrollBarOffset;
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.IndicatorMode":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IndicatorMode", "Windows.UI.Xaml.Controls.Primitives.ScrollingIndicatorMode");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_345_GridLayoutView_IndicatorMode;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.GridLayoutView.ItemsOwner":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.GridLayoutView");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ItemsOwner", "DravoNia.UI.Lite.GridLayoutView");
                    xamlMember.SetTargetTypeName("Windows.UI.Xaml.UIElement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.SetIsAttachable();
                    xamlMember.Getter = get_346_GridLayoutView_ItemsOwner;
                    xamlMember.Setter = set_346_GridLayoutView_ItemsOwner;
                    break;
                }

            case "DravoNia.UI.Lite.SlideInPanel.OnSlideInCompletedCommand":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlideInPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "OnSlideInCompletedCommand", "System.Windows.Input.ICommand");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_347_SlideInPanel_OnSlideInCompletedCommand;
                    xamlMember.Setter = set_347_SlideInPanel_OnSlideInCompletedCommand;
                    break;
                }

            case "DravoNia.UI.Lite.SlideInPanel.InTransition":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlideInPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "InTransition", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_348_SlideInPanel_InTransition;
                    xamlMember.Setter = set_348_SlideInPanel_InTransition;
                    break;
                }

            case "DravoNia.UI.Lite.SlideInPanel.PullingX":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlideInPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "PullingX", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_349_SlideInPanel_PullingX;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.SlideInPanel.SlideOutContent":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlideInPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "SlideOutContent", "Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_350_SlideInPanel_SlideOutContent;
                    xamlMember.Setter = set_350_SlideInPanel_SlideOutContent;
                    break;
                }

            case "DravoNia.UI.Lite.SlideInPanel.SlideOutContentOffsetX":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlideInPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "SlideOutContentOffsetX", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_351_SlideInPanel_SlideOutContentOffsetX;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.SlideInPanel.ContentLocation":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.SlideInPanel");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "ContentLocation", "DravoNia.UI.Lite.SlideInPanelContentLocation");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_352_SlideInPanel_ContentLocation;
                    xamlMember.Setter = set_352_SlideInPanel_ContentLocation;
                    break;
                }

            case "DravoNia.UI.Lite.BooleanProxy.Value":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.BooleanProxy");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Value", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_353_BooleanProxy_Value;
                    xamlMember.Setter = set_353_BooleanProxy_Value;
                    break;
                }

            case "DravoNia.UI.Lite.BooleanAnd.Value1":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.BooleanAnd");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Value1", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_354_BooleanAnd_Value1;
                    xamlMember.Setter = set_354_BooleanAnd_Value1;
                    break;
                }

            case "DravoNia.UI.Lite.BooleanAnd.Value2":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.BooleanAnd");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Value2", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_355_BooleanAnd_Value2;
                    xamlMember.Setter = set_355_BooleanAnd_Value2;
                    break;
                }

            case "DravoNia.UI.Lite.BooleanAnd.Result":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.BooleanAnd");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Result", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_356_BooleanAnd_Result;
                    xamlMember.Setter = set_356_BooleanAnd_Result;
                    break;
                }

            case "DravoNia.UI.Lite.DoubleProxy.Value":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.DoubleProxy");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Value", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_357_DoubleProxy_Value;
                    xamlMember.Setter = set_357_DoubleProxy_Value;
                    break;
                }

            case "DravoNia.UI.Lite.IntProxy.Value":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.IntProxy");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Value", "Int32");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_358_IntProxy_Value;
                    xamlMember.Setter = set_358_IntProxy_Value;
                    break;
                }

            case "DravoNia.UI.Lite.MakeRect.X":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.MakeRect");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "X", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_359_MakeRect_X;
                    xamlMember.Setter = set_359_MakeRect_X;
                    break;
                }

            case "DravoNia.UI.Lite.MakeRect.Y":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.MakeRect");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Y", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_360_MakeRect_Y;
                    xamlMember.Setter = set_360_MakeRect_Y;
                    break;
                }

            case "DravoNia.UI.Lite.MakeRect.Width":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.MakeRect");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Width", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_361_MakeRect_Width;
                    xamlMember.Setter = set_361_MakeRect_Width;
                    break;
                }

            case "DravoNia.UI.Lite.MakeRect.Height":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.MakeRect");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Height", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_362_MakeRect_Height;
                    xamlMember.Setter = set_362_MakeRect_Height;
                    break;
                }

            case "DravoNia.UI.Lite.MakeRect.Rect":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.MakeRect");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Rect", "Windows.Foundation.Rect");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_363_MakeRect_Rect;
                    xamlMember.SetIsReadOnly();
                    break;
                }

            case "DravoNia.UI.Lite.DoubleSum.Value1":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.DoubleSum");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Value1", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_364_DoubleSum_Value1;
                    xamlMember.Setter = set_364_DoubleSum_Value1;
                    break;
                }

            case "DravoNia.UI.Lite.DoubleSum.Value2":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.DoubleSum");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Value2", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_365_DoubleSum_Value2;
                    xamlMember.Setter = set_365_DoubleSum_Value2;
                    break;
                }

            case "DravoNia.UI.Lite.DoubleSum.IsValue1Enabled":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.DoubleSum");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsValue1Enabled", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_366_DoubleSum_IsValue1Enabled;
                    xamlMember.Setter = set_366_DoubleSum_IsValue1Enabled;
                    break;
                }

            case "DravoNia.UI.Lite.DoubleSum.IsValue2Enabled":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.DoubleSum");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "IsValue2Enabled", "Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_367_DoubleSum_IsValue2Enabled;
                    xamlMember.Setter = set_367_DoubleSum_IsValue2Enabled;
                    break;
                }

            case "DravoNia.UI.Lite.DoubleSum.Result":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.DoubleSum");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Result", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_368_DoubleSum_Result;
                    xamlMember.Setter = set_368_DoubleSum_Result;
                    break;
                }

            case "DravoNia.UI.Lite.MakePoint.X":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.MakePoint");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "X", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_369_MakePoint_X;
                    xamlMember.Setter = set_369_MakePoint_X;
                    break;
                }

            case "DravoNia.UI.Lite.MakePoint.Y":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.MakePoint");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Y", "Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_370_MakePoint_Y;
                    xamlMember.Setter = set_370_MakePoint_Y;
                    break;
                }

            case "DravoNia.UI.Lite.MakePoint.Point":
                {
                    global::Windows.UI.Xaml.Markup.IXamlType xamlType = GetXamlTypeByName("DravoNia.UI.Lite.MakePoint");
                    xamlMember = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMember(this, "Point", "Windows.Foundation.Point");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = get_371_MakePoint_Point;
                    xamlMember.Setter = set_371_MakePoint_Point;
                    break;
                }

            }
            return xamlMember;
        }
    }
}
