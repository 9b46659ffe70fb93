namespace DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo {
    using System;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Controls.Primitives;
    using Windows.UI.Xaml.Data;
    using Windows.UI.Xaml.Input;
    using Windows.UI.Xaml.Markup;
    using Windows.UI.Xaml.Media;
    using Windows.UI.Xaml.Navigation;
    
    internal partial class XamlTypeInfoProvider {
        private Windows.UI.Xaml.Markup.IXamlType CreateXamlType(int typeIndex) {
            XamlSystemBaseType xamlType = null;
            string typeName = _typeNameTable[typeIndex];
            Type type = _typeTable[typeIndex];
            switch (typeIndex) {
            case 0:
                xamlType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object")) { Activator = Activate_0_BooleanToVisibilityConverter };
                break;
            case 1:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 2:
                xamlType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object")) { Activator = Activate_2_BooleanNegationToVisibilityConverter };
                break;
            case 3:
                xamlType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object")) { Activator = Activate_3_BooleanInverter };
                break;
            case 4:
                xamlType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object")) { Activator = Activate_4_TextAlignmentToHorizontalAlignmentConverter };
                break;
            case 5:
                xamlType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object")) { Activator = Activate_5_DoubleSignInverter };
                break;
            case 6:
                xamlType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object")) { Activator = Activate_6_StringIsNullOrEmptyToVisibleConverter };
                break;
            case 7:
                XamlUserType userType7;
                userType7 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType7.Activator = Activate_7_BrushSelector;
                userType7.AddMemberName("UncheckedBrush");
                userType7.AddMemberName("CheckedBrush");
                userType7.SetIsLocalType();
                xamlType = userType7;
                break;
            case 8:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 9:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 10:
                XamlUserType userType10;
                userType10 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.AppBarButton"));
                userType10.Activator = Activate_10_AppBarCheckButton;
                userType10.AddMemberName("IsChecked");
                userType10.SetIsLocalType();
                xamlType = userType10;
                break;
            case 11:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 12:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 13:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 14:
                XamlUserType userType14;
                userType14 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType14.Activator = Activate_14_Switch;
                userType14.SetContentPropertyName("DravoNia.UI.Lite.Switch.Content");
                userType14.AddMemberName("Content");
                userType14.AddMemberName("IsChecked");
                userType14.AddMemberName("CheckedContent");
                userType14.SetIsLocalType();
                xamlType = userType14;
                break;
            case 15:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 16:
                XamlUserType userType16;
                userType16 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Button"));
                userType16.Activator = Activate_16_CheckButton;
                userType16.AddMemberName("IsChecked");
                userType16.SetIsLocalType();
                xamlType = userType16;
                break;
            case 17:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 18:
                XamlUserType userType18;
                userType18 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType18.Activator = Activate_18_EdgeInOutPanel;
                userType18.SetContentPropertyName("DravoNia.UI.Lite.EdgeInOutPanel.Content");
                userType18.AddMemberName("Content");
                userType18.AddMemberName("Placement");
                userType18.AddMemberName("IsVisibleContent");
                userType18.AddMemberName("NotifyVisibleStateCommand");
                userType18.AddMemberName("IsAnimationSuspended");
                userType18.AddMemberName("EdgeInOutDuration");
                userType18.AddMemberName("IsDesignTimeVisible");
                userType18.AddMemberName("ReverseOut");
                userType18.AddMemberName("VisibleLength");
                userType18.AddMemberName("VisibleState");
                userType18.AddMemberName("ToggleVisibleContentCommand");
                userType18.SetIsLocalType();
                xamlType = userType18;
                break;
            case 19:
                XamlUserType userType19;
                userType19 = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType19.AddEnumValue("None", global::DravoNia.UI.Lite.EdgeInOutPlacement.None);
                userType19.AddEnumValue("Left", global::DravoNia.UI.Lite.EdgeInOutPlacement.Left);
                userType19.AddEnumValue("Top", global::DravoNia.UI.Lite.EdgeInOutPlacement.Top);
                userType19.AddEnumValue("Right", global::DravoNia.UI.Lite.EdgeInOutPlacement.Right);
                userType19.AddEnumValue("Bottom", global::DravoNia.UI.Lite.EdgeInOutPlacement.Bottom);
                userType19.SetIsLocalType();
                xamlType = userType19;
                break;
            case 20:
                xamlType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                break;
            case 21:
                xamlType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                break;
            case 22:
                XamlUserType userType22;
                userType22 = new XamlUserType(this, typeName, type, null);
                userType22.SetIsReturnTypeStub();
                xamlType = userType22;
                break;
            case 23:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 24:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 25:
                XamlUserType userType25;
                userType25 = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType25.AddEnumValue("Hidden", global::DravoNia.UI.Lite.VisibleState.Hidden);
                userType25.AddEnumValue("Showing", global::DravoNia.UI.Lite.VisibleState.Showing);
                userType25.AddEnumValue("Shown", global::DravoNia.UI.Lite.VisibleState.Shown);
                userType25.AddEnumValue("Hiding", global::DravoNia.UI.Lite.VisibleState.Hiding);
                userType25.SetIsLocalType();
                xamlType = userType25;
                break;
            case 26:
                XamlUserType userType26;
                userType26 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType26.Activator = Activate_26_FadeInOutPanel;
                userType26.SetContentPropertyName("DravoNia.UI.Lite.FadeInOutPanel.Content");
                userType26.AddMemberName("Content");
                userType26.AddMemberName("IsVisibleContent");
                userType26.AddMemberName("UseTransitions");
                userType26.AddMemberName("IsDesignTimeVisible");
                userType26.AddMemberName("CurrentOpacity");
                userType26.AddMemberName("TargetOpacity");
                userType26.AddMemberName("FadeInDuration");
                userType26.AddMemberName("FadeInDurationWithDelay");
                userType26.AddMemberName("FadeInBeginTime");
                userType26.AddMemberName("FadeInEndTime");
                userType26.AddMemberName("FadeInDelay");
                userType26.AddMemberName("FadeOutDuration");
                userType26.AddMemberName("FadeOutDurationWithDelay");
                userType26.AddMemberName("FadeOutBeginTime");
                userType26.AddMemberName("FadeOutEndTime");
                userType26.AddMemberName("FadeOutDelay");
                userType26.AddMemberName("IsPlaceReserved");
                userType26.AddMemberName("ToggleVisibleContentCommand");
                userType26.AddMemberName("InitialAnimation");
                userType26.AddMemberName("VisibleWidth");
                userType26.AddMemberName("VisibleHeight");
                userType26.AddMemberName("InVisible");
                userType26.SetIsLocalType();
                xamlType = userType26;
                break;
            case 27:
                XamlUserType userType27;
                userType27 = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType27.SetIsReturnTypeStub();
                xamlType = userType27;
                break;
            case 28:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 29:
                XamlUserType userType29;
                userType29 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType29.Activator = Activate_29_EnsureSizePanel;
                userType29.AddMemberName("EnsureWidth");
                userType29.AddMemberName("EnsureHeight");
                userType29.SetIsLocalType();
                xamlType = userType29;
                break;
            case 30:
                XamlUserType userType30;
                userType30 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType30.Activator = Activate_30_PlaceResevePanel;
                userType30.AddMemberName("BottomBackground");
                userType30.AddMemberName("TopBackground");
                userType30.AddMemberName("LeftBackground");
                userType30.AddMemberName("RightBackground");
                userType30.AddMemberName("BottomReservedHeight");
                userType30.AddMemberName("TopReservedHeight");
                userType30.AddMemberName("LeftReservedWidth");
                userType30.AddMemberName("RightReservedWidth");
                userType30.AddMemberName("PendingLeftLength");
                userType30.AddMemberName("PendingTopLength");
                userType30.AddMemberName("PendingRightLength");
                userType30.AddMemberName("PendingBottomLength");
                userType30.AddMemberName("PreviousLeftLength");
                userType30.AddMemberName("PreviousTopLength");
                userType30.AddMemberName("PreviousRightLength");
                userType30.AddMemberName("PreviousBottomLength");
                userType30.AddMemberName("CurrentLeftLength");
                userType30.AddMemberName("CurrentTopLength");
                userType30.AddMemberName("CurrentRightLength");
                userType30.AddMemberName("CurrentBottomLength");
                userType30.AddMemberName("IsAnimationSuspended");
                userType30.SetIsLocalType();
                xamlType = userType30;
                break;
            case 31:
                XamlUserType userType31;
                userType31 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType31.Activator = Activate_31_SlidePanel;
                userType31.AddMemberName("EnsureWidth");
                userType31.AddMemberName("EnsureHeight");
                userType31.AddMemberName("IsContentClipping");
                userType31.AddMemberName("ContentClip");
                userType31.AddMemberName("IsAnimationSuspended");
                userType31.AddMemberName("SlideLength");
                userType31.AddMemberName("Direction");
                userType31.AddMemberName("PendingTranslateX");
                userType31.AddMemberName("PendingTranslateY");
                userType31.AddMemberName("PreviousTranslateX");
                userType31.AddMemberName("PreviousTranslateY");
                userType31.AddMemberName("CurrentTranslateX");
                userType31.AddMemberName("CurrentTranslateY");
                userType31.SetIsLocalType();
                xamlType = userType31;
                break;
            case 32:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 33:
                XamlUserType userType33;
                userType33 = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType33.AddEnumValue("None", global::DravoNia.UI.Lite.SlideDirection.None);
                userType33.AddEnumValue("Left", global::DravoNia.UI.Lite.SlideDirection.Left);
                userType33.AddEnumValue("Top", global::DravoNia.UI.Lite.SlideDirection.Top);
                userType33.AddEnumValue("Right", global::DravoNia.UI.Lite.SlideDirection.Right);
                userType33.AddEnumValue("Bottom", global::DravoNia.UI.Lite.SlideDirection.Bottom);
                userType33.SetIsLocalType();
                xamlType = userType33;
                break;
            case 34:
                XamlUserType userType34;
                userType34 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType34.Activator = Activate_34_PageStackView;
                userType34.AddMemberName("ContentTemplate");
                userType34.AddMemberName("ContentTemplateSelector");
                userType34.AddMemberName("Content1");
                userType34.AddMemberName("Content2");
                userType34.AddMemberName("StackDepth");
                userType34.SetIsLocalType();
                xamlType = userType34;
                break;
            case 35:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 36:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 37:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 38:
                XamlUserType userType38;
                userType38 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType38.Activator = Activate_38_AppPanel;
                userType38.SetContentPropertyName("DravoNia.UI.Lite.AppPanel.Content");
                userType38.AddMemberName("Content");
                userType38.AddMemberName("TopBarBackground");
                userType38.AddMemberName("TopBarBorderBrush");
                userType38.AddMemberName("TopBarBorderThickness");
                userType38.AddMemberName("TopBarPadding");
                userType38.AddMemberName("TopBarHorizontalContentAlignment");
                userType38.AddMemberName("TopBarVerticalContentAlignment");
                userType38.AddMemberName("BottomBarBackground");
                userType38.AddMemberName("BottomBarBorderBrush");
                userType38.AddMemberName("BottomBarBorderThickness");
                userType38.AddMemberName("BottomBarPadding");
                userType38.AddMemberName("BottomBarHorizontalContentAlignment");
                userType38.AddMemberName("BottomBarVerticalContentAlignment");
                userType38.AddMemberName("TopBar");
                userType38.AddMemberName("IsTopBarOpen");
                userType38.AddMemberName("BottomBar");
                userType38.AddMemberName("IsBottomBarOpen");
                userType38.AddMemberName("ContentPadding");
                userType38.AddMemberName("TopBarVisibleHeight");
                userType38.AddMemberName("BottomBarVisibleHeight");
                userType38.SetIsLocalType();
                xamlType = userType38;
                break;
            case 39:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 40:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 41:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 42:
                XamlUserType userType42;
                userType42 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType42.Activator = Activate_42_SpotlightPanel;
                userType42.AddMemberName("SpotlightX");
                userType42.AddMemberName("SpotlightY");
                userType42.AddMemberName("SpotlightWidth");
                userType42.AddMemberName("SpotlightHeight");
                userType42.AddMemberName("IsLighting");
                userType42.AddMemberName("SpotlightBrush");
                userType42.SetIsLocalType();
                xamlType = userType42;
                break;
            case 43:
                XamlUserType userType43;
                userType43 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType43.Activator = Activate_43_InfoBox;
                userType43.AddMemberName("EnsureWidth");
                userType43.AddMemberName("EnsureHalfWidth");
                userType43.AddMemberName("EnsureHeight");
                userType43.SetIsLocalType();
                xamlType = userType43;
                break;
            case 44:
                XamlUserType userType44;
                userType44 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType44.Activator = Activate_44_InfoBoxAnchor;
                userType44.SetContentPropertyName("DravoNia.UI.Lite.InfoBoxAnchor.InfoBox");
                userType44.AddMemberName("InfoBox");
                userType44.AddMemberName("Placement");
                userType44.SetIsLocalType();
                xamlType = userType44;
                break;
            case 45:
                XamlUserType userType45;
                userType45 = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType45.AddEnumValue("Top", global::DravoNia.UI.Lite.InfoBoxPlacement.Top);
                userType45.AddEnumValue("Bottom", global::DravoNia.UI.Lite.InfoBoxPlacement.Bottom);
                userType45.SetIsLocalType();
                xamlType = userType45;
                break;
            case 46:
                XamlUserType userType46;
                userType46 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType46.Activator = Activate_46_FillBox;
                userType46.AddMemberName("ContentSize");
                userType46.AddMemberName("TargetSize");
                userType46.AddMemberName("ClipRect");
                userType46.AddMemberName("ViewTransform");
                userType46.AddMemberName("Stretch");
                userType46.SetIsLocalType();
                xamlType = userType46;
                break;
            case 47:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 48:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 49:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 50:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 51:
                XamlUserType userType51;
                userType51 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType51.Activator = Activate_51_LiteTextBox;
                userType51.SetContentPropertyName("DravoNia.UI.Lite.LiteTextBox.Text");
                userType51.AddMemberName("Text");
                userType51.AddMemberName("TextAlignment");
                userType51.AddMemberName("SelectionHighlightColor");
                userType51.AddMemberName("TextWrapping");
                userType51.AddMemberName("HasFocus");
                userType51.AddMemberName("IsFocusRequested");
                userType51.AddMemberName("LineHeightRatio");
                userType51.AddMemberName("IsActive");
                userType51.SetIsLocalType();
                xamlType = userType51;
                break;
            case 52:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 53:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 54:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 55:
                XamlUserType userType55;
                userType55 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType55.Activator = Activate_55_DialogPanel;
                userType55.SetContentPropertyName("DravoNia.UI.Lite.DialogPanel.ContentTemplate");
                userType55.AddMemberName("ContentTemplate");
                userType55.AddMemberName("IsVisibleDialog");
                userType55.AddMemberName("ContentSource");
                userType55.AddMemberName("IsShown");
                userType55.AddMemberName("ContentTemplateSelector");
                userType55.AddMemberName("ContentRoot");
                userType55.AddMemberName("HideWaitTimeSpan");
                userType55.SetIsLocalType();
                xamlType = userType55;
                break;
            case 56:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 57:
                XamlUserType userType57;
                userType57 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType57.Activator = Activate_57_EdgeInOutDialogPanel;
                userType57.SetContentPropertyName("DravoNia.UI.Lite.EdgeInOutDialogPanel.ContentTemplate");
                userType57.AddMemberName("ContentTemplate");
                userType57.AddMemberName("ContentBackground");
                userType57.AddMemberName("Placement");
                userType57.AddMemberName("IsAnimationSuspended");
                userType57.AddMemberName("IsVisibleDialog");
                userType57.AddMemberName("ContentSource");
                userType57.AddMemberName("ContentTemplateSelector");
                userType57.AddMemberName("ContentRoot");
                userType57.AddMemberName("OnVisibleStateChangedCommand");
                userType57.AddMemberName("EdgeInOutDuration");
                userType57.SetIsLocalType();
                xamlType = userType57;
                break;
            case 58:
                XamlUserType userType58;
                userType58 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType58.Activator = Activate_58_FadeInOutDialogPanel;
                userType58.SetContentPropertyName("DravoNia.UI.Lite.FadeInOutDialogPanel.ContentTemplate");
                userType58.AddMemberName("ContentTemplate");
                userType58.AddMemberName("IsAnimationSuspended");
                userType58.AddMemberName("IsVisibleDialog");
                userType58.AddMemberName("ContentSource");
                userType58.AddMemberName("ContentTemplateSelector");
                userType58.AddMemberName("ContentRoot");
                userType58.SetIsLocalType();
                xamlType = userType58;
                break;
            case 59:
                XamlUserType userType59;
                userType59 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType59.Activator = Activate_59_TapPanel;
                userType59.AddMemberName("TapCommand");
                userType59.SetIsLocalType();
                xamlType = userType59;
                break;
            case 60:
                XamlUserType userType60;
                userType60 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType60.Activator = Activate_60_LiteProgressRing;
                userType60.AddMemberName("IsActive");
                userType60.AddMemberName("TemplateSettings");
                userType60.SetIsLocalType();
                xamlType = userType60;
                break;
            case 61:
                XamlUserType userType61;
                userType61 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType61.SetIsReturnTypeStub();
                userType61.SetIsLocalType();
                xamlType = userType61;
                break;
            case 62:
                XamlUserType userType62;
                userType62 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Primitives.RangeBase"));
                userType62.Activator = Activate_62_LiteProgressBar;
                userType62.AddMemberName("TemplateSettings");
                userType62.SetIsLocalType();
                xamlType = userType62;
                break;
            case 63:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 64:
                XamlUserType userType64;
                userType64 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType64.SetIsReturnTypeStub();
                userType64.SetIsLocalType();
                xamlType = userType64;
                break;
            case 65:
                XamlUserType userType65;
                userType65 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType65.Activator = Activate_65_LiteIntermediateProgressBar;
                userType65.AddMemberName("IsActive");
                userType65.AddMemberName("TemplateSettings");
                userType65.SetIsLocalType();
                xamlType = userType65;
                break;
            case 66:
                XamlUserType userType66;
                userType66 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType66.SetIsReturnTypeStub();
                userType66.SetIsLocalType();
                xamlType = userType66;
                break;
            case 67:
                XamlUserType userType67;
                userType67 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType67.Activator = Activate_67_LateBindingPanel;
                userType67.AddMemberName("IsVisibleContent");
                userType67.AddMemberName("ContentTemplate");
                userType67.AddMemberName("ContentTemplateSelector");
                userType67.AddMemberName("ContentRoot");
                userType67.SetIsLocalType();
                xamlType = userType67;
                break;
            case 68:
                XamlUserType userType68;
                userType68 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType68.Activator = Activate_68_BrushList;
                userType68.SetContentPropertyName("DravoNia.UI.Lite.BrushList.Brushes");
                userType68.AddMemberName("Brushes");
                userType68.SetIsLocalType();
                xamlType = userType68;
                break;
            case 69:
                XamlUserType userType69;
                userType69 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType69.CollectionAdd = VectorAdd_69_List;
                userType69.SetIsReturnTypeStub();
                xamlType = userType69;
                break;
            case 70:
                XamlUserType userType70;
                userType70 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType70.Activator = Activate_70_RealTimeLayoutViewItem;
                userType70.AddMemberName("MoveDuration");
                userType70.AddMemberName("RemoveCommand");
                userType70.AddMemberName("DragTemplateSettings");
                userType70.AddMemberName("BackgroundLayoutTemplateSettings");
                userType70.AddMemberName("ContentLayoutTemplateSettings");
                userType70.AddMemberName("CaptionBackgroundLayoutTemplateSettings");
                userType70.AddMemberName("CaptionContentLayoutTemplateSettings");
                userType70.AddMemberName("ButtonLayoutTemplateSettings");
                userType70.AddMemberName("Order");
                userType70.SetIsLocalType();
                xamlType = userType70;
                break;
            case 71:
                XamlUserType userType71;
                userType71 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType71.SetIsReturnTypeStub();
                userType71.SetIsLocalType();
                xamlType = userType71;
                break;
            case 72:
                XamlUserType userType72;
                userType72 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType72.SetIsReturnTypeStub();
                userType72.SetIsLocalType();
                xamlType = userType72;
                break;
            case 73:
                XamlUserType userType73;
                userType73 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType73.SetIsReturnTypeStub();
                userType73.SetIsLocalType();
                xamlType = userType73;
                break;
            case 74:
                XamlUserType userType74;
                userType74 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ItemsControl"));
                userType74.Activator = Activate_74_RealTimeLayoutView;
                userType74.AddMemberName("ItemTemplateSize");
                userType74.AddMemberName("MinimumItemWidth");
                userType74.AddMemberName("MinimumItemSize");
                userType74.AddMemberName("IsLayoutMode");
                userType74.AddMemberName("SpotlightX");
                userType74.AddMemberName("SpotlightY");
                userType74.AddMemberName("SpotlightWidth");
                userType74.AddMemberName("SpotlightHeight");
                userType74.AddMemberName("IsLighting");
                userType74.AddMemberName("RemoveItemCommand");
                userType74.AddMemberName("AvailableSize");
                userType74.SetIsLocalType();
                xamlType = userType74;
                break;
            case 75:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 76:
                XamlUserType userType76;
                userType76 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ListViewItem"));
                userType76.Activator = Activate_76_SelectableLayoutViewItem;
                userType76.AddMemberName("Order");
                userType76.SetIsLocalType();
                xamlType = userType76;
                break;
            case 77:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 78:
                XamlUserType userType78;
                userType78 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ListView"));
                userType78.Activator = Activate_78_SelectableLayoutView;
                userType78.AddMemberName("ItemTemplateSize");
                userType78.AddMemberName("MinimumItemWidth");
                userType78.AddMemberName("MinimumItemSize");
                userType78.AddMemberName("AvailableSize");
                userType78.SetIsLocalType();
                xamlType = userType78;
                break;
            case 79:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 80:
                XamlUserType userType80;
                userType80 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType80.Activator = Activate_80_NaturalProgressRing;
                userType80.AddMemberName("IsActive");
                userType80.SetIsLocalType();
                xamlType = userType80;
                break;
            case 81:
                XamlUserType userType81;
                userType81 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType81.Activator = Activate_81_NaturalIntermediateProgressBar;
                userType81.AddMemberName("IsActive");
                userType81.SetIsLocalType();
                xamlType = userType81;
                break;
            case 82:
                XamlUserType userType82;
                userType82 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType82.Activator = Activate_82_VirtualFlipViewItem;
                userType82.AddMemberName("IsSelected");
                userType82.AddMemberName("IsSingleViewMode");
                userType82.AddMemberName("IsVisible");
                userType82.SetIsLocalType();
                xamlType = userType82;
                break;
            case 83:
                XamlUserType userType83;
                userType83 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType83.Activator = Activate_83_VirtualFlipView;
                userType83.AddMemberName("InTransition");
                userType83.AddMemberName("ReachLowLimitCommand");
                userType83.AddMemberName("ReachHighLimitCommand");
                userType83.AddMemberName("ResetLimitDetectionCommand");
                userType83.AddMemberName("IsLowLimitReached");
                userType83.AddMemberName("IsHighLimitReached");
                userType83.AddMemberName("IsLimitDetectionSuspended");
                userType83.AddMemberName("IsReadOnly");
                userType83.AddMemberName("ItemTapCommand");
                userType83.AddMemberName("IsItemTapCommandEnabled");
                userType83.AddMemberName("IsAnimationSuspended");
                userType83.AddMemberName("IsFlipping");
                userType83.AddMemberName("ClipBounds");
                userType83.AddMemberName("CacheCount");
                userType83.AddMemberName("ItemTemplate");
                userType83.AddMemberName("ItemTemplateSelector");
                userType83.AddMemberName("IsSingleViewMode");
                userType83.AddMemberName("ItemsSource");
                userType83.AddMemberName("ItemCount");
                userType83.AddMemberName("SelectedIndex");
                userType83.AddMemberName("GoToPrevSourceCommand");
                userType83.AddMemberName("GoToNextSourceCommand");
                userType83.AddMemberName("ItemsPanel");
                userType83.AddMemberName("AvailableSize");
                userType83.AddMemberName("ItemsOwner");
                userType83.SetIsLocalType();
                xamlType = userType83;
                break;
            case 84:
                XamlUserType userType84;
                userType84 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                userType84.SetIsReturnTypeStub();
                userType84.SetIsLocalType();
                xamlType = userType84;
                break;
            case 85:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 86:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 87:
                XamlUserType userType87;
                userType87 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType87.Activator = Activate_87_ThumbnailView;
                userType87.AddMemberName("Stretch");
                userType87.AddMemberName("ThumbnailSource");
                userType87.AddMemberName("LoadingState");
                userType87.SetIsLocalType();
                xamlType = userType87;
                break;
            case 88:
                XamlUserType userType88;
                userType88 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType88.SetIsReturnTypeStub();
                xamlType = userType88;
                break;
            case 89:
                XamlUserType userType89;
                userType89 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ItemsControl"));
                userType89.Activator = Activate_89_StaticLayoutView;
                userType89.AddMemberName("LayoutTimestamp");
                userType89.AddMemberName("GridSize");
                userType89.AddMemberName("ExtentSize");
                userType89.AddMemberName("ViewportWidth");
                userType89.AddMemberName("ViewportHeight");
                userType89.AddMemberName("VerticalOffset");
                userType89.SetIsLocalType();
                xamlType = userType89;
                break;
            case 90:
                XamlUserType userType90;
                userType90 = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType90.SetIsReturnTypeStub();
                xamlType = userType90;
                break;
            case 91:
                XamlUserType userType91;
                userType91 = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType91.SetIsReturnTypeStub();
                userType91.SetIsLocalType();
                xamlType = userType91;
                break;
            case 92:
                XamlUserType userType92;
                userType92 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType92.Activator = Activate_92_StaticLayoutViewItem;
                userType92.AddMemberName("MoveDuration");
                userType92.AddMemberName("ContentLayoutTemplateSettings");
                userType92.AddMemberName("CaptionBackgroundLayoutTemplateSettings");
                userType92.AddMemberName("CaptionContentLayoutTemplateSettings");
                userType92.AddMemberName("Order");
                userType92.SetIsLocalType();
                xamlType = userType92;
                break;
            case 93:
                XamlUserType userType93;
                userType93 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType93.Activator = Activate_93_DynamicLabel;
                userType93.AddMemberName("Source");
                userType93.AddMemberName("TextBlockStyle");
                userType93.AddMemberName("TextAlignment");
                userType93.AddMemberName("LoadingState");
                userType93.SetIsLocalType();
                xamlType = userType93;
                break;
            case 94:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 95:
                XamlUserType userType95;
                userType95 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType95.Activator = Activate_95_ZoomInOutPanel;
                userType95.AddMemberName("ContentPadding");
                userType95.AddMemberName("IsAnimationSuspended");
                userType95.AddMemberName("OriginRect");
                userType95.AddMemberName("ContentSize");
                userType95.AddMemberName("IsVisibleContent");
                userType95.AddMemberName("IsShown");
                userType95.AddMemberName("VisibleStateCore");
                userType95.AddMemberName("VisibleState");
                userType95.AddMemberName("IsClipped");
                userType95.AddMemberName("PreviousVisibleStateCore");
                userType95.AddMemberName("PreviousBackgroundOpacity");
                userType95.AddMemberName("TempScaleTranslationSettings");
                userType95.AddMemberName("TargetScaleTranslationSettings");
                userType95.SetIsLocalType();
                xamlType = userType95;
                break;
            case 96:
                XamlUserType userType96;
                userType96 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType96.Activator = Activate_96_QuickZoomInOutDialogPanel;
                userType96.SetContentPropertyName("DravoNia.UI.Lite.QuickZoomInOutDialogPanel.ContentTemplate");
                userType96.AddMemberName("ContentTemplate");
                userType96.AddMemberName("ContentSource");
                userType96.AddMemberName("ContentRoot");
                userType96.AddMemberName("ContentTemplateSelector");
                userType96.AddMemberName("TransitionTemplate");
                userType96.AddMemberName("TransitionTemplateSelector");
                userType96.SetIsLocalType();
                xamlType = userType96;
                break;
            case 97:
                XamlUserType userType97;
                userType97 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType97.Activator = Activate_97_FlexViewbox;
                userType97.AddMemberName("ViewboxLayout");
                userType97.SetIsLocalType();
                xamlType = userType97;
                break;
            case 98:
                XamlUserType userType98;
                userType98 = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType98.SetIsReturnTypeStub();
                userType98.SetIsLocalType();
                xamlType = userType98;
                break;
            case 99:
                XamlUserType userType99;
                userType99 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType99.Activator = Activate_99_PassThroughPanel;
                userType99.AddMemberName("IsVisibleContent");
                userType99.AddMemberName("AppealTimeSpan");
                userType99.AddMemberName("AppealStartKeyTime");
                userType99.AddMemberName("AppealEndKeyTime");
                userType99.AddMemberName("VisibleEndKeyTime");
                userType99.AddMemberName("Duration");
                userType99.AddMemberName("ContentBottomToTop");
                userType99.AddMemberName("ContentTopToBottom");
                userType99.AddMemberName("ContentRightToLeft");
                userType99.AddMemberName("ContentLeftToRight");
                userType99.AddMemberName("EntrancePlacement");
                userType99.SetIsLocalType();
                xamlType = userType99;
                break;
            case 100:
                XamlUserType userType100;
                userType100 = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType100.AddEnumValue("Left", global::DravoNia.UI.Lite.PassThroughEntrancePlacement.Left);
                userType100.AddEnumValue("Top", global::DravoNia.UI.Lite.PassThroughEntrancePlacement.Top);
                userType100.AddEnumValue("Right", global::DravoNia.UI.Lite.PassThroughEntrancePlacement.Right);
                userType100.AddEnumValue("Bottom", global::DravoNia.UI.Lite.PassThroughEntrancePlacement.Bottom);
                userType100.SetIsLocalType();
                xamlType = userType100;
                break;
            case 101:
                XamlUserType userType101;
                userType101 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType101.Activator = Activate_101_TouchDrainContainer;
                userType101.SetIsLocalType();
                xamlType = userType101;
                break;
            case 102:
                XamlUserType userType102;
                userType102 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType102.Activator = Activate_102_WizardViewItem;
                userType102.AddMemberName("ArrangeWidth");
                userType102.SetIsLocalType();
                xamlType = userType102;
                break;
            case 103:
                XamlUserType userType103;
                userType103 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ItemsControl"));
                userType103.Activator = Activate_103_WizardView;
                userType103.AddMemberName("IsAnimationSuspended");
                userType103.AddMemberName("IsWizardHeader");
                userType103.AddMemberName("ClipRect");
                userType103.AddMemberName("SelectedIndex");
                userType103.AddMemberName("DesignTimeIndex");
                userType103.SetIsLocalType();
                xamlType = userType103;
                break;
            case 104:
                XamlUserType userType104;
                userType104 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType104.Activator = Activate_104_Pump;
                userType104.AddMemberName("MoveDistance");
                userType104.AddMemberName("Top");
                userType104.AddMemberName("Bottom");
                userType104.AddMemberName("UpKeyTime");
                userType104.AddMemberName("IdleKeyTime");
                userType104.AddMemberName("DownKeyTime");
                userType104.AddMemberName("IsActive");
                userType104.SetIsLocalType();
                xamlType = userType104;
                break;
            case 105:
                XamlUserType userType105;
                userType105 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType105.Activator = Activate_105_TapeLabel;
                userType105.AddMemberName("Text");
                userType105.AddMemberName("TapeGeometry");
                userType105.AddMemberName("CheckmarkVisibility");
                userType105.SetIsLocalType();
                xamlType = userType105;
                break;
            case 106:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 107:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 108:
                XamlUserType userType108;
                userType108 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Button"));
                userType108.Activator = Activate_108_HighlightTextButton;
                userType108.SetContentPropertyName("DravoNia.UI.Lite.HighlightTextButton.Text");
                userType108.AddMemberName("Text");
                userType108.AddMemberName("Highlight");
                userType108.AddMemberName("HighlightBorderBrush");
                userType108.AddMemberName("HighlightForeground");
                userType108.AddMemberName("HighlightBackground");
                userType108.AddMemberName("CornerRadius");
                userType108.AddMemberName("PlaceholderText");
                userType108.AddMemberName("ActiveBorderBrush");
                userType108.AddMemberName("ActiveBackground");
                userType108.AddMemberName("ActiveForeground");
                userType108.SetIsLocalType();
                xamlType = userType108;
                break;
            case 109:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 110:
                XamlUserType userType110;
                userType110 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ItemsControl"));
                userType110.Activator = Activate_110_FlipWizardView;
                userType110.AddMemberName("DesignTimeIndex");
                userType110.AddMemberName("HeaderContent");
                userType110.AddMemberName("BackgroundContent");
                userType110.AddMemberName("DisplayOffset");
                userType110.AddMemberName("IsReadOnly");
                userType110.AddMemberName("IsAnimationSuspended");
                userType110.AddMemberName("SelectedIndex");
                userType110.AddMemberName("AvailableItemCount");
                userType110.AddMemberName("ClipRect");
                userType110.AddMemberName("UnderContent");
                userType110.AddMemberName("IsUnderContentEnabled");
                userType110.AddMemberName("AvailableSize");
                userType110.AddMemberName("UnderContentDisplayRaito");
                userType110.SetIsLocalType();
                xamlType = userType110;
                break;
            case 111:
                XamlUserType userType111;
                userType111 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType111.Activator = Activate_111_FlipWizardViewItem;
                userType111.SetIsLocalType();
                xamlType = userType111;
                break;
            case 112:
                XamlUserType userType112;
                userType112 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType112.Activator = Activate_112_VerticalScrollViewer;
                userType112.AddMemberName("ClipRect");
                userType112.AddMemberName("ScrollableHeight");
                userType112.AddMemberName("ComputedVerticalScrollBarVisibility");
                userType112.AddMemberName("ViewportHeight");
                userType112.SetIsLocalType();
                xamlType = userType112;
                break;
            case 113:
                XamlUserType userType113;
                userType113 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType113.Activator = Activate_113_NavigationBulletView;
                userType113.AddMemberName("ItemCount");
                userType113.AddMemberName("CurrentIndex");
                userType113.AddMemberName("ItemsPanel");
                userType113.SetIsLocalType();
                xamlType = userType113;
                break;
            case 114:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 115:
                XamlUserType userType115;
                userType115 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType115.Activator = Activate_115_NavigationBulletViewItem;
                userType115.AddMemberName("SelectedForeground");
                userType115.AddMemberName("IsSelected");
                userType115.AddMemberName("ActiveForeground");
                userType115.SetIsLocalType();
                xamlType = userType115;
                break;
            case 116:
                XamlUserType userType116;
                userType116 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType116.Activator = Activate_116_GridLayoutViewItem;
                userType116.AddMemberName("IsSelectingMode");
                userType116.AddMemberName("IsSelected");
                userType116.AddMemberName("PendingContentRect");
                userType116.AddMemberName("PreviousContentRect");
                userType116.AddMemberName("CurrentContentRect");
                userType116.AddMemberName("LayoutTransformDuration");
                userType116.AddMemberName("Item");
                userType116.SetIsLocalType();
                xamlType = userType116;
                break;
            case 117:
                XamlUserType userType117;
                userType117 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType117.SetIsReturnTypeStub();
                userType117.SetIsLocalType();
                xamlType = userType117;
                break;
            case 118:
                XamlUserType userType118;
                userType118 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType118.Activator = Activate_118_GridLayoutView;
                userType118.AddMemberName("ItemsPanel");
                userType118.AddMemberName("AvailableSize");
                userType118.AddMemberName("BaseCellSize");
                userType118.AddMemberName("ItemsSource");
                userType118.AddMemberName("ItemTemplate");
                userType118.AddMemberName("ItemTemplateSelector");
                userType118.AddMemberName("SelectionCallback");
                userType118.AddMemberName("ClipRect");
                userType118.AddMemberName("BaseItemSize");
                userType118.AddMemberName("MinimumCellWidth");
                userType118.AddMemberName("MinimumCellSize");
                userType118.AddMemberName("PendingTransform");
                userType118.AddMemberName("PreviousTransform");
                userType118.AddMemberName("CurrentTransform");
                userType118.AddMemberName("TransformDuration");
                userType118.AddMemberName("PendingScroll");
                userType118.AddMemberName("PreviousScroll");
                userType118.AddMemberName("CurrentScroll");
                userType118.AddMemberName("IsManipulating");
                userType118.AddMemberName("IsSelectingMode");
                userType118.AddMemberName("OrderResolver");
                userType118.AddMemberName("ViewportHeight");
                userType118.AddMemberName("ScrollableHeight");
                userType118.AddMemberName("PendingScrollBarOffset");
                userType118.AddMemberName("PreviousScrollBarOffset");
                userType118.AddMemberName("CurrentScrollBarOffset");
                userType118.AddMemberName("IndicatorMode");
                userType118.AddMemberName("ItemsOwner");
                userType118.SetIsLocalType();
                xamlType = userType118;
                break;
            case 119:
                XamlUserType userType119;
                userType119 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                userType119.SetIsReturnTypeStub();
                userType119.SetIsLocalType();
                xamlType = userType119;
                break;
            case 120:
                XamlUserType userType120;
                userType120 = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType120.SetIsReturnTypeStub();
                xamlType = userType120;
                break;
            case 121:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 122:
                xamlType = new XamlSystemBaseType(typeName, type);
                break;
            case 123:
                XamlUserType userType123;
                userType123 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                userType123.Activator = Activate_123_SlideInPanel;
                userType123.AddMemberName("OnSlideInCompletedCommand");
                userType123.AddMemberName("InTransition");
                userType123.AddMemberName("PullingX");
                userType123.AddMemberName("SlideOutContent");
                userType123.AddMemberName("SlideOutContentOffsetX");
                userType123.AddMemberName("ContentLocation");
                userType123.SetIsLocalType();
                xamlType = userType123;
                break;
            case 124:
                XamlUserType userType124;
                userType124 = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType124.AddEnumValue("Center", global::DravoNia.UI.Lite.SlideInPanelContentLocation.Center);
                userType124.AddEnumValue("Left", global::DravoNia.UI.Lite.SlideInPanelContentLocation.Left);
                userType124.AddEnumValue("Right", global::DravoNia.UI.Lite.SlideInPanelContentLocation.Right);
                userType124.SetIsLocalType();
                xamlType = userType124;
                break;
            case 125:
                XamlUserType userType125;
                userType125 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                userType125.Activator = Activate_125_ClipPanel;
                userType125.SetIsLocalType();
                xamlType = userType125;
                break;
            case 126:
                XamlUserType userType126;
                userType126 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType126.Activator = Activate_126_BooleanProxy;
                userType126.AddMemberName("Value");
                userType126.SetIsLocalType();
                xamlType = userType126;
                break;
            case 127:
                XamlUserType userType127;
                userType127 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType127.Activator = Activate_127_BooleanAnd;
                userType127.AddMemberName("Value1");
                userType127.AddMemberName("Value2");
                userType127.AddMemberName("Result");
                userType127.SetIsLocalType();
                xamlType = userType127;
                break;
            case 128:
                XamlUserType userType128;
                userType128 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                userType128.Activator = Activate_128_FlipWizardPanel;
                userType128.SetIsLocalType();
                xamlType = userType128;
                break;
            case 129:
                XamlUserType userType129;
                userType129 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType129.Activator = Activate_129_DoubleProxy;
                userType129.AddMemberName("Value");
                userType129.SetIsLocalType();
                xamlType = userType129;
                break;
            case 130:
                XamlUserType userType130;
                userType130 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                userType130.Activator = Activate_130_WizardPanel;
                userType130.SetIsLocalType();
                xamlType = userType130;
                break;
            case 131:
                XamlUserType userType131;
                userType131 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType131.Activator = Activate_131_IntProxy;
                userType131.AddMemberName("Value");
                userType131.SetIsLocalType();
                xamlType = userType131;
                break;
            case 132:
                XamlUserType userType132;
                userType132 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                userType132.Activator = Activate_132_StaticLayoutPanel;
                userType132.SetIsLocalType();
                xamlType = userType132;
                break;
            case 133:
                XamlUserType userType133;
                userType133 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType133.Activator = Activate_133_MakeRect;
                userType133.AddMemberName("X");
                userType133.AddMemberName("Y");
                userType133.AddMemberName("Width");
                userType133.AddMemberName("Height");
                userType133.AddMemberName("Rect");
                userType133.SetIsLocalType();
                xamlType = userType133;
                break;
            case 134:
                XamlUserType userType134;
                userType134 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                userType134.Activator = Activate_134_ItemsLayoutPanel;
                userType134.SetIsLocalType();
                xamlType = userType134;
                break;
            case 135:
                XamlUserType userType135;
                userType135 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType135.Activator = Activate_135_DoubleSum;
                userType135.AddMemberName("Value1");
                userType135.AddMemberName("Value2");
                userType135.AddMemberName("IsValue1Enabled");
                userType135.AddMemberName("IsValue2Enabled");
                userType135.AddMemberName("Result");
                userType135.SetIsLocalType();
                xamlType = userType135;
                break;
            case 136:
                XamlUserType userType136;
                userType136 = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType136.Activator = Activate_136_MakePoint;
                userType136.AddMemberName("X");
                userType136.AddMemberName("Y");
                userType136.AddMemberName("Point");
                userType136.SetIsLocalType();
                xamlType = userType136;
                break;
            }
            return xamlType;
        }
    }
}
