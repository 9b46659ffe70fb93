#pragma warning disable 1591

namespace QuataTix.QuataTix_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private global::Windows.UI.Xaml.Markup.IXamlType CreateXamlType(int typeIndex)
        {
            global::Windows.UI.Xaml.Markup.IXamlType xamlType = null;
            string typeName = _typeNameTable[typeIndex];
            global::System.Type userType = _typeTable[typeIndex];

            switch (typeIndex)
            {
            case 0:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Application"));
                    userXamlType.AddMemberName("IsSuspending");
                    xamlType = userXamlType;
                }
                break;

            case 1:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 2:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 3:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_3_StringToGeometryConverter };
                }
                break;

            case 4:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 5:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_5_BooleanInverter };
                }
                break;

            case 6:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_6_BooleanToVisibilityConverter };
                }
                break;

            case 7:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_7_BooleanNegationToVisibilityConverter };
                }
                break;

            case 8:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_8_NotNullToVisibleConverter };
                }
                break;

            case 9:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_9_StringNotNullAndNotEmptyToVisibleConverter };
                }
                break;

            case 10:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_10_IsNull };
                }
                break;

            case 11:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_11_IsNotNull };
                }
                break;

            case 12:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_12_IsMoreThanZero };
                }
                break;

            case 13:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_13_CountryCodeToDisplayName };
                }
                break;

            case 14:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_14_StateCodeToDisplayName };
                }
                break;

            case 15:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_15_FirstErrorConverter };
                }
                break;

            case 16:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_16_TextPicker };
                }
                break;

            case 17:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_17_OneOrZero };
                }
                break;

            case 18:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_18_HasAnyCharacter };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 19:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_19_HasNoCharacter };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 20:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_20_DurationFormatter };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 21:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_21_DurationRoundFormatter };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 22:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_22_WasSubmittedOnTimeToColor };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 23:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_23_VolumeFormatter };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 24:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_24_UserNameFormatConverter };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 25:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_25_RoleFormatConverter };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 26:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_26_DateTimeFormatConverter };
                    userXamlType.AddMemberName("IsDateOnly");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 27:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 28:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_28_ClosedDateHeaderFormatter };
                    userXamlType.AddMemberName("IsDateOnly");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 29:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_29_BooleanToMultipleSelectionModeConverter };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 30:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_30_BooleanToSingleSelectionModeConverter };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 31:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_31_UserStatusFormatConverter };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 32:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_32_UserStatusColorConverter };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 33:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_33_StringToFontFamilyConverter };
                }
                break;

            case 34:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_34_IsWebPageCardViewModel };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 35:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_35_IsMapCardViewModel };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 36:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_36_ResourceLoader };
                }
                break;

            case 37:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_37_ResourcePicker };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 38:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_38_BooleanProxy };
                    userXamlType.AddMemberName("Value");
                    xamlType = userXamlType;
                }
                break;

            case 39:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_39_GradeStringConverter };
                    userXamlType.AddMemberName("IsShortString");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 40:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_40_SubmissionPreviewModeStringer };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 41:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_41_LiteProgressRing };
                    userXamlType.AddMemberName("IsActive");
                    userXamlType.AddMemberName("TemplateSettings");
                    xamlType = userXamlType;
                }
                break;

            case 42:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 43:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 44:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 45:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 46:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 47:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page")) {
                        Activator = Activate_47_VisualStateAwarePage };
                    userXamlType.AddMemberName("MinimalLayoutWidth");
                    userXamlType.AddMemberName("GoBackCommand");
                    xamlType = userXamlType;
                }
                break;

            case 48:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 49:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Prism.Commands.DelegateCommandBase"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 50:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                }
                break;

            case 51:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userXamlType.AddMemberName("AutoWireViewModel");
                    xamlType = userXamlType;
                }
                break;

            case 52:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_52_Switch };
                    userXamlType.SetContentPropertyName("DravoNia.UI.Lite.Switch.Content");
                    userXamlType.AddMemberName("Content");
                    userXamlType.AddMemberName("IsChecked");
                    userXamlType.AddMemberName("CheckedContent");
                    xamlType = userXamlType;
                }
                break;

            case 53:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Prism.Windows.Mvvm.SessionStateAwarePage")) {
                        Activator = Activate_53_AutoSignInPage };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 54:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.DataTemplateSelector")) {
                        Activator = Activate_54_AddCourseViewContentTemplateSelector };
                    userXamlType.AddMemberName("ListPageTemplate");
                    userXamlType.AddMemberName("NewSubjectTemplate");
                    userXamlType.AddMemberName("ConflictSubjectTemplate");
                    userXamlType.AddMemberName("ConfirmPageTemplate");
                    userXamlType.AddMemberName("UnknownTemplate");
                    userXamlType.AddMemberName("UserGroupListPageTemplate");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 55:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 56:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 57:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_57_EdgeInOutPanel };
                    userXamlType.SetContentPropertyName("DravoNia.UI.Lite.EdgeInOutPanel.Content");
                    userXamlType.AddMemberName("Content");
                    userXamlType.AddMemberName("IsVisibleContent");
                    userXamlType.AddMemberName("IsDesignTimeVisible");
                    userXamlType.AddMemberName("IsAnimationSuspended");
                    userXamlType.AddMemberName("Placement");
                    userXamlType.AddMemberName("ReverseOut");
                    userXamlType.AddMemberName("VisibleLength");
                    userXamlType.AddMemberName("VisibleState");
                    userXamlType.AddMemberName("NotifyVisibleStateCommand");
                    userXamlType.AddMemberName("EdgeInOutDuration");
                    userXamlType.AddMemberName("ToggleVisibleContentCommand");
                    xamlType = userXamlType;
                }
                break;

            case 58:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("None", global::DravoNia.UI.Lite.EdgeInOutPlacement.None);
                    userXamlType.AddEnumValue("Left", global::DravoNia.UI.Lite.EdgeInOutPlacement.Left);
                    userXamlType.AddEnumValue("Top", global::DravoNia.UI.Lite.EdgeInOutPlacement.Top);
                    userXamlType.AddEnumValue("Right", global::DravoNia.UI.Lite.EdgeInOutPlacement.Right);
                    userXamlType.AddEnumValue("Bottom", global::DravoNia.UI.Lite.EdgeInOutPlacement.Bottom);
                    xamlType = userXamlType;
                }
                break;

            case 59:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                }
                break;

            case 60:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                }
                break;

            case 61:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 62:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("Hidden", global::DravoNia.UI.Lite.VisibleState.Hidden);
                    userXamlType.AddEnumValue("Showing", global::DravoNia.UI.Lite.VisibleState.Showing);
                    userXamlType.AddEnumValue("Shown", global::DravoNia.UI.Lite.VisibleState.Shown);
                    userXamlType.AddEnumValue("Hiding", global::DravoNia.UI.Lite.VisibleState.Hiding);
                    xamlType = userXamlType;
                }
                break;

            case 63:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, null);
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 64:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 65:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_65_SelectItemPageView };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 66:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_66_SuggestionPageView };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 67:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_67_ListPageContentView };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 68:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_68_DialogPanel };
                    userXamlType.SetContentPropertyName("DravoNia.UI.Lite.DialogPanel.ContentTemplate");
                    userXamlType.AddMemberName("ContentTemplate");
                    userXamlType.AddMemberName("ContentSource");
                    userXamlType.AddMemberName("IsVisibleDialog");
                    userXamlType.AddMemberName("IsShown");
                    userXamlType.AddMemberName("ContentTemplateSelector");
                    userXamlType.AddMemberName("ContentRoot");
                    userXamlType.AddMemberName("HideWaitTimeSpan");
                    xamlType = userXamlType;
                }
                break;

            case 69:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 70:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 71:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_71_NaturalProgressRing };
                    userXamlType.AddMemberName("IsActive");
                    xamlType = userXamlType;
                }
                break;

            case 72:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_72_UserGroupCodeView };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 73:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_73_QueryTextDialog };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 74:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_74_PageStackView };
                    userXamlType.AddMemberName("StackDepth");
                    userXamlType.AddMemberName("Content1");
                    userXamlType.AddMemberName("Content2");
                    userXamlType.AddMemberName("ContentTemplate");
                    userXamlType.AddMemberName("ContentTemplateSelector");
                    xamlType = userXamlType;
                }
                break;

            case 75:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel")) {
                        Activator = Activate_75_HeaderPanel };
                    userXamlType.AddMemberName("Part");
                    xamlType = userXamlType;
                }
                break;

            case 76:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 77:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("Content", global::DravoNia.UI.Lite.HeaderPart.Content);
                    userXamlType.AddEnumValue("LeftButton", global::DravoNia.UI.Lite.HeaderPart.LeftButton);
                    userXamlType.AddEnumValue("RightButton", global::DravoNia.UI.Lite.HeaderPart.RightButton);
                    userXamlType.AddEnumValue("Fill", global::DravoNia.UI.Lite.HeaderPart.Fill);
                    xamlType = userXamlType;
                }
                break;

            case 78:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_78_AddCourseView };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 79:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_79_ExpiryDateSettingDialog };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 80:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl")) {
                        Activator = Activate_80_PlaceResevePanel };
                    userXamlType.AddMemberName("BottomBackground");
                    userXamlType.AddMemberName("TopBackground");
                    userXamlType.AddMemberName("LeftBackground");
                    userXamlType.AddMemberName("RightBackground");
                    userXamlType.AddMemberName("BottomReservedHeight");
                    userXamlType.AddMemberName("TopReservedHeight");
                    userXamlType.AddMemberName("LeftReservedWidth");
                    userXamlType.AddMemberName("RightReservedWidth");
                    userXamlType.AddMemberName("PendingLeftLength");
                    userXamlType.AddMemberName("PendingTopLength");
                    userXamlType.AddMemberName("PendingRightLength");
                    userXamlType.AddMemberName("PendingBottomLength");
                    userXamlType.AddMemberName("PreviousLeftLength");
                    userXamlType.AddMemberName("PreviousTopLength");
                    userXamlType.AddMemberName("PreviousRightLength");
                    userXamlType.AddMemberName("PreviousBottomLength");
                    userXamlType.AddMemberName("CurrentLeftLength");
                    userXamlType.AddMemberName("CurrentTopLength");
                    userXamlType.AddMemberName("CurrentRightLength");
                    userXamlType.AddMemberName("CurrentBottomLength");
                    userXamlType.AddMemberName("IsAnimationSuspended");
                    xamlType = userXamlType;
                }
                break;

            case 81:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 82:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 83:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_83_PasswordInputBox };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 84:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_84_QuickLoginConfirmDialog };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 85:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_85_ScreenSharingStatusMiniView };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 86:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ListViewItem")) {
                        Activator = Activate_86_LiteListViewItem };
                }
                break;

            case 87:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 88:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ListView")) {
                        Activator = Activate_88_LiteListView };
                    userXamlType.AddMemberName("ItemClickCommand");
                    userXamlType.AddMemberName("CommandParameterConverter");
                    xamlType = userXamlType;
                }
                break;

            case 89:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 90:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 91:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_91_SelectSendModeDialog };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 92:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_92_BrushSelector };
                    userXamlType.AddMemberName("CheckedBrush");
                    userXamlType.AddMemberName("UncheckedBrush");
                    xamlType = userXamlType;
                }
                break;

            case 93:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_93_SelectSubmissionDialog };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 94:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_94_UIElementLocationPicker };
                    userXamlType.AddMemberName("Source");
                    xamlType = userXamlType;
                }
                break;

            case 95:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 96:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_96_SubmitDocumentBrushProvider };
                    userXamlType.AddMemberName("AbsentBrush");
                    userXamlType.AddMemberName("HasNoDocumentBrush");
                    userXamlType.AddMemberName("HasDocumentBrush");
                    userXamlType.AddMemberName("InSubmission");
                    userXamlType.AddMemberName("HasDocument");
                    userXamlType.AddMemberName("IsMasked");
                    userXamlType.AddMemberName("HasNoDocumentMaskBrush");
                    userXamlType.AddMemberName("HasDocumentMaskBrush");
                    userXamlType.AddMemberName("CurrentBrush");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 97:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_97_DXThumbnailView2 };
                    userXamlType.AddMemberName("ThumbnailSource");
                    userXamlType.AddMemberName("AlwaysAsyncLoading");
                    userXamlType.AddMemberName("Stretch");
                    userXamlType.AddMemberName("IsSuspendiing");
                    userXamlType.AddMemberName("LoadingState");
                    xamlType = userXamlType;
                }
                break;

            case 98:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 99:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 100:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_100_LiteIntermediateProgressBar };
                    userXamlType.AddMemberName("IsActive");
                    userXamlType.AddMemberName("TemplateSettings");
                    xamlType = userXamlType;
                }
                break;

            case 101:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 102:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_102_SubmitDocumentView };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 103:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_103_NaturalIntermediateProgressBar };
                    userXamlType.AddMemberName("IsActive");
                    xamlType = userXamlType;
                }
                break;

            case 104:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_104_TeacherQuickLoginDialog };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 105:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_105_StyleSwitch };
                    userXamlType.AddMemberName("UncheckedStyle");
                    userXamlType.AddMemberName("CheckedStyle");
                    xamlType = userXamlType;
                }
                break;

            case 106:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 107:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.DataTemplateSelector")) {
                        Activator = Activate_107_Timeline2EntryItemTemplateSelector };
                    userXamlType.AddMemberName("UnknownTemplate");
                    userXamlType.AddMemberName("SentShareTemplate");
                    userXamlType.AddMemberName("ReceivedShareTemplate");
                    userXamlType.AddMemberName("SentAssignmentTemplate");
                    userXamlType.AddMemberName("ReceivedAssignmentTemplate");
                    userXamlType.AddMemberName("SentSubmissionTemplate");
                    userXamlType.AddMemberName("ReceivedSubmissionTemplate");
                    userXamlType.AddMemberName("SentReplyTemplate");
                    userXamlType.AddMemberName("ReceivedReplyTemplate");
                    userXamlType.AddMemberName("SeparatorTemplate");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 108:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel")) {
                        Activator = Activate_108_FrameLayout };
                    userXamlType.AddMemberName("ChildType");
                    xamlType = userXamlType;
                }
                break;

            case 109:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("Content", global::DravoNia.UI.Lite.FrameLayoutChildType.Content);
                    userXamlType.AddEnumValue("Background", global::DravoNia.UI.Lite.FrameLayoutChildType.Background);
                    xamlType = userXamlType;
                }
                break;

            case 110:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_110_DXThumbnailView };
                    userXamlType.AddMemberName("ThumbnailSource");
                    userXamlType.AddMemberName("UseThumbnailRenderSize");
                    userXamlType.AddMemberName("ThumbnailRenderSize");
                    userXamlType.AddMemberName("AlwaysAsyncLoading");
                    userXamlType.AddMemberName("Stretch");
                    userXamlType.AddMemberName("UseViewSize");
                    userXamlType.AddMemberName("IsSuspendiing");
                    userXamlType.AddMemberName("LoadingState");
                    xamlType = userXamlType;
                }
                break;

            case 111:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 112:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Flyout")) {
                        Activator = Activate_112_LiteFlyout };
                    userXamlType.AddMemberName("IsOpened");
                    xamlType = userXamlType;
                }
                break;

            case 113:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 114:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_114_Timeline2Dialog };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 115:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Button")) {
                        Activator = Activate_115_HighlightTextButton };
                    userXamlType.SetContentPropertyName("DravoNia.UI.Lite.HighlightTextButton.Text");
                    userXamlType.AddMemberName("Text");
                    userXamlType.AddMemberName("Highlight");
                    userXamlType.AddMemberName("PlaceholderText");
                    userXamlType.AddMemberName("CornerRadius");
                    userXamlType.AddMemberName("HighlightBorderBrush");
                    userXamlType.AddMemberName("HighlightForeground");
                    userXamlType.AddMemberName("HighlightBackground");
                    userXamlType.AddMemberName("ActiveBorderBrush");
                    userXamlType.AddMemberName("ActiveBackground");
                    userXamlType.AddMemberName("ActiveForeground");
                    xamlType = userXamlType;
                }
                break;

            case 116:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 117:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 118:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 119:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_119_EdgeInOutDialogPanel };
                    userXamlType.SetContentPropertyName("DravoNia.UI.Lite.EdgeInOutDialogPanel.ContentTemplate");
                    userXamlType.AddMemberName("ContentTemplate");
                    userXamlType.AddMemberName("Placement");
                    userXamlType.AddMemberName("ContentSource");
                    userXamlType.AddMemberName("EdgeInOutDuration");
                    userXamlType.AddMemberName("ContentBackground");
                    userXamlType.AddMemberName("IsAnimationSuspended");
                    userXamlType.AddMemberName("IsVisibleDialog");
                    userXamlType.AddMemberName("ContentTemplateSelector");
                    userXamlType.AddMemberName("ContentRoot");
                    userXamlType.AddMemberName("OnVisibleStateChangedCommand");
                    xamlType = userXamlType;
                }
                break;

            case 120:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ItemsControl")) {
                        Activator = Activate_120_FlipWizardView };
                    userXamlType.AddMemberName("AvailableItemCount");
                    userXamlType.AddMemberName("SelectedIndex");
                    userXamlType.AddMemberName("DesignTimeIndex");
                    userXamlType.AddMemberName("BackgroundContent");
                    userXamlType.AddMemberName("HeaderContent");
                    userXamlType.AddMemberName("UnderContent");
                    userXamlType.AddMemberName("DisplayOffset");
                    userXamlType.AddMemberName("IsReadOnly");
                    userXamlType.AddMemberName("IsAnimationSuspended");
                    userXamlType.AddMemberName("ClipRect");
                    userXamlType.AddMemberName("IsUnderContentEnabled");
                    userXamlType.AddMemberName("AvailableSize");
                    userXamlType.AddMemberName("UnderContentDisplayRaito");
                    xamlType = userXamlType;
                }
                break;

            case 121:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 122:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_122_NavigationBulletView };
                    userXamlType.AddMemberName("ItemCount");
                    userXamlType.AddMemberName("CurrentIndex");
                    userXamlType.AddMemberName("ItemsPanel");
                    xamlType = userXamlType;
                }
                break;

            case 123:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 124:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_124_FadeInOutPanel };
                    userXamlType.SetContentPropertyName("DravoNia.UI.Lite.FadeInOutPanel.Content");
                    userXamlType.AddMemberName("Content");
                    userXamlType.AddMemberName("IsVisibleContent");
                    userXamlType.AddMemberName("IsDesignTimeVisible");
                    userXamlType.AddMemberName("CurrentOpacity");
                    userXamlType.AddMemberName("TargetOpacity");
                    userXamlType.AddMemberName("UseTransitions");
                    userXamlType.AddMemberName("FadeInDuration");
                    userXamlType.AddMemberName("FadeInDurationWithDelay");
                    userXamlType.AddMemberName("FadeInBeginTime");
                    userXamlType.AddMemberName("FadeInEndTime");
                    userXamlType.AddMemberName("FadeInDelay");
                    userXamlType.AddMemberName("FadeOutDuration");
                    userXamlType.AddMemberName("FadeOutDurationWithDelay");
                    userXamlType.AddMemberName("FadeOutBeginTime");
                    userXamlType.AddMemberName("FadeOutEndTime");
                    userXamlType.AddMemberName("FadeOutDelay");
                    userXamlType.AddMemberName("IsPlaceReserved");
                    userXamlType.AddMemberName("ToggleVisibleContentCommand");
                    userXamlType.AddMemberName("InitialAnimation");
                    userXamlType.AddMemberName("VisibleWidth");
                    userXamlType.AddMemberName("VisibleHeight");
                    userXamlType.AddMemberName("InVisible");
                    xamlType = userXamlType;
                }
                break;

            case 125:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 126:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl")) {
                        Activator = Activate_126_EnsureSizePanel };
                    userXamlType.AddMemberName("EnsureWidth");
                    userXamlType.AddMemberName("EnsureHeight");
                    xamlType = userXamlType;
                }
                break;

            case 127:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl")) {
                        Activator = Activate_127_FlipWizardViewItem };
                }
                break;

            case 128:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Prism.Windows.Mvvm.SessionStateAwarePage")) {
                        Activator = Activate_128_ImpersonatePage };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 129:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userXamlType.AddMemberName("Behaviors");
                    xamlType = userXamlType;
                }
                break;

            case 130:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObjectCollection")) {
                        CollectionAdd = VectorAdd_130_BehaviorCollection };
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 131:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 132:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior`1<Windows.UI.Xaml.FrameworkElement>")) {
                        Activator = Activate_132_SelectStyleBehavior };
                    userXamlType.AddMemberName("Condition");
                    userXamlType.AddMemberName("FalseStyle");
                    userXamlType.AddMemberName("TrueStyle");
                    xamlType = userXamlType;
                }
                break;

            case 133:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userXamlType.AddMemberName("AssociatedObject");
                    xamlType = userXamlType;
                }
                break;

            case 134:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior`1<Windows.UI.Xaml.FrameworkElement>")) {
                        Activator = Activate_134_HighlightFormFieldOnErrors };
                    userXamlType.AddMemberName("PropertyErrors");
                    userXamlType.AddMemberName("NormalStyle");
                    userXamlType.AddMemberName("HighlightStyle");
                    userXamlType.AddMemberName("IsEnabled");
                    xamlType = userXamlType;
                }
                break;

            case 135:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_135_ServerSettingDialog };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 136:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.SettingsFlyout")) {
                        Activator = Activate_136_AppDetailsSettingsFlyout };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 137:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 138:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_138_TapPanel };
                    userXamlType.AddMemberName("TapCommand");
                    xamlType = userXamlType;
                }
                break;

            case 139:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ListView")) {
                        Activator = Activate_139_SelectableLayoutView };
                    userXamlType.AddMemberName("ItemTemplateSize");
                    userXamlType.AddMemberName("MinimumItemWidth");
                    userXamlType.AddMemberName("MinimumItemSize");
                    userXamlType.AddMemberName("AvailableSize");
                    xamlType = userXamlType;
                }
                break;

            case 140:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ListViewItem")) {
                        Activator = Activate_140_SelectableLayoutViewItem };
                    userXamlType.AddMemberName("Order");
                    xamlType = userXamlType;
                }
                break;

            case 141:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_141_AttendanceListDialog };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 142:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_142_Map };
                    userXamlType.SetContentPropertyName("Bing.Maps.Map.Children");
                    userXamlType.AddMemberName("Children");
                    userXamlType.AddMemberName("Credentials");
                    userXamlType.AddMemberName("ShowScaleBar");
                    userXamlType.AddMemberName("ShowBreadcrumb");
                    userXamlType.AddMemberName("ShowBuildings");
                    userXamlType.AddMemberName("ShowNavigationBar");
                    userXamlType.AddMemberName("ShowTraffic");
                    userXamlType.AddMemberName("CopyrightPosition");
                    userXamlType.AddMemberName("LogoPosition");
                    userXamlType.AddMemberName("MapType");
                    userXamlType.AddMemberName("SearchManager");
                    userXamlType.AddMemberName("TrafficManager");
                    userXamlType.AddMemberName("DirectionsManager");
                    userXamlType.AddMemberName("VenueManager");
                    userXamlType.AddMemberName("ScaleBarPosition");
                    userXamlType.AddMemberName("SuppressNetworkRequests");
                    userXamlType.AddMemberName("TileLayers");
                    userXamlType.AddMemberName("ShapeLayers");
                    userXamlType.AddMemberName("RotationEnabled");
                    userXamlType.AddMemberName("TrafficIncidentPushpinOptions");
                    userXamlType.AddMemberName("DirectionsUIEventManager");
                    userXamlType.AddMemberName("DirectionsRenderOptions");
                    userXamlType.AddMemberName("IsTransitDirectionsEnable");
                    userXamlType.AddMemberName("MaxZoomLevel");
                    userXamlType.AddMemberName("MinZoomLevel");
                    userXamlType.AddMemberName("Culture");
                    userXamlType.AddMemberName("HomeRegion");
                    userXamlType.AddMemberName("TargetBounds");
                    userXamlType.AddMemberName("Bounds");
                    userXamlType.AddMemberName("PreloadArea");
                    userXamlType.AddMemberName("ViewRestriction");
                    userXamlType.AddMemberName("TargetHeading");
                    userXamlType.AddMemberName("TargetZoomLevel");
                    userXamlType.AddMemberName("TargetCenter");
                    userXamlType.AddMemberName("Heading");
                    userXamlType.AddMemberName("ZoomLevel");
                    userXamlType.AddMemberName("Center");
                    userXamlType.AddMemberName("MetersPerPixel");
                    userXamlType.SetIsBindable();
                    xamlType = userXamlType;
                }
                break;

            case 143:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        CollectionAdd = VectorAdd_143_MapUIElementCollection };
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 144:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("TopRight", global::Bing.Maps.MapForegroundPosition.TopRight);
                    userXamlType.AddEnumValue("TopLeft", global::Bing.Maps.MapForegroundPosition.TopLeft);
                    userXamlType.AddEnumValue("BottomRight", global::Bing.Maps.MapForegroundPosition.BottomRight);
                    userXamlType.AddEnumValue("BottomLeft", global::Bing.Maps.MapForegroundPosition.BottomLeft);
                    xamlType = userXamlType;
                }
                break;

            case 145:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("Road", global::Bing.Maps.MapType.Road);
                    userXamlType.AddEnumValue("Aerial", global::Bing.Maps.MapType.Aerial);
                    userXamlType.AddEnumValue("Birdseye", global::Bing.Maps.MapType.Birdseye);
                    userXamlType.AddEnumValue("HighContrast", global::Bing.Maps.MapType.HighContrast);
                    userXamlType.AddEnumValue("Empty", global::Bing.Maps.MapType.Empty);
                    xamlType = userXamlType;
                }
                break;

            case 146:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 147:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 148:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 149:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 150:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        CollectionAdd = VectorAdd_150_MapTileLayerCollection };
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 151:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_151_MapTileLayer };
                    userXamlType.AddMemberName("Bounds");
                    userXamlType.AddMemberName("FillMissingTiles");
                    userXamlType.AddMemberName("MaxZoomLevel");
                    userXamlType.AddMemberName("MinZoomLevel");
                    userXamlType.AddMemberName("Visible");
                    userXamlType.AddMemberName("ZIndex");
                    userXamlType.AddMemberName("TileSource");
                    userXamlType.AddMemberName("Opacity");
                    xamlType = userXamlType;
                }
                break;

            case 152:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        CollectionAdd = VectorAdd_152_LocationRectCollection };
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 153:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_153_LocationRect };
                    userXamlType.AddMemberName("West");
                    userXamlType.AddMemberName("Southeast");
                    userXamlType.AddMemberName("South");
                    userXamlType.AddMemberName("Northwest");
                    userXamlType.AddMemberName("North");
                    userXamlType.AddMemberName("East");
                    userXamlType.AddMemberName("Height");
                    userXamlType.AddMemberName("Width");
                    userXamlType.AddMemberName("Center");
                    xamlType = userXamlType;
                }
                break;

            case 154:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_154_Location };
                    userXamlType.AddMemberName("Longitude");
                    userXamlType.AddMemberName("Latitude");
                    xamlType = userXamlType;
                }
                break;

            case 155:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        CollectionAdd = VectorAdd_155_MapShapeLayerCollection };
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 156:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_156_MapShapeLayer };
                    userXamlType.AddMemberName("Visible");
                    userXamlType.AddMemberName("ZIndex");
                    userXamlType.AddMemberName("Shapes");
                    xamlType = userXamlType;
                }
                break;

            case 157:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        CollectionAdd = VectorAdd_157_MapShapeCollection };
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 158:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userXamlType.AddMemberName("Visible");
                    xamlType = userXamlType;
                }
                break;

            case 159:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_159_TrafficIncidentPushpinOptions };
                    userXamlType.AddMemberName("WeatherPushpinTemplate");
                    userXamlType.AddMemberName("AlertPushpinTemplate");
                    userXamlType.AddMemberName("ConstructionPushpinTemplate");
                    userXamlType.AddMemberName("RoadHazardPushpinTemplate");
                    userXamlType.AddMemberName("PlannedEventPushpinTemplate");
                    userXamlType.AddMemberName("OtherNewsPushpinTemplate");
                    userXamlType.AddMemberName("MiscellaneousPushpinTemplate");
                    userXamlType.AddMemberName("MassTransitPushpinTemplate");
                    userXamlType.AddMemberName("DisabledVehiclePushpinTemplate");
                    userXamlType.AddMemberName("CongestionPushpinTemplate");
                    userXamlType.AddMemberName("AccidentPushpinTemplate");
                    userXamlType.SetIsBindable();
                    xamlType = userXamlType;
                }
                break;

            case 160:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_160_DirectionsUIEventManager };
                    userXamlType.SetIsBindable();
                    xamlType = userXamlType;
                }
                break;

            case 161:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_161_DirectionsRenderOptions };
                    userXamlType.AddMemberName("WalkingPolylineOptions");
                    userXamlType.AddMemberName("TransitPolylineOptions");
                    userXamlType.AddMemberName("DrivingPolylineOptions");
                    userXamlType.AddMemberName("ActiveRoutePolylineOptions");
                    userXamlType.AddMemberName("StepPushpinOptions");
                    userXamlType.AddMemberName("DisambiguationPushpinOptions");
                    userXamlType.AddMemberName("EndWaypointColorBrush");
                    userXamlType.AddMemberName("MiddleWaypointColorBrush");
                    userXamlType.AddMemberName("StartWaypointColorBrush");
                    userXamlType.AddMemberName("WaypointPushpinOptions");
                    userXamlType.AddMemberName("DisplayStepWarnings");
                    userXamlType.AddMemberName("DisplayItineraryItemHints");
                    userXamlType.AddMemberName("DisplayTransitIcons");
                    userXamlType.AddMemberName("DisplayManeuverIcons");
                    userXamlType.AddMemberName("DisplayDisclaimer");
                    userXamlType.AddMemberName("AutoUpdateMapView");
                    userXamlType.AddMemberName("AutoDisplayDisambiguation");
                    userXamlType.AddMemberName("AutoSetActiveRoute");
                    userXamlType.AddMemberName("UseDefaultPushpins");
                    userXamlType.SetIsBindable();
                    xamlType = userXamlType;
                }
                break;

            case 162:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("None", global::Bing.Maps.PreloadArea.None);
                    userXamlType.AddEnumValue("Small", global::Bing.Maps.PreloadArea.Small);
                    userXamlType.AddEnumValue("Medium", global::Bing.Maps.PreloadArea.Medium);
                    userXamlType.AddEnumValue("Large", global::Bing.Maps.PreloadArea.Large);
                    xamlType = userXamlType;
                }
                break;

            case 163:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("None", global::Bing.Maps.MapViewRestriction.None);
                    userXamlType.AddEnumValue("ZoomOutToWholeWorld", global::Bing.Maps.MapViewRestriction.ZoomOutToWholeWorld);
                    userXamlType.AddEnumValue("MapOnly", global::Bing.Maps.MapViewRestriction.MapOnly);
                    userXamlType.AddEnumValue("OneWorldOnly", global::Bing.Maps.MapViewRestriction.OneWorldOnly);
                    xamlType = userXamlType;
                }
                break;

            case 164:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_164_DoubleSum };
                    userXamlType.AddMemberName("Value1");
                    userXamlType.AddMemberName("Value2");
                    userXamlType.AddMemberName("IsValue1Enabled");
                    userXamlType.AddMemberName("IsValue2Enabled");
                    userXamlType.AddMemberName("Result");
                    xamlType = userXamlType;
                }
                break;

            case 165:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_165_DoubleSelect };
                    userXamlType.AddMemberName("Condition");
                    userXamlType.AddMemberName("TrueValue");
                    userXamlType.AddMemberName("FalseValue");
                    userXamlType.AddMemberName("Result");
                    xamlType = userXamlType;
                }
                break;

            case 166:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_166_DoubleMax };
                    userXamlType.AddMemberName("Value1");
                    userXamlType.AddMemberName("Value2");
                    userXamlType.AddMemberName("Result");
                    xamlType = userXamlType;
                }
                break;

            case 167:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl")) {
                        Activator = Activate_167_SlidePanel };
                    userXamlType.AddMemberName("Direction");
                    userXamlType.AddMemberName("SlideLength");
                    userXamlType.AddMemberName("EnsureWidth");
                    userXamlType.AddMemberName("EnsureHeight");
                    userXamlType.AddMemberName("IsContentClipping");
                    userXamlType.AddMemberName("ContentClip");
                    userXamlType.AddMemberName("IsAnimationSuspended");
                    userXamlType.AddMemberName("PendingTranslateX");
                    userXamlType.AddMemberName("PendingTranslateY");
                    userXamlType.AddMemberName("PreviousTranslateX");
                    userXamlType.AddMemberName("PreviousTranslateY");
                    userXamlType.AddMemberName("CurrentTranslateX");
                    userXamlType.AddMemberName("CurrentTranslateY");
                    xamlType = userXamlType;
                }
                break;

            case 168:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("None", global::DravoNia.UI.Lite.SlideDirection.None);
                    userXamlType.AddEnumValue("Left", global::DravoNia.UI.Lite.SlideDirection.Left);
                    userXamlType.AddEnumValue("Top", global::DravoNia.UI.Lite.SlideDirection.Top);
                    userXamlType.AddEnumValue("Right", global::DravoNia.UI.Lite.SlideDirection.Right);
                    userXamlType.AddEnumValue("Bottom", global::DravoNia.UI.Lite.SlideDirection.Bottom);
                    xamlType = userXamlType;
                }
                break;

            case 169:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 170:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_170_BingMapView };
                    userXamlType.AddMemberName("BottomPadding");
                    userXamlType.AddMemberName("IsActive");
                    userXamlType.AddMemberName("InitialLayout");
                    userXamlType.AddMemberName("IsVisibleInfoBox");
                    userXamlType.AddMemberName("IsAerial");
                    userXamlType.AddMemberName("ToggleVisibleInfoBoxCommand");
                    userXamlType.AddMemberName("IsInitialized");
                    userXamlType.AddMemberName("ContentSize");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 171:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 172:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_172_DoubleProxy };
                    userXamlType.AddMemberName("Value");
                    xamlType = userXamlType;
                }
                break;

            case 173:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_173_BooleanAnd };
                    userXamlType.AddMemberName("Value1");
                    userXamlType.AddMemberName("Value2");
                    userXamlType.AddMemberName("Result");
                    xamlType = userXamlType;
                }
                break;

            case 174:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_174_QuickZoomInOutDialogPanel };
                    userXamlType.SetContentPropertyName("DravoNia.UI.Lite.QuickZoomInOutDialogPanel.ContentTemplate");
                    userXamlType.AddMemberName("ContentTemplate");
                    userXamlType.AddMemberName("ContentSource");
                    userXamlType.AddMemberName("TransitionTemplate");
                    userXamlType.AddMemberName("ContentRoot");
                    userXamlType.AddMemberName("ContentTemplateSelector");
                    userXamlType.AddMemberName("TransitionTemplateSelector");
                    xamlType = userXamlType;
                }
                break;

            case 175:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl")) {
                        Activator = Activate_175_PassThroughPanel };
                    userXamlType.AddMemberName("IsVisibleContent");
                    userXamlType.AddMemberName("AppealTimeSpan");
                    userXamlType.AddMemberName("AppealStartKeyTime");
                    userXamlType.AddMemberName("AppealEndKeyTime");
                    userXamlType.AddMemberName("VisibleEndKeyTime");
                    userXamlType.AddMemberName("Duration");
                    userXamlType.AddMemberName("ContentBottomToTop");
                    userXamlType.AddMemberName("ContentTopToBottom");
                    userXamlType.AddMemberName("ContentRightToLeft");
                    userXamlType.AddMemberName("ContentLeftToRight");
                    userXamlType.AddMemberName("EntrancePlacement");
                    xamlType = userXamlType;
                }
                break;

            case 176:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("Left", global::DravoNia.UI.Lite.PassThroughEntrancePlacement.Left);
                    userXamlType.AddEnumValue("Top", global::DravoNia.UI.Lite.PassThroughEntrancePlacement.Top);
                    userXamlType.AddEnumValue("Right", global::DravoNia.UI.Lite.PassThroughEntrancePlacement.Right);
                    userXamlType.AddEnumValue("Bottom", global::DravoNia.UI.Lite.PassThroughEntrancePlacement.Bottom);
                    xamlType = userXamlType;
                }
                break;

            case 177:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_177_FullscreenDocumentPreviewDialog };
                    userXamlType.AddMemberName("BottomPadding");
                    userXamlType.AddMemberName("BottomPaddingForPlayer");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 178:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ItemsControl")) {
                        Activator = Activate_178_RealTimeLayoutView };
                    userXamlType.AddMemberName("ItemTemplateSize");
                    userXamlType.AddMemberName("MinimumItemWidth");
                    userXamlType.AddMemberName("IsLayoutMode");
                    userXamlType.AddMemberName("RemoveItemCommand");
                    userXamlType.AddMemberName("MinimumItemSize");
                    userXamlType.AddMemberName("SpotlightX");
                    userXamlType.AddMemberName("SpotlightY");
                    userXamlType.AddMemberName("SpotlightWidth");
                    userXamlType.AddMemberName("SpotlightHeight");
                    userXamlType.AddMemberName("IsLighting");
                    userXamlType.AddMemberName("AvailableSize");
                    xamlType = userXamlType;
                }
                break;

            case 179:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Button")) {
                        Activator = Activate_179_CheckButton };
                    userXamlType.AddMemberName("IsChecked");
                    xamlType = userXamlType;
                }
                break;

            case 180:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.MenuFlyout")) {
                        Activator = Activate_180_LiteMenuFlyout };
                    userXamlType.AddMemberName("IsOpened");
                    xamlType = userXamlType;
                }
                break;

            case 181:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 182:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_182_DocumentThumbnailView };
                    userXamlType.AddMemberName("DocumentThumbnailSource");
                    userXamlType.AddMemberName("ThumbnailTapCommand");
                    userXamlType.AddMemberName("IsReadOnly");
                    userXamlType.AddMemberName("IsDownloading");
                    userXamlType.AddMemberName("DownloadPercentage");
                    userXamlType.AddMemberName("PreparingImage");
                    userXamlType.AddMemberName("LoadingState");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 183:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 184:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_184_CompareDocumentDialog };
                    userXamlType.AddMemberName("BottomPadding");
                    userXamlType.AddMemberName("BottomPaddingForPlayer");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 185:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ItemsControl")) {
                        Activator = Activate_185_StaticLayoutView };
                    userXamlType.AddMemberName("GridSize");
                    userXamlType.AddMemberName("ExtentSize");
                    userXamlType.AddMemberName("ViewportWidth");
                    userXamlType.AddMemberName("ViewportHeight");
                    userXamlType.AddMemberName("VerticalOffset");
                    userXamlType.AddMemberName("LayoutTimestamp");
                    xamlType = userXamlType;
                }
                break;

            case 186:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 187:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 188:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_188_ComparisonReceiverView };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 189:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.StyleSelector")) {
                        Activator = Activate_189_ListItemViewStyleSelector };
                    userXamlType.AddMemberName("DefaultStyle");
                    userXamlType.AddMemberName("CommandStyle");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 190:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 191:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.AppBarButton")) {
                        Activator = Activate_191_AppBarCheckButton };
                    userXamlType.AddMemberName("IsChecked");
                    xamlType = userXamlType;
                }
                break;

            case 192:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 193:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_193_CourseManagementToolPanel };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 194:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_194_TestRole };
                    userXamlType.AddMemberName("Expected");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 195:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("Student", global::QuataTix.Models.Remote.Role.Student);
                    userXamlType.AddEnumValue("Teacher", global::QuataTix.Models.Remote.Role.Teacher);
                    xamlType = userXamlType;
                }
                break;

            case 196:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_196_DrawingSettingsProxy };
                    userXamlType.AddMemberName("DrawingSettings");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 197:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Prism.Mvvm.BindableBase"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 198:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                }
                break;

            case 199:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_199_CommandProxy };
                    userXamlType.AddMemberName("Command");
                    xamlType = userXamlType;
                }
                break;

            case 200:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_200_MakeThickness };
                    userXamlType.AddMemberName("Top");
                    userXamlType.AddMemberName("Bottom");
                    userXamlType.AddMemberName("IsEnabled");
                    userXamlType.AddMemberName("Left");
                    userXamlType.AddMemberName("Right");
                    userXamlType.AddMemberName("Thickness");
                    xamlType = userXamlType;
                }
                break;

            case 201:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 202:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_202_BooleanOr };
                    userXamlType.AddMemberName("Value1");
                    userXamlType.AddMemberName("Value2");
                    userXamlType.AddMemberName("Result");
                    xamlType = userXamlType;
                }
                break;

            case 203:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.DataTemplateSelector")) {
                        Activator = Activate_203_CardTemplateSelector };
                    userXamlType.AddMemberName("UnknownTemplate");
                    userXamlType.AddMemberName("PictureTemplate");
                    userXamlType.AddMemberName("VideoTemplate");
                    userXamlType.AddMemberName("AudioTemplate");
                    userXamlType.AddMemberName("PdfPageTemplate");
                    userXamlType.AddMemberName("WebPageTemplate");
                    userXamlType.AddMemberName("TitleTemplate");
                    userXamlType.AddMemberName("DrawnTemplate");
                    userXamlType.AddMemberName("MapTemplate");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 204:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_204_SeekPositionMaskView };
                    userXamlType.AddMemberName("CurrentSeconds");
                    userXamlType.AddMemberName("InSeconds");
                    userXamlType.AddMemberName("OutSeconds");
                    userXamlType.AddMemberName("PassRatio");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 205:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_205_DXVSyncView };
                    userXamlType.SetContentPropertyName("DravoNia.UI.DX.DXVSyncView.OverlayContent");
                    userXamlType.AddMemberName("OverlayContent");
                    userXamlType.AddMemberName("LimitManipulation");
                    userXamlType.AddMemberName("ContentPadding");
                    userXamlType.AddMemberName("Source");
                    userXamlType.AddMemberName("IsPlayEnded");
                    userXamlType.AddMemberName("IsPlaying");
                    userXamlType.AddMemberName("IsSeeking");
                    userXamlType.AddMemberName("DurationSeconds");
                    userXamlType.AddMemberName("CurrentSeconds");
                    userXamlType.AddMemberName("IsDrawEnabled");
                    userXamlType.AddMemberName("DrawTarget");
                    userXamlType.AddMemberName("ActiveDrawingTool");
                    userXamlType.AddMemberName("ActiveDrawingColor");
                    userXamlType.AddMemberName("ActiveDrawingWidth");
                    userXamlType.AddMemberName("EraserWidth");
                    userXamlType.AddMemberName("PlayEndedCommand");
                    userXamlType.AddMemberName("TapCommand");
                    userXamlType.AddMemberName("IsTextTapCommandEnabled");
                    userXamlType.AddMemberName("TextTapCommand");
                    userXamlType.AddMemberName("IsTextPlaceholderMode");
                    userXamlType.AddMemberName("IsTextInputing");
                    userXamlType.AddMemberName("IsTrajectoryPointerEnabled");
                    userXamlType.AddMemberName("IsVisibleAnnotationDrawnLayer");
                    userXamlType.AddMemberName("PinchOutCommand");
                    userXamlType.AddMemberName("DownloadingMessage");
                    userXamlType.AddMemberName("SubstituteContent");
                    userXamlType.AddMemberName("LimitPlayRange");
                    userXamlType.AddMemberName("Volume");
                    userXamlType.AddMemberName("IsMuted");
                    userXamlType.AddMemberName("IsVisibleSubviews");
                    userXamlType.AddMemberName("UseSubviewFadeOutTransitions");
                    userXamlType.AddMemberName("TransitionPoint");
                    userXamlType.AddMemberName("ContentTapCommand");
                    userXamlType.AddMemberName("ScreenOrigin");
                    userXamlType.AddMemberName("ClipBounds");
                    userXamlType.AddMemberName("IsVisibleTextLayer");
                    userXamlType.AddMemberName("HasAudio");
                    userXamlType.AddMemberName("IsSystemMuted");
                    userXamlType.AddMemberName("IsVisibleContentDrawnLayer");
                    userXamlType.AddMemberName("RenderPanel");
                    userXamlType.AddMemberName("IsReadOnly");
                    userXamlType.AddMemberName("IsDownloading");
                    userXamlType.AddMemberName("DownloadPercentage");
                    userXamlType.AddMemberName("LoadingStep");
                    userXamlType.AddMemberName("IsUnloaded");
                    userXamlType.AddMemberName("IsLoading");
                    userXamlType.AddMemberName("IsLoaded");
                    userXamlType.AddMemberName("IsFailed");
                    userXamlType.AddMemberName("LoadError");
                    userXamlType.AddMemberName("IsManipulationHandled");
                    userXamlType.AddMemberName("UndoStrokesCommand");
                    userXamlType.AddMemberName("RedoStrokesCommand");
                    userXamlType.AddMemberName("EraseStrokesCommand");
                    userXamlType.AddMemberName("CanUndoStrokes");
                    userXamlType.AddMemberName("CanRedoStrokes");
                    userXamlType.AddMemberName("CanEraseStrokes");
                    xamlType = userXamlType;
                }
                break;

            case 206:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("Content", global::DravoNia.UI.DX.DXDrawTarget.Content);
                    userXamlType.AddEnumValue("Annotation", global::DravoNia.UI.DX.DXDrawTarget.Annotation);
                    xamlType = userXamlType;
                }
                break;

            case 207:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("None", global::DravoNia.UI.DX.DrawingTool.None);
                    userXamlType.AddEnumValue("Eraser", global::DravoNia.UI.DX.DrawingTool.Eraser);
                    userXamlType.AddEnumValue("Pencil", global::DravoNia.UI.DX.DrawingTool.Pencil);
                    userXamlType.AddEnumValue("Highlighter", global::DravoNia.UI.DX.DrawingTool.Highlighter);
                    userXamlType.AddEnumValue("Pen", global::DravoNia.UI.DX.DrawingTool.Pen);
                    userXamlType.AddEnumValue("Brush", global::DravoNia.UI.DX.DrawingTool.Brush);
                    xamlType = userXamlType;
                }
                break;

            case 208:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 209:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 210:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.SwapChainPanel"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 211:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 212:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("Unloaded", global::DravoNia.Foundation.LoadingStep.Unloaded);
                    userXamlType.AddEnumValue("Loading", global::DravoNia.Foundation.LoadingStep.Loading);
                    userXamlType.AddEnumValue("Loaded", global::DravoNia.Foundation.LoadingStep.Loaded);
                    userXamlType.AddEnumValue("Failed", global::DravoNia.Foundation.LoadingStep.Failed);
                    xamlType = userXamlType;
                }
                break;

            case 213:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_213_CardTextBox };
                    userXamlType.AddMemberName("IsActive");
                    userXamlType.AddMemberName("IsFocusRequested");
                    userXamlType.AddMemberName("Stretch");
                    userXamlType.AddMemberName("ContentSize");
                    userXamlType.AddMemberName("TargetSize");
                    userXamlType.AddMemberName("Text");
                    userXamlType.AddMemberName("TextAlignment");
                    userXamlType.AddMemberName("HasFocus");
                    userXamlType.AddMemberName("ContentWidth");
                    userXamlType.AddMemberName("ContentHeight");
                    userXamlType.AddMemberName("InputBoxStyle");
                    userXamlType.AddMemberName("ToggleFocusCommand");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 214:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 215:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_215_ModelessWaitingDialogView };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 216:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_216_ScreenSharingStatusView };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 217:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_217_ModalWaitingDialogView };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 218:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_218_MapCardBrowser };
                    userXamlType.AddMemberName("BottomPadding");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 219:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_219_WebCardBrowser };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 220:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_220_VirtualFlipView };
                    userXamlType.AddMemberName("ItemsSource");
                    userXamlType.AddMemberName("IsReadOnly");
                    userXamlType.AddMemberName("ItemTemplateSelector");
                    userXamlType.AddMemberName("IsAnimationSuspended");
                    userXamlType.AddMemberName("IsSingleViewMode");
                    userXamlType.AddMemberName("InTransition");
                    userXamlType.AddMemberName("ReachLowLimitCommand");
                    userXamlType.AddMemberName("ReachHighLimitCommand");
                    userXamlType.AddMemberName("ResetLimitDetectionCommand");
                    userXamlType.AddMemberName("IsLowLimitReached");
                    userXamlType.AddMemberName("IsHighLimitReached");
                    userXamlType.AddMemberName("IsLimitDetectionSuspended");
                    userXamlType.AddMemberName("ItemTapCommand");
                    userXamlType.AddMemberName("IsItemTapCommandEnabled");
                    userXamlType.AddMemberName("IsFlipping");
                    userXamlType.AddMemberName("ClipBounds");
                    userXamlType.AddMemberName("CacheCount");
                    userXamlType.AddMemberName("ItemTemplate");
                    userXamlType.AddMemberName("ItemCount");
                    userXamlType.AddMemberName("SelectedIndex");
                    userXamlType.AddMemberName("GoToPrevSourceCommand");
                    userXamlType.AddMemberName("GoToNextSourceCommand");
                    userXamlType.AddMemberName("ItemsPanel");
                    userXamlType.AddMemberName("AvailableSize");
                    userXamlType.AddMemberName("ItemsOwner");
                    xamlType = userXamlType;
                }
                break;

            case 221:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 222:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_222_SlideshowControlView };
                    userXamlType.AddMemberName("ItemsSource");
                    userXamlType.AddMemberName("ItemTemplate");
                    userXamlType.AddMemberName("CanDragItems");
                    userXamlType.AddMemberName("IsSwipeEnabled");
                    userXamlType.AddMemberName("IsPlaying");
                    userXamlType.AddMemberName("TogglePlayCommand");
                    userXamlType.AddMemberName("DurationSeconds");
                    userXamlType.AddMemberName("InSeconds");
                    userXamlType.AddMemberName("OutSeconds");
                    userXamlType.AddMemberName("SetCurrentToInSecondsCommand");
                    userXamlType.AddMemberName("SetCurrentToOutSecondsCommand");
                    userXamlType.AddMemberName("CurrentSeconds");
                    userXamlType.AddMemberName("IsSeeking");
                    userXamlType.AddMemberName("BeginSeekingCommand");
                    userXamlType.AddMemberName("EndSeekingCommand");
                    userXamlType.AddMemberName("Volume");
                    userXamlType.AddMemberName("IsMuted");
                    userXamlType.AddMemberName("IsVisiblePlayButton");
                    userXamlType.AddMemberName("IsVisibleSeekSlider");
                    userXamlType.AddMemberName("IsEnabledSeekSlider");
                    userXamlType.AddMemberName("IsVisibleVideoControl");
                    userXamlType.AddMemberName("IsVisibleVolumeControl");
                    userXamlType.AddMemberName("CanEditInOutSeconds");
                    userXamlType.AddMemberName("IsVisibleThumbnails");
                    userXamlType.AddMemberName("TouchCommand");
                    userXamlType.AddMemberName("DisplayCurrentSeconds");
                    userXamlType.AddMemberName("ClipDurationSeconds");
                    userXamlType.AddMemberName("ThumbnailsHeader");
                    userXamlType.AddMemberName("ThumbnailsFooter");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 223:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl")) {
                        Activator = Activate_223_Pump };
                    userXamlType.AddMemberName("IsActive");
                    userXamlType.AddMemberName("MoveDistance");
                    userXamlType.AddMemberName("Top");
                    userXamlType.AddMemberName("Bottom");
                    userXamlType.AddMemberName("UpKeyTime");
                    userXamlType.AddMemberName("DownKeyTime");
                    userXamlType.AddMemberName("IdleKeyTime");
                    xamlType = userXamlType;
                }
                break;

            case 224:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl")) {
                        Activator = Activate_224_InfoBoxAnchor };
                    userXamlType.SetContentPropertyName("DravoNia.UI.Lite.InfoBoxAnchor.InfoBox");
                    userXamlType.AddMemberName("InfoBox");
                    userXamlType.AddMemberName("Placement");
                    xamlType = userXamlType;
                }
                break;

            case 225:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl")) {
                        Activator = Activate_225_InfoBox };
                    userXamlType.AddMemberName("EnsureWidth");
                    userXamlType.AddMemberName("EnsureHalfWidth");
                    userXamlType.AddMemberName("EnsureHeight");
                    xamlType = userXamlType;
                }
                break;

            case 226:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("Top", global::DravoNia.UI.Lite.InfoBoxPlacement.Top);
                    userXamlType.AddEnumValue("Bottom", global::DravoNia.UI.Lite.InfoBoxPlacement.Bottom);
                    xamlType = userXamlType;
                }
                break;

            case 227:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ItemsControl")) {
                        Activator = Activate_227_WizardView };
                    userXamlType.AddMemberName("DesignTimeIndex");
                    userXamlType.AddMemberName("IsAnimationSuspended");
                    userXamlType.AddMemberName("IsWizardHeader");
                    userXamlType.AddMemberName("ClipRect");
                    userXamlType.AddMemberName("SelectedIndex");
                    xamlType = userXamlType;
                }
                break;

            case 228:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl")) {
                        Activator = Activate_228_WizardViewItem };
                    userXamlType.AddMemberName("ArrangeWidth");
                    xamlType = userXamlType;
                }
                break;

            case 229:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_229_DXTextBlock };
                    userXamlType.AddMemberName("Text");
                    userXamlType.AddMemberName("TextAlignment");
                    userXamlType.AddMemberName("TextWrapping");
                    userXamlType.AddMemberName("FillColor");
                    userXamlType.AddMemberName("StrokeColor");
                    xamlType = userXamlType;
                }
                break;

            case 230:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 231:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_231_VolumePeakMeter };
                    userXamlType.AddMemberName("PeakMeter");
                    userXamlType.AddMemberName("IndicatorTransform");
                    userXamlType.AddMemberName("CautionIndicatorTransform");
                    userXamlType.AddMemberName("WarningIndicatorTransform");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 232:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 233:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl")) {
                        Activator = Activate_233_TouchDrainContainer };
                }
                break;

            case 234:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_234_DrawPaletteView };
                    userXamlType.AddMemberName("SelectedTool");
                    userXamlType.AddMemberName("SelectedWidth");
                    userXamlType.AddMemberName("SelectedColor");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 235:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_235_EditView };
                    userXamlType.AddMemberName("BottomPadding");
                    userXamlType.AddMemberName("BottomPaddingForMap");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 236:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl")) {
                        Activator = Activate_236_FlexViewbox };
                    userXamlType.AddMemberName("ViewboxLayout");
                    xamlType = userXamlType;
                }
                break;

            case 237:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 238:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_238_DXDynamicLabel };
                    userXamlType.AddMemberName("Source");
                    userXamlType.AddMemberName("TextAlignment");
                    userXamlType.AddMemberName("FillColor");
                    userXamlType.AddMemberName("StrokeColor");
                    userXamlType.AddMemberName("LoadingState");
                    xamlType = userXamlType;
                }
                break;

            case 239:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_239_FullscreenReceiverView };
                    userXamlType.AddMemberName("BottomPadding");
                    userXamlType.AddMemberName("BottomPaddingForPlayer");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 240:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.DataTemplateSelector")) {
                        Activator = Activate_240_MaterialBoxItemTemplateSelector };
                    userXamlType.AddMemberName("UnknownTemplate");
                    userXamlType.AddMemberName("PrivateFolderTemplate");
                    userXamlType.AddMemberName("SharedInSchoolFolderTemplate");
                    userXamlType.AddMemberName("SharedInCourseFolderTemplate");
                    userXamlType.AddMemberName("AssetTemplate");
                    userXamlType.AddMemberName("AudioAssetTemplate");
                    userXamlType.AddMemberName("DocumentTemplate");
                    userXamlType.AddMemberName("UnsupportedItemTemplate");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 241:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_241_DataTemplateProxy };
                    userXamlType.AddMemberName("Value");
                    xamlType = userXamlType;
                }
                break;

            case 242:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_242_MaterialThumbnailRectResolver };
                    userXamlType.AddMemberName("Margin");
                    userXamlType.AddMemberName("Size");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 243:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_243_ThumbnailView };
                    userXamlType.AddMemberName("ThumbnailSource");
                    userXamlType.AddMemberName("Stretch");
                    userXamlType.AddMemberName("LoadingState");
                    xamlType = userXamlType;
                }
                break;

            case 244:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_244_MaterialBox };
                    userXamlType.AddMemberName("HeaderTemplate");
                    userXamlType.AddMemberName("FooterTemplate");
                    userXamlType.AddMemberName("PageBackground");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 245:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_245_MaterialBoxDialog };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 246:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ListBox")) {
                        Activator = Activate_246_GridListBox };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 247:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 248:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_248_DrawColorItem };
                    userXamlType.AddMemberName("Color");
                    userXamlType.AddMemberName("Row");
                    userXamlType.AddMemberName("Column");
                    userXamlType.AddMemberName("ColumnSpan");
                    userXamlType.AddMemberName("RowSpan");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 249:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_249_DrawWidthItem };
                    userXamlType.AddMemberName("Width");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 250:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_250_DrawToolItem };
                    userXamlType.AddMemberName("Tool");
                    userXamlType.AddMemberName("Source");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 251:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 252:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_252_TextCardPresetView };
                    userXamlType.AddMemberName("SelectCommand");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 253:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Button")) {
                        Activator = Activate_253_CommunicationButton };
                    userXamlType.AddMemberName("AllowSending");
                    userXamlType.AddMemberName("IsApeal");
                    userXamlType.AddMemberName("Label");
                    userXamlType.AddMemberName("MaybeWillComing");
                    userXamlType.AddMemberName("MaybeWillComingAt");
                    userXamlType.AddMemberName("WillComingSoon");
                    userXamlType.AddMemberName("IsVisibleProgress");
                    userXamlType.AddMemberName("ProgressPercentage");
                    userXamlType.AddMemberName("HasQueuedItem");
                    userXamlType.AddMemberName("QueuedCount");
                    userXamlType.AddMemberName("UnreadCount");
                    userXamlType.AddMemberName("UnreadCountBackground");
                    userXamlType.AddMemberName("ShowCheckmarkOnAllSubmitted");
                    userXamlType.AddMemberName("UnreadCountBadgeVisibility");
                    userXamlType.AddMemberName("HitTestElement");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 254:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 255:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 256:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_256_TrashBox };
                    userXamlType.AddMemberName("IsVisible");
                    userXamlType.AddMemberName("IsDragOver");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 257:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Slider")) {
                        Activator = Activate_257_SeekSlider };
                    userXamlType.AddMemberName("Range");
                    userXamlType.AddMemberName("InPoint");
                    userXamlType.AddMemberName("OutPoint");
                    userXamlType.AddMemberName("BeginSeekingCommand");
                    userXamlType.AddMemberName("EndSeekingCommand");
                    userXamlType.AddMemberName("DecreaseGridLength");
                    userXamlType.AddMemberName("IncreaseGridLength");
                    userXamlType.AddMemberName("LeftAtInPointGridLength");
                    userXamlType.AddMemberName("RightAtOutPointGridLength");
                    userXamlType.AddMemberName("DecreaseInRangeGridLength");
                    userXamlType.AddMemberName("IncreaseInRangeGridLength");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 258:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 259:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 260:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 261:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Slider")) {
                        Activator = Activate_261_VolumeSlider };
                    userXamlType.AddMemberName("IsMuted");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 262:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_262_VolumeControlPanel };
                    userXamlType.AddMemberName("IsMuted");
                    userXamlType.AddMemberName("Volume");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 263:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_263_DraggablePin };
                    userXamlType.SetContentPropertyName("QuataTix.Views.Controls.DraggablePin.InfoBoxText");
                    userXamlType.AddMemberName("InfoBoxText");
                    userXamlType.AddMemberName("IsInfoBoxTextModified");
                    userXamlType.AddMemberName("Draggable");
                    userXamlType.AddMemberName("IsVisibleInfoBox");
                    userXamlType.AddMemberName("IsSelected");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 264:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_264_PlayControlPanel };
                    userXamlType.AddMemberName("IsPlaying");
                    userXamlType.AddMemberName("DurationSeconds");
                    userXamlType.AddMemberName("CurrentSeconds");
                    userXamlType.AddMemberName("ClipDurationSeconds");
                    userXamlType.AddMemberName("DisplayCurrentSeconds");
                    userXamlType.AddMemberName("InSeconds");
                    userXamlType.AddMemberName("OutSeconds");
                    userXamlType.AddMemberName("BeginSeekingCommand");
                    userXamlType.AddMemberName("EndSeekingCommand");
                    userXamlType.AddMemberName("IsSeeking");
                    userXamlType.AddMemberName("TogglePlayCommand");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 265:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Primitives.RangeBase")) {
                        Activator = Activate_265_LiteProgressBar };
                    userXamlType.AddMemberName("TemplateSettings");
                    xamlType = userXamlType;
                }
                break;

            case 266:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 267:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 268:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_268_MakeRange };
                    userXamlType.AddMemberName("Minimum");
                    userXamlType.AddMemberName("Maximum");
                    userXamlType.AddMemberName("Range");
                    xamlType = userXamlType;
                }
                break;

            case 269:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.GridView")) {
                        Activator = Activate_269_CardSeriesThumbnailView };
                    userXamlType.AddMemberName("TouchControlCommand");
                    xamlType = userXamlType;
                }
                break;

            case 270:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 271:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl")) {
                        Activator = Activate_271_FillBox };
                    userXamlType.AddMemberName("Stretch");
                    userXamlType.AddMemberName("ContentSize");
                    userXamlType.AddMemberName("TargetSize");
                    userXamlType.AddMemberName("ClipRect");
                    userXamlType.AddMemberName("ViewTransform");
                    xamlType = userXamlType;
                }
                break;

            case 272:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 273:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_273_LiteTextBox };
                    userXamlType.SetContentPropertyName("DravoNia.UI.Lite.LiteTextBox.Text");
                    userXamlType.AddMemberName("Text");
                    userXamlType.AddMemberName("TextAlignment");
                    userXamlType.AddMemberName("TextWrapping");
                    userXamlType.AddMemberName("IsFocusRequested");
                    userXamlType.AddMemberName("LineHeightRatio");
                    userXamlType.AddMemberName("IsActive");
                    userXamlType.AddMemberName("HasFocus");
                    userXamlType.AddMemberName("SelectionHighlightColor");
                    xamlType = userXamlType;
                }
                break;

            case 274:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_274_EventTriggerBehavior };
                    userXamlType.SetContentPropertyName("Microsoft.Xaml.Interactions.Core.EventTriggerBehavior.Actions");
                    userXamlType.AddMemberName("Actions");
                    userXamlType.AddMemberName("EventName");
                    userXamlType.AddMemberName("SourceObject");
                    userXamlType.AddMemberName("AssociatedObject");
                    xamlType = userXamlType;
                }
                break;

            case 275:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObjectCollection")) {
                        CollectionAdd = VectorAdd_275_ActionCollection };
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 276:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_276_InvokeCommandAction };
                    userXamlType.AddMemberName("Command");
                    userXamlType.AddMemberName("CommandParameter");
                    userXamlType.AddMemberName("InputConverter");
                    userXamlType.AddMemberName("InputConverterParameter");
                    userXamlType.AddMemberName("InputConverterLanguage");
                    xamlType = userXamlType;
                }
                break;

            case 277:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 278:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_278_CallMethodAction };
                    userXamlType.AddMemberName("TargetObject");
                    userXamlType.AddMemberName("MethodName");
                    xamlType = userXamlType;
                }
                break;

            case 279:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_279_TextCardTemplate };
                    userXamlType.AddMemberName("Foreground");
                    userXamlType.AddMemberName("Background");
                    xamlType = userXamlType;
                }
                break;

            case 280:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 281:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.DataTemplateSelector")) {
                        Activator = Activate_281_HorizontalAlignmentTemplateSelector };
                    userXamlType.AddMemberName("LeftTemplate");
                    userXamlType.AddMemberName("CenterTemplate");
                    userXamlType.AddMemberName("RightTemplate");
                    userXamlType.AddMemberName("UnknownTemplate");
                    userXamlType.AddMemberName("StretchTemplate");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 282:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.DataTemplateSelector")) {
                        Activator = Activate_282_VerticalAlignmentTemplateSelector };
                    userXamlType.AddMemberName("TopTemplate");
                    userXamlType.AddMemberName("CenterTemplate");
                    userXamlType.AddMemberName("BottomTemplate");
                    userXamlType.AddMemberName("UnknownTemplate");
                    userXamlType.AddMemberName("StretchTemplate");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 283:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_283_BrushList };
                    userXamlType.SetContentPropertyName("DravoNia.UI.Lite.BrushList.Brushes");
                    userXamlType.AddMemberName("Brushes");
                    xamlType = userXamlType;
                }
                break;

            case 284:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        CollectionAdd = VectorAdd_284_List };
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 285:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_285_StyleList };
                    userXamlType.SetContentPropertyName("DravoNia.UI.Lite.StyleList.Styles");
                    userXamlType.AddMemberName("Styles");
                    xamlType = userXamlType;
                }
                break;

            case 286:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        CollectionAdd = VectorAdd_286_List };
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 287:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl")) {
                        Activator = Activate_287_VerticalScrollViewer };
                    userXamlType.AddMemberName("ClipRect");
                    userXamlType.AddMemberName("ScrollableHeight");
                    userXamlType.AddMemberName("ComputedVerticalScrollBarVisibility");
                    userXamlType.AddMemberName("ViewportHeight");
                    xamlType = userXamlType;
                }
                break;

            case 288:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_288_MakeRect };
                    userXamlType.AddMemberName("X");
                    userXamlType.AddMemberName("Y");
                    userXamlType.AddMemberName("Width");
                    userXamlType.AddMemberName("Height");
                    userXamlType.AddMemberName("Rect");
                    xamlType = userXamlType;
                }
                break;

            case 289:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl")) {
                        Activator = Activate_289_SlideInPanel };
                    userXamlType.AddMemberName("ContentLocation");
                    userXamlType.AddMemberName("OnSlideInCompletedCommand");
                    userXamlType.AddMemberName("SlideOutContent");
                    userXamlType.AddMemberName("InTransition");
                    userXamlType.AddMemberName("PullingX");
                    userXamlType.AddMemberName("SlideOutContentOffsetX");
                    xamlType = userXamlType;
                }
                break;

            case 290:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("Center", global::DravoNia.UI.Lite.SlideInPanelContentLocation.Center);
                    userXamlType.AddEnumValue("Left", global::DravoNia.UI.Lite.SlideInPanelContentLocation.Left);
                    userXamlType.AddEnumValue("Right", global::DravoNia.UI.Lite.SlideInPanelContentLocation.Right);
                    xamlType = userXamlType;
                }
                break;

            case 291:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_291_MaterialBoxUnsupportedItemView };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 292:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_292_PrintProgressView };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 293:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_293_DXTrajectoryPointerView };
                    userXamlType.AddMemberName("IsActive");
                    userXamlType.AddMemberName("Source");
                    userXamlType.AddMemberName("BufferingSeconds");
                    userXamlType.AddMemberName("RenderPanel");
                    userXamlType.AddMemberName("ClipRect");
                    xamlType = userXamlType;
                }
                break;

            case 294:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_294_ScreenReceiverView };
                    userXamlType.AddMemberName("BottomPadding");
                    userXamlType.AddMemberName("BottomPaddingForPlayer");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 295:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_295_ScreenSharingNotReadiedCountConverter };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 296:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_296_ListPageNavigationView };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 297:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.DataTemplateSelector")) {
                        Activator = Activate_297_SelectNotePageTemplateSelector };
                    userXamlType.AddMemberName("UnknownTemplate");
                    userXamlType.AddMemberName("ListPageContentTemplate");
                    userXamlType.AddMemberName("NoteListTemplate");
                    userXamlType.AddMemberName("OwnCourseListTemplate");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 298:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_298_SelectNoteView };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 299:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_299_TextValidator };
                    userXamlType.AddMemberName("InitialText");
                    userXamlType.AddMemberName("ShouldChanged");
                    userXamlType.AddMemberName("ForRemoteFileName");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 300:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_300_ContainsInvalidRemoteFileNameCharValidator };
                    userXamlType.AddMemberName("IsEnabled");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 301:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_301_ScreenLockPanel };
                    userXamlType.AddMemberName("UnlockCommand");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 302:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_302_SelectMaterialBoxFolderDialog };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 303:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_303_SendToDialog };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 304:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_304_SubmissionDialog };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 305:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_305_GridLayoutView };
                    userXamlType.AddMemberName("BaseItemSize");
                    userXamlType.AddMemberName("MinimumCellWidth");
                    userXamlType.AddMemberName("ItemsSource");
                    userXamlType.AddMemberName("SelectionCallback");
                    userXamlType.AddMemberName("OrderResolver");
                    userXamlType.AddMemberName("IsSelectingMode");
                    userXamlType.AddMemberName("ItemTemplate");
                    userXamlType.AddMemberName("ItemsPanel");
                    userXamlType.AddMemberName("AvailableSize");
                    userXamlType.AddMemberName("BaseCellSize");
                    userXamlType.AddMemberName("ItemTemplateSelector");
                    userXamlType.AddMemberName("ClipRect");
                    userXamlType.AddMemberName("MinimumCellSize");
                    userXamlType.AddMemberName("PendingTransform");
                    userXamlType.AddMemberName("PreviousTransform");
                    userXamlType.AddMemberName("CurrentTransform");
                    userXamlType.AddMemberName("TransformDuration");
                    userXamlType.AddMemberName("PendingScroll");
                    userXamlType.AddMemberName("PreviousScroll");
                    userXamlType.AddMemberName("CurrentScroll");
                    userXamlType.AddMemberName("IsManipulating");
                    userXamlType.AddMemberName("ViewportHeight");
                    userXamlType.AddMemberName("ScrollableHeight");
                    userXamlType.AddMemberName("PendingScrollBarOffset");
                    userXamlType.AddMemberName("PreviousScrollBarOffset");
                    userXamlType.AddMemberName("CurrentScrollBarOffset");
                    userXamlType.AddMemberName("IndicatorMode");
                    userXamlType.AddMemberName("ItemsOwner");
                    xamlType = userXamlType;
                }
                break;

            case 306:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 307:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 308:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 309:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_309_SubmissionPreviewDialog };
                    userXamlType.AddMemberName("BottomPadding");
                    userXamlType.AddMemberName("BottomPaddingForPlayer");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 310:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.DataTemplateSelector")) {
                        Activator = Activate_310_ActivityItemTemplateSelector };
                    userXamlType.AddMemberName("UnknownTemplate");
                    userXamlType.AddMemberName("SentDocumentActivityTemplate");
                    userXamlType.AddMemberName("ReceivedDocumentActivityTemplate");
                    userXamlType.AddMemberName("SentSubmissionActivityTemplate");
                    userXamlType.AddMemberName("ReceivedSubmissionActivityTemplate");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 311:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.StyleSelector")) {
                        Activator = Activate_311_ActivityItemContainerStyleSelector };
                    userXamlType.AddMemberName("SentDocumentActivityStyle");
                    userXamlType.AddMemberName("SentSubmissionActivityStyle");
                    userXamlType.AddMemberName("ReceivedDocumentActivityStyle");
                    userXamlType.AddMemberName("ReceivedSubmissionActivityStyle");
                    userXamlType.AddMemberName("UnknownStyle");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 312:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_312_TimelineDialog };
                    userXamlType.AddMemberName("Title");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 313:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl")) {
                        Activator = Activate_313_ZoomInOutPanel };
                    userXamlType.AddMemberName("OriginRect");
                    userXamlType.AddMemberName("ContentSize");
                    userXamlType.AddMemberName("IsVisibleContent");
                    userXamlType.AddMemberName("ContentPadding");
                    userXamlType.AddMemberName("IsAnimationSuspended");
                    userXamlType.AddMemberName("IsShown");
                    userXamlType.AddMemberName("VisibleStateCore");
                    userXamlType.AddMemberName("VisibleState");
                    userXamlType.AddMemberName("IsClipped");
                    userXamlType.AddMemberName("PreviousVisibleStateCore");
                    userXamlType.AddMemberName("PreviousBackgroundOpacity");
                    userXamlType.AddMemberName("TempScaleTranslationSettings");
                    userXamlType.AddMemberName("TargetScaleTranslationSettings");
                    xamlType = userXamlType;
                }
                break;

            case 314:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 315:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_315_DocumentPreviewDialog };
                    userXamlType.AddMemberName("BottomPadding");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 316:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ListBox")) {
                        Activator = Activate_316_LiteListBox };
                    userXamlType.AddMemberName("WizardIndex");
                    userXamlType.AddMemberName("CurrentWizardIndex");
                    xamlType = userXamlType;
                }
                break;

            case 317:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_317_IntSelect };
                    userXamlType.AddMemberName("Condition");
                    userXamlType.AddMemberName("TrueValue");
                    userXamlType.AddMemberName("FalseValue");
                    userXamlType.AddMemberName("Result");
                    xamlType = userXamlType;
                }
                break;

            case 318:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_318_TrialSchoolEntryView };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 319:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_319_UserProfileControl };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 320:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_320_BooleanNegationRoleFilter };
                    userXamlType.AddMemberName("CurrentRole");
                    userXamlType.AddMemberName("AcceptRole");
                    userXamlType.AddMemberName("DefaultValue");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 321:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_321_VisibilityRoleFilter };
                    userXamlType.AddMemberName("CurrentRole");
                    userXamlType.AddMemberName("AcceptRole");
                    userXamlType.AddMemberName("DefaultValue");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 322:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_322_StringSelect };
                    userXamlType.AddMemberName("Condition");
                    userXamlType.AddMemberName("TrueValue");
                    userXamlType.AddMemberName("FalseValue");
                    userXamlType.AddMemberName("Result");
                    xamlType = userXamlType;
                }
                break;

            case 323:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_323_AppPanel };
                    userXamlType.SetContentPropertyName("DravoNia.UI.Lite.AppPanel.Content");
                    userXamlType.AddMemberName("Content");
                    userXamlType.AddMemberName("IsBottomBarOpen");
                    userXamlType.AddMemberName("BottomBarBackground");
                    userXamlType.AddMemberName("BottomBarBorderBrush");
                    userXamlType.AddMemberName("BottomBarBorderThickness");
                    userXamlType.AddMemberName("BottomBarPadding");
                    userXamlType.AddMemberName("BottomBar");
                    userXamlType.AddMemberName("TopBar");
                    userXamlType.AddMemberName("IsTopBarOpen");
                    userXamlType.AddMemberName("TopBarBackground");
                    userXamlType.AddMemberName("TopBarBorderBrush");
                    userXamlType.AddMemberName("TopBarBorderThickness");
                    userXamlType.AddMemberName("TopBarPadding");
                    userXamlType.AddMemberName("TopBarHorizontalContentAlignment");
                    userXamlType.AddMemberName("TopBarVerticalContentAlignment");
                    userXamlType.AddMemberName("BottomBarHorizontalContentAlignment");
                    userXamlType.AddMemberName("BottomBarVerticalContentAlignment");
                    userXamlType.AddMemberName("ContentPadding");
                    userXamlType.AddMemberName("TopBarVisibleHeight");
                    userXamlType.AddMemberName("BottomBarVisibleHeight");
                    xamlType = userXamlType;
                }
                break;

            case 324:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 325:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 326:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_326_FadeInOutDialogPanel };
                    userXamlType.SetContentPropertyName("DravoNia.UI.Lite.FadeInOutDialogPanel.ContentTemplate");
                    userXamlType.AddMemberName("ContentTemplate");
                    userXamlType.AddMemberName("ContentSource");
                    userXamlType.AddMemberName("IsAnimationSuspended");
                    userXamlType.AddMemberName("IsVisibleDialog");
                    userXamlType.AddMemberName("ContentTemplateSelector");
                    userXamlType.AddMemberName("ContentRoot");
                    xamlType = userXamlType;
                }
                break;

            case 327:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ItemsControl")) {
                        Activator = Activate_327_DesktopView };
                    userXamlType.AddMemberName("IsItemsInitialized");
                    userXamlType.AddMemberName("IsItemsLoading");
                    userXamlType.AddMemberName("EditCardFrameCommand");
                    userXamlType.AddMemberName("EntranceSpots");
                    userXamlType.AddMemberName("DesktopPanel");
                    userXamlType.AddMemberName("IsCardDragging");
                    userXamlType.AddMemberName("PendingDesktopScaleTranslation");
                    userXamlType.AddMemberName("PreviousDesktopScaleTranslation");
                    userXamlType.AddMemberName("CurrentDesktopScaleTranslation");
                    userXamlType.AddMemberName("DesktopDuration");
                    userXamlType.AddMemberName("ScreenBounds");
                    userXamlType.AddMemberName("ContentBounds");
                    userXamlType.AddMemberName("Viewport");
                    xamlType = userXamlType;
                }
                break;

            case 328:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, null);
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 329:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_329_EntranceSpotCollection,
                        CollectionAdd = VectorAdd_329_EntranceSpotCollection };
                    userXamlType.AddMemberName("Count");
                    userXamlType.AddMemberName("IsReadOnly");
                    xamlType = userXamlType;
                }
                break;

            case 330:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_330_EntranceSpot };
                    userXamlType.AddMemberName("EntranceKey");
                    userXamlType.AddMemberName("TargetName");
                    xamlType = userXamlType;
                }
                break;

            case 331:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_331_TapeLabel };
                    userXamlType.AddMemberName("Text");
                    userXamlType.AddMemberName("CheckmarkVisibility");
                    userXamlType.AddMemberName("TapeGeometry");
                    xamlType = userXamlType;
                }
                break;

            case 332:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 333:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Prism.Windows.Mvvm.SessionStateAwarePage")) {
                        Activator = Activate_333_DesktopPage };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 334:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_334_NotificationSettingDialog };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 335:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Prism.Windows.Mvvm.SessionStateAwarePage")) {
                        Activator = Activate_335_ResetPage };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 336:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.SettingsFlyout")) {
                        Activator = Activate_336_VersionInformationSettingsFlyout };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 337:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Prism.Windows.Mvvm.SessionStateAwarePage")) {
                        Activator = Activate_337_SignInPage };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 338:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_338_DirectionsPolylineRenderOptions };
                    userXamlType.AddMemberName("Visible");
                    userXamlType.AddMemberName("LineWidth");
                    userXamlType.AddMemberName("LineColor");
                    userXamlType.SetIsBindable();
                    xamlType = userXamlType;
                }
                break;

            case 339:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject")) {
                        Activator = Activate_339_DirectionsPushpinRenderOptions };
                    userXamlType.AddMemberName("Visible");
                    userXamlType.AddMemberName("Offset");
                    userXamlType.AddMemberName("PushpinTemplate");
                    userXamlType.SetIsBindable();
                    xamlType = userXamlType;
                }
                break;

            case 340:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 341:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control")) {
                        Activator = Activate_341_Pushpin };
                    userXamlType.AddMemberName("AssociateObject");
                    userXamlType.AddMemberName("Selected");
                    userXamlType.AddMemberName("Text");
                    userXamlType.SetIsBindable();
                    xamlType = userXamlType;
                }
                break;

            case 342:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ItemsControl")) {
                        Activator = Activate_342_MapItemsControl };
                    userXamlType.SetIsBindable();
                    xamlType = userXamlType;
                }
                break;

            case 343:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_343_VenueFloorDataSource };
                    userXamlType.AddMemberName("Items");
                    userXamlType.AddMemberName("Name");
                    userXamlType.SetIsBindable();
                    xamlType = userXamlType;
                }
                break;

            case 344:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, null) {
                        CollectionAdd = VectorAdd_344_IObservableVector };
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 345:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userXamlType.AddMemberName("Highlighted");
                    userXamlType.AddMemberName("LineWidth");
                    userXamlType.AddMemberName("HighlightColor");
                    userXamlType.AddMemberName("FillColor");
                    userXamlType.AddMemberName("LineColor");
                    userXamlType.AddMemberName("Type");
                    userXamlType.AddMemberName("PhoneNumber");
                    userXamlType.AddMemberName("Name");
                    userXamlType.AddMemberName("Outline");
                    userXamlType.AddMemberName("Id");
                    userXamlType.AddMemberName("FloorName");
                    userXamlType.AddMemberName("Floor");
                    userXamlType.AddMemberName("Location");
                    userXamlType.AddMemberName("Description");
                    userXamlType.AddMemberName("CategoryName");
                    userXamlType.AddMemberName("CategoryId");
                    userXamlType.AddMemberName("BusinessId");
                    userXamlType.AddMemberName("Address");
                    userXamlType.SetIsBindable();
                    xamlType = userXamlType;
                }
                break;

            case 346:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("Unknown", global::Bing.Maps.VenueMaps.VenueEntityType.Unknown);
                    userXamlType.AddEnumValue("AccessibleEntrance", global::Bing.Maps.VenueMaps.VenueEntityType.AccessibleEntrance);
                    userXamlType.AddEnumValue("AirportGroundTransportation", global::Bing.Maps.VenueMaps.VenueEntityType.AirportGroundTransportation);
                    userXamlType.AddEnumValue("ATM", global::Bing.Maps.VenueMaps.VenueEntityType.ATM);
                    userXamlType.AddEnumValue("BabyChangingFacilities", global::Bing.Maps.VenueMaps.VenueEntityType.BabyChangingFacilities);
                    userXamlType.AddEnumValue("Ballroom", global::Bing.Maps.VenueMaps.VenueEntityType.Ballroom);
                    userXamlType.AddEnumValue("BallroomDivision", global::Bing.Maps.VenueMaps.VenueEntityType.BallroomDivision);
                    userXamlType.AddEnumValue("Concourse", global::Bing.Maps.VenueMaps.VenueEntityType.Concourse);
                    userXamlType.AddEnumValue("Display", global::Bing.Maps.VenueMaps.VenueEntityType.Display);
                    userXamlType.AddEnumValue("ElevatedTrain", global::Bing.Maps.VenueMaps.VenueEntityType.ElevatedTrain);
                    userXamlType.AddEnumValue("Floor", global::Bing.Maps.VenueMaps.VenueEntityType.Floor);
                    userXamlType.AddEnumValue("Footprint", global::Bing.Maps.VenueMaps.VenueEntityType.Footprint);
                    userXamlType.AddEnumValue("Grass", global::Bing.Maps.VenueMaps.VenueEntityType.Grass);
                    userXamlType.AddEnumValue("Object", global::Bing.Maps.VenueMaps.VenueEntityType.Object);
                    userXamlType.AddEnumValue("LondonUndergroundEntrance", global::Bing.Maps.VenueMaps.VenueEntityType.LondonUndergroundEntrance);
                    userXamlType.AddEnumValue("ParkingArea", global::Bing.Maps.VenueMaps.VenueEntityType.ParkingArea);
                    userXamlType.AddEnumValue("PublicArea", global::Bing.Maps.VenueMaps.VenueEntityType.PublicArea);
                    userXamlType.AddEnumValue("Railroad", global::Bing.Maps.VenueMaps.VenueEntityType.Railroad);
                    userXamlType.AddEnumValue("Room", global::Bing.Maps.VenueMaps.VenueEntityType.Room);
                    userXamlType.AddEnumValue("SecureArea", global::Bing.Maps.VenueMaps.VenueEntityType.SecureArea);
                    userXamlType.AddEnumValue("SecurityLine", global::Bing.Maps.VenueMaps.VenueEntityType.SecurityLine);
                    userXamlType.AddEnumValue("Shop", global::Bing.Maps.VenueMaps.VenueEntityType.Shop);
                    userXamlType.AddEnumValue("ShopFood", global::Bing.Maps.VenueMaps.VenueEntityType.ShopFood);
                    userXamlType.AddEnumValue("SpecialArea", global::Bing.Maps.VenueMaps.VenueEntityType.SpecialArea);
                    userXamlType.AddEnumValue("SpecialRoom", global::Bing.Maps.VenueMaps.VenueEntityType.SpecialRoom);
                    userXamlType.AddEnumValue("Subway", global::Bing.Maps.VenueMaps.VenueEntityType.Subway);
                    userXamlType.AddEnumValue("Terminal", global::Bing.Maps.VenueMaps.VenueEntityType.Terminal);
                    userXamlType.AddEnumValue("Text", global::Bing.Maps.VenueMaps.VenueEntityType.Text);
                    userXamlType.AddEnumValue("TicketVendingMachine", global::Bing.Maps.VenueMaps.VenueEntityType.TicketVendingMachine);
                    userXamlType.AddEnumValue("Transportation", global::Bing.Maps.VenueMaps.VenueEntityType.Transportation);
                    userXamlType.AddEnumValue("VenuePatio", global::Bing.Maps.VenueMaps.VenueEntityType.VenuePatio);
                    xamlType = userXamlType;
                }
                break;

            case 347:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        CollectionAdd = VectorAdd_347_LocationCollection };
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 348:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 349:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Bing.Maps.MapAddress"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 350:
                {
                    xamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                }
                break;

            case 351:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("TopLeft", global::Bing.Maps.PushpinOffset.TopLeft);
                    userXamlType.AddEnumValue("TopCenter", global::Bing.Maps.PushpinOffset.TopCenter);
                    userXamlType.AddEnumValue("TopRight", global::Bing.Maps.PushpinOffset.TopRight);
                    userXamlType.AddEnumValue("CenterLeft", global::Bing.Maps.PushpinOffset.CenterLeft);
                    userXamlType.AddEnumValue("Center", global::Bing.Maps.PushpinOffset.Center);
                    userXamlType.AddEnumValue("CenterRight", global::Bing.Maps.PushpinOffset.CenterRight);
                    userXamlType.AddEnumValue("BottomLeft", global::Bing.Maps.PushpinOffset.BottomLeft);
                    userXamlType.AddEnumValue("BottomCenter", global::Bing.Maps.PushpinOffset.BottomCenter);
                    userXamlType.AddEnumValue("BottomRight", global::Bing.Maps.PushpinOffset.BottomRight);
                    xamlType = userXamlType;
                }
                break;

            case 352:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userXamlType.AddMemberName("Warnings");
                    userXamlType.AddMemberName("IconColor");
                    userXamlType.AddMemberName("AutomationName");
                    userXamlType.AddMemberName("Hint");
                    userXamlType.AddMemberName("Icon");
                    userXamlType.AddMemberName("Index");
                    userXamlType.AddMemberName("RouteLegIndex");
                    userXamlType.AddMemberName("TransitStop");
                    userXamlType.AddMemberName("TransitDepartureTime");
                    userXamlType.AddMemberName("TransitArrivalTime");
                    userXamlType.AddMemberName("TransitArrivalInstructionHeader");
                    userXamlType.AddMemberName("TransitArrivalInstruction");
                    userXamlType.AddMemberName("TransitInstructionHeader");
                    userXamlType.AddMemberName("DisplayIndex");
                    userXamlType.AddMemberName("Instruction");
                    userXamlType.AddMemberName("Distance");
                    userXamlType.SetIsBindable();
                    xamlType = userXamlType;
                }
                break;

            case 353:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 354:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_354_RouteLegDataSource };
                    userXamlType.AddMemberName("Items");
                    userXamlType.AddMemberName("AutomationName");
                    userXamlType.AddMemberName("Header");
                    userXamlType.SetIsBindable();
                    xamlType = userXamlType;
                }
                break;

            case 355:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object")) {
                        Activator = Activate_355_TransitRouteDataSource };
                    userXamlType.AddMemberName("AutomationName");
                    userXamlType.AddMemberName("Icon");
                    userXamlType.AddMemberName("Summary");
                    userXamlType.SetIsBindable();
                    xamlType = userXamlType;
                }
                break;

            case 356:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.DataTemplateSelector")) {
                        Activator = Activate_356_RouteLegDataTemplateSelector };
                    userXamlType.AddMemberName("RouteLegHeaderItemTemplate");
                    userXamlType.AddMemberName("GroupRouteLegHeaderItemTemplate");
                    userXamlType.AddMemberName("WalkItineraryItemTemplate");
                    userXamlType.AddMemberName("TransitWaypointTemplate");
                    userXamlType.AddMemberName("TransitItineraryItemTemplate");
                    userXamlType.AddMemberName("ItineraryItemTemplate");
                    userXamlType.AddMemberName("WaypointTemplate");
                    userXamlType.SetIsBindable();
                    xamlType = userXamlType;
                }
                break;

            case 357:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.StyleSelector")) {
                        Activator = Activate_357_DirectionsContainerSelector };
                    userXamlType.AddMemberName("UnSelectableStyle");
                    userXamlType.AddMemberName("SelectableStyle");
                    userXamlType.SetIsBindable();
                    xamlType = userXamlType;
                }
                break;

            case 358:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userXamlType.AddMemberName("Type");
                    userXamlType.AddMemberName("Severity");
                    userXamlType.AddMemberName("Message");
                    userXamlType.SetIsBindable();
                    xamlType = userXamlType;
                }
                break;

            case 359:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("None", global::Bing.Maps.Directions.WarningType.None);
                    userXamlType.AddEnumValue("Accident", global::Bing.Maps.Directions.WarningType.Accident);
                    userXamlType.AddEnumValue("AdminDivisionChange", global::Bing.Maps.Directions.WarningType.AdminDivisionChange);
                    userXamlType.AddEnumValue("BlockedRoad", global::Bing.Maps.Directions.WarningType.BlockedRoad);
                    userXamlType.AddEnumValue("CheckTimetable", global::Bing.Maps.Directions.WarningType.CheckTimetable);
                    userXamlType.AddEnumValue("Congestion", global::Bing.Maps.Directions.WarningType.Congestion);
                    userXamlType.AddEnumValue("CountryChange", global::Bing.Maps.Directions.WarningType.CountryChange);
                    userXamlType.AddEnumValue("DisabledVehicle", global::Bing.Maps.Directions.WarningType.DisabledVehicle);
                    userXamlType.AddEnumValue("GateAccess", global::Bing.Maps.Directions.WarningType.GateAccess);
                    userXamlType.AddEnumValue("GetOffTransit", global::Bing.Maps.Directions.WarningType.GetOffTransit);
                    userXamlType.AddEnumValue("GetOnTransit", global::Bing.Maps.Directions.WarningType.GetOnTransit);
                    userXamlType.AddEnumValue("IllegalUTurn", global::Bing.Maps.Directions.WarningType.IllegalUTurn);
                    userXamlType.AddEnumValue("MassTransit", global::Bing.Maps.Directions.WarningType.MassTransit);
                    userXamlType.AddEnumValue("Miscellaneous", global::Bing.Maps.Directions.WarningType.Miscellaneous);
                    userXamlType.AddEnumValue("NoIncident", global::Bing.Maps.Directions.WarningType.NoIncident);
                    userXamlType.AddEnumValue("Other", global::Bing.Maps.Directions.WarningType.Other);
                    userXamlType.AddEnumValue("OtherNews", global::Bing.Maps.Directions.WarningType.OtherNews);
                    userXamlType.AddEnumValue("OtherTrafficIncidents", global::Bing.Maps.Directions.WarningType.OtherTrafficIncidents);
                    userXamlType.AddEnumValue("PlannedEvents", global::Bing.Maps.Directions.WarningType.PlannedEvents);
                    userXamlType.AddEnumValue("PrivateRoad", global::Bing.Maps.Directions.WarningType.PrivateRoad);
                    userXamlType.AddEnumValue("RestrictedTurn", global::Bing.Maps.Directions.WarningType.RestrictedTurn);
                    userXamlType.AddEnumValue("RoadClosures", global::Bing.Maps.Directions.WarningType.RoadClosures);
                    userXamlType.AddEnumValue("RoadHazard", global::Bing.Maps.Directions.WarningType.RoadHazard);
                    userXamlType.AddEnumValue("ScheduledConstruction", global::Bing.Maps.Directions.WarningType.ScheduledConstruction);
                    userXamlType.AddEnumValue("SeasonalClosures", global::Bing.Maps.Directions.WarningType.SeasonalClosures);
                    userXamlType.AddEnumValue("Tollbooth", global::Bing.Maps.Directions.WarningType.Tollbooth);
                    userXamlType.AddEnumValue("WarningTypeTollRoad", global::Bing.Maps.Directions.WarningType.TollRoad);
                    userXamlType.AddEnumValue("TollZoneEnter", global::Bing.Maps.Directions.WarningType.TollZoneEnter);
                    userXamlType.AddEnumValue("TollZoneExit", global::Bing.Maps.Directions.WarningType.TollZoneExit);
                    userXamlType.AddEnumValue("TrafficFlow", global::Bing.Maps.Directions.WarningType.TrafficFlow);
                    userXamlType.AddEnumValue("TransitLineChange", global::Bing.Maps.Directions.WarningType.TransitLineChange);
                    userXamlType.AddEnumValue("UnpavedRoad", global::Bing.Maps.Directions.WarningType.UnpavedRoad);
                    userXamlType.AddEnumValue("Weather", global::Bing.Maps.Directions.WarningType.Weather);
                    xamlType = userXamlType;
                }
                break;

            case 360:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userXamlType.AddEnumValue("None", global::Bing.Maps.Directions.WarningSeverity.None);
                    userXamlType.AddEnumValue("LowImpact", global::Bing.Maps.Directions.WarningSeverity.LowImpact);
                    userXamlType.AddEnumValue("Minor", global::Bing.Maps.Directions.WarningSeverity.Minor);
                    userXamlType.AddEnumValue("Moderate", global::Bing.Maps.Directions.WarningSeverity.Moderate);
                    userXamlType.AddEnumValue("Serious", global::Bing.Maps.Directions.WarningSeverity.Serious);
                    xamlType = userXamlType;
                }
                break;

            case 361:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userXamlType.AddMemberName("Generation");
                    userXamlType.AddMemberName("Size");
                    userXamlType.AddMemberName("Opacity");
                    userXamlType.AddMemberName("IsDrawSuspending");
                    userXamlType.AddMemberName("CanErase");
                    userXamlType.AddMemberName("CanRedo");
                    userXamlType.AddMemberName("CanUndo");
                    userXamlType.SetIsBindable();
                    xamlType = userXamlType;
                }
                break;

            case 362:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 363:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ListView")) {
                        Activator = Activate_363_CompatListView };
                    userXamlType.AddMemberName("ViewMode");
                    userXamlType.AddMemberName("ItemClickCommand");
                    userXamlType.AddMemberName("ItemDeleteCommand");
                    xamlType = userXamlType;
                }
                break;

            case 364:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 365:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl")) {
                        Activator = Activate_365_MaterialThumbnailRect };
                    userXamlType.AddMemberName("ViewModel");
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 366:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, null);
                    userXamlType.SetIsReturnTypeStub();
                    xamlType = userXamlType;
                }
                break;

            case 367:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_367_DravoNiaCameraDialog };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 368:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_368_BackgroundTaskMonitorView };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 369:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl")) {
                        Activator = Activate_369_LanguageSettingDialog };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            case 370:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel")) {
                        Activator = Activate_370_FitAreaPanel };
                    userXamlType.AddMemberName("Area");
                    userXamlType.AddMemberName("AspectSource");
                    xamlType = userXamlType;
                }
                break;

            case 371:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.ListViewItem")) {
                        Activator = Activate_371_CompatListViewItem };
                    userXamlType.AddMemberName("DeleteButtonText");
                    xamlType = userXamlType;
                }
                break;

            case 372:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 373:
                {
                    XamlUserType userXamlType = new XamlUserType(this, typeName, userType, GetXamlTypeByName("Windows.UI.Xaml.Controls.Primitives.ToggleButton")) {
                        Activator = Activate_373_ManualToggleButton };
                    userXamlType.SetIsLocalType();
                    xamlType = userXamlType;
                }
                break;

            }
            return xamlType;
        }

    }
}

#pragma warning restore 1591
