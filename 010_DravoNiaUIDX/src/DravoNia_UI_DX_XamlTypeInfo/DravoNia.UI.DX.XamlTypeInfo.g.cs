#pragma warning disable 1591

namespace DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks","4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal class XamlTypeInfoProvider
    {
        private global::System.Collections.Generic.Dictionary<string, global::Windows.UI.Xaml.Markup.IXamlType> _xamlTypeCacheByName = new global::System.Collections.Generic.Dictionary<string, global::Windows.UI.Xaml.Markup.IXamlType>();
        private global::System.Collections.Generic.Dictionary<global::System.Type, global::Windows.UI.Xaml.Markup.IXamlType> _xamlTypeCacheByType = new global::System.Collections.Generic.Dictionary<global::System.Type, global::Windows.UI.Xaml.Markup.IXamlType>();
        private global::System.Collections.Generic.Dictionary<string, global::Windows.UI.Xaml.Markup.IXamlMember> _xamlMembers = new global::System.Collections.Generic.Dictionary<string, global::Windows.UI.Xaml.Markup.IXamlMember>();

        public global::Windows.UI.Xaml.Markup.IXamlType GetXamlTypeByType(global::System.Type type)
        {
            global::Windows.UI.Xaml.Markup.IXamlType xamlType;

            if (_xamlTypeCacheByType.TryGetValue(type, out xamlType))
            {
                return xamlType;
            }
            int typeIndex = LookupTypeIndexByType(type);
            if (typeIndex != -1)
            {
                xamlType = CreateXamlType(typeIndex); 
            }
            global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType userType = xamlType as global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType;

            if (xamlType == null ||
                (userType != null && userType.IsReturnTypeStub && userType.IsLocalType == false))
            {
                // try the other XAML metadata providers
                global::Windows.UI.Xaml.Markup.IXamlType otherTypeInfo = CheckOtherMetadataProvidersForType(type);
                if (otherTypeInfo != null)
                {
                    if (otherTypeInfo.IsConstructible || xamlType == null)
                    {
                        xamlType = otherTypeInfo;
                    }
                }
            }
            if (xamlType != null)
            {
                _xamlTypeCacheByName.Add(xamlType.FullName, xamlType);
                _xamlTypeCacheByType.Add(xamlType.UnderlyingType, xamlType);
            }
            return xamlType;
        }

        public global::Windows.UI.Xaml.Markup.IXamlType GetXamlTypeByName(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            global::Windows.UI.Xaml.Markup.IXamlType xamlType;

            if (_xamlTypeCacheByName.TryGetValue(typeName, out xamlType))
            {
                return xamlType;
            }
            int typeIndex = LookupTypeIndexByName(typeName);
            if (typeIndex != -1)
            {
                xamlType = CreateXamlType(typeIndex);
            }
            global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType userType = xamlType as global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType;

            if (xamlType == null ||
                (userType != null && userType.IsReturnTypeStub && userType.IsLocalType == false))
            {
                // try the other XAML metadata providers
                global::Windows.UI.Xaml.Markup.IXamlType otherTypeInfo = CheckOtherMetadataProvidersForName(typeName);
                if (otherTypeInfo != null)
                {
                    if (otherTypeInfo.IsConstructible || xamlType == null)
                    {
                        xamlType = otherTypeInfo;
                    }
                }
            }
            if (xamlType != null)
            {
                _xamlTypeCacheByName.Add(xamlType.FullName, xamlType);
                _xamlTypeCacheByType.Add(xamlType.UnderlyingType, xamlType);
            }
            return xamlType;
        }

        public global::Windows.UI.Xaml.Markup.IXamlMember GetMemberByLongName(string longMemberName)
        {
            if (string.IsNullOrEmpty(longMemberName))
            {
                return null;
            }
            global::Windows.UI.Xaml.Markup.IXamlMember xamlMember;

            if (_xamlMembers.TryGetValue(longMemberName, out xamlMember))
            {
                return xamlMember;
            }
            xamlMember = CreateXamlMember(longMemberName);
            if (xamlMember != null)
            {
                _xamlMembers.Add(longMemberName, xamlMember);
            }
            return xamlMember;
        }

        string[] _typeNameTable = null;
        global::System.Type[] _typeTable = null;

        private void InitTypeTables()
        {
            _typeNameTable = new string[42];
            _typeNameTable[0] = "DravoNia.UI.BooleanToVisibilityConverter";
            _typeNameTable[1] = "Object";
            _typeNameTable[2] = "DravoNia.UI.BooleanNegationToVisibilityConverter";
            _typeNameTable[3] = "DravoNia.UI.DX.DXTextBlock";
            _typeNameTable[4] = "Windows.UI.Xaml.Controls.Control";
            _typeNameTable[5] = "String";
            _typeNameTable[6] = "Windows.UI.Xaml.TextAlignment";
            _typeNameTable[7] = "Windows.UI.Xaml.TextWrapping";
            _typeNameTable[8] = "Windows.UI.Color";
            _typeNameTable[9] = "System.ValueType";
            _typeNameTable[10] = "DravoNia.UI.DX.DXVSyncView";
            _typeNameTable[11] = "Boolean";
            _typeNameTable[12] = "Double";
            _typeNameTable[13] = "System.Windows.Input.ICommand";
            _typeNameTable[14] = "Windows.Foundation.Point";
            _typeNameTable[15] = "Windows.Foundation.Rect";
            _typeNameTable[16] = "DravoNia.UI.DX.DrawingTool";
            _typeNameTable[17] = "System.Enum";
            _typeNameTable[18] = "Windows.UI.Xaml.Thickness";
            _typeNameTable[19] = "DravoNiaDX.DXVSyncPanel";
            _typeNameTable[20] = "Windows.UI.Xaml.Controls.SwapChainPanel";
            _typeNameTable[21] = "Windows.UI.Xaml.Controls.Panel";
            _typeNameTable[22] = "DravoNia.Foundation.LoadingStep";
            _typeNameTable[23] = "DravoNia.UI.DX.DXDrawTarget";
            _typeNameTable[24] = "DravoNia.UI.DX.DXThumbnailView";
            _typeNameTable[25] = "Windows.UI.Xaml.Media.Stretch";
            _typeNameTable[26] = "Windows.Foundation.Size";
            _typeNameTable[27] = "DravoNia.Foundation.LoadingState";
            _typeNameTable[28] = "DravoNia.UI.DX.DXThumbnailView2";
            _typeNameTable[29] = "DravoNia.UI.DX.DXTrajectoryPointerView";
            _typeNameTable[30] = "DravoNia.UI.DX.DXDynamicLabel";
            _typeNameTable[31] = "DravoNia.UI.Lite.DoubleProxy";
            _typeNameTable[32] = "Windows.UI.Xaml.DependencyObject";
            _typeNameTable[33] = "DravoNia.UI.Lite.FadeInOutPanel";
            _typeNameTable[34] = "TimeSpan";
            _typeNameTable[35] = "Windows.UI.Xaml.Duration";
            _typeNameTable[36] = "Windows.UI.Xaml.Media.Animation.KeyTime";
            _typeNameTable[37] = "DravoNia.UI.Lite.LiteProgressBar";
            _typeNameTable[38] = "Windows.UI.Xaml.Controls.Primitives.RangeBase";
            _typeNameTable[39] = "DravoNia.UI.Lite.LiteProgressBarTemplateSettings";
            _typeNameTable[40] = "DravoNiaDX.DXInkLayer";
            _typeNameTable[41] = "Int64";

            _typeTable = new global::System.Type[42];
            _typeTable[0] = typeof(global::DravoNia.UI.BooleanToVisibilityConverter);
            _typeTable[1] = typeof(global::System.Object);
            _typeTable[2] = typeof(global::DravoNia.UI.BooleanNegationToVisibilityConverter);
            _typeTable[3] = typeof(global::DravoNia.UI.DX.DXTextBlock);
            _typeTable[4] = typeof(global::Windows.UI.Xaml.Controls.Control);
            _typeTable[5] = typeof(global::System.String);
            _typeTable[6] = typeof(global::Windows.UI.Xaml.TextAlignment);
            _typeTable[7] = typeof(global::Windows.UI.Xaml.TextWrapping);
            _typeTable[8] = typeof(global::Windows.UI.Color);
            _typeTable[9] = typeof(global::System.ValueType);
            _typeTable[10] = typeof(global::DravoNia.UI.DX.DXVSyncView);
            _typeTable[11] = typeof(global::System.Boolean);
            _typeTable[12] = typeof(global::System.Double);
            _typeTable[13] = typeof(global::System.Windows.Input.ICommand);
            _typeTable[14] = typeof(global::Windows.Foundation.Point);
            _typeTable[15] = typeof(global::Windows.Foundation.Rect);
            _typeTable[16] = typeof(global::DravoNia.UI.DX.DrawingTool);
            _typeTable[17] = typeof(global::System.Enum);
            _typeTable[18] = typeof(global::Windows.UI.Xaml.Thickness);
            _typeTable[19] = typeof(global::DravoNiaDX.DXVSyncPanel);
            _typeTable[20] = typeof(global::Windows.UI.Xaml.Controls.SwapChainPanel);
            _typeTable[21] = typeof(global::Windows.UI.Xaml.Controls.Panel);
            _typeTable[22] = typeof(global::DravoNia.Foundation.LoadingStep);
            _typeTable[23] = typeof(global::DravoNia.UI.DX.DXDrawTarget);
            _typeTable[24] = typeof(global::DravoNia.UI.DX.DXThumbnailView);
            _typeTable[25] = typeof(global::Windows.UI.Xaml.Media.Stretch);
            _typeTable[26] = typeof(global::Windows.Foundation.Size);
            _typeTable[27] = typeof(global::DravoNia.Foundation.LoadingState);
            _typeTable[28] = typeof(global::DravoNia.UI.DX.DXThumbnailView2);
            _typeTable[29] = typeof(global::DravoNia.UI.DX.DXTrajectoryPointerView);
            _typeTable[30] = typeof(global::DravoNia.UI.DX.DXDynamicLabel);
            _typeTable[31] = typeof(global::DravoNia.UI.Lite.DoubleProxy);
            _typeTable[32] = typeof(global::Windows.UI.Xaml.DependencyObject);
            _typeTable[33] = typeof(global::DravoNia.UI.Lite.FadeInOutPanel);
            _typeTable[34] = typeof(global::System.TimeSpan);
            _typeTable[35] = typeof(global::Windows.UI.Xaml.Duration);
            _typeTable[36] = typeof(global::Windows.UI.Xaml.Media.Animation.KeyTime);
            _typeTable[37] = typeof(global::DravoNia.UI.Lite.LiteProgressBar);
            _typeTable[38] = typeof(global::Windows.UI.Xaml.Controls.Primitives.RangeBase);
            _typeTable[39] = typeof(global::DravoNia.UI.Lite.LiteProgressBarTemplateSettings);
            _typeTable[40] = typeof(global::DravoNiaDX.DXInkLayer);
            _typeTable[41] = typeof(global::System.Int64);
        }

        private int LookupTypeIndexByName(string typeName)
        {
            if (_typeNameTable == null)
            {
                InitTypeTables();
            }
            for (int i=0; i<_typeNameTable.Length; i++)
            {
                if (string.CompareOrdinal(_typeNameTable[i],typeName) == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        private int LookupTypeIndexByType(global::System.Type type)
        {
            if (_typeTable == null)
            {
                InitTypeTables();
            }
            for (int i=0; i<_typeTable.Length; i++)
            {
                if (type == _typeTable[i])
                {
                    return i;
                }
            }
            return -1;
        }

        private global::System.Object Activate_0_BooleanToVisibilityConverter() { return new global::DravoNia.UI.BooleanToVisibilityConverter(); }
        private global::System.Object Activate_2_BooleanNegationToVisibilityConverter() { return new global::DravoNia.UI.BooleanNegationToVisibilityConverter(); }
        private global::System.Object Activate_3_DXTextBlock() { return new global::DravoNia.UI.DX.DXTextBlock(); }
        private global::System.Object Activate_10_DXVSyncView() { return new global::DravoNia.UI.DX.DXVSyncView(); }
        private global::System.Object Activate_19_DXVSyncPanel() { return new global::DravoNiaDX.DXVSyncPanel(); }
        private global::System.Object Activate_24_DXThumbnailView() { return new global::DravoNia.UI.DX.DXThumbnailView(); }
        private global::System.Object Activate_27_LoadingState() { return new global::DravoNia.Foundation.LoadingState(); }
        private global::System.Object Activate_28_DXThumbnailView2() { return new global::DravoNia.UI.DX.DXThumbnailView2(); }
        private global::System.Object Activate_29_DXTrajectoryPointerView() { return new global::DravoNia.UI.DX.DXTrajectoryPointerView(); }
        private global::System.Object Activate_30_DXDynamicLabel() { return new global::DravoNia.UI.DX.DXDynamicLabel(); }
        private global::System.Object Activate_31_DoubleProxy() { return new global::DravoNia.UI.Lite.DoubleProxy(); }
        private global::System.Object Activate_33_FadeInOutPanel() { return new global::DravoNia.UI.Lite.FadeInOutPanel(); }
        private global::System.Object Activate_37_LiteProgressBar() { return new global::DravoNia.UI.Lite.LiteProgressBar(); }
        private global::System.Object Activate_39_LiteProgressBarTemplateSettings() { return new global::DravoNia.UI.Lite.LiteProgressBarTemplateSettings(); }
        private global::Windows.UI.Xaml.Markup.IXamlType CreateXamlType(int typeIndex)
        {
            global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType xamlType = null;
            global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType userType;
            string typeName = _typeNameTable[typeIndex];
            global::System.Type type = _typeTable[typeIndex];

            switch (typeIndex)
            {

            case 0: // DravoNia.UI.BooleanToVisibilityConverter
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_0_BooleanToVisibilityConverter;
                xamlType = userType;
                break;

            case 1: // Object
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 2: // DravoNia.UI.BooleanNegationToVisibilityConverter
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_2_BooleanNegationToVisibilityConverter;
                xamlType = userType;
                break;

            case 3: // DravoNia.UI.DX.DXTextBlock
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType.Activator = Activate_3_DXTextBlock;
                userType.AddMemberName("Text");
                userType.AddMemberName("TextAlignment");
                userType.AddMemberName("TextWrapping");
                userType.AddMemberName("FillColor");
                userType.AddMemberName("StrokeColor");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 4: // Windows.UI.Xaml.Controls.Control
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 5: // String
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 6: // Windows.UI.Xaml.TextAlignment
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 7: // Windows.UI.Xaml.TextWrapping
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 8: // Windows.UI.Color
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 9: // System.ValueType
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                break;

            case 10: // DravoNia.UI.DX.DXVSyncView
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType.Activator = Activate_10_DXVSyncView;
                userType.SetContentPropertyName("DravoNia.UI.DX.DXVSyncView.OverlayContent");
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

            case 11: // Boolean
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 12: // Double
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 13: // System.Windows.Input.ICommand
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, null);
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 14: // Windows.Foundation.Point
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 15: // Windows.Foundation.Rect
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 16: // DravoNia.UI.DX.DrawingTool
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.AddEnumValue("None", global::DravoNia.UI.DX.DrawingTool.None);
                userType.AddEnumValue("Eraser", global::DravoNia.UI.DX.DrawingTool.Eraser);
                userType.AddEnumValue("Pencil", global::DravoNia.UI.DX.DrawingTool.Pencil);
                userType.AddEnumValue("Highlighter", global::DravoNia.UI.DX.DrawingTool.Highlighter);
                userType.AddEnumValue("Pen", global::DravoNia.UI.DX.DrawingTool.Pen);
                userType.AddEnumValue("Brush", global::DravoNia.UI.DX.DrawingTool.Brush);
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 17: // System.Enum
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                break;

            case 18: // Windows.UI.Xaml.Thickness
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 19: // DravoNiaDX.DXVSyncPanel
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.SwapChainPanel"));
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 20: // Windows.UI.Xaml.Controls.SwapChainPanel
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 21: // Windows.UI.Xaml.Controls.Panel
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 22: // DravoNia.Foundation.LoadingStep
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.AddEnumValue("Unloaded", global::DravoNia.Foundation.LoadingStep.Unloaded);
                userType.AddEnumValue("Loading", global::DravoNia.Foundation.LoadingStep.Loading);
                userType.AddEnumValue("Loaded", global::DravoNia.Foundation.LoadingStep.Loaded);
                userType.AddEnumValue("Failed", global::DravoNia.Foundation.LoadingStep.Failed);
                xamlType = userType;
                break;

            case 23: // DravoNia.UI.DX.DXDrawTarget
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.AddEnumValue("Content", global::DravoNia.UI.DX.DXDrawTarget.Content);
                userType.AddEnumValue("Annotation", global::DravoNia.UI.DX.DXDrawTarget.Annotation);
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 24: // DravoNia.UI.DX.DXThumbnailView
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType.Activator = Activate_24_DXThumbnailView;
                userType.AddMemberName("Stretch");
                userType.AddMemberName("AlwaysAsyncLoading");
                userType.AddMemberName("UseViewSize");
                userType.AddMemberName("UseThumbnailRenderSize");
                userType.AddMemberName("ThumbnailRenderSize");
                userType.AddMemberName("ThumbnailSource");
                userType.AddMemberName("IsSuspendiing");
                userType.AddMemberName("LoadingState");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 25: // Windows.UI.Xaml.Media.Stretch
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 26: // Windows.Foundation.Size
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 27: // DravoNia.Foundation.LoadingState
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 28: // DravoNia.UI.DX.DXThumbnailView2
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType.Activator = Activate_28_DXThumbnailView2;
                userType.AddMemberName("Stretch");
                userType.AddMemberName("AlwaysAsyncLoading");
                userType.AddMemberName("ThumbnailSource");
                userType.AddMemberName("IsSuspendiing");
                userType.AddMemberName("LoadingState");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 29: // DravoNia.UI.DX.DXTrajectoryPointerView
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType.Activator = Activate_29_DXTrajectoryPointerView;
                userType.AddMemberName("IsActive");
                userType.AddMemberName("Source");
                userType.AddMemberName("BufferingSeconds");
                userType.AddMemberName("RenderPanel");
                userType.AddMemberName("ClipRect");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 30: // DravoNia.UI.DX.DXDynamicLabel
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType.Activator = Activate_30_DXDynamicLabel;
                userType.AddMemberName("TextAlignment");
                userType.AddMemberName("Source");
                userType.AddMemberName("FillColor");
                userType.AddMemberName("StrokeColor");
                userType.AddMemberName("LoadingState");
                userType.SetIsLocalType();
                xamlType = userType;
                break;

            case 31: // DravoNia.UI.Lite.DoubleProxy
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType.Activator = Activate_31_DoubleProxy;
                userType.AddMemberName("Value");
                xamlType = userType;
                break;

            case 32: // Windows.UI.Xaml.DependencyObject
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 33: // DravoNia.UI.Lite.FadeInOutPanel
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Control"));
                userType.Activator = Activate_33_FadeInOutPanel;
                userType.SetContentPropertyName("DravoNia.UI.Lite.FadeInOutPanel.Content");
                userType.AddMemberName("Content");
                userType.AddMemberName("IsVisibleContent");
                userType.AddMemberName("FadeInDuration");
                userType.AddMemberName("FadeOutDuration");
                userType.AddMemberName("InitialAnimation");
                userType.AddMemberName("UseTransitions");
                userType.AddMemberName("IsDesignTimeVisible");
                userType.AddMemberName("CurrentOpacity");
                userType.AddMemberName("TargetOpacity");
                userType.AddMemberName("FadeInDurationWithDelay");
                userType.AddMemberName("FadeInBeginTime");
                userType.AddMemberName("FadeInEndTime");
                userType.AddMemberName("FadeInDelay");
                userType.AddMemberName("FadeOutDurationWithDelay");
                userType.AddMemberName("FadeOutBeginTime");
                userType.AddMemberName("FadeOutEndTime");
                userType.AddMemberName("FadeOutDelay");
                userType.AddMemberName("IsPlaceReserved");
                userType.AddMemberName("ToggleVisibleContentCommand");
                userType.AddMemberName("VisibleWidth");
                userType.AddMemberName("VisibleHeight");
                userType.AddMemberName("InVisible");
                xamlType = userType;
                break;

            case 34: // TimeSpan
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 35: // Windows.UI.Xaml.Duration
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 36: // Windows.UI.Xaml.Media.Animation.KeyTime
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 37: // DravoNia.UI.Lite.LiteProgressBar
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Primitives.RangeBase"));
                userType.Activator = Activate_37_LiteProgressBar;
                userType.AddMemberName("TemplateSettings");
                xamlType = userType;
                break;

            case 38: // Windows.UI.Xaml.Controls.Primitives.RangeBase
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 39: // DravoNia.UI.Lite.LiteProgressBarTemplateSettings
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;

            case 40: // DravoNiaDX.DXInkLayer
                userType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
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

            case 41: // Int64
                xamlType = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            }
            return xamlType;
        }

        private global::System.Collections.Generic.List<global::Windows.UI.Xaml.Markup.IXamlMetadataProvider>_otherProviders = null;

        private global::System.Collections.Generic.List<global::Windows.UI.Xaml.Markup.IXamlMetadataProvider> OtherProviders
        {
            get
            {
                global::System.Collections.Generic.List<global::Windows.UI.Xaml.Markup.IXamlMetadataProvider> instance = _otherProviders;
                if (instance == null)
                {
                    _otherProviders = new global::System.Collections.Generic.List<global::Windows.UI.Xaml.Markup.IXamlMetadataProvider>();
                    global::Windows.UI.Xaml.Markup.IXamlMetadataProvider provider;
                    provider = new global::DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(provider);
                    instance = _otherProviders;
                }
                return instance;
            }
        }

        private global::Windows.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForName(string typeName)
        {
            global::Windows.UI.Xaml.Markup.IXamlType xamlType = null;
            global::Windows.UI.Xaml.Markup.IXamlType returnType = null;

            foreach (global::Windows.UI.Xaml.Markup.IXamlMetadataProvider provider in OtherProviders)
            {
                xamlType = provider.GetXamlType(typeName);
                if (xamlType != null)
                {
                    if (xamlType.IsConstructible == true)
                    {
                        return xamlType;
                    }
                    returnType = xamlType;
                }
            }
            return returnType;
        }

        private global::Windows.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForType(global::System.Type type)
        {
            global::Windows.UI.Xaml.Markup.IXamlType xamlType = null;
            global::Windows.UI.Xaml.Markup.IXamlType returnType = null;

            foreach (global::Windows.UI.Xaml.Markup.IXamlMetadataProvider provider in OtherProviders)
            {
                xamlType = provider.GetXamlType(type);
                if (xamlType != null)
                {
                    if (xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                    returnType = xamlType;
                }
            }
            return returnType;
        }

        private global::System.Object get_0_DXTextBlock_Text(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXTextBlock)instance).Text;
        }
        private void set_0_DXTextBlock_Text(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXTextBlock)instance).Text = (global::System.String)Value;
        }

        private global::System.Object get_1_DXTextBlock_TextAlignment(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXTextBlock)instance).TextAlignment;
        }
        private void set_1_DXTextBlock_TextAlignment(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXTextBlock)instance).TextAlignment = (global::Windows.UI.Xaml.TextAlignment)Value;
        }

        private global::System.Object get_2_DXTextBlock_TextWrapping(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXTextBlock)instance).TextWrapping;
        }
        private void set_2_DXTextBlock_TextWrapping(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXTextBlock)instance).TextWrapping = (global::Windows.UI.Xaml.TextWrapping)Value;
        }

        private global::System.Object get_3_DXTextBlock_FillColor(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXTextBlock)instance).FillColor;
        }
        private void set_3_DXTextBlock_FillColor(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXTextBlock)instance).FillColor = (global::Windows.UI.Color)Value;
        }

        private global::System.Object get_4_DXTextBlock_StrokeColor(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXTextBlock)instance).StrokeColor;
        }
        private void set_4_DXTextBlock_StrokeColor(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXTextBlock)instance).StrokeColor = (global::Windows.UI.Color)Value;
        }

        private global::System.Object get_5_DXVSyncView_OverlayContent(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).OverlayContent;
        }
        private void set_5_DXVSyncView_OverlayContent(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).OverlayContent = (global::System.Object)Value;
        }

        private global::System.Object get_6_DXVSyncView_IsVisibleSubviews(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsVisibleSubviews;
        }

        private global::System.Object get_7_DXVSyncView_UseSubviewFadeOutTransitions(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).UseSubviewFadeOutTransitions;
        }

        private global::System.Object get_8_DXVSyncView_IsTrajectoryPointerEnabled(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsTrajectoryPointerEnabled;
        }
        private void set_8_DXVSyncView_IsTrajectoryPointerEnabled(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).IsTrajectoryPointerEnabled = (global::System.Boolean)Value;
        }

        private global::System.Object get_9_DXVSyncView_TransitionPoint(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).TransitionPoint;
        }
        private void set_9_DXVSyncView_TransitionPoint(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).TransitionPoint = (global::System.Double)Value;
        }

        private global::System.Object get_10_DXVSyncView_Source(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).Source;
        }
        private void set_10_DXVSyncView_Source(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).Source = (global::System.Object)Value;
        }

        private global::System.Object get_11_DXVSyncView_TapCommand(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).TapCommand;
        }
        private void set_11_DXVSyncView_TapCommand(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).TapCommand = (global::System.Windows.Input.ICommand)Value;
        }

        private global::System.Object get_12_DXVSyncView_ContentTapCommand(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).ContentTapCommand;
        }
        private void set_12_DXVSyncView_ContentTapCommand(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).ContentTapCommand = (global::System.Windows.Input.ICommand)Value;
        }

        private global::System.Object get_13_DXVSyncView_IsTextTapCommandEnabled(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsTextTapCommandEnabled;
        }
        private void set_13_DXVSyncView_IsTextTapCommandEnabled(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).IsTextTapCommandEnabled = (global::System.Boolean)Value;
        }

        private global::System.Object get_14_DXVSyncView_TextTapCommand(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).TextTapCommand;
        }
        private void set_14_DXVSyncView_TextTapCommand(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).TextTapCommand = (global::System.Windows.Input.ICommand)Value;
        }

        private global::System.Object get_15_DXVSyncView_IsDrawEnabled(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsDrawEnabled;
        }
        private void set_15_DXVSyncView_IsDrawEnabled(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).IsDrawEnabled = (global::System.Boolean)Value;
        }

        private global::System.Object get_16_DXVSyncView_SubstituteContent(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).SubstituteContent;
        }
        private void set_16_DXVSyncView_SubstituteContent(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).SubstituteContent = (global::System.Object)Value;
        }

        private global::System.Object get_17_DXVSyncView_ScreenOrigin(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).ScreenOrigin;
        }

        private global::System.Object get_18_DXVSyncView_ClipBounds(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).ClipBounds;
        }

        private global::System.Object get_19_DXVSyncView_ActiveDrawingTool(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).ActiveDrawingTool;
        }
        private void set_19_DXVSyncView_ActiveDrawingTool(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).ActiveDrawingTool = (global::DravoNia.UI.DX.DrawingTool)Value;
        }

        private global::System.Object get_20_DXVSyncView_ActiveDrawingColor(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).ActiveDrawingColor;
        }
        private void set_20_DXVSyncView_ActiveDrawingColor(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).ActiveDrawingColor = (global::Windows.UI.Color)Value;
        }

        private global::System.Object get_21_DXVSyncView_ActiveDrawingWidth(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).ActiveDrawingWidth;
        }
        private void set_21_DXVSyncView_ActiveDrawingWidth(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).ActiveDrawingWidth = (global::System.Double)Value;
        }

        private global::System.Object get_22_DXVSyncView_EraserWidth(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).EraserWidth;
        }
        private void set_22_DXVSyncView_EraserWidth(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).EraserWidth = (global::System.Double)Value;
        }

        private global::System.Object get_23_DXVSyncView_LimitManipulation(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).LimitManipulation;
        }
        private void set_23_DXVSyncView_LimitManipulation(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).LimitManipulation = (global::System.Boolean)Value;
        }

        private global::System.Object get_24_DXVSyncView_ContentPadding(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).ContentPadding;
        }
        private void set_24_DXVSyncView_ContentPadding(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).ContentPadding = (global::Windows.UI.Xaml.Thickness)Value;
        }

        private global::System.Object get_25_DXVSyncView_IsTextInputing(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsTextInputing;
        }
        private void set_25_DXVSyncView_IsTextInputing(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).IsTextInputing = (global::System.Boolean)Value;
        }

        private global::System.Object get_26_DXVSyncView_IsVisibleTextLayer(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsVisibleTextLayer;
        }
        private void set_26_DXVSyncView_IsVisibleTextLayer(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).IsVisibleTextLayer = (global::System.Boolean)Value;
        }

        private global::System.Object get_27_DXVSyncView_IsTextPlaceholderMode(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsTextPlaceholderMode;
        }
        private void set_27_DXVSyncView_IsTextPlaceholderMode(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).IsTextPlaceholderMode = (global::System.Boolean)Value;
        }

        private global::System.Object get_28_DXVSyncView_IsPlayEnded(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsPlayEnded;
        }
        private void set_28_DXVSyncView_IsPlayEnded(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).IsPlayEnded = (global::System.Boolean)Value;
        }

        private global::System.Object get_29_DXVSyncView_LimitPlayRange(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).LimitPlayRange;
        }
        private void set_29_DXVSyncView_LimitPlayRange(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).LimitPlayRange = (global::System.Boolean)Value;
        }

        private global::System.Object get_30_DXVSyncView_IsPlaying(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsPlaying;
        }
        private void set_30_DXVSyncView_IsPlaying(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).IsPlaying = (global::System.Boolean)Value;
        }

        private global::System.Object get_31_DXVSyncView_DurationSeconds(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).DurationSeconds;
        }
        private void set_31_DXVSyncView_DurationSeconds(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).DurationSeconds = (global::System.Double)Value;
        }

        private global::System.Object get_32_DXVSyncView_CurrentSeconds(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).CurrentSeconds;
        }
        private void set_32_DXVSyncView_CurrentSeconds(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).CurrentSeconds = (global::System.Double)Value;
        }

        private global::System.Object get_33_DXVSyncView_IsSeeking(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsSeeking;
        }
        private void set_33_DXVSyncView_IsSeeking(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).IsSeeking = (global::System.Boolean)Value;
        }

        private global::System.Object get_34_DXVSyncView_HasAudio(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).HasAudio;
        }

        private global::System.Object get_35_DXVSyncView_Volume(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).Volume;
        }
        private void set_35_DXVSyncView_Volume(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).Volume = (global::System.Double)Value;
        }

        private global::System.Object get_36_DXVSyncView_IsMuted(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsMuted;
        }
        private void set_36_DXVSyncView_IsMuted(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).IsMuted = (global::System.Boolean)Value;
        }

        private global::System.Object get_37_DXVSyncView_IsSystemMuted(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsSystemMuted;
        }

        private global::System.Object get_38_DXVSyncView_PlayEndedCommand(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).PlayEndedCommand;
        }
        private void set_38_DXVSyncView_PlayEndedCommand(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).PlayEndedCommand = (global::System.Windows.Input.ICommand)Value;
        }

        private global::System.Object get_39_DXVSyncView_IsVisibleContentDrawnLayer(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsVisibleContentDrawnLayer;
        }
        private void set_39_DXVSyncView_IsVisibleContentDrawnLayer(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).IsVisibleContentDrawnLayer = (global::System.Boolean)Value;
        }

        private global::System.Object get_40_DXVSyncView_IsVisibleAnnotationDrawnLayer(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsVisibleAnnotationDrawnLayer;
        }
        private void set_40_DXVSyncView_IsVisibleAnnotationDrawnLayer(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).IsVisibleAnnotationDrawnLayer = (global::System.Boolean)Value;
        }

        private global::System.Object get_41_DXVSyncView_RenderPanel(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).RenderPanel;
        }

        private global::System.Object get_42_DXVSyncView_IsReadOnly(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsReadOnly;
        }
        private void set_42_DXVSyncView_IsReadOnly(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).IsReadOnly = (global::System.Boolean)Value;
        }

        private global::System.Object get_43_DXVSyncView_IsDownloading(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsDownloading;
        }

        private global::System.Object get_44_DXVSyncView_DownloadPercentage(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).DownloadPercentage;
        }

        private global::System.Object get_45_DXVSyncView_DownloadingMessage(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).DownloadingMessage;
        }
        private void set_45_DXVSyncView_DownloadingMessage(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).DownloadingMessage = (global::System.String)Value;
        }

        private global::System.Object get_46_DXVSyncView_PinchOutCommand(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).PinchOutCommand;
        }
        private void set_46_DXVSyncView_PinchOutCommand(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).PinchOutCommand = (global::System.Windows.Input.ICommand)Value;
        }

        private global::System.Object get_47_DXVSyncView_LoadingStep(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).LoadingStep;
        }

        private global::System.Object get_48_DXVSyncView_IsUnloaded(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsUnloaded;
        }

        private global::System.Object get_49_DXVSyncView_IsLoading(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsLoading;
        }

        private global::System.Object get_50_DXVSyncView_IsLoaded(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsLoaded;
        }

        private global::System.Object get_51_DXVSyncView_IsFailed(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsFailed;
        }

        private global::System.Object get_52_DXVSyncView_LoadError(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).LoadError;
        }
        private void set_52_DXVSyncView_LoadError(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).LoadError = (global::System.String)Value;
        }

        private global::System.Object get_53_DXVSyncView_DrawTarget(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).DrawTarget;
        }
        private void set_53_DXVSyncView_DrawTarget(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).DrawTarget = (global::DravoNia.UI.DX.DXDrawTarget)Value;
        }

        private global::System.Object get_54_DXVSyncView_IsManipulationHandled(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsManipulationHandled;
        }

        private global::System.Object get_55_DXVSyncView_UndoStrokesCommand(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).UndoStrokesCommand;
        }

        private global::System.Object get_56_DXVSyncView_RedoStrokesCommand(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).RedoStrokesCommand;
        }

        private global::System.Object get_57_DXVSyncView_EraseStrokesCommand(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).EraseStrokesCommand;
        }

        private global::System.Object get_58_DXVSyncView_CanUndoStrokes(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).CanUndoStrokes;
        }

        private global::System.Object get_59_DXVSyncView_CanRedoStrokes(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).CanRedoStrokes;
        }

        private global::System.Object get_60_DXVSyncView_CanEraseStrokes(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).CanEraseStrokes;
        }

        private global::System.Object get_61_DXThumbnailView_Stretch(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView)instance).Stretch;
        }
        private void set_61_DXThumbnailView_Stretch(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXThumbnailView)instance).Stretch = (global::Windows.UI.Xaml.Media.Stretch)Value;
        }

        private global::System.Object get_62_DXThumbnailView_AlwaysAsyncLoading(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView)instance).AlwaysAsyncLoading;
        }
        private void set_62_DXThumbnailView_AlwaysAsyncLoading(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXThumbnailView)instance).AlwaysAsyncLoading = (global::System.Boolean)Value;
        }

        private global::System.Object get_63_DXThumbnailView_UseViewSize(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView)instance).UseViewSize;
        }
        private void set_63_DXThumbnailView_UseViewSize(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXThumbnailView)instance).UseViewSize = (global::System.Boolean)Value;
        }

        private global::System.Object get_64_DXThumbnailView_UseThumbnailRenderSize(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView)instance).UseThumbnailRenderSize;
        }
        private void set_64_DXThumbnailView_UseThumbnailRenderSize(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXThumbnailView)instance).UseThumbnailRenderSize = (global::System.Boolean)Value;
        }

        private global::System.Object get_65_DXThumbnailView_ThumbnailRenderSize(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView)instance).ThumbnailRenderSize;
        }
        private void set_65_DXThumbnailView_ThumbnailRenderSize(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXThumbnailView)instance).ThumbnailRenderSize = (global::Windows.Foundation.Size)Value;
        }

        private global::System.Object get_66_DXThumbnailView_ThumbnailSource(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView)instance).ThumbnailSource;
        }
        private void set_66_DXThumbnailView_ThumbnailSource(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXThumbnailView)instance).ThumbnailSource = (global::System.Object)Value;
        }

        private global::System.Object get_67_DXThumbnailView_IsSuspendiing(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView)instance).IsSuspendiing;
        }
        private void set_67_DXThumbnailView_IsSuspendiing(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXThumbnailView)instance).IsSuspendiing = (global::System.Boolean)Value;
        }

        private global::System.Object get_68_DXThumbnailView_LoadingState(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView)instance).LoadingState;
        }

        private global::System.Object get_69_DXThumbnailView2_Stretch(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView2)instance).Stretch;
        }
        private void set_69_DXThumbnailView2_Stretch(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXThumbnailView2)instance).Stretch = (global::Windows.UI.Xaml.Media.Stretch)Value;
        }

        private global::System.Object get_70_DXThumbnailView2_AlwaysAsyncLoading(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView2)instance).AlwaysAsyncLoading;
        }
        private void set_70_DXThumbnailView2_AlwaysAsyncLoading(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXThumbnailView2)instance).AlwaysAsyncLoading = (global::System.Boolean)Value;
        }

        private global::System.Object get_71_DXThumbnailView2_ThumbnailSource(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView2)instance).ThumbnailSource;
        }
        private void set_71_DXThumbnailView2_ThumbnailSource(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXThumbnailView2)instance).ThumbnailSource = (global::System.Object)Value;
        }

        private global::System.Object get_72_DXThumbnailView2_IsSuspendiing(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView2)instance).IsSuspendiing;
        }
        private void set_72_DXThumbnailView2_IsSuspendiing(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXThumbnailView2)instance).IsSuspendiing = (global::System.Boolean)Value;
        }

        private global::System.Object get_73_DXThumbnailView2_LoadingState(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView2)instance).LoadingState;
        }

        private global::System.Object get_74_DXTrajectoryPointerView_IsActive(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXTrajectoryPointerView)instance).IsActive;
        }
        private void set_74_DXTrajectoryPointerView_IsActive(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXTrajectoryPointerView)instance).IsActive = (global::System.Boolean)Value;
        }

        private global::System.Object get_75_DXTrajectoryPointerView_Source(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXTrajectoryPointerView)instance).Source;
        }
        private void set_75_DXTrajectoryPointerView_Source(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXTrajectoryPointerView)instance).Source = (global::System.Object)Value;
        }

        private global::System.Object get_76_DXTrajectoryPointerView_BufferingSeconds(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXTrajectoryPointerView)instance).BufferingSeconds;
        }
        private void set_76_DXTrajectoryPointerView_BufferingSeconds(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXTrajectoryPointerView)instance).BufferingSeconds = (global::System.Double)Value;
        }

        private global::System.Object get_77_DXTrajectoryPointerView_RenderPanel(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXTrajectoryPointerView)instance).RenderPanel;
        }
        private void set_77_DXTrajectoryPointerView_RenderPanel(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXTrajectoryPointerView)instance).RenderPanel = (global::DravoNiaDX.DXVSyncPanel)Value;
        }

        private global::System.Object get_78_DXTrajectoryPointerView_ClipRect(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXTrajectoryPointerView)instance).ClipRect;
        }

        private global::System.Object get_79_DXDynamicLabel_TextAlignment(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXDynamicLabel)instance).TextAlignment;
        }
        private void set_79_DXDynamicLabel_TextAlignment(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXDynamicLabel)instance).TextAlignment = (global::Windows.UI.Xaml.TextAlignment)Value;
        }

        private global::System.Object get_80_DXDynamicLabel_Source(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXDynamicLabel)instance).Source;
        }
        private void set_80_DXDynamicLabel_Source(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXDynamicLabel)instance).Source = (global::System.Object)Value;
        }

        private global::System.Object get_81_DXDynamicLabel_FillColor(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXDynamicLabel)instance).FillColor;
        }
        private void set_81_DXDynamicLabel_FillColor(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXDynamicLabel)instance).FillColor = (global::Windows.UI.Color)Value;
        }

        private global::System.Object get_82_DXDynamicLabel_StrokeColor(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXDynamicLabel)instance).StrokeColor;
        }
        private void set_82_DXDynamicLabel_StrokeColor(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.DX.DXDynamicLabel)instance).StrokeColor = (global::Windows.UI.Color)Value;
        }

        private global::System.Object get_83_DXDynamicLabel_LoadingState(global::System.Object instance)
        {
            return ((global::DravoNia.UI.DX.DXDynamicLabel)instance).LoadingState;
        }

        private global::System.Object get_84_DoubleProxy_Value(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.DoubleProxy)instance).Value;
        }
        private void set_84_DoubleProxy_Value(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.Lite.DoubleProxy)instance).Value = (global::System.Double)Value;
        }

        private global::System.Object get_85_FadeInOutPanel_Content(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).Content;
        }
        private void set_85_FadeInOutPanel_Content(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).Content = (global::System.Object)Value;
        }

        private global::System.Object get_86_FadeInOutPanel_IsVisibleContent(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).IsVisibleContent;
        }
        private void set_86_FadeInOutPanel_IsVisibleContent(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).IsVisibleContent = (global::System.Boolean)Value;
        }

        private global::System.Object get_87_FadeInOutPanel_FadeInDuration(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeInDuration;
        }
        private void set_87_FadeInOutPanel_FadeInDuration(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeInDuration = (global::System.TimeSpan)Value;
        }

        private global::System.Object get_88_FadeInOutPanel_FadeOutDuration(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeOutDuration;
        }
        private void set_88_FadeInOutPanel_FadeOutDuration(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeOutDuration = (global::System.TimeSpan)Value;
        }

        private global::System.Object get_89_FadeInOutPanel_InitialAnimation(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).InitialAnimation;
        }
        private void set_89_FadeInOutPanel_InitialAnimation(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).InitialAnimation = (global::System.Boolean)Value;
        }

        private global::System.Object get_90_FadeInOutPanel_UseTransitions(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).UseTransitions;
        }
        private void set_90_FadeInOutPanel_UseTransitions(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).UseTransitions = (global::System.Boolean)Value;
        }

        private global::System.Object get_91_FadeInOutPanel_IsDesignTimeVisible(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).IsDesignTimeVisible;
        }
        private void set_91_FadeInOutPanel_IsDesignTimeVisible(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).IsDesignTimeVisible = (global::System.Boolean)Value;
        }

        private global::System.Object get_92_FadeInOutPanel_CurrentOpacity(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).CurrentOpacity;
        }

        private global::System.Object get_93_FadeInOutPanel_TargetOpacity(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).TargetOpacity;
        }
        private void set_93_FadeInOutPanel_TargetOpacity(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).TargetOpacity = (global::System.Double)Value;
        }

        private global::System.Object get_94_FadeInOutPanel_FadeInDurationWithDelay(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeInDurationWithDelay;
        }

        private global::System.Object get_95_FadeInOutPanel_FadeInBeginTime(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeInBeginTime;
        }

        private global::System.Object get_96_FadeInOutPanel_FadeInEndTime(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeInEndTime;
        }

        private global::System.Object get_97_FadeInOutPanel_FadeInDelay(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeInDelay;
        }
        private void set_97_FadeInOutPanel_FadeInDelay(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeInDelay = (global::System.TimeSpan)Value;
        }

        private global::System.Object get_98_FadeInOutPanel_FadeOutDurationWithDelay(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeOutDurationWithDelay;
        }

        private global::System.Object get_99_FadeInOutPanel_FadeOutBeginTime(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeOutBeginTime;
        }

        private global::System.Object get_100_FadeInOutPanel_FadeOutEndTime(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeOutEndTime;
        }

        private global::System.Object get_101_FadeInOutPanel_FadeOutDelay(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeOutDelay;
        }
        private void set_101_FadeInOutPanel_FadeOutDelay(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeOutDelay = (global::System.TimeSpan)Value;
        }

        private global::System.Object get_102_FadeInOutPanel_IsPlaceReserved(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).IsPlaceReserved;
        }
        private void set_102_FadeInOutPanel_IsPlaceReserved(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).IsPlaceReserved = (global::System.Boolean)Value;
        }

        private global::System.Object get_103_FadeInOutPanel_ToggleVisibleContentCommand(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).ToggleVisibleContentCommand;
        }

        private global::System.Object get_104_FadeInOutPanel_VisibleWidth(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).VisibleWidth;
        }
        private void set_104_FadeInOutPanel_VisibleWidth(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).VisibleWidth = (global::System.Double)Value;
        }

        private global::System.Object get_105_FadeInOutPanel_VisibleHeight(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).VisibleHeight;
        }
        private void set_105_FadeInOutPanel_VisibleHeight(global::System.Object instance, global::System.Object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).VisibleHeight = (global::System.Double)Value;
        }

        private global::System.Object get_106_FadeInOutPanel_InVisible(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).InVisible;
        }

        private global::System.Object get_107_LiteProgressBar_TemplateSettings(global::System.Object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteProgressBar)instance).TemplateSettings;
        }

        private global::System.Object get_108_DXInkLayer_Generation(global::System.Object instance)
        {
            return ((global::DravoNiaDX.DXInkLayer)instance).Generation;
        }

        private global::System.Object get_109_DXInkLayer_Size(global::System.Object instance)
        {
            return ((global::DravoNiaDX.DXInkLayer)instance).Size;
        }

        private global::System.Object get_110_DXInkLayer_Opacity(global::System.Object instance)
        {
            return ((global::DravoNiaDX.DXInkLayer)instance).Opacity;
        }

        private global::System.Object get_111_DXInkLayer_IsDrawSuspending(global::System.Object instance)
        {
            return ((global::DravoNiaDX.DXInkLayer)instance).IsDrawSuspending;
        }

        private global::System.Object get_112_DXInkLayer_CanErase(global::System.Object instance)
        {
            return ((global::DravoNiaDX.DXInkLayer)instance).CanErase;
        }

        private global::System.Object get_113_DXInkLayer_CanRedo(global::System.Object instance)
        {
            return ((global::DravoNiaDX.DXInkLayer)instance).CanRedo;
        }

        private global::System.Object get_114_DXInkLayer_CanUndo(global::System.Object instance)
        {
            return ((global::DravoNiaDX.DXInkLayer)instance).CanUndo;
        }

        private global::Windows.UI.Xaml.Markup.IXamlMember CreateXamlMember(string longMemberName)
        {
            global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember xamlMember = null;
            switch (longMemberName)
            {
            case "DravoNia.UI.DX.DXTextBlock.Text":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXTextBlock");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "Text", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_0_DXTextBlock_Text;
                xamlMember.Setter = set_0_DXTextBlock_Text;
                break;
            case "DravoNia.UI.DX.DXTextBlock.TextAlignment":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXTextBlock");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "TextAlignment", "Windows.UI.Xaml.TextAlignment");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1_DXTextBlock_TextAlignment;
                xamlMember.Setter = set_1_DXTextBlock_TextAlignment;
                break;
            case "DravoNia.UI.DX.DXTextBlock.TextWrapping":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXTextBlock");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "TextWrapping", "Windows.UI.Xaml.TextWrapping");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_2_DXTextBlock_TextWrapping;
                xamlMember.Setter = set_2_DXTextBlock_TextWrapping;
                break;
            case "DravoNia.UI.DX.DXTextBlock.FillColor":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXTextBlock");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "FillColor", "Windows.UI.Color");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_3_DXTextBlock_FillColor;
                xamlMember.Setter = set_3_DXTextBlock_FillColor;
                break;
            case "DravoNia.UI.DX.DXTextBlock.StrokeColor":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXTextBlock");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "StrokeColor", "Windows.UI.Color");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_4_DXTextBlock_StrokeColor;
                xamlMember.Setter = set_4_DXTextBlock_StrokeColor;
                break;
            case "DravoNia.UI.DX.DXVSyncView.OverlayContent":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "OverlayContent", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_5_DXVSyncView_OverlayContent;
                xamlMember.Setter = set_5_DXVSyncView_OverlayContent;
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsVisibleSubviews":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsVisibleSubviews", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_6_DXVSyncView_IsVisibleSubviews;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.UseSubviewFadeOutTransitions":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "UseSubviewFadeOutTransitions", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_7_DXVSyncView_UseSubviewFadeOutTransitions;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsTrajectoryPointerEnabled":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsTrajectoryPointerEnabled", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_8_DXVSyncView_IsTrajectoryPointerEnabled;
                xamlMember.Setter = set_8_DXVSyncView_IsTrajectoryPointerEnabled;
                break;
            case "DravoNia.UI.DX.DXVSyncView.TransitionPoint":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "TransitionPoint", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_9_DXVSyncView_TransitionPoint;
                xamlMember.Setter = set_9_DXVSyncView_TransitionPoint;
                break;
            case "DravoNia.UI.DX.DXVSyncView.Source":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "Source", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_10_DXVSyncView_Source;
                xamlMember.Setter = set_10_DXVSyncView_Source;
                break;
            case "DravoNia.UI.DX.DXVSyncView.TapCommand":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "TapCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_11_DXVSyncView_TapCommand;
                xamlMember.Setter = set_11_DXVSyncView_TapCommand;
                break;
            case "DravoNia.UI.DX.DXVSyncView.ContentTapCommand":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "ContentTapCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_12_DXVSyncView_ContentTapCommand;
                xamlMember.Setter = set_12_DXVSyncView_ContentTapCommand;
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsTextTapCommandEnabled":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsTextTapCommandEnabled", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_13_DXVSyncView_IsTextTapCommandEnabled;
                xamlMember.Setter = set_13_DXVSyncView_IsTextTapCommandEnabled;
                break;
            case "DravoNia.UI.DX.DXVSyncView.TextTapCommand":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "TextTapCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_14_DXVSyncView_TextTapCommand;
                xamlMember.Setter = set_14_DXVSyncView_TextTapCommand;
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsDrawEnabled":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsDrawEnabled", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_15_DXVSyncView_IsDrawEnabled;
                xamlMember.Setter = set_15_DXVSyncView_IsDrawEnabled;
                break;
            case "DravoNia.UI.DX.DXVSyncView.SubstituteContent":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "SubstituteContent", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_16_DXVSyncView_SubstituteContent;
                xamlMember.Setter = set_16_DXVSyncView_SubstituteContent;
                break;
            case "DravoNia.UI.DX.DXVSyncView.ScreenOrigin":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "ScreenOrigin", "Windows.Foundation.Point");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_17_DXVSyncView_ScreenOrigin;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.ClipBounds":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "ClipBounds", "Windows.Foundation.Rect");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_18_DXVSyncView_ClipBounds;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.ActiveDrawingTool":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "ActiveDrawingTool", "DravoNia.UI.DX.DrawingTool");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_19_DXVSyncView_ActiveDrawingTool;
                xamlMember.Setter = set_19_DXVSyncView_ActiveDrawingTool;
                break;
            case "DravoNia.UI.DX.DXVSyncView.ActiveDrawingColor":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "ActiveDrawingColor", "Windows.UI.Color");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_20_DXVSyncView_ActiveDrawingColor;
                xamlMember.Setter = set_20_DXVSyncView_ActiveDrawingColor;
                break;
            case "DravoNia.UI.DX.DXVSyncView.ActiveDrawingWidth":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "ActiveDrawingWidth", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_21_DXVSyncView_ActiveDrawingWidth;
                xamlMember.Setter = set_21_DXVSyncView_ActiveDrawingWidth;
                break;
            case "DravoNia.UI.DX.DXVSyncView.EraserWidth":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "EraserWidth", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_22_DXVSyncView_EraserWidth;
                xamlMember.Setter = set_22_DXVSyncView_EraserWidth;
                break;
            case "DravoNia.UI.DX.DXVSyncView.LimitManipulation":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "LimitManipulation", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_23_DXVSyncView_LimitManipulation;
                xamlMember.Setter = set_23_DXVSyncView_LimitManipulation;
                break;
            case "DravoNia.UI.DX.DXVSyncView.ContentPadding":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "ContentPadding", "Windows.UI.Xaml.Thickness");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_24_DXVSyncView_ContentPadding;
                xamlMember.Setter = set_24_DXVSyncView_ContentPadding;
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsTextInputing":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsTextInputing", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_25_DXVSyncView_IsTextInputing;
                xamlMember.Setter = set_25_DXVSyncView_IsTextInputing;
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsVisibleTextLayer":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsVisibleTextLayer", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_26_DXVSyncView_IsVisibleTextLayer;
                xamlMember.Setter = set_26_DXVSyncView_IsVisibleTextLayer;
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsTextPlaceholderMode":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsTextPlaceholderMode", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_27_DXVSyncView_IsTextPlaceholderMode;
                xamlMember.Setter = set_27_DXVSyncView_IsTextPlaceholderMode;
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsPlayEnded":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsPlayEnded", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_28_DXVSyncView_IsPlayEnded;
                xamlMember.Setter = set_28_DXVSyncView_IsPlayEnded;
                break;
            case "DravoNia.UI.DX.DXVSyncView.LimitPlayRange":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "LimitPlayRange", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_29_DXVSyncView_LimitPlayRange;
                xamlMember.Setter = set_29_DXVSyncView_LimitPlayRange;
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsPlaying":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsPlaying", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_30_DXVSyncView_IsPlaying;
                xamlMember.Setter = set_30_DXVSyncView_IsPlaying;
                break;
            case "DravoNia.UI.DX.DXVSyncView.DurationSeconds":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "DurationSeconds", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_31_DXVSyncView_DurationSeconds;
                xamlMember.Setter = set_31_DXVSyncView_DurationSeconds;
                break;
            case "DravoNia.UI.DX.DXVSyncView.CurrentSeconds":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "CurrentSeconds", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_32_DXVSyncView_CurrentSeconds;
                xamlMember.Setter = set_32_DXVSyncView_CurrentSeconds;
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsSeeking":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsSeeking", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_33_DXVSyncView_IsSeeking;
                xamlMember.Setter = set_33_DXVSyncView_IsSeeking;
                break;
            case "DravoNia.UI.DX.DXVSyncView.HasAudio":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "HasAudio", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_34_DXVSyncView_HasAudio;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.Volume":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "Volume", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_35_DXVSyncView_Volume;
                xamlMember.Setter = set_35_DXVSyncView_Volume;
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsMuted":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsMuted", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_36_DXVSyncView_IsMuted;
                xamlMember.Setter = set_36_DXVSyncView_IsMuted;
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsSystemMuted":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsSystemMuted", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_37_DXVSyncView_IsSystemMuted;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.PlayEndedCommand":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "PlayEndedCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_38_DXVSyncView_PlayEndedCommand;
                xamlMember.Setter = set_38_DXVSyncView_PlayEndedCommand;
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsVisibleContentDrawnLayer":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsVisibleContentDrawnLayer", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_39_DXVSyncView_IsVisibleContentDrawnLayer;
                xamlMember.Setter = set_39_DXVSyncView_IsVisibleContentDrawnLayer;
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsVisibleAnnotationDrawnLayer":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsVisibleAnnotationDrawnLayer", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_40_DXVSyncView_IsVisibleAnnotationDrawnLayer;
                xamlMember.Setter = set_40_DXVSyncView_IsVisibleAnnotationDrawnLayer;
                break;
            case "DravoNia.UI.DX.DXVSyncView.RenderPanel":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "RenderPanel", "DravoNiaDX.DXVSyncPanel");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_41_DXVSyncView_RenderPanel;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsReadOnly":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsReadOnly", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_42_DXVSyncView_IsReadOnly;
                xamlMember.Setter = set_42_DXVSyncView_IsReadOnly;
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsDownloading":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsDownloading", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_43_DXVSyncView_IsDownloading;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.DownloadPercentage":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "DownloadPercentage", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_44_DXVSyncView_DownloadPercentage;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.DownloadingMessage":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "DownloadingMessage", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_45_DXVSyncView_DownloadingMessage;
                xamlMember.Setter = set_45_DXVSyncView_DownloadingMessage;
                break;
            case "DravoNia.UI.DX.DXVSyncView.PinchOutCommand":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "PinchOutCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_46_DXVSyncView_PinchOutCommand;
                xamlMember.Setter = set_46_DXVSyncView_PinchOutCommand;
                break;
            case "DravoNia.UI.DX.DXVSyncView.LoadingStep":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "LoadingStep", "DravoNia.Foundation.LoadingStep");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_47_DXVSyncView_LoadingStep;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsUnloaded":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsUnloaded", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_48_DXVSyncView_IsUnloaded;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsLoading":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsLoading", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_49_DXVSyncView_IsLoading;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsLoaded":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsLoaded", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_50_DXVSyncView_IsLoaded;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsFailed":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsFailed", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_51_DXVSyncView_IsFailed;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.LoadError":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "LoadError", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_52_DXVSyncView_LoadError;
                xamlMember.Setter = set_52_DXVSyncView_LoadError;
                break;
            case "DravoNia.UI.DX.DXVSyncView.DrawTarget":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "DrawTarget", "DravoNia.UI.DX.DXDrawTarget");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_53_DXVSyncView_DrawTarget;
                xamlMember.Setter = set_53_DXVSyncView_DrawTarget;
                break;
            case "DravoNia.UI.DX.DXVSyncView.IsManipulationHandled":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsManipulationHandled", "Boolean");
                xamlMember.Getter = get_54_DXVSyncView_IsManipulationHandled;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.UndoStrokesCommand":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "UndoStrokesCommand", "System.Windows.Input.ICommand");
                xamlMember.Getter = get_55_DXVSyncView_UndoStrokesCommand;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.RedoStrokesCommand":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "RedoStrokesCommand", "System.Windows.Input.ICommand");
                xamlMember.Getter = get_56_DXVSyncView_RedoStrokesCommand;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.EraseStrokesCommand":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "EraseStrokesCommand", "System.Windows.Input.ICommand");
                xamlMember.Getter = get_57_DXVSyncView_EraseStrokesCommand;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.CanUndoStrokes":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "CanUndoStrokes", "Boolean");
                xamlMember.Getter = get_58_DXVSyncView_CanUndoStrokes;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.CanRedoStrokes":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "CanRedoStrokes", "Boolean");
                xamlMember.Getter = get_59_DXVSyncView_CanRedoStrokes;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXVSyncView.CanEraseStrokes":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "CanEraseStrokes", "Boolean");
                xamlMember.Getter = get_60_DXVSyncView_CanEraseStrokes;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXThumbnailView.Stretch":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "Stretch", "Windows.UI.Xaml.Media.Stretch");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_61_DXThumbnailView_Stretch;
                xamlMember.Setter = set_61_DXThumbnailView_Stretch;
                break;
            case "DravoNia.UI.DX.DXThumbnailView.AlwaysAsyncLoading":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "AlwaysAsyncLoading", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_62_DXThumbnailView_AlwaysAsyncLoading;
                xamlMember.Setter = set_62_DXThumbnailView_AlwaysAsyncLoading;
                break;
            case "DravoNia.UI.DX.DXThumbnailView.UseViewSize":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "UseViewSize", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_63_DXThumbnailView_UseViewSize;
                xamlMember.Setter = set_63_DXThumbnailView_UseViewSize;
                break;
            case "DravoNia.UI.DX.DXThumbnailView.UseThumbnailRenderSize":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "UseThumbnailRenderSize", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_64_DXThumbnailView_UseThumbnailRenderSize;
                xamlMember.Setter = set_64_DXThumbnailView_UseThumbnailRenderSize;
                break;
            case "DravoNia.UI.DX.DXThumbnailView.ThumbnailRenderSize":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "ThumbnailRenderSize", "Windows.Foundation.Size");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_65_DXThumbnailView_ThumbnailRenderSize;
                xamlMember.Setter = set_65_DXThumbnailView_ThumbnailRenderSize;
                break;
            case "DravoNia.UI.DX.DXThumbnailView.ThumbnailSource":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "ThumbnailSource", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_66_DXThumbnailView_ThumbnailSource;
                xamlMember.Setter = set_66_DXThumbnailView_ThumbnailSource;
                break;
            case "DravoNia.UI.DX.DXThumbnailView.IsSuspendiing":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsSuspendiing", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_67_DXThumbnailView_IsSuspendiing;
                xamlMember.Setter = set_67_DXThumbnailView_IsSuspendiing;
                break;
            case "DravoNia.UI.DX.DXThumbnailView.LoadingState":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "LoadingState", "DravoNia.Foundation.LoadingState");
                xamlMember.Getter = get_68_DXThumbnailView_LoadingState;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXThumbnailView2.Stretch":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView2");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "Stretch", "Windows.UI.Xaml.Media.Stretch");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_69_DXThumbnailView2_Stretch;
                xamlMember.Setter = set_69_DXThumbnailView2_Stretch;
                break;
            case "DravoNia.UI.DX.DXThumbnailView2.AlwaysAsyncLoading":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView2");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "AlwaysAsyncLoading", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_70_DXThumbnailView2_AlwaysAsyncLoading;
                xamlMember.Setter = set_70_DXThumbnailView2_AlwaysAsyncLoading;
                break;
            case "DravoNia.UI.DX.DXThumbnailView2.ThumbnailSource":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView2");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "ThumbnailSource", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_71_DXThumbnailView2_ThumbnailSource;
                xamlMember.Setter = set_71_DXThumbnailView2_ThumbnailSource;
                break;
            case "DravoNia.UI.DX.DXThumbnailView2.IsSuspendiing":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView2");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsSuspendiing", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_72_DXThumbnailView2_IsSuspendiing;
                xamlMember.Setter = set_72_DXThumbnailView2_IsSuspendiing;
                break;
            case "DravoNia.UI.DX.DXThumbnailView2.LoadingState":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView2");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "LoadingState", "DravoNia.Foundation.LoadingState");
                xamlMember.Getter = get_73_DXThumbnailView2_LoadingState;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXTrajectoryPointerView.IsActive":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXTrajectoryPointerView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsActive", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_74_DXTrajectoryPointerView_IsActive;
                xamlMember.Setter = set_74_DXTrajectoryPointerView_IsActive;
                break;
            case "DravoNia.UI.DX.DXTrajectoryPointerView.Source":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXTrajectoryPointerView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "Source", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_75_DXTrajectoryPointerView_Source;
                xamlMember.Setter = set_75_DXTrajectoryPointerView_Source;
                break;
            case "DravoNia.UI.DX.DXTrajectoryPointerView.BufferingSeconds":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXTrajectoryPointerView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "BufferingSeconds", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_76_DXTrajectoryPointerView_BufferingSeconds;
                xamlMember.Setter = set_76_DXTrajectoryPointerView_BufferingSeconds;
                break;
            case "DravoNia.UI.DX.DXTrajectoryPointerView.RenderPanel":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXTrajectoryPointerView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "RenderPanel", "DravoNiaDX.DXVSyncPanel");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_77_DXTrajectoryPointerView_RenderPanel;
                xamlMember.Setter = set_77_DXTrajectoryPointerView_RenderPanel;
                break;
            case "DravoNia.UI.DX.DXTrajectoryPointerView.ClipRect":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXTrajectoryPointerView");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "ClipRect", "Windows.Foundation.Rect");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_78_DXTrajectoryPointerView_ClipRect;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.DX.DXDynamicLabel.TextAlignment":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXDynamicLabel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "TextAlignment", "Windows.UI.Xaml.TextAlignment");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_79_DXDynamicLabel_TextAlignment;
                xamlMember.Setter = set_79_DXDynamicLabel_TextAlignment;
                break;
            case "DravoNia.UI.DX.DXDynamicLabel.Source":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXDynamicLabel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "Source", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_80_DXDynamicLabel_Source;
                xamlMember.Setter = set_80_DXDynamicLabel_Source;
                break;
            case "DravoNia.UI.DX.DXDynamicLabel.FillColor":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXDynamicLabel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "FillColor", "Windows.UI.Color");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_81_DXDynamicLabel_FillColor;
                xamlMember.Setter = set_81_DXDynamicLabel_FillColor;
                break;
            case "DravoNia.UI.DX.DXDynamicLabel.StrokeColor":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXDynamicLabel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "StrokeColor", "Windows.UI.Color");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_82_DXDynamicLabel_StrokeColor;
                xamlMember.Setter = set_82_DXDynamicLabel_StrokeColor;
                break;
            case "DravoNia.UI.DX.DXDynamicLabel.LoadingState":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.DX.DXDynamicLabel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "LoadingState", "DravoNia.Foundation.LoadingState");
                xamlMember.Getter = get_83_DXDynamicLabel_LoadingState;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.Lite.DoubleProxy.Value":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.DoubleProxy");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "Value", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_84_DoubleProxy_Value;
                xamlMember.Setter = set_84_DoubleProxy_Value;
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.Content":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "Content", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_85_FadeInOutPanel_Content;
                xamlMember.Setter = set_85_FadeInOutPanel_Content;
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.IsVisibleContent":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsVisibleContent", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_86_FadeInOutPanel_IsVisibleContent;
                xamlMember.Setter = set_86_FadeInOutPanel_IsVisibleContent;
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.FadeInDuration":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "FadeInDuration", "TimeSpan");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_87_FadeInOutPanel_FadeInDuration;
                xamlMember.Setter = set_87_FadeInOutPanel_FadeInDuration;
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.FadeOutDuration":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "FadeOutDuration", "TimeSpan");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_88_FadeInOutPanel_FadeOutDuration;
                xamlMember.Setter = set_88_FadeInOutPanel_FadeOutDuration;
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.InitialAnimation":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "InitialAnimation", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_89_FadeInOutPanel_InitialAnimation;
                xamlMember.Setter = set_89_FadeInOutPanel_InitialAnimation;
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.UseTransitions":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "UseTransitions", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_90_FadeInOutPanel_UseTransitions;
                xamlMember.Setter = set_90_FadeInOutPanel_UseTransitions;
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.IsDesignTimeVisible":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsDesignTimeVisible", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_91_FadeInOutPanel_IsDesignTimeVisible;
                xamlMember.Setter = set_91_FadeInOutPanel_IsDesignTimeVisible;
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.CurrentOpacity":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "CurrentOpacity", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_92_FadeInOutPanel_CurrentOpacity;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.TargetOpacity":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "TargetOpacity", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_93_FadeInOutPanel_TargetOpacity;
                xamlMember.Setter = set_93_FadeInOutPanel_TargetOpacity;
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.FadeInDurationWithDelay":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "FadeInDurationWithDelay", "Windows.UI.Xaml.Duration");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_94_FadeInOutPanel_FadeInDurationWithDelay;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.FadeInBeginTime":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "FadeInBeginTime", "Windows.UI.Xaml.Media.Animation.KeyTime");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_95_FadeInOutPanel_FadeInBeginTime;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.FadeInEndTime":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "FadeInEndTime", "Windows.UI.Xaml.Media.Animation.KeyTime");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_96_FadeInOutPanel_FadeInEndTime;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.FadeInDelay":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "FadeInDelay", "TimeSpan");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_97_FadeInOutPanel_FadeInDelay;
                xamlMember.Setter = set_97_FadeInOutPanel_FadeInDelay;
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.FadeOutDurationWithDelay":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "FadeOutDurationWithDelay", "Windows.UI.Xaml.Duration");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_98_FadeInOutPanel_FadeOutDurationWithDelay;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.FadeOutBeginTime":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "FadeOutBeginTime", "Windows.UI.Xaml.Media.Animation.KeyTime");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_99_FadeInOutPanel_FadeOutBeginTime;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.FadeOutEndTime":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "FadeOutEndTime", "Windows.UI.Xaml.Media.Animation.KeyTime");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_100_FadeInOutPanel_FadeOutEndTime;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.FadeOutDelay":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "FadeOutDelay", "TimeSpan");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_101_FadeInOutPanel_FadeOutDelay;
                xamlMember.Setter = set_101_FadeInOutPanel_FadeOutDelay;
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.IsPlaceReserved":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsPlaceReserved", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_102_FadeInOutPanel_IsPlaceReserved;
                xamlMember.Setter = set_102_FadeInOutPanel_IsPlaceReserved;
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.ToggleVisibleContentCommand":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "ToggleVisibleContentCommand", "System.Windows.Input.ICommand");
                xamlMember.Getter = get_103_FadeInOutPanel_ToggleVisibleContentCommand;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.VisibleWidth":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "VisibleWidth", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_104_FadeInOutPanel_VisibleWidth;
                xamlMember.Setter = set_104_FadeInOutPanel_VisibleWidth;
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.VisibleHeight":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "VisibleHeight", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_105_FadeInOutPanel_VisibleHeight;
                xamlMember.Setter = set_105_FadeInOutPanel_VisibleHeight;
                break;
            case "DravoNia.UI.Lite.FadeInOutPanel.InVisible":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "InVisible", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_106_FadeInOutPanel_InVisible;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.Lite.LiteProgressBar.TemplateSettings":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNia.UI.Lite.LiteProgressBar");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "TemplateSettings", "DravoNia.UI.Lite.LiteProgressBarTemplateSettings");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_107_LiteProgressBar_TemplateSettings;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNiaDX.DXInkLayer.Generation":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNiaDX.DXInkLayer");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "Generation", "Int64");
                xamlMember.Getter = get_108_DXInkLayer_Generation;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNiaDX.DXInkLayer.Size":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNiaDX.DXInkLayer");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "Size", "Windows.Foundation.Size");
                xamlMember.Getter = get_109_DXInkLayer_Size;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNiaDX.DXInkLayer.Opacity":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNiaDX.DXInkLayer");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "Opacity", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_110_DXInkLayer_Opacity;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNiaDX.DXInkLayer.IsDrawSuspending":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNiaDX.DXInkLayer");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "IsDrawSuspending", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_111_DXInkLayer_IsDrawSuspending;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNiaDX.DXInkLayer.CanErase":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNiaDX.DXInkLayer");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "CanErase", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_112_DXInkLayer_CanErase;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNiaDX.DXInkLayer.CanRedo":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNiaDX.DXInkLayer");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "CanRedo", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_113_DXInkLayer_CanRedo;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNiaDX.DXInkLayer.CanUndo":
                _ = (global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlUserType)this.GetXamlTypeByName("DravoNiaDX.DXInkLayer");
                xamlMember = new global::DravoNia.UI.DX.DravoNia_UI_DX_XamlTypeInfo.XamlMember(this, "CanUndo", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_114_DXInkLayer_CanUndo;
                xamlMember.SetIsReadOnly();
                break;
            }
            return xamlMember;
        }
    }
}

#pragma warning restore 1591
