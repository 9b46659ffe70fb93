#pragma warning disable 1591

namespace DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        public global::Windows.UI.Xaml.Markup.IXamlType GetXamlTypeByType(global::System.Type type)
        {
            global::Windows.UI.Xaml.Markup.IXamlType result;
            if (_xamlTypeCacheByType.TryGetValue(type, out result))
            {
                return result;
            }
            int typeIndex = LookupTypeIndexByType(type);
            if (typeIndex != -1)
            {
                result = CreateXamlType(typeIndex);
            }
            if (result != null)
            {
                _xamlTypeCacheByName.Add(result.FullName, result);
                _xamlTypeCacheByType.Add(result.UnderlyingType, result);
            }
            return result;
        }

        public global::Windows.UI.Xaml.Markup.IXamlType GetXamlTypeByName(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            global::Windows.UI.Xaml.Markup.IXamlType result;
            if (_xamlTypeCacheByName.TryGetValue(typeName, out result))
            {
                return result;
            }
            int typeIndex = LookupTypeIndexByName(typeName);
            if (typeIndex != -1)
            {
                result = CreateXamlType(typeIndex);
            }
            if (result != null)
            {
                _xamlTypeCacheByName.Add(result.FullName, result);
                _xamlTypeCacheByType.Add(result.UnderlyingType, result);
            }
            return result;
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
        private string[] _typeNameTable;
        private global::System.Type[] _typeTable;

        private void InitTypeTables()
        {
            _typeNameTable = new string[137];
            _typeNameTable[0] = "DravoNia.UI.BooleanToVisibilityConverter";
            _typeNameTable[1] = "Object";
            _typeNameTable[2] = "DravoNia.UI.BooleanNegationToVisibilityConverter";
            _typeNameTable[3] = "DravoNia.UI.BooleanInverter";
            _typeNameTable[4] = "DravoNia.UI.TextAlignmentToHorizontalAlignmentConverter";
            _typeNameTable[5] = "DravoNia.UI.DoubleSignInverter";
            _typeNameTable[6] = "DravoNia.UI.StringIsNullOrEmptyToVisibleConverter";
            _typeNameTable[7] = "DravoNia.UI.Lite.BrushSelector";
            _typeNameTable[8] = "Windows.UI.Xaml.DependencyObject";
            _typeNameTable[9] = "Windows.UI.Xaml.Media.Brush";
            _typeNameTable[10] = "DravoNia.UI.Lite.AppBarCheckButton";
            _typeNameTable[11] = "Windows.UI.Xaml.Controls.AppBarButton";
            _typeNameTable[12] = "Windows.UI.Xaml.Controls.ContentControl";
            _typeNameTable[13] = "Boolean";
            _typeNameTable[14] = "DravoNia.UI.Lite.Switch";
            _typeNameTable[15] = "Windows.UI.Xaml.Controls.Control";
            _typeNameTable[16] = "DravoNia.UI.Lite.CheckButton";
            _typeNameTable[17] = "Windows.UI.Xaml.Controls.Button";
            _typeNameTable[18] = "DravoNia.UI.Lite.EdgeInOutPanel";
            _typeNameTable[19] = "DravoNia.UI.Lite.EdgeInOutPlacement";
            _typeNameTable[20] = "System.Enum";
            _typeNameTable[21] = "System.ValueType";
            _typeNameTable[22] = "System.Windows.Input.ICommand";
            _typeNameTable[23] = "Windows.UI.Xaml.Duration";
            _typeNameTable[24] = "Double";
            _typeNameTable[25] = "DravoNia.UI.Lite.VisibleState";
            _typeNameTable[26] = "DravoNia.UI.Lite.FadeInOutPanel";
            _typeNameTable[27] = "TimeSpan";
            _typeNameTable[28] = "Windows.UI.Xaml.Media.Animation.KeyTime";
            _typeNameTable[29] = "DravoNia.UI.Lite.EnsureSizePanel";
            _typeNameTable[30] = "DravoNia.UI.Lite.PlaceResevePanel";
            _typeNameTable[31] = "DravoNia.UI.Lite.SlidePanel";
            _typeNameTable[32] = "Windows.UI.Xaml.Media.RectangleGeometry";
            _typeNameTable[33] = "DravoNia.UI.Lite.SlideDirection";
            _typeNameTable[34] = "DravoNia.UI.Lite.PageStackView";
            _typeNameTable[35] = "Windows.UI.Xaml.DataTemplate";
            _typeNameTable[36] = "Windows.UI.Xaml.Controls.DataTemplateSelector";
            _typeNameTable[37] = "Int32";
            _typeNameTable[38] = "DravoNia.UI.Lite.AppPanel";
            _typeNameTable[39] = "Windows.UI.Xaml.Thickness";
            _typeNameTable[40] = "Windows.UI.Xaml.HorizontalAlignment";
            _typeNameTable[41] = "Windows.UI.Xaml.VerticalAlignment";
            _typeNameTable[42] = "DravoNia.UI.Lite.SpotlightPanel";
            _typeNameTable[43] = "DravoNia.UI.Lite.InfoBox";
            _typeNameTable[44] = "DravoNia.UI.Lite.InfoBoxAnchor";
            _typeNameTable[45] = "DravoNia.UI.Lite.InfoBoxPlacement";
            _typeNameTable[46] = "DravoNia.UI.Lite.FillBox";
            _typeNameTable[47] = "Windows.Foundation.Size";
            _typeNameTable[48] = "Windows.Foundation.Rect";
            _typeNameTable[49] = "Windows.UI.Xaml.Media.MatrixTransform";
            _typeNameTable[50] = "Windows.UI.Xaml.Media.Stretch";
            _typeNameTable[51] = "DravoNia.UI.Lite.LiteTextBox";
            _typeNameTable[52] = "String";
            _typeNameTable[53] = "Windows.UI.Xaml.TextAlignment";
            _typeNameTable[54] = "Windows.UI.Xaml.TextWrapping";
            _typeNameTable[55] = "DravoNia.UI.Lite.DialogPanel";
            _typeNameTable[56] = "Windows.UI.Xaml.FrameworkElement";
            _typeNameTable[57] = "DravoNia.UI.Lite.EdgeInOutDialogPanel";
            _typeNameTable[58] = "DravoNia.UI.Lite.FadeInOutDialogPanel";
            _typeNameTable[59] = "DravoNia.UI.Lite.TapPanel";
            _typeNameTable[60] = "DravoNia.UI.Lite.LiteProgressRing";
            _typeNameTable[61] = "DravoNia.UI.Lite.LiteProgressRingTemplateSettings";
            _typeNameTable[62] = "DravoNia.UI.Lite.LiteProgressBar";
            _typeNameTable[63] = "Windows.UI.Xaml.Controls.Primitives.RangeBase";
            _typeNameTable[64] = "DravoNia.UI.Lite.LiteProgressBarTemplateSettings";
            _typeNameTable[65] = "DravoNia.UI.Lite.LiteIntermediateProgressBar";
            _typeNameTable[66] = "DravoNia.UI.Lite.LiteIntermediateProgressBarTemplateSettings";
            _typeNameTable[67] = "DravoNia.UI.Lite.LateBindingPanel";
            _typeNameTable[68] = "DravoNia.UI.Lite.BrushList";
            _typeNameTable[69] = "System.Collections.Generic.List`1<Windows.UI.Xaml.Media.Brush>";
            _typeNameTable[70] = "DravoNia.UI.Lite.RealTimeLayoutViewItem";
            _typeNameTable[71] = "DravoNia.UI.Lite.DragLayoutTemplateSettings";
            _typeNameTable[72] = "DravoNia.UI.Lite.ScaleTranslationLayoutTemplateSettings";
            _typeNameTable[73] = "DravoNia.UI.Lite.TranslationLayoutTemplateSettings";
            _typeNameTable[74] = "DravoNia.UI.Lite.RealTimeLayoutView";
            _typeNameTable[75] = "Windows.UI.Xaml.Controls.ItemsControl";
            _typeNameTable[76] = "DravoNia.UI.Lite.SelectableLayoutViewItem";
            _typeNameTable[77] = "Windows.UI.Xaml.Controls.ListViewItem";
            _typeNameTable[78] = "DravoNia.UI.Lite.SelectableLayoutView";
            _typeNameTable[79] = "Windows.UI.Xaml.Controls.ListView";
            _typeNameTable[80] = "DravoNia.UI.Lite.NaturalProgressRing";
            _typeNameTable[81] = "DravoNia.UI.Lite.NaturalIntermediateProgressBar";
            _typeNameTable[82] = "DravoNia.UI.Lite.VirtualFlipViewItem";
            _typeNameTable[83] = "DravoNia.UI.Lite.VirtualFlipView";
            _typeNameTable[84] = "DravoNia.UI.Lite.VirtualFlipPanel";
            _typeNameTable[85] = "Windows.UI.Xaml.Controls.Panel";
            _typeNameTable[86] = "Windows.UI.Xaml.UIElement";
            _typeNameTable[87] = "DravoNia.UI.Lite.ThumbnailView";
            _typeNameTable[88] = "DravoNia.Foundation.LoadingState";
            _typeNameTable[89] = "DravoNia.UI.Lite.StaticLayoutView";
            _typeNameTable[90] = "System.DateTime";
            _typeNameTable[91] = "DravoNia.UI.Lite.GridSize";
            _typeNameTable[92] = "DravoNia.UI.Lite.StaticLayoutViewItem";
            _typeNameTable[93] = "DravoNia.UI.Lite.DynamicLabel";
            _typeNameTable[94] = "Windows.UI.Xaml.Style";
            _typeNameTable[95] = "DravoNia.UI.Lite.ZoomInOutPanel";
            _typeNameTable[96] = "DravoNia.UI.Lite.QuickZoomInOutDialogPanel";
            _typeNameTable[97] = "DravoNia.UI.Lite.FlexViewbox";
            _typeNameTable[98] = "DravoNia.UI.Lite.FlexViewboxLayout";
            _typeNameTable[99] = "DravoNia.UI.Lite.PassThroughPanel";
            _typeNameTable[100] = "DravoNia.UI.Lite.PassThroughEntrancePlacement";
            _typeNameTable[101] = "DravoNia.UI.Lite.TouchDrainContainer";
            _typeNameTable[102] = "DravoNia.UI.Lite.WizardViewItem";
            _typeNameTable[103] = "DravoNia.UI.Lite.WizardView";
            _typeNameTable[104] = "DravoNia.UI.Lite.Pump";
            _typeNameTable[105] = "DravoNia.UI.Lite.TapeLabel";
            _typeNameTable[106] = "Windows.UI.Xaml.Media.Geometry";
            _typeNameTable[107] = "Windows.UI.Xaml.Visibility";
            _typeNameTable[108] = "DravoNia.UI.Lite.HighlightTextButton";
            _typeNameTable[109] = "Windows.UI.Xaml.CornerRadius";
            _typeNameTable[110] = "DravoNia.UI.Lite.FlipWizardView";
            _typeNameTable[111] = "DravoNia.UI.Lite.FlipWizardViewItem";
            _typeNameTable[112] = "DravoNia.UI.Lite.VerticalScrollViewer";
            _typeNameTable[113] = "DravoNia.UI.Lite.NavigationBulletView";
            _typeNameTable[114] = "Windows.UI.Xaml.Controls.StackPanel";
            _typeNameTable[115] = "DravoNia.UI.Lite.NavigationBulletViewItem";
            _typeNameTable[116] = "DravoNia.UI.Lite.GridLayoutViewItem";
            _typeNameTable[117] = "DravoNia.UI.Lite.GridLayoutItem";
            _typeNameTable[118] = "DravoNia.UI.Lite.GridLayoutView";
            _typeNameTable[119] = "DravoNia.UI.Lite.GridLayoutPanel";
            _typeNameTable[120] = "DravoNia.UI.ScaleTranslation";
            _typeNameTable[121] = "Windows.Foundation.Point";
            _typeNameTable[122] = "Windows.UI.Xaml.Controls.Primitives.ScrollingIndicatorMode";
            _typeNameTable[123] = "DravoNia.UI.Lite.SlideInPanel";
            _typeNameTable[124] = "DravoNia.UI.Lite.SlideInPanelContentLocation";
            _typeNameTable[125] = "DravoNia.UI.Lite.ClipPanel";
            _typeNameTable[126] = "DravoNia.UI.Lite.BooleanProxy";
            _typeNameTable[127] = "DravoNia.UI.Lite.BooleanAnd";
            _typeNameTable[128] = "DravoNia.UI.Lite.FlipWizardPanel";
            _typeNameTable[129] = "DravoNia.UI.Lite.DoubleProxy";
            _typeNameTable[130] = "DravoNia.UI.Lite.WizardPanel";
            _typeNameTable[131] = "DravoNia.UI.Lite.IntProxy";
            _typeNameTable[132] = "DravoNia.UI.Lite.StaticLayoutPanel";
            _typeNameTable[133] = "DravoNia.UI.Lite.MakeRect";
            _typeNameTable[134] = "DravoNia.UI.Lite.ItemsLayoutPanel";
            _typeNameTable[135] = "DravoNia.UI.Lite.DoubleSum";
            _typeNameTable[136] = "DravoNia.UI.Lite.MakePoint";

            _typeTable = new global::System.Type[137];
            _typeTable[0] = typeof(global::DravoNia.UI.BooleanToVisibilityConverter);
            _typeTable[1] = typeof(object);
            _typeTable[2] = typeof(global::DravoNia.UI.BooleanNegationToVisibilityConverter);
            _typeTable[3] = typeof(global::DravoNia.UI.BooleanInverter);
            _typeTable[4] = typeof(global::DravoNia.UI.TextAlignmentToHorizontalAlignmentConverter);
            _typeTable[5] = typeof(global::DravoNia.UI.DoubleSignInverter);
            _typeTable[6] = typeof(global::DravoNia.UI.StringIsNullOrEmptyToVisibleConverter);
            _typeTable[7] = typeof(global::DravoNia.UI.Lite.BrushSelector);
            _typeTable[8] = typeof(global::Windows.UI.Xaml.DependencyObject);
            _typeTable[9] = typeof(global::Windows.UI.Xaml.Media.Brush);
            _typeTable[10] = typeof(global::DravoNia.UI.Lite.AppBarCheckButton);
            _typeTable[11] = typeof(global::Windows.UI.Xaml.Controls.AppBarButton);
            _typeTable[12] = typeof(global::Windows.UI.Xaml.Controls.ContentControl);
            _typeTable[13] = typeof(bool);
            _typeTable[14] = typeof(global::DravoNia.UI.Lite.Switch);
            _typeTable[15] = typeof(global::Windows.UI.Xaml.Controls.Control);
            _typeTable[16] = typeof(global::DravoNia.UI.Lite.CheckButton);
            _typeTable[17] = typeof(global::Windows.UI.Xaml.Controls.Button);
            _typeTable[18] = typeof(global::DravoNia.UI.Lite.EdgeInOutPanel);
            _typeTable[19] = typeof(global::DravoNia.UI.Lite.EdgeInOutPlacement);
            _typeTable[20] = typeof(global::System.Enum);
            _typeTable[21] = typeof(global::System.ValueType);
            _typeTable[22] = typeof(global::System.Windows.Input.ICommand);
            _typeTable[23] = typeof(global::Windows.UI.Xaml.Duration);
            _typeTable[24] = typeof(double);
            _typeTable[25] = typeof(global::DravoNia.UI.Lite.VisibleState);
            _typeTable[26] = typeof(global::DravoNia.UI.Lite.FadeInOutPanel);
            _typeTable[27] = typeof(global::System.TimeSpan);
            _typeTable[28] = typeof(global::Windows.UI.Xaml.Media.Animation.KeyTime);
            _typeTable[29] = typeof(global::DravoNia.UI.Lite.EnsureSizePanel);
            _typeTable[30] = typeof(global::DravoNia.UI.Lite.PlaceResevePanel);
            _typeTable[31] = typeof(global::DravoNia.UI.Lite.SlidePanel);
            _typeTable[32] = typeof(global::Windows.UI.Xaml.Media.RectangleGeometry);
            _typeTable[33] = typeof(global::DravoNia.UI.Lite.SlideDirection);
            _typeTable[34] = typeof(global::DravoNia.UI.Lite.PageStackView);
            _typeTable[35] = typeof(global::Windows.UI.Xaml.DataTemplate);
            _typeTable[36] = typeof(global::Windows.UI.Xaml.Controls.DataTemplateSelector);
            _typeTable[37] = typeof(int);
            _typeTable[38] = typeof(global::DravoNia.UI.Lite.AppPanel);
            _typeTable[39] = typeof(global::Windows.UI.Xaml.Thickness);
            _typeTable[40] = typeof(global::Windows.UI.Xaml.HorizontalAlignment);
            _typeTable[41] = typeof(global::Windows.UI.Xaml.VerticalAlignment);
            _typeTable[42] = typeof(global::DravoNia.UI.Lite.SpotlightPanel);
            _typeTable[43] = typeof(global::DravoNia.UI.Lite.InfoBox);
            _typeTable[44] = typeof(global::DravoNia.UI.Lite.InfoBoxAnchor);
            _typeTable[45] = typeof(global::DravoNia.UI.Lite.InfoBoxPlacement);
            _typeTable[46] = typeof(global::DravoNia.UI.Lite.FillBox);
            _typeTable[47] = typeof(global::Windows.Foundation.Size);
            _typeTable[48] = typeof(global::Windows.Foundation.Rect);
            _typeTable[49] = typeof(global::Windows.UI.Xaml.Media.MatrixTransform);
            _typeTable[50] = typeof(global::Windows.UI.Xaml.Media.Stretch);
            _typeTable[51] = typeof(global::DravoNia.UI.Lite.LiteTextBox);
            _typeTable[52] = typeof(string);
            _typeTable[53] = typeof(global::Windows.UI.Xaml.TextAlignment);
            _typeTable[54] = typeof(global::Windows.UI.Xaml.TextWrapping);
            _typeTable[55] = typeof(global::DravoNia.UI.Lite.DialogPanel);
            _typeTable[56] = typeof(global::Windows.UI.Xaml.FrameworkElement);
            _typeTable[57] = typeof(global::DravoNia.UI.Lite.EdgeInOutDialogPanel);
            _typeTable[58] = typeof(global::DravoNia.UI.Lite.FadeInOutDialogPanel);
            _typeTable[59] = typeof(global::DravoNia.UI.Lite.TapPanel);
            _typeTable[60] = typeof(global::DravoNia.UI.Lite.LiteProgressRing);
            _typeTable[61] = typeof(global::DravoNia.UI.Lite.LiteProgressRingTemplateSettings);
            _typeTable[62] = typeof(global::DravoNia.UI.Lite.LiteProgressBar);
            _typeTable[63] = typeof(global::Windows.UI.Xaml.Controls.Primitives.RangeBase);
            _typeTable[64] = typeof(global::DravoNia.UI.Lite.LiteProgressBarTemplateSettings);
            _typeTable[65] = typeof(global::DravoNia.UI.Lite.LiteIntermediateProgressBar);
            _typeTable[66] = typeof(global::DravoNia.UI.Lite.LiteIntermediateProgressBarTemplateSettings);
            _typeTable[67] = typeof(global::DravoNia.UI.Lite.LateBindingPanel);
            _typeTable[68] = typeof(global::DravoNia.UI.Lite.BrushList);
            _typeTable[69] = typeof(global::System.Collections.Generic.List<global::Windows.UI.Xaml.Media.Brush>);
            _typeTable[70] = typeof(global::DravoNia.UI.Lite.RealTimeLayoutViewItem);
            _typeTable[71] = typeof(global::DravoNia.UI.Lite.DragLayoutTemplateSettings);
            _typeTable[72] = typeof(global::DravoNia.UI.Lite.ScaleTranslationLayoutTemplateSettings);
            _typeTable[73] = typeof(global::DravoNia.UI.Lite.TranslationLayoutTemplateSettings);
            _typeTable[74] = typeof(global::DravoNia.UI.Lite.RealTimeLayoutView);
            _typeTable[75] = typeof(global::Windows.UI.Xaml.Controls.ItemsControl);
            _typeTable[76] = typeof(global::DravoNia.UI.Lite.SelectableLayoutViewItem);
            _typeTable[77] = typeof(global::Windows.UI.Xaml.Controls.ListViewItem);
            _typeTable[78] = typeof(global::DravoNia.UI.Lite.SelectableLayoutView);
            _typeTable[79] = typeof(global::Windows.UI.Xaml.Controls.ListView);
            _typeTable[80] = typeof(global::DravoNia.UI.Lite.NaturalProgressRing);
            _typeTable[81] = typeof(global::DravoNia.UI.Lite.NaturalIntermediateProgressBar);
            _typeTable[82] = typeof(global::DravoNia.UI.Lite.VirtualFlipViewItem);
            _typeTable[83] = typeof(global::DravoNia.UI.Lite.VirtualFlipView);
            _typeTable[84] = typeof(global::DravoNia.UI.Lite.VirtualFlipPanel);
            _typeTable[85] = typeof(global::Windows.UI.Xaml.Controls.Panel);
            _typeTable[86] = typeof(global::Windows.UI.Xaml.UIElement);
            _typeTable[87] = typeof(global::DravoNia.UI.Lite.ThumbnailView);
            _typeTable[88] = typeof(global::DravoNia.Foundation.LoadingState);
            _typeTable[89] = typeof(global::DravoNia.UI.Lite.StaticLayoutView);
            _typeTable[90] = typeof(global::System.DateTime);
            _typeTable[91] = typeof(global::DravoNia.UI.Lite.GridSize);
            _typeTable[92] = typeof(global::DravoNia.UI.Lite.StaticLayoutViewItem);
            _typeTable[93] = typeof(global::DravoNia.UI.Lite.DynamicLabel);
            _typeTable[94] = typeof(global::Windows.UI.Xaml.Style);
            _typeTable[95] = typeof(global::DravoNia.UI.Lite.ZoomInOutPanel);
            _typeTable[96] = typeof(global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel);
            _typeTable[97] = typeof(global::DravoNia.UI.Lite.FlexViewbox);
            _typeTable[98] = typeof(global::DravoNia.UI.Lite.FlexViewboxLayout);
            _typeTable[99] = typeof(global::DravoNia.UI.Lite.PassThroughPanel);
            _typeTable[100] = typeof(global::DravoNia.UI.Lite.PassThroughEntrancePlacement);
            _typeTable[101] = typeof(global::DravoNia.UI.Lite.TouchDrainContainer);
            _typeTable[102] = typeof(global::DravoNia.UI.Lite.WizardViewItem);
            _typeTable[103] = typeof(global::DravoNia.UI.Lite.WizardView);
            _typeTable[104] = typeof(global::DravoNia.UI.Lite.Pump);
            _typeTable[105] = typeof(global::DravoNia.UI.Lite.TapeLabel);
            _typeTable[106] = typeof(global::Windows.UI.Xaml.Media.Geometry);
            _typeTable[107] = typeof(global::Windows.UI.Xaml.Visibility);
            _typeTable[108] = typeof(global::DravoNia.UI.Lite.HighlightTextButton);
            _typeTable[109] = typeof(global::Windows.UI.Xaml.CornerRadius);
            _typeTable[110] = typeof(global::DravoNia.UI.Lite.FlipWizardView);
            _typeTable[111] = typeof(global::DravoNia.UI.Lite.FlipWizardViewItem);
            _typeTable[112] = typeof(global::DravoNia.UI.Lite.VerticalScrollViewer);
            _typeTable[113] = typeof(global::DravoNia.UI.Lite.NavigationBulletView);
            _typeTable[114] = typeof(global::Windows.UI.Xaml.Controls.StackPanel);
            _typeTable[115] = typeof(global::DravoNia.UI.Lite.NavigationBulletViewItem);
            _typeTable[116] = typeof(global::DravoNia.UI.Lite.GridLayoutViewItem);
            _typeTable[117] = typeof(global::DravoNia.UI.Lite.GridLayoutItem);
            _typeTable[118] = typeof(global::DravoNia.UI.Lite.GridLayoutView);
            _typeTable[119] = typeof(global::DravoNia.UI.Lite.GridLayoutPanel);
            _typeTable[120] = typeof(global::DravoNia.UI.ScaleTranslation);
            _typeTable[121] = typeof(global::Windows.Foundation.Point);
            _typeTable[122] = typeof(global::Windows.UI.Xaml.Controls.Primitives.ScrollingIndicatorMode);
            _typeTable[123] = typeof(global::DravoNia.UI.Lite.SlideInPanel);
            _typeTable[124] = typeof(global::DravoNia.UI.Lite.SlideInPanelContentLocation);
            _typeTable[125] = typeof(global::DravoNia.UI.Lite.ClipPanel);
            _typeTable[126] = typeof(global::DravoNia.UI.Lite.BooleanProxy);
            _typeTable[127] = typeof(global::DravoNia.UI.Lite.BooleanAnd);
            _typeTable[128] = typeof(global::DravoNia.UI.Lite.FlipWizardPanel);
            _typeTable[129] = typeof(global::DravoNia.UI.Lite.DoubleProxy);
            _typeTable[130] = typeof(global::DravoNia.UI.Lite.WizardPanel);
            _typeTable[131] = typeof(global::DravoNia.UI.Lite.IntProxy);
            _typeTable[132] = typeof(global::DravoNia.UI.Lite.StaticLayoutPanel);
            _typeTable[133] = typeof(global::DravoNia.UI.Lite.MakeRect);
            _typeTable[134] = typeof(global::DravoNia.UI.Lite.ItemsLayoutPanel);
            _typeTable[135] = typeof(global::DravoNia.UI.Lite.DoubleSum);
            _typeTable[136] = typeof(global::DravoNia.UI.Lite.MakePoint);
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

        private object Activate_0_BooleanToVisibilityConverter() { return new global::DravoNia.UI.BooleanToVisibilityConverter(); }
        private object Activate_2_BooleanNegationToVisibilityConverter() { return new global::DravoNia.UI.BooleanNegationToVisibilityConverter(); }
        private object Activate_3_BooleanInverter() { return new global::DravoNia.UI.BooleanInverter(); }
        private object Activate_4_TextAlignmentToHorizontalAlignmentConverter() { return new global::DravoNia.UI.TextAlignmentToHorizontalAlignmentConverter(); }
        private object Activate_5_DoubleSignInverter() { return new global::DravoNia.UI.DoubleSignInverter(); }
        private object Activate_6_StringIsNullOrEmptyToVisibleConverter() { return new global::DravoNia.UI.StringIsNullOrEmptyToVisibleConverter(); }
        private object Activate_7_BrushSelector() { return new global::DravoNia.UI.Lite.BrushSelector(); }
        private object Activate_10_AppBarCheckButton() { return new global::DravoNia.UI.Lite.AppBarCheckButton(); }
        private object Activate_14_Switch() { return new global::DravoNia.UI.Lite.Switch(); }
        private object Activate_16_CheckButton() { return new global::DravoNia.UI.Lite.CheckButton(); }
        private object Activate_18_EdgeInOutPanel() { return new global::DravoNia.UI.Lite.EdgeInOutPanel(); }
        private object Activate_26_FadeInOutPanel() { return new global::DravoNia.UI.Lite.FadeInOutPanel(); }
        private object Activate_29_EnsureSizePanel() { return new global::DravoNia.UI.Lite.EnsureSizePanel(); }
        private object Activate_30_PlaceResevePanel() { return new global::DravoNia.UI.Lite.PlaceResevePanel(); }
        private object Activate_31_SlidePanel() { return new global::DravoNia.UI.Lite.SlidePanel(); }
        private object Activate_34_PageStackView() { return new global::DravoNia.UI.Lite.PageStackView(); }
        private object Activate_38_AppPanel() { return new global::DravoNia.UI.Lite.AppPanel(); }
        private object Activate_42_SpotlightPanel() { return new global::DravoNia.UI.Lite.SpotlightPanel(); }
        private object Activate_43_InfoBox() { return new global::DravoNia.UI.Lite.InfoBox(); }
        private object Activate_44_InfoBoxAnchor() { return new global::DravoNia.UI.Lite.InfoBoxAnchor(); }
        private object Activate_46_FillBox() { return new global::DravoNia.UI.Lite.FillBox(); }
        private object Activate_51_LiteTextBox() { return new global::DravoNia.UI.Lite.LiteTextBox(); }
        private object Activate_55_DialogPanel() { return new global::DravoNia.UI.Lite.DialogPanel(); }
        private object Activate_57_EdgeInOutDialogPanel() { return new global::DravoNia.UI.Lite.EdgeInOutDialogPanel(); }
        private object Activate_58_FadeInOutDialogPanel() { return new global::DravoNia.UI.Lite.FadeInOutDialogPanel(); }
        private object Activate_59_TapPanel() { return new global::DravoNia.UI.Lite.TapPanel(); }
        private object Activate_60_LiteProgressRing() { return new global::DravoNia.UI.Lite.LiteProgressRing(); }
        private object Activate_61_LiteProgressRingTemplateSettings() { return new global::DravoNia.UI.Lite.LiteProgressRingTemplateSettings(); }
        private object Activate_62_LiteProgressBar() { return new global::DravoNia.UI.Lite.LiteProgressBar(); }
        private object Activate_64_LiteProgressBarTemplateSettings() { return new global::DravoNia.UI.Lite.LiteProgressBarTemplateSettings(); }
        private object Activate_65_LiteIntermediateProgressBar() { return new global::DravoNia.UI.Lite.LiteIntermediateProgressBar(); }
        private object Activate_66_LiteIntermediateProgressBarTemplateSettings() { return new global::DravoNia.UI.Lite.LiteIntermediateProgressBarTemplateSettings(); }
        private object Activate_67_LateBindingPanel() { return new global::DravoNia.UI.Lite.LateBindingPanel(); }
        private object Activate_68_BrushList() { return new global::DravoNia.UI.Lite.BrushList(); }
        private object Activate_69_List() { return new global::System.Collections.Generic.List<global::Windows.UI.Xaml.Media.Brush>(); }
        private object Activate_70_RealTimeLayoutViewItem() { return new global::DravoNia.UI.Lite.RealTimeLayoutViewItem(); }
        private object Activate_71_DragLayoutTemplateSettings() { return new global::DravoNia.UI.Lite.DragLayoutTemplateSettings(); }
        private object Activate_72_ScaleTranslationLayoutTemplateSettings() { return new global::DravoNia.UI.Lite.ScaleTranslationLayoutTemplateSettings(); }
        private object Activate_73_TranslationLayoutTemplateSettings() { return new global::DravoNia.UI.Lite.TranslationLayoutTemplateSettings(); }
        private object Activate_74_RealTimeLayoutView() { return new global::DravoNia.UI.Lite.RealTimeLayoutView(); }
        private object Activate_76_SelectableLayoutViewItem() { return new global::DravoNia.UI.Lite.SelectableLayoutViewItem(); }
        private object Activate_78_SelectableLayoutView() { return new global::DravoNia.UI.Lite.SelectableLayoutView(); }
        private object Activate_80_NaturalProgressRing() { return new global::DravoNia.UI.Lite.NaturalProgressRing(); }
        private object Activate_81_NaturalIntermediateProgressBar() { return new global::DravoNia.UI.Lite.NaturalIntermediateProgressBar(); }
        private object Activate_82_VirtualFlipViewItem() { return new global::DravoNia.UI.Lite.VirtualFlipViewItem(); }
        private object Activate_83_VirtualFlipView() { return new global::DravoNia.UI.Lite.VirtualFlipView(); }
        private object Activate_84_VirtualFlipPanel() { return new global::DravoNia.UI.Lite.VirtualFlipPanel(); }
        private object Activate_87_ThumbnailView() { return new global::DravoNia.UI.Lite.ThumbnailView(); }
        private object Activate_88_LoadingState() { return new global::DravoNia.Foundation.LoadingState(); }
        private object Activate_89_StaticLayoutView() { return new global::DravoNia.UI.Lite.StaticLayoutView(); }
        private object Activate_92_StaticLayoutViewItem() { return new global::DravoNia.UI.Lite.StaticLayoutViewItem(); }
        private object Activate_93_DynamicLabel() { return new global::DravoNia.UI.Lite.DynamicLabel(); }
        private object Activate_95_ZoomInOutPanel() { return new global::DravoNia.UI.Lite.ZoomInOutPanel(); }
        private object Activate_96_QuickZoomInOutDialogPanel() { return new global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel(); }
        private object Activate_97_FlexViewbox() { return new global::DravoNia.UI.Lite.FlexViewbox(); }
        private object Activate_99_PassThroughPanel() { return new global::DravoNia.UI.Lite.PassThroughPanel(); }
        private object Activate_101_TouchDrainContainer() { return new global::DravoNia.UI.Lite.TouchDrainContainer(); }
        private object Activate_102_WizardViewItem() { return new global::DravoNia.UI.Lite.WizardViewItem(); }
        private object Activate_103_WizardView() { return new global::DravoNia.UI.Lite.WizardView(); }
        private object Activate_104_Pump() { return new global::DravoNia.UI.Lite.Pump(); }
        private object Activate_105_TapeLabel() { return new global::DravoNia.UI.Lite.TapeLabel(); }
        private object Activate_108_HighlightTextButton() { return new global::DravoNia.UI.Lite.HighlightTextButton(); }
        private object Activate_110_FlipWizardView() { return new global::DravoNia.UI.Lite.FlipWizardView(); }
        private object Activate_111_FlipWizardViewItem() { return new global::DravoNia.UI.Lite.FlipWizardViewItem(); }
        private object Activate_112_VerticalScrollViewer() { return new global::DravoNia.UI.Lite.VerticalScrollViewer(); }
        private object Activate_113_NavigationBulletView() { return new global::DravoNia.UI.Lite.NavigationBulletView(); }
        private object Activate_115_NavigationBulletViewItem() { return new global::DravoNia.UI.Lite.NavigationBulletViewItem(); }
        private object Activate_116_GridLayoutViewItem() { return new global::DravoNia.UI.Lite.GridLayoutViewItem(); }
        private object Activate_118_GridLayoutView() { return new global::DravoNia.UI.Lite.GridLayoutView(); }
        private object Activate_119_GridLayoutPanel() { return new global::DravoNia.UI.Lite.GridLayoutPanel(); }
        private object Activate_123_SlideInPanel() { return new global::DravoNia.UI.Lite.SlideInPanel(); }
        private object Activate_125_ClipPanel() { return new global::DravoNia.UI.Lite.ClipPanel(); }
        private object Activate_126_BooleanProxy() { return new global::DravoNia.UI.Lite.BooleanProxy(); }
        private object Activate_127_BooleanAnd() { return new global::DravoNia.UI.Lite.BooleanAnd(); }
        private object Activate_128_FlipWizardPanel() { return new global::DravoNia.UI.Lite.FlipWizardPanel(); }
        private object Activate_129_DoubleProxy() { return new global::DravoNia.UI.Lite.DoubleProxy(); }
        private object Activate_130_WizardPanel() { return new global::DravoNia.UI.Lite.WizardPanel(); }
        private object Activate_131_IntProxy() { return new global::DravoNia.UI.Lite.IntProxy(); }
        private object Activate_132_StaticLayoutPanel() { return new global::DravoNia.UI.Lite.StaticLayoutPanel(); }
        private object Activate_133_MakeRect() { return new global::DravoNia.UI.Lite.MakeRect(); }
        private object Activate_134_ItemsLayoutPanel() { return new global::DravoNia.UI.Lite.ItemsLayoutPanel(); }
        private object Activate_135_DoubleSum() { return new global::DravoNia.UI.Lite.DoubleSum(); }
        private object Activate_136_MakePoint() { return new global::DravoNia.UI.Lite.MakePoint(); }
        private void VectorAdd_69_List(object instance, object item) { ((global::System.Collections.Generic.ICollection<global::Windows.UI.Xaml.Media.Brush>)instance).Add((global::Windows.UI.Xaml.Media.Brush)item); }
    }
}

#pragma warning restore 1591
