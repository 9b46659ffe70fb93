#pragma warning disable 1591

namespace QuataTix.QuataTix_Sideloading_Windows81_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private global::Windows.UI.Xaml.Markup.IXamlType CreateXamlType(
            int typeIndex)
        {
            global::Windows.UI.Xaml.Markup.IXamlType xamlType = null;
            XamlUserType userType;
            string typeName = _typeNameTable[typeIndex];
            global::System.Type type = _typeTable[typeIndex];
            
            switch (typeIndex)
            {
                
                case 0:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Prism.Windows.PrismApplication"));
                    userType.AddMemberName("Container");
                    xamlType = userType;
                    break;
                
                case 1:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Application"));
                    userType.AddMemberName("IsSuspending");
                    xamlType = userType;
                    break;
                
                case 2:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 3:
                    userType = new XamlUserType(this, typeName, type, null);
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 4:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 5:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_5_StringToGeometryConverter);
                    xamlType = userType;
                    break;
                
                case 6:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 7:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_7_BooleanInverter);
                    xamlType = userType;
                    break;
                
                case 8:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_8_BooleanToVisibilityConverter);
                    xamlType = userType;
                    break;
                
                case 9:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_9_BooleanNegationToVisibilityConverter);
                    xamlType = userType;
                    break;
                
                case 10:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_10_NotNullToVisibleConverter);
                    xamlType = userType;
                    break;
                
                case 11:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_11_StringNotNullAndNotEmptyToVisibleConverter);
                    xamlType = userType;
                    break;
                
                case 12:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_12_StringIsNullOrEmptyToVisibleConverter);
                    xamlType = userType;
                    break;
                
                case 13:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_13_IsNull);
                    xamlType = userType;
                    break;
                
                case 14:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_14_IsNotNull);
                    xamlType = userType;
                    break;
                
                case 15:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_15_IsMoreThanZero);
                    xamlType = userType;
                    break;
                
                case 16:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_16_CountryCodeToDisplayName);
                    xamlType = userType;
                    break;
                
                case 17:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_17_StateCodeToDisplayName);
                    xamlType = userType;
                    break;
                
                case 18:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_18_FirstErrorConverter);
                    xamlType = userType;
                    break;
                
                case 19:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_19_TextPicker);
                    xamlType = userType;
                    break;
                
                case 20:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_20_OneOrZero);
                    xamlType = userType;
                    break;
                
                case 21:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_21_HasAnyCharacter);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 22:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_22_HasNoCharacter);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 23:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_23_DurationFormatter);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 24:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_24_ExtendedDurationConverter);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 25:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_25_DurationRoundFormatter);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 26:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_26_WasSubmittedOnTimeToColor);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 27:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_27_VolumeFormatter);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 28:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_28_NarrationVolumeFormatter);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 29:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_29_NarrationVolumeSliderPositionConverter);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 30:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_30_UserNameFormatConverter);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 31:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_31_RoleFormatConverter);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 32:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_32_DateTimeFormatConverter);
                    userType.AddMemberName("IsDateOnly");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 33:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 34:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_34_ClosedDateHeaderFormatter);
                    userType.AddMemberName("IsDateOnly");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 35:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_35_BooleanToMultipleSelectionModeConverter);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 36:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_36_BooleanToSingleSelectionModeConverter);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 37:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_37_UserStatusFormatConverter);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 38:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_38_UserStatusColorConverter);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 39:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_39_StringToFontFamilyConverter);
                    xamlType = userType;
                    break;
                
                case 40:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_40_IsWebPageCardViewModel);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 41:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_41_IsMapCardViewModel);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 42:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_42_ResourceLoader);
                    xamlType = userType;
                    break;
                
                case 43:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_43_ResourcePicker);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 44:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_44_BooleanProxy);
                    userType.AddMemberName("Value");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 45:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_45_GradeStringConverter);
                    userType.AddMemberName("IsShortString");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 46:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_46_SubmissionPreviewModeStringer);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 47:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_47_BrushSelector);
                    userType.AddMemberName("UncheckedBrush");
                    userType.AddMemberName("CheckedBrush");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 48:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 49:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_49_BooleanToCameraOptionIndexConverter);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 50:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_50_LiteProgressRing);
                    userType.AddMemberName("IsActive");
                    userType.AddMemberName("TemplateSettings");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 51:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 52:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 53:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 54:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 55:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 56:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Primitives.ToggleButton"));
                    userType.Activator = new Activator(Activate_56_ManualToggleButton);
                    userType.AddMemberName("Flyout");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 57:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 58:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 59:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 60:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Button"));
                    userType.Activator = new Activator(Activate_60_LabeledButton);
                    userType.AddMemberName("Label");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 61:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 62:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 63:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("QuataTix.UI.Controls.ManualToggleButton"));
                    userType.Activator = new Activator(Activate_63_LabeledManualToggleButton);
                    userType.AddMemberName("Label");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 64:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.DataTemplateSelector"));
                    userType.Activator = new Activator(Activate_64_HorizontalAlignmentTemplateSelector);
                    userType.AddMemberName("LeftTemplate");
                    userType.AddMemberName("CenterTemplate");
                    userType.AddMemberName("RightTemplate");
                    userType.AddMemberName("UnknownTemplate");
                    userType.AddMemberName("StretchTemplate");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 65:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 66:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 67:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.DataTemplateSelector"));
                    userType.Activator = new Activator(Activate_67_VerticalAlignmentTemplateSelector);
                    userType.AddMemberName("TopTemplate");
                    userType.AddMemberName("CenterTemplate");
                    userType.AddMemberName("BottomTemplate");
                    userType.AddMemberName("UnknownTemplate");
                    userType.AddMemberName("StretchTemplate");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 68:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_68_TouchDrainContainer);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 69:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_69_VolumeControlPanel);
                    userType.AddMemberName("Volume");
                    userType.AddMemberName("IsMuted");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 70:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 71:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Slider"));
                    userType.Activator = new Activator(Activate_71_VolumeSlider);
                    userType.AddMemberName("IsMuted");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 72:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 73:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_73_Switch);
                    userType.SetContentPropertyName("QuataTix.UI.Controls.Switch.Content");
                    userType.AddMemberName("Content");
                    userType.AddMemberName("IsChecked");
                    userType.AddMemberName("CheckedContent");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 74:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_74_TextCardPresetView);
                    userType.AddMemberName("SelectCommand");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 75:
                    userType = new XamlUserType(this, typeName, type, null);
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 76:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Button"));
                    userType.Activator = new Activator(Activate_76_CommunicationButton);
                    userType.AddMemberName("AllowSending");
                    userType.AddMemberName("IsApeal");
                    userType.AddMemberName("Label");
                    userType.AddMemberName("MaybeWillComing");
                    userType.AddMemberName("MaybeWillComingAt");
                    userType.AddMemberName("WillComingSoon");
                    userType.AddMemberName("IsVisibleProgress");
                    userType.AddMemberName("ProgressPercentage");
                    userType.AddMemberName("HasQueuedItem");
                    userType.AddMemberName("QueuedCount");
                    userType.AddMemberName("UnreadCount");
                    userType.AddMemberName("UnreadCountBackground");
                    userType.AddMemberName("ShowCheckmarkOnAllSubmitted");
                    userType.AddMemberName("UnreadCountBadgeVisibility");
                    userType.AddMemberName("HitTestElement");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 77:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 78:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    xamlType = userType;
                    break;
                
                case 79:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 80:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 81:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 82:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_82_TrashBox);
                    userType.AddMemberName("IsVisible");
                    userType.AddMemberName("IsDragOver");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 83:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Slider"));
                    userType.Activator = new Activator(Activate_83_SeekSlider);
                    userType.AddMemberName("Range");
                    userType.AddMemberName("InPoint");
                    userType.AddMemberName("OutPoint");
                    userType.AddMemberName("BeginSeekingCommand");
                    userType.AddMemberName("EndSeekingCommand");
                    userType.AddMemberName("DecreaseGridLength");
                    userType.AddMemberName("IncreaseGridLength");
                    userType.AddMemberName("LeftAtInPointGridLength");
                    userType.AddMemberName("RightAtOutPointGridLength");
                    userType.AddMemberName("DecreaseInRangeGridLength");
                    userType.AddMemberName("IncreaseInRangeGridLength");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 84:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 85:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 86:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_86_VolumePeakMeter);
                    userType.AddMemberName("IndicatorTransform");
                    userType.AddMemberName("CautionIndicatorTransform");
                    userType.AddMemberName("WarningIndicatorTransform");
                    userType.AddMemberName("PeakMeter");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 87:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 88:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_88_DocumentThumbnailView);
                    userType.AddMemberName("IsReadOnly");
                    userType.AddMemberName("DocumentThumbnailSource");
                    userType.AddMemberName("ThumbnailTapCommand");
                    userType.AddMemberName("IsDownloading");
                    userType.AddMemberName("DownloadPercentage");
                    userType.AddMemberName("PreparingImage");
                    userType.AddMemberName("LoadingState");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 89:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 90:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 91:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_91_CardTextBox);
                    userType.AddMemberName("TextAlignment");
                    userType.AddMemberName("Stretch");
                    userType.AddMemberName("ContentSize");
                    userType.AddMemberName("TargetSize");
                    userType.AddMemberName("IsFocusRequested");
                    userType.AddMemberName("ContentWidth");
                    userType.AddMemberName("ContentHeight");
                    userType.AddMemberName("Text");
                    userType.AddMemberName("InputBoxStyle");
                    userType.AddMemberName("HasFocus");
                    userType.AddMemberName("IsActive");
                    userType.AddMemberName("ToggleFocusCommand");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 92:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 93:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 94:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 95:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 96:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_96_SlideshowControlView);
                    userType.AddMemberName("TouchCommand");
                    userType.AddMemberName("IsPlaying");
                    userType.AddMemberName("TogglePlayCommand");
                    userType.AddMemberName("DurationSeconds");
                    userType.AddMemberName("CurrentSeconds");
                    userType.AddMemberName("DisplayCurrentSeconds");
                    userType.AddMemberName("InSeconds");
                    userType.AddMemberName("OutSeconds");
                    userType.AddMemberName("ClipDurationSeconds");
                    userType.AddMemberName("SetCurrentToInSecondsCommand");
                    userType.AddMemberName("SetCurrentToOutSecondsCommand");
                    userType.AddMemberName("BeginSeekingCommand");
                    userType.AddMemberName("EndSeekingCommand");
                    userType.AddMemberName("IsSeeking");
                    userType.AddMemberName("Volume");
                    userType.AddMemberName("IsMuted");
                    userType.AddMemberName("ItemsSource");
                    userType.AddMemberName("ItemTemplate");
                    userType.AddMemberName("CanDragItems");
                    userType.AddMemberName("IsSwipeEnabled");
                    userType.AddMemberName("IsVisiblePlayButton");
                    userType.AddMemberName("IsEnabledSeekSlider");
                    userType.AddMemberName("CanEditInOutSeconds");
                    userType.AddMemberName("IsVisibleVolumeControl");
                    userType.AddMemberName("IsVisibleVideoControl");
                    userType.AddMemberName("IsVisibleSeekSlider");
                    userType.AddMemberName("IsVisibleThumbnails");
                    userType.AddMemberName("ThumbnailsHeader");
                    userType.AddMemberName("ThumbnailsFooter");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 97:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_97_SeekPositionMaskView);
                    userType.AddMemberName("CurrentSeconds");
                    userType.AddMemberName("InSeconds");
                    userType.AddMemberName("OutSeconds");
                    userType.AddMemberName("PassRatio");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 98:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Primitives.RangeBase"));
                    userType.Activator = new Activator(Activate_98_LiteProgressBar);
                    userType.AddMemberName("TemplateSettings");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 99:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 100:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 101:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_101_DoubleSelect);
                    userType.AddMemberName("Condition");
                    userType.AddMemberName("TrueValue");
                    userType.AddMemberName("FalseValue");
                    userType.AddMemberName("Result");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 102:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_102_MakeRange);
                    userType.AddMemberName("Minimum");
                    userType.AddMemberName("Maximum");
                    userType.AddMemberName("Range");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 103:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_103_DoubleMax);
                    userType.AddMemberName("Value1");
                    userType.AddMemberName("Value2");
                    userType.AddMemberName("Result");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 104:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_104_MakeThickness);
                    userType.AddMemberName("IsEnabled");
                    userType.AddMemberName("Left");
                    userType.AddMemberName("Top");
                    userType.AddMemberName("Right");
                    userType.AddMemberName("Bottom");
                    userType.AddMemberName("Thickness");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 105:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 106:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_106_BooleanAnd);
                    userType.AddMemberName("Value1");
                    userType.AddMemberName("Value2");
                    userType.AddMemberName("Result");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 107:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_107_EdgeInOutPanel);
                    userType.SetContentPropertyName("QuataTix.UI.Transitions.EdgeInOutPanel.Content");
                    userType.AddMemberName("Content");
                    userType.AddMemberName("Placement");
                    userType.AddMemberName("IsVisibleContent");
                    userType.AddMemberName("IsDesignTimeVisible");
                    userType.AddMemberName("IsAnimationSuspended");
                    userType.AddMemberName("ReverseOut");
                    userType.AddMemberName("VisibleLength");
                    userType.AddMemberName("VisibleState");
                    userType.AddMemberName("NotifyVisibleStateCommand");
                    userType.AddMemberName("EdgeInOutDuration");
                    userType.AddMemberName("ToggleVisibleContentCommand");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 108:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("None", QuataTix.UI.Transitions.EdgeInOutPlacement.None);
                    userType.AddEnumValue("Left", QuataTix.UI.Transitions.EdgeInOutPlacement.Left);
                    userType.AddEnumValue("Top", QuataTix.UI.Transitions.EdgeInOutPlacement.Top);
                    userType.AddEnumValue("Right", QuataTix.UI.Transitions.EdgeInOutPlacement.Right);
                    userType.AddEnumValue("Bottom", QuataTix.UI.Transitions.EdgeInOutPlacement.Bottom);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 109:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                    xamlType = userType;
                    break;
                
                case 110:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Hidden", QuataTix.UI.Transitions.VisibleState.Hidden);
                    userType.AddEnumValue("Showing", QuataTix.UI.Transitions.VisibleState.Showing);
                    userType.AddEnumValue("Shown", QuataTix.UI.Transitions.VisibleState.Shown);
                    userType.AddEnumValue("Hiding", QuataTix.UI.Transitions.VisibleState.Hiding);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 111:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 112:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_112_SlidePanel);
                    userType.AddMemberName("Direction");
                    userType.AddMemberName("SlideLength");
                    userType.AddMemberName("EnsureWidth");
                    userType.AddMemberName("EnsureHeight");
                    userType.AddMemberName("IsContentClipping");
                    userType.AddMemberName("ContentClip");
                    userType.AddMemberName("IsAnimationSuspended");
                    userType.AddMemberName("PendingTranslateX");
                    userType.AddMemberName("PendingTranslateY");
                    userType.AddMemberName("PreviousTranslateX");
                    userType.AddMemberName("PreviousTranslateY");
                    userType.AddMemberName("CurrentTranslateX");
                    userType.AddMemberName("CurrentTranslateY");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 113:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("None", QuataTix.UI.Transitions.SlideDirection.None);
                    userType.AddEnumValue("Left", QuataTix.UI.Transitions.SlideDirection.Left);
                    userType.AddEnumValue("Top", QuataTix.UI.Transitions.SlideDirection.Top);
                    userType.AddEnumValue("Right", QuataTix.UI.Transitions.SlideDirection.Right);
                    userType.AddEnumValue("Bottom", QuataTix.UI.Transitions.SlideDirection.Bottom);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 114:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 115:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_115_FadeInOutPanel);
                    userType.SetContentPropertyName("QuataTix.UI.Transitions.FadeInOutPanel.Content");
                    userType.AddMemberName("Content");
                    userType.AddMemberName("IsVisibleContent");
                    userType.AddMemberName("IsDesignTimeVisible");
                    userType.AddMemberName("CurrentOpacity");
                    userType.AddMemberName("TargetOpacity");
                    userType.AddMemberName("UseTransitions");
                    userType.AddMemberName("FadeInDuration");
                    userType.AddMemberName("FadeInDurationWithDelay");
                    userType.AddMemberName("FadeInBeginTime");
                    userType.AddMemberName("FadeInEndTime");
                    userType.AddMemberName("FadeInDelay");
                    userType.AddMemberName("FadeOutDuration");
                    userType.AddMemberName("FadeOutDurationWithDelay");
                    userType.AddMemberName("FadeOutBeginTime");
                    userType.AddMemberName("FadeOutEndTime");
                    userType.AddMemberName("FadeOutDelay");
                    userType.AddMemberName("IsPlaceReserved");
                    userType.AddMemberName("ToggleVisibleContentCommand");
                    userType.AddMemberName("InitialAnimation");
                    userType.AddMemberName("VisibleWidth");
                    userType.AddMemberName("VisibleHeight");
                    userType.AddMemberName("InVisible");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 116:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 117:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 118:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Flyout"));
                    userType.Activator = new Activator(Activate_118_LiteFlyout);
                    userType.AddMemberName("IsOpened");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 119:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 120:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_120_PlaceResevePanel);
                    userType.AddMemberName("LeftReservedWidth");
                    userType.AddMemberName("IsAnimationSuspended");
                    userType.AddMemberName("RightReservedWidth");
                    userType.AddMemberName("BottomBackground");
                    userType.AddMemberName("TopBackground");
                    userType.AddMemberName("LeftBackground");
                    userType.AddMemberName("RightBackground");
                    userType.AddMemberName("BottomReservedHeight");
                    userType.AddMemberName("TopReservedHeight");
                    userType.AddMemberName("PendingLeftLength");
                    userType.AddMemberName("PendingTopLength");
                    userType.AddMemberName("PendingRightLength");
                    userType.AddMemberName("PendingBottomLength");
                    userType.AddMemberName("PreviousLeftLength");
                    userType.AddMemberName("PreviousTopLength");
                    userType.AddMemberName("PreviousRightLength");
                    userType.AddMemberName("PreviousBottomLength");
                    userType.AddMemberName("CurrentLeftLength");
                    userType.AddMemberName("CurrentTopLength");
                    userType.AddMemberName("CurrentRightLength");
                    userType.AddMemberName("CurrentBottomLength");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 121:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_121_DXTextBlock);
                    userType.AddMemberName("Text");
                    userType.AddMemberName("TextAlignment");
                    userType.AddMemberName("TextWrapping");
                    userType.AddMemberName("FillColor");
                    userType.AddMemberName("StrokeColor");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 122:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 123:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 124:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.GridView"));
                    userType.Activator = new Activator(Activate_124_CardSeriesThumbnailView);
                    userType.AddMemberName("TouchControlCommand");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 125:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 126:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 127:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_127_FillBox);
                    userType.AddMemberName("Stretch");
                    userType.AddMemberName("ContentSize");
                    userType.AddMemberName("TargetSize");
                    userType.AddMemberName("ClipRect");
                    userType.AddMemberName("ViewTransform");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 128:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 129:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 130:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_130_LiteTextBox);
                    userType.SetContentPropertyName("QuataTix.UI.Controls.LiteTextBox.Text");
                    userType.AddMemberName("Text");
                    userType.AddMemberName("TextAlignment");
                    userType.AddMemberName("TextWrapping");
                    userType.AddMemberName("IsFocusRequested");
                    userType.AddMemberName("LineHeightRatio");
                    userType.AddMemberName("IsActive");
                    userType.AddMemberName("HasFocus");
                    userType.AddMemberName("SelectionHighlightColor");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 131:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_131_VirtualFlipView);
                    userType.AddMemberName("ItemsSource");
                    userType.AddMemberName("ItemTemplate");
                    userType.AddMemberName("CacheCount");
                    userType.AddMemberName("ItemTapCommand");
                    userType.AddMemberName("IsItemTapCommandEnabled");
                    userType.AddMemberName("IsReadOnly");
                    userType.AddMemberName("InTransition");
                    userType.AddMemberName("ReachLowLimitCommand");
                    userType.AddMemberName("ReachHighLimitCommand");
                    userType.AddMemberName("ResetLimitDetectionCommand");
                    userType.AddMemberName("IsLowLimitReached");
                    userType.AddMemberName("IsHighLimitReached");
                    userType.AddMemberName("IsLimitDetectionSuspended");
                    userType.AddMemberName("IsAnimationSuspended");
                    userType.AddMemberName("IsFlipping");
                    userType.AddMemberName("ClipBounds");
                    userType.AddMemberName("ItemTemplateSelector");
                    userType.AddMemberName("IsSingleViewMode");
                    userType.AddMemberName("ItemCount");
                    userType.AddMemberName("SelectedIndex");
                    userType.AddMemberName("GoToPrevSourceCommand");
                    userType.AddMemberName("GoToNextSourceCommand");
                    userType.AddMemberName("ItemsPanel");
                    userType.AddMemberName("AvailableSize");
                    userType.AddMemberName("ItemsOwner");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 132:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 133:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 134:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 135:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_135_LiteIntermediateProgressBar);
                    userType.AddMemberName("IsActive");
                    userType.AddMemberName("TemplateSettings");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 136:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 137:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_137_DXThumbnailView);
                    userType.AddMemberName("ThumbnailSource");
                    userType.AddMemberName("AlwaysAsyncLoading");
                    userType.AddMemberName("Stretch");
                    userType.AddMemberName("UseViewSize");
                    userType.AddMemberName("UseThumbnailRenderSize");
                    userType.AddMemberName("ThumbnailRenderSize");
                    userType.AddMemberName("IsSuspendiing");
                    userType.AddMemberName("LoadingState");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 138:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_138_BooleanOr);
                    userType.AddMemberName("Value1");
                    userType.AddMemberName("Value2");
                    userType.AddMemberName("Result");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 139:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.AddMemberName("Behaviors");
                    xamlType = userType;
                    break;
                
                case 140:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObjectCollection"));
                    userType.CollectionAdd = new AddToCollection(VectorAdd_140_BehaviorCollection);
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 141:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 142:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_142_EventTriggerBehavior);
                    userType.SetContentPropertyName("Microsoft.Xaml.Interactions.Core.EventTriggerBehavior.Actions");
                    userType.AddMemberName("Actions");
                    userType.AddMemberName("EventName");
                    userType.AddMemberName("SourceObject");
                    userType.AddMemberName("AssociatedObject");
                    xamlType = userType;
                    break;
                
                case 143:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObjectCollection"));
                    userType.CollectionAdd = new AddToCollection(VectorAdd_143_ActionCollection);
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 144:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_144_InvokeCommandAction);
                    userType.AddMemberName("Command");
                    userType.AddMemberName("CommandParameter");
                    userType.AddMemberName("InputConverter");
                    userType.AddMemberName("InputConverterParameter");
                    userType.AddMemberName("InputConverterLanguage");
                    xamlType = userType;
                    break;
                
                case 145:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 146:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_146_CallMethodAction);
                    userType.AddMemberName("TargetObject");
                    userType.AddMemberName("MethodName");
                    xamlType = userType;
                    break;
                
                case 147:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_147_TextCardTemplate);
                    userType.AddMemberName("Foreground");
                    userType.AddMemberName("Background");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 148:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 149:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_149_TextAlignmentToHorizontalAlignmentConverter);
                    xamlType = userType;
                    break;
                
                case 150:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_150_DoubleSignInverter);
                    xamlType = userType;
                    break;
                
                case 151:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_151_EnsureSizePanel);
                    userType.AddMemberName("EnsureWidth");
                    userType.AddMemberName("EnsureHeight");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 152:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_152_PageStackView);
                    userType.AddMemberName("ContentTemplate");
                    userType.AddMemberName("ContentTemplateSelector");
                    userType.AddMemberName("Content1");
                    userType.AddMemberName("Content2");
                    userType.AddMemberName("StackDepth");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 153:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_153_SpotlightPanel);
                    userType.AddMemberName("SpotlightBrush");
                    userType.AddMemberName("IsLighting");
                    userType.AddMemberName("SpotlightX");
                    userType.AddMemberName("SpotlightY");
                    userType.AddMemberName("SpotlightWidth");
                    userType.AddMemberName("SpotlightHeight");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 154:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_154_InfoBox);
                    userType.AddMemberName("EnsureWidth");
                    userType.AddMemberName("EnsureHalfWidth");
                    userType.AddMemberName("EnsureHeight");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 155:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_155_InfoBoxAnchor);
                    userType.SetContentPropertyName("QuataTix.UI.Controls.InfoBoxAnchor.InfoBox");
                    userType.AddMemberName("InfoBox");
                    userType.AddMemberName("Placement");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 156:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Top", QuataTix.UI.Controls.InfoBoxPlacement.Top);
                    userType.AddEnumValue("Bottom", QuataTix.UI.Controls.InfoBoxPlacement.Bottom);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 157:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_157_TapPanel);
                    userType.AddMemberName("TapCommand");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 158:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_158_ThumbnailView);
                    userType.AddMemberName("Stretch");
                    userType.AddMemberName("ThumbnailSource");
                    userType.AddMemberName("LoadingState");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 159:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_159_FlexViewbox);
                    userType.AddMemberName("ViewboxLayout");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 160:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 161:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_161_Pump);
                    userType.AddMemberName("MoveDistance");
                    userType.AddMemberName("Top");
                    userType.AddMemberName("Bottom");
                    userType.AddMemberName("UpKeyTime");
                    userType.AddMemberName("IdleKeyTime");
                    userType.AddMemberName("DownKeyTime");
                    userType.AddMemberName("IsActive");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 162:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_162_TapeLabel);
                    userType.AddMemberName("Text");
                    userType.AddMemberName("TapeGeometry");
                    userType.AddMemberName("CheckmarkVisibility");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 163:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 164:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Button"));
                    userType.Activator = new Activator(Activate_164_HighlightTextButton);
                    userType.SetContentPropertyName("QuataTix.UI.Controls.HighlightTextButton.Text");
                    userType.AddMemberName("Text");
                    userType.AddMemberName("Highlight");
                    userType.AddMemberName("HighlightBorderBrush");
                    userType.AddMemberName("HighlightForeground");
                    userType.AddMemberName("HighlightBackground");
                    userType.AddMemberName("CornerRadius");
                    userType.AddMemberName("PlaceholderText");
                    userType.AddMemberName("ActiveBorderBrush");
                    userType.AddMemberName("ActiveBackground");
                    userType.AddMemberName("ActiveForeground");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 165:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 166:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_166_VerticalScrollViewer);
                    userType.AddMemberName("ClipRect");
                    userType.AddMemberName("ScrollableHeight");
                    userType.AddMemberName("ComputedVerticalScrollBarVisibility");
                    userType.AddMemberName("ViewportHeight");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 167:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_167_LateBindingPanel);
                    userType.AddMemberName("IsVisibleContent");
                    userType.AddMemberName("ContentTemplate");
                    userType.AddMemberName("ContentTemplateSelector");
                    userType.AddMemberName("ContentRoot");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 168:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_168_OutlinedText);
                    userType.AddMemberName("FillColor");
                    userType.AddMemberName("StrokeColor");
                    userType.AddMemberName("StrokeThickness");
                    userType.AddMemberName("Text");
                    userType.AddMemberName("TextHorizontalAlignment");
                    userType.AddMemberName("TextVerticalAlignment");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 169:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 170:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 171:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_171_CanvasControl);
                    userType.AddMemberName("Dpi");
                    userType.AddMemberName("UseSharedDevice");
                    userType.AddMemberName("ForceSoftwareRenderer");
                    userType.AddMemberName("DpiScale");
                    userType.AddMemberName("CustomDevice");
                    userType.AddMemberName("ClearColor");
                    userType.AddMemberName("ReadyToDraw");
                    userType.AddMemberName("Size");
                    userType.AddMemberName("Device");
                    xamlType = userType;
                    break;
                
                case 172:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 173:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 174:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                    userType.Activator = new Activator(Activate_174_ClipPanel);
                    xamlType = userType;
                    break;
                
                case 175:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_175_DoubleSum);
                    userType.AddMemberName("Value1");
                    userType.AddMemberName("Value2");
                    userType.AddMemberName("IsValue1Enabled");
                    userType.AddMemberName("IsValue2Enabled");
                    userType.AddMemberName("Result");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 176:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_176_MakePoint);
                    userType.AddMemberName("X");
                    userType.AddMemberName("Y");
                    userType.AddMemberName("Point");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 177:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 178:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_178_MakeRect);
                    userType.AddMemberName("X");
                    userType.AddMemberName("Y");
                    userType.AddMemberName("Width");
                    userType.AddMemberName("Height");
                    userType.AddMemberName("Rect");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 179:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_179_DoubleHalf);
                    xamlType = userType;
                    break;
                
                case 180:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_180_DoubleTranslator);
                    xamlType = userType;
                    break;
                
                case 181:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_181_CardGroupGripView);
                    userType.AddMemberName("Owner");
                    userType.AddMemberName("IsFolded");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 182:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_182_CardFrameView);
                    userType.AddMemberName("InTransition");
                    userType.AddMemberName("DisplayLabel");
                    userType.AddMemberName("Label");
                    userType.AddMemberName("IsVisibleRollView");
                    userType.AddMemberName("IsDragging");
                    userType.AddMemberName("NodeState");
                    userType.AddMemberName("SuckTranslation");
                    userType.AddMemberName("IsSucked");
                    userType.AddMemberName("ConnectionView");
                    userType.AddMemberName("ConnectorView");
                    userType.AddMemberName("ViewModel");
                    userType.AddMemberName("ViewModelPosition");
                    userType.AddMemberName("ViewModelLeftTop");
                    userType.AddMemberName("FrameSize");
                    userType.AddMemberName("FrameBounds");
                    userType.AddMemberName("GripBounds");
                    userType.AddMemberName("UnderFrameBounds");
                    userType.AddMemberName("Owner");
                    userType.AddMemberName("IsSizeAvailable");
                    userType.AddMemberName("NextSourcePort");
                    userType.AddMemberName("PrevOutletPort");
                    userType.AddMemberName("HasGroupGrip");
                    userType.AddMemberName("IsDesktop");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 183:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_183_CardConnectorRollView);
                    userType.AddMemberName("IsVisibleContent");
                    userType.AddMemberName("Owner");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 184:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_184_CardConnectionView);
                    userType.AddMemberName("Owner");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 185:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_185_CardConnectorView);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 186:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Unconnected", DravoNia.Series.NodeState.Unconnected);
                    userType.AddEnumValue("Folded", DravoNia.Series.NodeState.Folded);
                    userType.AddEnumValue("ConnectingToGroup", DravoNia.Series.NodeState.ConnectingToGroup);
                    userType.AddEnumValue("TopOfGroup", DravoNia.Series.NodeState.TopOfGroup);
                    userType.AddEnumValue("TopOfFoldedGroup", DravoNia.Series.NodeState.TopOfFoldedGroup);
                    userType.AddEnumValue("TopOfFoldedGroupAndConnectingToGroup", DravoNia.Series.NodeState.TopOfFoldedGroupAndConnectingToGroup);
                    userType.AddEnumValue("InGroup", DravoNia.Series.NodeState.InGroup);
                    userType.AddEnumValue("EndOfGroup", DravoNia.Series.NodeState.EndOfGroup);
                    userType.AddEnumValue("EndOfGroupAndConnectingToGroup", DravoNia.Series.NodeState.EndOfGroupAndConnectingToGroup);
                    userType.AddEnumValue("Isolated", DravoNia.Series.NodeState.Isolated);
                    userType.AddEnumValue("IsolatedAndConnectingToGroup", DravoNia.Series.NodeState.IsolatedAndConnectingToGroup);
                    xamlType = userType;
                    break;
                
                case 187:
                    userType = new XamlUserType(this, typeName, type, null);
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 188:
                    userType = new XamlUserType(this, typeName, type, null);
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 189:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Nowhere", QuataTix.UI.Desktop.PortLocation.Nowhere);
                    userType.AddEnumValue("Left", QuataTix.UI.Desktop.PortLocation.Left);
                    userType.AddEnumValue("Top", QuataTix.UI.Desktop.PortLocation.Top);
                    userType.AddEnumValue("Right", QuataTix.UI.Desktop.PortLocation.Right);
                    userType.AddEnumValue("Bottom", QuataTix.UI.Desktop.PortLocation.Bottom);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 190:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ItemsControl"));
                    userType.Activator = new Activator(Activate_190_DesktopView);
                    userType.AddMemberName("DesktopPanel");
                    userType.AddMemberName("IsCardDragging");
                    userType.AddMemberName("EditCardFrameCommand");
                    userType.AddMemberName("PendingDesktopScaleTranslation");
                    userType.AddMemberName("PreviousDesktopScaleTranslation");
                    userType.AddMemberName("CurrentDesktopScaleTranslation");
                    userType.AddMemberName("DesktopDuration");
                    userType.AddMemberName("ScreenBounds");
                    userType.AddMemberName("ContentBounds");
                    userType.AddMemberName("Viewport");
                    userType.AddMemberName("IsItemsLoading");
                    userType.AddMemberName("IsItemsInitialized");
                    userType.AddMemberName("EntranceSpots");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 191:
                    userType = new XamlUserType(this, typeName, type, null);
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 192:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 193:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_193_EntranceSpotCollection);
                    userType.CollectionAdd = new AddToCollection(VectorAdd_193_EntranceSpotCollection);
                    userType.AddMemberName("Count");
                    userType.AddMemberName("IsReadOnly");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 194:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_194_EntranceSpot);
                    userType.AddMemberName("EntranceKey");
                    userType.AddMemberName("TargetName");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 195:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                    userType.Activator = new Activator(Activate_195_FitAreaPanel);
                    userType.AddMemberName("AspectSource");
                    userType.AddMemberName("Area");
                    userType.AddMemberName("FallbackAspectSource");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 196:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_196_DXVSyncView);
                    userType.SetContentPropertyName("QuataTix.UI.DX.DXVSyncView.OverlayContent");
                    userType.AddMemberName("OverlayContent");
                    userType.AddMemberName("IsVisibleSubviews");
                    userType.AddMemberName("UseSubviewFadeOutTransitions");
                    userType.AddMemberName("IsTrajectoryPointerEnabled");
                    userType.AddMemberName("TransitionPoint");
                    userType.AddMemberName("Source");
                    userType.AddMemberName("TapCommand");
                    userType.AddMemberName("ContentTapCommand");
                    userType.AddMemberName("IsTextTapCommandEnabled");
                    userType.AddMemberName("TextTapCommand");
                    userType.AddMemberName("IsDrawEnabled");
                    userType.AddMemberName("SubstituteContent");
                    userType.AddMemberName("ScreenOrigin");
                    userType.AddMemberName("ClipBounds");
                    userType.AddMemberName("ActiveDrawingTool");
                    userType.AddMemberName("ActiveDrawingColor");
                    userType.AddMemberName("ActiveDrawingWidth");
                    userType.AddMemberName("EraserWidth");
                    userType.AddMemberName("LimitManipulation");
                    userType.AddMemberName("ContentPadding");
                    userType.AddMemberName("IsTextInputing");
                    userType.AddMemberName("IsVisibleTextLayer");
                    userType.AddMemberName("IsTextPlaceholderMode");
                    userType.AddMemberName("IsPlayEnded");
                    userType.AddMemberName("LimitPlayRange");
                    userType.AddMemberName("IsPlaying");
                    userType.AddMemberName("DurationSeconds");
                    userType.AddMemberName("CurrentSeconds");
                    userType.AddMemberName("IsSeeking");
                    userType.AddMemberName("HasAudio");
                    userType.AddMemberName("Volume");
                    userType.AddMemberName("IsMuted");
                    userType.AddMemberName("IsSystemMuted");
                    userType.AddMemberName("NarrationVolume");
                    userType.AddMemberName("IsNarrationMuted");
                    userType.AddMemberName("PlayEndedCommand");
                    userType.AddMemberName("IsVisibleContentDrawnLayer");
                    userType.AddMemberName("IsVisibleAnnotationDrawnLayer");
                    userType.AddMemberName("RenderPanel");
                    userType.AddMemberName("IsReadOnly");
                    userType.AddMemberName("IsDownloading");
                    userType.AddMemberName("DownloadPercentage");
                    userType.AddMemberName("DownloadingMessage");
                    userType.AddMemberName("PinchOutCommand");
                    userType.AddMemberName("LoadingStep");
                    userType.AddMemberName("IsUnloaded");
                    userType.AddMemberName("IsLoading");
                    userType.AddMemberName("IsLoaded");
                    userType.AddMemberName("IsFailed");
                    userType.AddMemberName("LoadError");
                    userType.AddMemberName("DrawTarget");
                    userType.AddMemberName("IsManipulationHandled");
                    userType.AddMemberName("UndoStrokesCommand");
                    userType.AddMemberName("RedoStrokesCommand");
                    userType.AddMemberName("EraseStrokesCommand");
                    userType.AddMemberName("CanUndoStrokes");
                    userType.AddMemberName("CanRedoStrokes");
                    userType.AddMemberName("CanEraseStrokes");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 197:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("None", QuataTix.UI.DX.DrawingTool.None);
                    userType.AddEnumValue("Eraser", QuataTix.UI.DX.DrawingTool.Eraser);
                    userType.AddEnumValue("Pencil", QuataTix.UI.DX.DrawingTool.Pencil);
                    userType.AddEnumValue("Highlighter", QuataTix.UI.DX.DrawingTool.Highlighter);
                    userType.AddEnumValue("Pen", QuataTix.UI.DX.DrawingTool.Pen);
                    userType.AddEnumValue("Brush", QuataTix.UI.DX.DrawingTool.Brush);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 198:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.SwapChainPanel"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 199:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 200:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Unloaded", DravoNia.Foundation.LoadingStep.Unloaded);
                    userType.AddEnumValue("Loading", DravoNia.Foundation.LoadingStep.Loading);
                    userType.AddEnumValue("Loaded", DravoNia.Foundation.LoadingStep.Loaded);
                    userType.AddEnumValue("Failed", DravoNia.Foundation.LoadingStep.Failed);
                    xamlType = userType;
                    break;
                
                case 201:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Content", QuataTix.UI.DX.DXDrawTarget.Content);
                    userType.AddEnumValue("Annotation", QuataTix.UI.DX.DXDrawTarget.Annotation);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 202:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_202_DXThumbnailView2);
                    userType.AddMemberName("Stretch");
                    userType.AddMemberName("AlwaysAsyncLoading");
                    userType.AddMemberName("ThumbnailSource");
                    userType.AddMemberName("IsSuspendiing");
                    userType.AddMemberName("LoadingState");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 203:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_203_DXTrajectoryPointerView);
                    userType.AddMemberName("IsActive");
                    userType.AddMemberName("Source");
                    userType.AddMemberName("BufferingSeconds");
                    userType.AddMemberName("RenderPanel");
                    userType.AddMemberName("ClipRect");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 204:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_204_DXDynamicLabel);
                    userType.AddMemberName("TextAlignment");
                    userType.AddMemberName("Source");
                    userType.AddMemberName("FillColor");
                    userType.AddMemberName("StrokeColor");
                    userType.AddMemberName("LoadingState");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 205:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_205_DoubleProxy);
                    userType.AddMemberName("Value");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 206:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_206_VirtualFlipViewItem);
                    userType.AddMemberName("IsSelected");
                    userType.AddMemberName("IsSingleViewMode");
                    userType.AddMemberName("IsVisible");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 207:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_207_WizardViewItem);
                    userType.AddMemberName("ArrangeWidth");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 208:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ItemsControl"));
                    userType.Activator = new Activator(Activate_208_WizardView);
                    userType.AddMemberName("IsAnimationSuspended");
                    userType.AddMemberName("IsWizardHeader");
                    userType.AddMemberName("ClipRect");
                    userType.AddMemberName("SelectedIndex");
                    userType.AddMemberName("DesignTimeIndex");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 209:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_209_FlipWizardViewItem);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 210:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ItemsControl"));
                    userType.Activator = new Activator(Activate_210_FlipWizardView);
                    userType.AddMemberName("DesignTimeIndex");
                    userType.AddMemberName("HeaderContent");
                    userType.AddMemberName("BackgroundContent");
                    userType.AddMemberName("DisplayOffset");
                    userType.AddMemberName("IsReadOnly");
                    userType.AddMemberName("IsAnimationSuspended");
                    userType.AddMemberName("SelectedIndex");
                    userType.AddMemberName("AvailableItemCount");
                    userType.AddMemberName("ClipRect");
                    userType.AddMemberName("UnderContent");
                    userType.AddMemberName("IsUnderContentEnabled");
                    userType.AddMemberName("AvailableSize");
                    userType.AddMemberName("UnderContentDisplayRaito");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 211:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_211_BrushList);
                    userType.SetContentPropertyName("QuataTix.UI.Converters.BrushList.Brushes");
                    userType.AddMemberName("Brushes");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 212:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.CollectionAdd = new AddToCollection(VectorAdd_212_List);
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 213:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_213_RealTimeLayoutViewItem);
                    userType.AddMemberName("MoveDuration");
                    userType.AddMemberName("RemoveCommand");
                    userType.AddMemberName("DragTemplateSettings");
                    userType.AddMemberName("BackgroundLayoutTemplateSettings");
                    userType.AddMemberName("ContentLayoutTemplateSettings");
                    userType.AddMemberName("CaptionBackgroundLayoutTemplateSettings");
                    userType.AddMemberName("CaptionContentLayoutTemplateSettings");
                    userType.AddMemberName("ButtonLayoutTemplateSettings");
                    userType.AddMemberName("Order");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 214:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 215:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 216:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 217:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ItemsControl"));
                    userType.Activator = new Activator(Activate_217_RealTimeLayoutView);
                    userType.AddMemberName("ItemTemplateSize");
                    userType.AddMemberName("MinimumItemWidth");
                    userType.AddMemberName("MinimumItemSize");
                    userType.AddMemberName("IsLayoutMode");
                    userType.AddMemberName("SpotlightX");
                    userType.AddMemberName("SpotlightY");
                    userType.AddMemberName("SpotlightWidth");
                    userType.AddMemberName("SpotlightHeight");
                    userType.AddMemberName("IsLighting");
                    userType.AddMemberName("RemoveItemCommand");
                    userType.AddMemberName("AvailableSize");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 218:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ListViewItem"));
                    userType.Activator = new Activator(Activate_218_SelectableLayoutViewItem);
                    userType.AddMemberName("Order");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 219:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 220:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ListView"));
                    userType.Activator = new Activator(Activate_220_SelectableLayoutView);
                    userType.AddMemberName("ItemTemplateSize");
                    userType.AddMemberName("MinimumItemWidth");
                    userType.AddMemberName("MinimumItemSize");
                    userType.AddMemberName("AvailableSize");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 221:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 222:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_222_StaticLayoutViewItem);
                    userType.AddMemberName("MoveDuration");
                    userType.AddMemberName("ContentLayoutTemplateSettings");
                    userType.AddMemberName("CaptionBackgroundLayoutTemplateSettings");
                    userType.AddMemberName("CaptionContentLayoutTemplateSettings");
                    userType.AddMemberName("Order");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 223:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_223_DynamicLabel);
                    userType.AddMemberName("Source");
                    userType.AddMemberName("TextBlockStyle");
                    userType.AddMemberName("TextAlignment");
                    userType.AddMemberName("LoadingState");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 224:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ItemsControl"));
                    userType.Activator = new Activator(Activate_224_StaticLayoutView);
                    userType.AddMemberName("LayoutTimestamp");
                    userType.AddMemberName("GridSize");
                    userType.AddMemberName("ExtentSize");
                    userType.AddMemberName("ViewportWidth");
                    userType.AddMemberName("ViewportHeight");
                    userType.AddMemberName("VerticalOffset");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 225:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 226:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 227:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_227_GridLayoutViewItem);
                    userType.AddMemberName("IsSelectingMode");
                    userType.AddMemberName("IsSelected");
                    userType.AddMemberName("PendingContentRect");
                    userType.AddMemberName("PreviousContentRect");
                    userType.AddMemberName("CurrentContentRect");
                    userType.AddMemberName("LayoutTransformDuration");
                    userType.AddMemberName("Item");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 228:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 229:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_229_GridLayoutView);
                    userType.AddMemberName("ItemsPanel");
                    userType.AddMemberName("AvailableSize");
                    userType.AddMemberName("BaseCellSize");
                    userType.AddMemberName("ItemsSource");
                    userType.AddMemberName("ItemTemplate");
                    userType.AddMemberName("ItemTemplateSelector");
                    userType.AddMemberName("SelectionCallback");
                    userType.AddMemberName("ClipRect");
                    userType.AddMemberName("BaseItemSize");
                    userType.AddMemberName("MinimumCellWidth");
                    userType.AddMemberName("MinimumCellSize");
                    userType.AddMemberName("PendingTransform");
                    userType.AddMemberName("PreviousTransform");
                    userType.AddMemberName("CurrentTransform");
                    userType.AddMemberName("TransformDuration");
                    userType.AddMemberName("PendingScroll");
                    userType.AddMemberName("PreviousScroll");
                    userType.AddMemberName("CurrentScroll");
                    userType.AddMemberName("IsManipulating");
                    userType.AddMemberName("IsSelectingMode");
                    userType.AddMemberName("OrderResolver");
                    userType.AddMemberName("ViewportHeight");
                    userType.AddMemberName("ScrollableHeight");
                    userType.AddMemberName("PendingScrollBarOffset");
                    userType.AddMemberName("PreviousScrollBarOffset");
                    userType.AddMemberName("CurrentScrollBarOffset");
                    userType.AddMemberName("IndicatorMode");
                    userType.AddMemberName("ItemsOwner");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 230:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 231:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 232:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                    userType.Activator = new Activator(Activate_232_StaticLayoutPanel);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 233:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                    userType.Activator = new Activator(Activate_233_ItemsLayoutPanel);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 234:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                    userType.Activator = new Activator(Activate_234_FlipWizardPanel);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 235:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                    userType.Activator = new Activator(Activate_235_WizardPanel);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 236:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_236_NaturalProgressRing);
                    userType.AddMemberName("IsActive");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 237:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_237_NaturalIntermediateProgressBar);
                    userType.AddMemberName("IsActive");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 238:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_238_NavigationBulletViewItem);
                    userType.AddMemberName("SelectedForeground");
                    userType.AddMemberName("IsSelected");
                    userType.AddMemberName("ActiveForeground");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 239:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_239_NavigationBulletView);
                    userType.AddMemberName("ItemCount");
                    userType.AddMemberName("CurrentIndex");
                    userType.AddMemberName("ItemsPanel");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 240:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 241:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_241_DialogPanel);
                    userType.SetContentPropertyName("QuataTix.UI.Transitions.DialogPanel.ContentTemplate");
                    userType.AddMemberName("ContentTemplate");
                    userType.AddMemberName("IsVisibleDialog");
                    userType.AddMemberName("ContentSource");
                    userType.AddMemberName("IsShown");
                    userType.AddMemberName("ContentTemplateSelector");
                    userType.AddMemberName("ContentRoot");
                    userType.AddMemberName("HideWaitTimeSpan");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 242:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_242_EdgeInOutDialogPanel);
                    userType.SetContentPropertyName("QuataTix.UI.Transitions.EdgeInOutDialogPanel.ContentTemplate");
                    userType.AddMemberName("ContentTemplate");
                    userType.AddMemberName("ContentBackground");
                    userType.AddMemberName("Placement");
                    userType.AddMemberName("IsAnimationSuspended");
                    userType.AddMemberName("IsVisibleDialog");
                    userType.AddMemberName("ContentSource");
                    userType.AddMemberName("ContentTemplateSelector");
                    userType.AddMemberName("ContentRoot");
                    userType.AddMemberName("OnVisibleStateChangedCommand");
                    userType.AddMemberName("EdgeInOutDuration");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 243:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_243_FadeInOutDialogPanel);
                    userType.SetContentPropertyName("QuataTix.UI.Transitions.FadeInOutDialogPanel.ContentTemplate");
                    userType.AddMemberName("ContentTemplate");
                    userType.AddMemberName("IsAnimationSuspended");
                    userType.AddMemberName("IsVisibleDialog");
                    userType.AddMemberName("ContentSource");
                    userType.AddMemberName("ContentTemplateSelector");
                    userType.AddMemberName("ContentRoot");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 244:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_244_ZoomInOutPanel);
                    userType.AddMemberName("ContentPadding");
                    userType.AddMemberName("IsAnimationSuspended");
                    userType.AddMemberName("OriginRect");
                    userType.AddMemberName("ContentSize");
                    userType.AddMemberName("IsVisibleContent");
                    userType.AddMemberName("IsShown");
                    userType.AddMemberName("VisibleStateCore");
                    userType.AddMemberName("VisibleState");
                    userType.AddMemberName("IsClipped");
                    userType.AddMemberName("PreviousVisibleStateCore");
                    userType.AddMemberName("PreviousBackgroundOpacity");
                    userType.AddMemberName("TempScaleTranslationSettings");
                    userType.AddMemberName("TargetScaleTranslationSettings");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 245:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_245_QuickZoomInOutDialogPanel);
                    userType.SetContentPropertyName("QuataTix.UI.Transitions.QuickZoomInOutDialogPanel.ContentTemplate");
                    userType.AddMemberName("ContentTemplate");
                    userType.AddMemberName("ContentSource");
                    userType.AddMemberName("ContentRoot");
                    userType.AddMemberName("ContentTemplateSelector");
                    userType.AddMemberName("TransitionTemplate");
                    userType.AddMemberName("TransitionTemplateSelector");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 246:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_246_AppPanel);
                    userType.SetContentPropertyName("QuataTix.UI.Transitions.AppPanel.Content");
                    userType.AddMemberName("Content");
                    userType.AddMemberName("TopBarBackground");
                    userType.AddMemberName("TopBarBorderBrush");
                    userType.AddMemberName("TopBarBorderThickness");
                    userType.AddMemberName("TopBarPadding");
                    userType.AddMemberName("TopBarHorizontalContentAlignment");
                    userType.AddMemberName("TopBarVerticalContentAlignment");
                    userType.AddMemberName("BottomBarBackground");
                    userType.AddMemberName("BottomBarBorderBrush");
                    userType.AddMemberName("BottomBarBorderThickness");
                    userType.AddMemberName("BottomBarPadding");
                    userType.AddMemberName("BottomBarHorizontalContentAlignment");
                    userType.AddMemberName("BottomBarVerticalContentAlignment");
                    userType.AddMemberName("TopBar");
                    userType.AddMemberName("IsTopBarOpen");
                    userType.AddMemberName("BottomBar");
                    userType.AddMemberName("IsBottomBarOpen");
                    userType.AddMemberName("ContentPadding");
                    userType.AddMemberName("TopBarVisibleHeight");
                    userType.AddMemberName("BottomBarVisibleHeight");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 247:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_247_PassThroughPanel);
                    userType.AddMemberName("IsVisibleContent");
                    userType.AddMemberName("AppealTimeSpan");
                    userType.AddMemberName("AppealStartKeyTime");
                    userType.AddMemberName("AppealEndKeyTime");
                    userType.AddMemberName("VisibleEndKeyTime");
                    userType.AddMemberName("Duration");
                    userType.AddMemberName("ContentBottomToTop");
                    userType.AddMemberName("ContentTopToBottom");
                    userType.AddMemberName("ContentRightToLeft");
                    userType.AddMemberName("ContentLeftToRight");
                    userType.AddMemberName("EntrancePlacement");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 248:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Left", QuataTix.UI.Transitions.PassThroughEntrancePlacement.Left);
                    userType.AddEnumValue("Top", QuataTix.UI.Transitions.PassThroughEntrancePlacement.Top);
                    userType.AddEnumValue("Right", QuataTix.UI.Transitions.PassThroughEntrancePlacement.Right);
                    userType.AddEnumValue("Bottom", QuataTix.UI.Transitions.PassThroughEntrancePlacement.Bottom);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 249:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ContentControl"));
                    userType.Activator = new Activator(Activate_249_SlideInPanel);
                    userType.AddMemberName("OnSlideInCompletedCommand");
                    userType.AddMemberName("InTransition");
                    userType.AddMemberName("PullingX");
                    userType.AddMemberName("SlideOutContent");
                    userType.AddMemberName("SlideOutContentOffsetX");
                    userType.AddMemberName("ContentLocation");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 250:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Center", QuataTix.UI.Transitions.SlideInPanelContentLocation.Center);
                    userType.AddEnumValue("Left", QuataTix.UI.Transitions.SlideInPanelContentLocation.Left);
                    userType.AddEnumValue("Right", QuataTix.UI.Transitions.SlideInPanelContentLocation.Right);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 251:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_251_IntProxy);
                    userType.AddMemberName("Value");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 252:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_252_StyleList);
                    userType.SetContentPropertyName("QuataTix.UI.Converters.StyleList.Styles");
                    userType.AddMemberName("Styles");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 253:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.CollectionAdd = new AddToCollection(VectorAdd_253_List);
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 254:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_254_OutlinedDurationCounter);
                    userType.AddMemberName("StrokeThickness");
                    userType.AddMemberName("TextHorizontalAlignment");
                    userType.AddMemberName("TextVerticalAlignment");
                    userType.AddMemberName("FillColor");
                    userType.AddMemberName("StrokeColor");
                    userType.AddMemberName("Paused");
                    userType.AddMemberName("Text");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 255:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_255_OutlinedPath);
                    userType.AddMemberName("Data");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 256:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_256_ViewModelLocator);
                    userType.AddMemberName("AutoWireViewModel");
                    xamlType = userType;
                    break;
                
                case 257:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.SettingsFlyout"));
                    userType.Activator = new Activator(Activate_257_AppDetailsSettingsFlyout);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 258:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 259:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                    userType.Activator = new Activator(Activate_259_SessionStateAwarePage);
                    xamlType = userType;
                    break;
                
                case 260:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Prism.Windows.Mvvm.SessionStateAwarePage"));
                    userType.Activator = new Activator(Activate_260_AutoSignInPage);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 261:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.DataTemplateSelector"));
                    userType.Activator = new Activator(Activate_261_AddCourseViewContentTemplateSelector);
                    userType.AddMemberName("ListPageTemplate");
                    userType.AddMemberName("NewSubjectTemplate");
                    userType.AddMemberName("ConflictSubjectTemplate");
                    userType.AddMemberName("ConfirmPageTemplate");
                    userType.AddMemberName("UnknownTemplate");
                    userType.AddMemberName("UserGroupListPageTemplate");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 262:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                    userType.Activator = new Activator(Activate_262_HeaderPanel);
                    userType.AddMemberName("Part");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 263:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Content", QuataTix.UI.Controls.HeaderPart.Content);
                    userType.AddEnumValue("LeftButton", QuataTix.UI.Controls.HeaderPart.LeftButton);
                    userType.AddEnumValue("RightButton", QuataTix.UI.Controls.HeaderPart.RightButton);
                    userType.AddEnumValue("Fill", QuataTix.UI.Controls.HeaderPart.Fill);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 264:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_264_SelectItemPageView);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 265:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_265_SuggestionPageView);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 266:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_266_ListPageContentView);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 267:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_267_UserGroupCodeView);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 268:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_268_QueryTextDialog);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 269:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_269_AddCourseView);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 270:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_270_AttendanceListDialog);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 271:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_271_FullscreenDocumentPreviewDialog);
                    userType.AddMemberName("BottomPadding");
                    userType.AddMemberName("BottomPaddingForPlayer");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 272:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_272_ScreenSharingStatusMiniView);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 273:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_273_CompareDocumentDialog);
                    userType.AddMemberName("BottomPadding");
                    userType.AddMemberName("BottomPaddingForPlayer");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 274:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_274_ComparisonReceiverView);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 275:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_275_CourseManagementToolPanel);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 276:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_276_CommandProxy);
                    userType.AddMemberName("Command");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 277:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.DataTemplateSelector"));
                    userType.Activator = new Activator(Activate_277_CardTemplateSelector);
                    userType.AddMemberName("UnknownTemplate");
                    userType.AddMemberName("PictureTemplate");
                    userType.AddMemberName("VideoTemplate");
                    userType.AddMemberName("PdfPageTemplate");
                    userType.AddMemberName("WebPageTemplate");
                    userType.AddMemberName("TitleTemplate");
                    userType.AddMemberName("DrawnTemplate");
                    userType.AddMemberName("MapTemplate");
                    userType.AddMemberName("AudioTemplate");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 278:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_278_ModalWaitingDialogView);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 279:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_279_DocumentPreviewDialog);
                    userType.AddMemberName("BottomPadding");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 280:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ListBox"));
                    userType.Activator = new Activator(Activate_280_GridListBox);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 281:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 282:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_282_DrawColorItem);
                    userType.AddMemberName("Color");
                    userType.AddMemberName("Row");
                    userType.AddMemberName("Column");
                    userType.AddMemberName("ColumnSpan");
                    userType.AddMemberName("RowSpan");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 283:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_283_DrawWidthItem);
                    userType.AddMemberName("Width");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 284:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_284_DrawToolItem);
                    userType.AddMemberName("Tool");
                    userType.AddMemberName("Source");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 285:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 286:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_286_DrawPaletteView);
                    userType.AddMemberName("SelectedTool");
                    userType.AddMemberName("SelectedColor");
                    userType.AddMemberName("SelectedWidth");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 287:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_287_TestRole);
                    userType.AddMemberName("Expected");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 288:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Student", QuataTix.Models.Remote.Role.Student);
                    userType.AddEnumValue("Teacher", QuataTix.Models.Remote.Role.Teacher);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 289:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_289_DrawingSettingsProxy);
                    userType.AddMemberName("DrawingSettings");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 290:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Prism.Mvvm.BindableBase"));
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 291:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    xamlType = userType;
                    break;
                
                case 292:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_292_ModelessWaitingDialogView);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 293:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_293_ScreenSharingStatusView);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 294:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_294_SelectMaterialBoxFolderDialog);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 295:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_295_MapCardBrowser);
                    userType.AddMemberName("BottomPadding");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 296:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_296_WebCardBrowser);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 297:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_297_EditView);
                    userType.AddMemberName("BottomPadding");
                    userType.AddMemberName("BottomPaddingForMap");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 298:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_298_ExpiryDateSettingDialog);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 299:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.MenuFlyout"));
                    userType.Activator = new Activator(Activate_299_LiteMenuFlyout);
                    userType.AddMemberName("IsOpened");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 300:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 301:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_301_FullscreenReceiverView);
                    userType.AddMemberName("BottomPadding");
                    userType.AddMemberName("BottomPaddingForPlayer");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 302:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ListView"));
                    userType.Activator = new Activator(Activate_302_CompatListView);
                    userType.AddMemberName("ViewMode");
                    userType.AddMemberName("ItemCommandStyleMargin");
                    userType.AddMemberName("ItemDeleteButtonText");
                    userType.AddMemberName("ItemDeleteCommand");
                    userType.AddMemberName("ItemChoiceStyleMargin");
                    userType.AddMemberName("ItemClickCommand");
                    userType.AddMemberName("ItemClickCommandParameterConverter");
                    userType.AddMemberName("ItemDeleteCommandParameterConverter");
                    xamlType = userType;
                    break;
                
                case 303:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 304:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_304_ListPageNavigationView);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 305:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_305_BooleanToFlowDirectionConverter);
                    xamlType = userType;
                    break;
                
                case 306:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_306_StringProxy);
                    userType.AddMemberName("Value");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 307:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_307_DravoNiaCameraDialog);
                    userType.AddMemberName("BottomPadding");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 308:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.DataTemplateSelector"));
                    userType.Activator = new Activator(Activate_308_MaterialBoxItemTemplateSelector);
                    userType.AddMemberName("UnknownTemplate");
                    userType.AddMemberName("PrivateFolderTemplate");
                    userType.AddMemberName("SharedInSchoolFolderTemplate");
                    userType.AddMemberName("SharedInCourseFolderTemplate");
                    userType.AddMemberName("AssetTemplate");
                    userType.AddMemberName("AudioAssetTemplate");
                    userType.AddMemberName("DocumentTemplate");
                    userType.AddMemberName("UnsupportedItemTemplate");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 309:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_309_DataTemplateProxy);
                    userType.AddMemberName("Value");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 310:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_310_MaterialThumbnailRectResolver);
                    userType.AddMemberName("Margin");
                    userType.AddMemberName("Size");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 311:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_311_MaterialBox);
                    userType.AddMemberName("HeaderTemplate");
                    userType.AddMemberName("FooterTemplate");
                    userType.AddMemberName("PageBackground");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 312:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_312_MaterialBoxDialog);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 313:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_313_MaterialBoxUnsupportedItemView);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 314:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_314_PasswordInputBox);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 315:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_315_PrintProgressView);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 316:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_316_TextValidator);
                    userType.AddMemberName("InitialText");
                    userType.AddMemberName("ShouldChanged");
                    userType.AddMemberName("ForRemoteFileName");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 317:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_317_ContainsInvalidRemoteFileNameCharValidator);
                    userType.AddMemberName("IsEnabled");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 318:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_318_QuickLoginConfirmDialog);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 319:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_319_ScreenLockPanel);
                    userType.AddMemberName("UnlockCommand");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 320:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_320_ScreenReceiverView);
                    userType.AddMemberName("BottomPadding");
                    userType.AddMemberName("BottomPaddingForPlayer");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 321:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_321_ScreenSharingNotReadiedCountConverter);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 322:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.DataTemplateSelector"));
                    userType.Activator = new Activator(Activate_322_SelectNotePageTemplateSelector);
                    userType.AddMemberName("UnknownTemplate");
                    userType.AddMemberName("ListPageContentTemplate");
                    userType.AddMemberName("NoteListTemplate");
                    userType.AddMemberName("OwnCourseListTemplate");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 323:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_323_SelectNoteView);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 324:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_324_SelectSendModeDialog);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 325:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_325_SelectSubmissionDialog);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 326:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_326_SendToDialog);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 327:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_327_SubmissionDialog);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 328:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_328_SubmitDocumentView);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 329:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_329_SubmissionPreviewDialog);
                    userType.AddMemberName("BottomPadding");
                    userType.AddMemberName("BottomPaddingForPlayer");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 330:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_330_UIElementLocationPicker);
                    userType.AddMemberName("Source");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 331:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_331_SubmitDocumentBrushProvider);
                    userType.AddMemberName("AbsentBrush");
                    userType.AddMemberName("HasNoDocumentBrush");
                    userType.AddMemberName("HasDocumentBrush");
                    userType.AddMemberName("InSubmission");
                    userType.AddMemberName("HasDocument");
                    userType.AddMemberName("IsMasked");
                    userType.AddMemberName("HasNoDocumentMaskBrush");
                    userType.AddMemberName("HasDocumentMaskBrush");
                    userType.AddMemberName("CurrentBrush");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 332:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_332_TeacherQuickLoginDialog);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 333:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_333_StyleSwitch);
                    userType.AddMemberName("UncheckedStyle");
                    userType.AddMemberName("CheckedStyle");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 334:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.DataTemplateSelector"));
                    userType.Activator = new Activator(Activate_334_Timeline2EntryItemTemplateSelector);
                    userType.AddMemberName("UnknownTemplate");
                    userType.AddMemberName("SentShareTemplate");
                    userType.AddMemberName("ReceivedShareTemplate");
                    userType.AddMemberName("SentAssignmentTemplate");
                    userType.AddMemberName("ReceivedAssignmentTemplate");
                    userType.AddMemberName("SentSubmissionTemplate");
                    userType.AddMemberName("ReceivedSubmissionTemplate");
                    userType.AddMemberName("SentReplyTemplate");
                    userType.AddMemberName("ReceivedReplyTemplate");
                    userType.AddMemberName("SeparatorTemplate");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 335:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ListViewItem"));
                    userType.Activator = new Activator(Activate_335_CompatListViewItem);
                    userType.AddMemberName("CommandStyleMargin");
                    userType.AddMemberName("ChoiceStyleMargin");
                    userType.AddMemberName("DeleteButtonText");
                    userType.AddMemberName("IsItemChecked");
                    userType.AddMemberName("IsDrillDown");
                    userType.AddMemberName("HasHeader");
                    userType.AddMemberName("HeaderText");
                    userType.AddMemberName("IsOpened");
                    xamlType = userType;
                    break;
                
                case 336:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Panel"));
                    userType.Activator = new Activator(Activate_336_FrameLayout);
                    userType.AddMemberName("ChildType");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 337:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Content", QuataTix.UI.Controls.FrameLayoutChildType.Content);
                    userType.AddEnumValue("Background", QuataTix.UI.Controls.FrameLayoutChildType.Background);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 338:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_338_Timeline2Dialog);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 339:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.DataTemplateSelector"));
                    userType.Activator = new Activator(Activate_339_ActivityItemTemplateSelector);
                    userType.AddMemberName("UnknownTemplate");
                    userType.AddMemberName("SentDocumentActivityTemplate");
                    userType.AddMemberName("ReceivedDocumentActivityTemplate");
                    userType.AddMemberName("SentSubmissionActivityTemplate");
                    userType.AddMemberName("ReceivedSubmissionActivityTemplate");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 340:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.StyleSelector"));
                    userType.Activator = new Activator(Activate_340_ActivityItemContainerStyleSelector);
                    userType.AddMemberName("SentDocumentActivityStyle");
                    userType.AddMemberName("SentSubmissionActivityStyle");
                    userType.AddMemberName("ReceivedDocumentActivityStyle");
                    userType.AddMemberName("ReceivedSubmissionActivityStyle");
                    userType.AddMemberName("UnknownStyle");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 341:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 342:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_342_TimelineDialog);
                    userType.AddMemberName("Title");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 343:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ListBox"));
                    userType.Activator = new Activator(Activate_343_LiteListBox);
                    userType.AddMemberName("WizardIndex");
                    userType.AddMemberName("CurrentWizardIndex");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 344:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_344_IntSelect);
                    userType.AddMemberName("Condition");
                    userType.AddMemberName("TrueValue");
                    userType.AddMemberName("FalseValue");
                    userType.AddMemberName("Result");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 345:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("QuataTix.UI.Behaviors.Behavior`1<Windows.UI.Xaml.FrameworkElement>"));
                    userType.Activator = new Activator(Activate_345_SelectStyleBehavior);
                    userType.AddMemberName("Condition");
                    userType.AddMemberName("FalseStyle");
                    userType.AddMemberName("TrueStyle");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 346:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.AddMemberName("AssociatedObject");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 347:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("QuataTix.UI.Behaviors.Behavior`1<Windows.UI.Xaml.FrameworkElement>"));
                    userType.Activator = new Activator(Activate_347_HighlightFormFieldOnErrors);
                    userType.AddMemberName("PropertyErrors");
                    userType.AddMemberName("NormalStyle");
                    userType.AddMemberName("HighlightStyle");
                    userType.AddMemberName("IsEnabled");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 348:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_348_TrialSchoolEntryView);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 349:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_349_UserProfileControl);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 350:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_350_BooleanNegationRoleFilter);
                    userType.AddMemberName("CurrentRole");
                    userType.AddMemberName("AcceptRole");
                    userType.AddMemberName("DefaultValue");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 351:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_351_VisibilityRoleFilter);
                    userType.AddMemberName("CurrentRole");
                    userType.AddMemberName("AcceptRole");
                    userType.AddMemberName("DefaultValue");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 352:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_352_StringSelect);
                    userType.AddMemberName("Condition");
                    userType.AddMemberName("TrueValue");
                    userType.AddMemberName("FalseValue");
                    userType.AddMemberName("Result");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 353:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Prism.Windows.Mvvm.SessionStateAwarePage"));
                    userType.Activator = new Activator(Activate_353_DesktopPage);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 354:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Prism.Windows.Mvvm.SessionStateAwarePage"));
                    userType.Activator = new Activator(Activate_354_ImpersonatePage);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 355:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_355_LanguageSettingDialog);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 356:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_356_NotificationSettingDialog);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 357:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Prism.Windows.Mvvm.SessionStateAwarePage"));
                    userType.Activator = new Activator(Activate_357_ResetPage);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 358:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_358_ServerSettingDialog);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 359:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Prism.Windows.Mvvm.SessionStateAwarePage"));
                    userType.Activator = new Activator(Activate_359_SignInPage);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 360:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.SettingsFlyout"));
                    userType.Activator = new Activator(Activate_360_VersionInformationSettingsFlyout);
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 361:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_361_DraggablePin);
                    userType.SetContentPropertyName("QuataTix.Views.Controls.DraggablePin.InfoBoxText");
                    userType.AddMemberName("InfoBoxText");
                    userType.AddMemberName("IsInfoBoxTextModified");
                    userType.AddMemberName("Draggable");
                    userType.AddMemberName("IsVisibleInfoBox");
                    userType.AddMemberName("IsSelected");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 362:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_362_Map);
                    userType.SetContentPropertyName("Bing.Maps.Map.Children");
                    userType.AddMemberName("Children");
                    userType.AddMemberName("Credentials");
                    userType.AddMemberName("ShowScaleBar");
                    userType.AddMemberName("ShowBreadcrumb");
                    userType.AddMemberName("ShowBuildings");
                    userType.AddMemberName("ShowNavigationBar");
                    userType.AddMemberName("ShowTraffic");
                    userType.AddMemberName("CopyrightPosition");
                    userType.AddMemberName("LogoPosition");
                    userType.AddMemberName("MapType");
                    userType.AddMemberName("SearchManager");
                    userType.AddMemberName("TrafficManager");
                    userType.AddMemberName("DirectionsManager");
                    userType.AddMemberName("VenueManager");
                    userType.AddMemberName("ScaleBarPosition");
                    userType.AddMemberName("SuppressNetworkRequests");
                    userType.AddMemberName("TileLayers");
                    userType.AddMemberName("ShapeLayers");
                    userType.AddMemberName("RotationEnabled");
                    userType.AddMemberName("TrafficIncidentPushpinOptions");
                    userType.AddMemberName("DirectionsUIEventManager");
                    userType.AddMemberName("DirectionsRenderOptions");
                    userType.AddMemberName("IsTransitDirectionsEnable");
                    userType.AddMemberName("MaxZoomLevel");
                    userType.AddMemberName("MinZoomLevel");
                    userType.AddMemberName("Culture");
                    userType.AddMemberName("HomeRegion");
                    userType.AddMemberName("TargetBounds");
                    userType.AddMemberName("Bounds");
                    userType.AddMemberName("PreloadArea");
                    userType.AddMemberName("ViewRestriction");
                    userType.AddMemberName("TargetHeading");
                    userType.AddMemberName("TargetZoomLevel");
                    userType.AddMemberName("TargetCenter");
                    userType.AddMemberName("Heading");
                    userType.AddMemberName("ZoomLevel");
                    userType.AddMemberName("Center");
                    userType.AddMemberName("MetersPerPixel");
                    userType.SetIsBindable();
                    xamlType = userType;
                    break;
                
                case 363:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.CollectionAdd = new AddToCollection(VectorAdd_363_MapUIElementCollection);
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 364:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("TopRight", Bing.Maps.MapForegroundPosition.TopRight);
                    userType.AddEnumValue("TopLeft", Bing.Maps.MapForegroundPosition.TopLeft);
                    userType.AddEnumValue("BottomRight", Bing.Maps.MapForegroundPosition.BottomRight);
                    userType.AddEnumValue("BottomLeft", Bing.Maps.MapForegroundPosition.BottomLeft);
                    xamlType = userType;
                    break;
                
                case 365:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Road", Bing.Maps.MapType.Road);
                    userType.AddEnumValue("Aerial", Bing.Maps.MapType.Aerial);
                    userType.AddEnumValue("Birdseye", Bing.Maps.MapType.Birdseye);
                    userType.AddEnumValue("HighContrast", Bing.Maps.MapType.HighContrast);
                    userType.AddEnumValue("Empty", Bing.Maps.MapType.Empty);
                    xamlType = userType;
                    break;
                
                case 366:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 367:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 368:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 369:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 370:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.CollectionAdd = new AddToCollection(VectorAdd_370_MapTileLayerCollection);
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 371:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_371_MapTileLayer);
                    userType.AddMemberName("Bounds");
                    userType.AddMemberName("FillMissingTiles");
                    userType.AddMemberName("MaxZoomLevel");
                    userType.AddMemberName("MinZoomLevel");
                    userType.AddMemberName("Visible");
                    userType.AddMemberName("ZIndex");
                    userType.AddMemberName("TileSource");
                    userType.AddMemberName("Opacity");
                    xamlType = userType;
                    break;
                
                case 372:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.CollectionAdd = new AddToCollection(VectorAdd_372_LocationRectCollection);
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 373:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_373_LocationRect);
                    userType.AddMemberName("West");
                    userType.AddMemberName("Southeast");
                    userType.AddMemberName("South");
                    userType.AddMemberName("Northwest");
                    userType.AddMemberName("North");
                    userType.AddMemberName("East");
                    userType.AddMemberName("Height");
                    userType.AddMemberName("Width");
                    userType.AddMemberName("Center");
                    xamlType = userType;
                    break;
                
                case 374:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_374_Location);
                    userType.AddMemberName("Longitude");
                    userType.AddMemberName("Latitude");
                    xamlType = userType;
                    break;
                
                case 375:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.CollectionAdd = new AddToCollection(VectorAdd_375_MapShapeLayerCollection);
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 376:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_376_MapShapeLayer);
                    userType.AddMemberName("Visible");
                    userType.AddMemberName("ZIndex");
                    userType.AddMemberName("Shapes");
                    xamlType = userType;
                    break;
                
                case 377:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.CollectionAdd = new AddToCollection(VectorAdd_377_MapShapeCollection);
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 378:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.AddMemberName("Visible");
                    xamlType = userType;
                    break;
                
                case 379:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_379_TrafficIncidentPushpinOptions);
                    userType.AddMemberName("WeatherPushpinTemplate");
                    userType.AddMemberName("AlertPushpinTemplate");
                    userType.AddMemberName("ConstructionPushpinTemplate");
                    userType.AddMemberName("RoadHazardPushpinTemplate");
                    userType.AddMemberName("PlannedEventPushpinTemplate");
                    userType.AddMemberName("OtherNewsPushpinTemplate");
                    userType.AddMemberName("MiscellaneousPushpinTemplate");
                    userType.AddMemberName("MassTransitPushpinTemplate");
                    userType.AddMemberName("DisabledVehiclePushpinTemplate");
                    userType.AddMemberName("CongestionPushpinTemplate");
                    userType.AddMemberName("AccidentPushpinTemplate");
                    userType.SetIsBindable();
                    xamlType = userType;
                    break;
                
                case 380:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_380_DirectionsUIEventManager);
                    userType.SetIsBindable();
                    xamlType = userType;
                    break;
                
                case 381:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_381_DirectionsRenderOptions);
                    userType.AddMemberName("WalkingPolylineOptions");
                    userType.AddMemberName("TransitPolylineOptions");
                    userType.AddMemberName("DrivingPolylineOptions");
                    userType.AddMemberName("ActiveRoutePolylineOptions");
                    userType.AddMemberName("StepPushpinOptions");
                    userType.AddMemberName("DisambiguationPushpinOptions");
                    userType.AddMemberName("EndWaypointColorBrush");
                    userType.AddMemberName("MiddleWaypointColorBrush");
                    userType.AddMemberName("StartWaypointColorBrush");
                    userType.AddMemberName("WaypointPushpinOptions");
                    userType.AddMemberName("DisplayStepWarnings");
                    userType.AddMemberName("DisplayItineraryItemHints");
                    userType.AddMemberName("DisplayTransitIcons");
                    userType.AddMemberName("DisplayManeuverIcons");
                    userType.AddMemberName("DisplayDisclaimer");
                    userType.AddMemberName("AutoUpdateMapView");
                    userType.AddMemberName("AutoDisplayDisambiguation");
                    userType.AddMemberName("AutoSetActiveRoute");
                    userType.AddMemberName("UseDefaultPushpins");
                    userType.SetIsBindable();
                    xamlType = userType;
                    break;
                
                case 382:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("None", Bing.Maps.PreloadArea.None);
                    userType.AddEnumValue("Small", Bing.Maps.PreloadArea.Small);
                    userType.AddEnumValue("Medium", Bing.Maps.PreloadArea.Medium);
                    userType.AddEnumValue("Large", Bing.Maps.PreloadArea.Large);
                    xamlType = userType;
                    break;
                
                case 383:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("None", Bing.Maps.MapViewRestriction.None);
                    userType.AddEnumValue("ZoomOutToWholeWorld", Bing.Maps.MapViewRestriction.ZoomOutToWholeWorld);
                    userType.AddEnumValue("MapOnly", Bing.Maps.MapViewRestriction.MapOnly);
                    userType.AddEnumValue("OneWorldOnly", Bing.Maps.MapViewRestriction.OneWorldOnly);
                    xamlType = userType;
                    break;
                
                case 384:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = new Activator(Activate_384_BingMapView);
                    userType.AddMemberName("BottomPadding");
                    userType.AddMemberName("IsActive");
                    userType.AddMemberName("InitialLayout");
                    userType.AddMemberName("IsVisibleInfoBox");
                    userType.AddMemberName("IsAerial");
                    userType.AddMemberName("ToggleVisibleInfoBoxCommand");
                    userType.AddMemberName("IsInitialized");
                    userType.AddMemberName("ContentSize");
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 385:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                    break;
                
                case 386:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_386_DirectionsPolylineRenderOptions);
                    userType.AddMemberName("Visible");
                    userType.AddMemberName("LineWidth");
                    userType.AddMemberName("LineColor");
                    userType.SetIsBindable();
                    xamlType = userType;
                    break;
                
                case 387:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = new Activator(Activate_387_DirectionsPushpinRenderOptions);
                    userType.AddMemberName("Visible");
                    userType.AddMemberName("Offset");
                    userType.AddMemberName("PushpinTemplate");
                    userType.SetIsBindable();
                    xamlType = userType;
                    break;
                
                case 388:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 389:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                    userType.Activator = new Activator(Activate_389_Pushpin);
                    userType.AddMemberName("AssociateObject");
                    userType.AddMemberName("Selected");
                    userType.AddMemberName("Text");
                    userType.SetIsBindable();
                    xamlType = userType;
                    break;
                
                case 390:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.ItemsControl"));
                    userType.Activator = new Activator(Activate_390_MapItemsControl);
                    userType.SetIsBindable();
                    xamlType = userType;
                    break;
                
                case 391:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_391_VenueFloorDataSource);
                    userType.AddMemberName("Items");
                    userType.AddMemberName("Name");
                    userType.SetIsBindable();
                    xamlType = userType;
                    break;
                
                case 392:
                    userType = new XamlUserType(this, typeName, type, null);
                    userType.CollectionAdd = new AddToCollection(VectorAdd_392_IObservableVector);
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 393:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.AddMemberName("Highlighted");
                    userType.AddMemberName("LineWidth");
                    userType.AddMemberName("HighlightColor");
                    userType.AddMemberName("FillColor");
                    userType.AddMemberName("LineColor");
                    userType.AddMemberName("Type");
                    userType.AddMemberName("PhoneNumber");
                    userType.AddMemberName("Name");
                    userType.AddMemberName("Outline");
                    userType.AddMemberName("Id");
                    userType.AddMemberName("FloorName");
                    userType.AddMemberName("Floor");
                    userType.AddMemberName("Location");
                    userType.AddMemberName("Description");
                    userType.AddMemberName("CategoryName");
                    userType.AddMemberName("CategoryId");
                    userType.AddMemberName("BusinessId");
                    userType.AddMemberName("Address");
                    userType.SetIsBindable();
                    xamlType = userType;
                    break;
                
                case 394:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Unknown", Bing.Maps.VenueMaps.VenueEntityType.Unknown);
                    userType.AddEnumValue("AccessibleEntrance", Bing.Maps.VenueMaps.VenueEntityType.AccessibleEntrance);
                    userType.AddEnumValue("AirportGroundTransportation", Bing.Maps.VenueMaps.VenueEntityType.AirportGroundTransportation);
                    userType.AddEnumValue("ATM", Bing.Maps.VenueMaps.VenueEntityType.ATM);
                    userType.AddEnumValue("BabyChangingFacilities", Bing.Maps.VenueMaps.VenueEntityType.BabyChangingFacilities);
                    userType.AddEnumValue("Ballroom", Bing.Maps.VenueMaps.VenueEntityType.Ballroom);
                    userType.AddEnumValue("BallroomDivision", Bing.Maps.VenueMaps.VenueEntityType.BallroomDivision);
                    userType.AddEnumValue("Concourse", Bing.Maps.VenueMaps.VenueEntityType.Concourse);
                    userType.AddEnumValue("Display", Bing.Maps.VenueMaps.VenueEntityType.Display);
                    userType.AddEnumValue("ElevatedTrain", Bing.Maps.VenueMaps.VenueEntityType.ElevatedTrain);
                    userType.AddEnumValue("Floor", Bing.Maps.VenueMaps.VenueEntityType.Floor);
                    userType.AddEnumValue("Footprint", Bing.Maps.VenueMaps.VenueEntityType.Footprint);
                    userType.AddEnumValue("Grass", Bing.Maps.VenueMaps.VenueEntityType.Grass);
                    userType.AddEnumValue("Object", Bing.Maps.VenueMaps.VenueEntityType.Object);
                    userType.AddEnumValue("LondonUndergroundEntrance", Bing.Maps.VenueMaps.VenueEntityType.LondonUndergroundEntrance);
                    userType.AddEnumValue("ParkingArea", Bing.Maps.VenueMaps.VenueEntityType.ParkingArea);
                    userType.AddEnumValue("PublicArea", Bing.Maps.VenueMaps.VenueEntityType.PublicArea);
                    userType.AddEnumValue("Railroad", Bing.Maps.VenueMaps.VenueEntityType.Railroad);
                    userType.AddEnumValue("Room", Bing.Maps.VenueMaps.VenueEntityType.Room);
                    userType.AddEnumValue("SecureArea", Bing.Maps.VenueMaps.VenueEntityType.SecureArea);
                    userType.AddEnumValue("SecurityLine", Bing.Maps.VenueMaps.VenueEntityType.SecurityLine);
                    userType.AddEnumValue("Shop", Bing.Maps.VenueMaps.VenueEntityType.Shop);
                    userType.AddEnumValue("ShopFood", Bing.Maps.VenueMaps.VenueEntityType.ShopFood);
                    userType.AddEnumValue("SpecialArea", Bing.Maps.VenueMaps.VenueEntityType.SpecialArea);
                    userType.AddEnumValue("SpecialRoom", Bing.Maps.VenueMaps.VenueEntityType.SpecialRoom);
                    userType.AddEnumValue("Subway", Bing.Maps.VenueMaps.VenueEntityType.Subway);
                    userType.AddEnumValue("Terminal", Bing.Maps.VenueMaps.VenueEntityType.Terminal);
                    userType.AddEnumValue("Text", Bing.Maps.VenueMaps.VenueEntityType.Text);
                    userType.AddEnumValue("TicketVendingMachine", Bing.Maps.VenueMaps.VenueEntityType.TicketVendingMachine);
                    userType.AddEnumValue("Transportation", Bing.Maps.VenueMaps.VenueEntityType.Transportation);
                    userType.AddEnumValue("VenuePatio", Bing.Maps.VenueMaps.VenueEntityType.VenuePatio);
                    xamlType = userType;
                    break;
                
                case 395:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.CollectionAdd = new AddToCollection(VectorAdd_395_LocationCollection);
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 396:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 397:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Bing.Maps.MapAddress"));
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                    break;
                
                case 398:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    xamlType = userType;
                    break;
                
                case 399:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("TopLeft", Bing.Maps.PushpinOffset.TopLeft);
                    userType.AddEnumValue("TopCenter", Bing.Maps.PushpinOffset.TopCenter);
                    userType.AddEnumValue("TopRight", Bing.Maps.PushpinOffset.TopRight);
                    userType.AddEnumValue("CenterLeft", Bing.Maps.PushpinOffset.CenterLeft);
                    userType.AddEnumValue("Center", Bing.Maps.PushpinOffset.Center);
                    userType.AddEnumValue("CenterRight", Bing.Maps.PushpinOffset.CenterRight);
                    userType.AddEnumValue("BottomLeft", Bing.Maps.PushpinOffset.BottomLeft);
                    userType.AddEnumValue("BottomCenter", Bing.Maps.PushpinOffset.BottomCenter);
                    userType.AddEnumValue("BottomRight", Bing.Maps.PushpinOffset.BottomRight);
                    xamlType = userType;
                    break;
                
                case 400:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.AddMemberName("Warnings");
                    userType.AddMemberName("IconColor");
                    userType.AddMemberName("AutomationName");
                    userType.AddMemberName("Hint");
                    userType.AddMemberName("Icon");
                    userType.AddMemberName("Index");
                    userType.AddMemberName("RouteLegIndex");
                    userType.AddMemberName("TransitStop");
                    userType.AddMemberName("TransitDepartureTime");
                    userType.AddMemberName("TransitArrivalTime");
                    userType.AddMemberName("TransitArrivalInstructionHeader");
                    userType.AddMemberName("TransitArrivalInstruction");
                    userType.AddMemberName("TransitInstructionHeader");
                    userType.AddMemberName("DisplayIndex");
                    userType.AddMemberName("Instruction");
                    userType.AddMemberName("Distance");
                    userType.SetIsBindable();
                    xamlType = userType;
                    break;
                
                case 401:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
                
                case 402:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_402_RouteLegDataSource);
                    userType.AddMemberName("Items");
                    userType.AddMemberName("AutomationName");
                    userType.AddMemberName("Header");
                    userType.SetIsBindable();
                    xamlType = userType;
                    break;
                
                case 403:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = new Activator(Activate_403_TransitRouteDataSource);
                    userType.AddMemberName("AutomationName");
                    userType.AddMemberName("Icon");
                    userType.AddMemberName("Summary");
                    userType.SetIsBindable();
                    xamlType = userType;
                    break;
                
                case 404:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.DataTemplateSelector"));
                    userType.Activator = new Activator(Activate_404_RouteLegDataTemplateSelector);
                    userType.AddMemberName("RouteLegHeaderItemTemplate");
                    userType.AddMemberName("GroupRouteLegHeaderItemTemplate");
                    userType.AddMemberName("WalkItineraryItemTemplate");
                    userType.AddMemberName("TransitWaypointTemplate");
                    userType.AddMemberName("TransitItineraryItemTemplate");
                    userType.AddMemberName("ItineraryItemTemplate");
                    userType.AddMemberName("WaypointTemplate");
                    userType.SetIsBindable();
                    xamlType = userType;
                    break;
                
                case 405:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.StyleSelector"));
                    userType.Activator = new Activator(Activate_405_DirectionsContainerSelector);
                    userType.AddMemberName("UnSelectableStyle");
                    userType.AddMemberName("SelectableStyle");
                    userType.SetIsBindable();
                    xamlType = userType;
                    break;
                
                case 406:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.AddMemberName("Type");
                    userType.AddMemberName("Severity");
                    userType.AddMemberName("Message");
                    userType.SetIsBindable();
                    xamlType = userType;
                    break;
                
                case 407:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("None", Bing.Maps.Directions.WarningType.None);
                    userType.AddEnumValue("Accident", Bing.Maps.Directions.WarningType.Accident);
                    userType.AddEnumValue("AdminDivisionChange", Bing.Maps.Directions.WarningType.AdminDivisionChange);
                    userType.AddEnumValue("BlockedRoad", Bing.Maps.Directions.WarningType.BlockedRoad);
                    userType.AddEnumValue("CheckTimetable", Bing.Maps.Directions.WarningType.CheckTimetable);
                    userType.AddEnumValue("Congestion", Bing.Maps.Directions.WarningType.Congestion);
                    userType.AddEnumValue("CountryChange", Bing.Maps.Directions.WarningType.CountryChange);
                    userType.AddEnumValue("DisabledVehicle", Bing.Maps.Directions.WarningType.DisabledVehicle);
                    userType.AddEnumValue("GateAccess", Bing.Maps.Directions.WarningType.GateAccess);
                    userType.AddEnumValue("GetOffTransit", Bing.Maps.Directions.WarningType.GetOffTransit);
                    userType.AddEnumValue("GetOnTransit", Bing.Maps.Directions.WarningType.GetOnTransit);
                    userType.AddEnumValue("IllegalUTurn", Bing.Maps.Directions.WarningType.IllegalUTurn);
                    userType.AddEnumValue("MassTransit", Bing.Maps.Directions.WarningType.MassTransit);
                    userType.AddEnumValue("Miscellaneous", Bing.Maps.Directions.WarningType.Miscellaneous);
                    userType.AddEnumValue("NoIncident", Bing.Maps.Directions.WarningType.NoIncident);
                    userType.AddEnumValue("Other", Bing.Maps.Directions.WarningType.Other);
                    userType.AddEnumValue("OtherNews", Bing.Maps.Directions.WarningType.OtherNews);
                    userType.AddEnumValue("OtherTrafficIncidents", Bing.Maps.Directions.WarningType.OtherTrafficIncidents);
                    userType.AddEnumValue("PlannedEvents", Bing.Maps.Directions.WarningType.PlannedEvents);
                    userType.AddEnumValue("PrivateRoad", Bing.Maps.Directions.WarningType.PrivateRoad);
                    userType.AddEnumValue("RestrictedTurn", Bing.Maps.Directions.WarningType.RestrictedTurn);
                    userType.AddEnumValue("RoadClosures", Bing.Maps.Directions.WarningType.RoadClosures);
                    userType.AddEnumValue("RoadHazard", Bing.Maps.Directions.WarningType.RoadHazard);
                    userType.AddEnumValue("ScheduledConstruction", Bing.Maps.Directions.WarningType.ScheduledConstruction);
                    userType.AddEnumValue("SeasonalClosures", Bing.Maps.Directions.WarningType.SeasonalClosures);
                    userType.AddEnumValue("Tollbooth", Bing.Maps.Directions.WarningType.Tollbooth);
                    userType.AddEnumValue("WarningTypeTollRoad", Bing.Maps.Directions.WarningType.WarningTypeTollRoad);
                    userType.AddEnumValue("TollZoneEnter", Bing.Maps.Directions.WarningType.TollZoneEnter);
                    userType.AddEnumValue("TollZoneExit", Bing.Maps.Directions.WarningType.TollZoneExit);
                    userType.AddEnumValue("TrafficFlow", Bing.Maps.Directions.WarningType.TrafficFlow);
                    userType.AddEnumValue("TransitLineChange", Bing.Maps.Directions.WarningType.TransitLineChange);
                    userType.AddEnumValue("UnpavedRoad", Bing.Maps.Directions.WarningType.UnpavedRoad);
                    userType.AddEnumValue("Weather", Bing.Maps.Directions.WarningType.Weather);
                    xamlType = userType;
                    break;
                
                case 408:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("None", Bing.Maps.Directions.WarningSeverity.None);
                    userType.AddEnumValue("LowImpact", Bing.Maps.Directions.WarningSeverity.LowImpact);
                    userType.AddEnumValue("Minor", Bing.Maps.Directions.WarningSeverity.Minor);
                    userType.AddEnumValue("Moderate", Bing.Maps.Directions.WarningSeverity.Moderate);
                    userType.AddEnumValue("Serious", Bing.Maps.Directions.WarningSeverity.Serious);
                    xamlType = userType;
                    break;
                
                case 409:
                    userType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.AddMemberName("Generation");
                    userType.AddMemberName("Size");
                    userType.AddMemberName("Opacity");
                    userType.AddMemberName("IsDrawSuspending");
                    userType.AddMemberName("CanErase");
                    userType.AddMemberName("CanRedo");
                    userType.AddMemberName("CanUndo");
                    userType.SetIsBindable();
                    xamlType = userType;
                    break;
                
                case 410:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;
            }
            
            return xamlType;
        }
    }
}
