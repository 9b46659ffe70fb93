// The members that the provider's getters and setters reach, by "Type.Member" name.
namespace QuataTix.QuataTix_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        /// <summary>
        /// Builds a member description from a long name made of a type's full name, a dot and a
        /// member name, such as "DravoNia.UI.Lite.Switch.IsChecked". Each listed name gets a new
        /// XamlMember on every call. That member carries the short member name, the member's type
        /// name, whichever dependency-property, attachable and read-only flags the case raises, and
        /// its get_ and set_ accessor methods. A name not listed is split at its last dot and
        /// handed to the other metadata providers.
        /// </summary>
        private global::Windows.UI.Xaml.Markup.IXamlMember CreateXamlMember(string longMemberName)
        {
            // Every case assigns a new member and the default branch returns on its own, so the
            // return at the end never hands back this null.
            XamlMember xamlMember = null;
            XamlUserType userType;

            // A C# string switch compares ordinally and case-sensitively, so
            // "dravonia.ui.lite.switch.ischecked" matches no case and falls to default. A null
            // name also reaches default and then throws NullReferenceException at LastIndexOf.
            switch (longMemberName)
            {
            // IsSuspending is a read-only Boolean of the Prism application type. It gets a Getter
            // only, is marked read-only and is not marked as a dependency property, so the member
            // carries no Setter for markup to write through.
            case "Prism.Windows.PrismApplication.IsSuspending":
                userType = (XamlUserType)GetXamlTypeByName("Prism.Windows.PrismApplication");
                xamlMember = new XamlMember(this, "IsSuspending", "Boolean");
                xamlMember.Getter = get_0_MvvmAppBase_IsSuspending;
                xamlMember.SetIsReadOnly();
                break;
            // IsDateOnly of DateTimeFormatConverter is a Boolean marked as a dependency property.
            // It is given both a Getter and a Setter, so markup can read it and set it on the
            // converter instance.
            case "QuataTix.Converters.DateTimeFormatConverter.IsDateOnly":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Converters.DateTimeFormatConverter");
                xamlMember = new XamlMember(this, "IsDateOnly", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1_DateTimeFormatConverter_IsDateOnly;
                xamlMember.Setter = set_1_DateTimeFormatConverter_IsDateOnly;
                break;
            // Built the same way as the DateTimeFormatConverter entry, but keyed on
            // ClosedDateHeaderFormatter. Each declaring type needs its own key, because the switch
            // matches the full long name and not the short name IsDateOnly.
            case "QuataTix.Converters.ClosedDateHeaderFormatter.IsDateOnly":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Converters.ClosedDateHeaderFormatter");
                xamlMember = new XamlMember(this, "IsDateOnly", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_2_ClosedDateHeaderFormatter_IsDateOnly;
                xamlMember.Setter = set_2_ClosedDateHeaderFormatter_IsDateOnly;
                break;
            // Value of BooleanProxy is a read-write Boolean dependency property: both accessors
            // are set and no read-only flag is raised.
            case "DravoNia.UI.Lite.BooleanProxy.Value":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.BooleanProxy");
                xamlMember = new XamlMember(this, "Value", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_3_BooleanProxy_Value;
                xamlMember.Setter = set_3_BooleanProxy_Value;
                break;
            // IsShortString of GradeStringConverter is a Boolean dependency property that markup
            // may both read and write.
            case "QuataTix.Converters.GradeStringConverter.IsShortString":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Converters.GradeStringConverter");
                xamlMember = new XamlMember(this, "IsShortString", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_4_GradeStringConverter_IsShortString;
                xamlMember.Setter = set_4_GradeStringConverter_IsShortString;
                break;
            // IsActive of LiteProgressRing is a read-write Boolean dependency property.
            // NaturalProgressRing, LiteTextBox and other types declare their own IsActive under
            // separate keys further down.
            case "DravoNia.UI.Lite.LiteProgressRing.IsActive":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.LiteProgressRing");
                xamlMember = new XamlMember(this, "IsActive", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_5_LiteProgressRing_IsActive;
                xamlMember.Setter = set_5_LiteProgressRing_IsActive;
                break;
            // TemplateSettings of LiteProgressRing is read-only: it is marked so and given only a
            // Getter. Its type is the full name
            // "DravoNia.UI.Lite.LiteProgressRingTemplateSettings", not a short system name.
            case "DravoNia.UI.Lite.LiteProgressRing.TemplateSettings":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.LiteProgressRing");
                xamlMember = new XamlMember(this, "TemplateSettings", "DravoNia.UI.Lite.LiteProgressRingTemplateSettings");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_6_LiteProgressRing_TemplateSettings;
                xamlMember.SetIsReadOnly();
                break;
            // MinimalLayoutWidth is an Int32 keyed on the Prism SessionStateAwarePage. It is a
            // plain property with no dependency-property flag, but both accessors are set, so it
            // is still writable from markup.
            case "Prism.Windows.Mvvm.SessionStateAwarePage.MinimalLayoutWidth":
                userType = (XamlUserType)GetXamlTypeByName("Prism.Windows.Mvvm.SessionStateAwarePage");
                xamlMember = new XamlMember(this, "MinimalLayoutWidth", "Int32");
                xamlMember.Getter = get_7_VisualStateAwarePage_MinimalLayoutWidth;
                xamlMember.Setter = set_7_VisualStateAwarePage_MinimalLayoutWidth;
                break;
            // GoBackCommand has the full type name "Prism.Commands.DelegateCommand". It is a plain
            // read-write property with no dependency-property flag.
            case "Prism.Windows.Mvvm.SessionStateAwarePage.GoBackCommand":
                userType = (XamlUserType)GetXamlTypeByName("Prism.Windows.Mvvm.SessionStateAwarePage");
                xamlMember = new XamlMember(this, "GoBackCommand", "Prism.Commands.DelegateCommand");
                xamlMember.Getter = get_8_VisualStateAwarePage_GoBackCommand;
                xamlMember.Setter = set_8_VisualStateAwarePage_GoBackCommand;
                break;
            // AutoWireViewModel is attachable, with target type
            // "Windows.UI.Xaml.DependencyObject". The member therefore describes a Boolean set on
            // other objects rather than on a ViewModelLocator instance. It is also marked as a
            // dependency property.
            case "Prism.Windows.Mvvm.ViewModelLocator.AutoWireViewModel":
                userType = (XamlUserType)GetXamlTypeByName("Prism.Windows.Mvvm.ViewModelLocator");
                xamlMember = new XamlMember(this, "AutoWireViewModel", "Boolean");
                // Names the type the attachable value goes on; HeaderPanel.Part further down uses
                // the same target type.
                xamlMember.SetTargetTypeName("Windows.UI.Xaml.DependencyObject");
                xamlMember.SetIsAttachable();
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_9_ViewModelLocator_AutoWireViewModel;
                xamlMember.Setter = set_9_ViewModelLocator_AutoWireViewModel;
                break;
            // Content of Switch has the type name "Object", so any value fits; it is a read-write
            // dependency property.
            case "DravoNia.UI.Lite.Switch.Content":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.Switch");
                xamlMember = new XamlMember(this, "Content", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_10_Switch_Content;
                xamlMember.Setter = set_10_Switch_Content;
                break;
            // IsChecked of Switch is a read-write Boolean dependency property, kept apart from
            // CheckButton.IsChecked further down by its key.
            case "DravoNia.UI.Lite.Switch.IsChecked":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.Switch");
                xamlMember = new XamlMember(this, "IsChecked", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_11_Switch_IsChecked;
                xamlMember.Setter = set_11_Switch_IsChecked;
                break;
            // CheckedContent of Switch is an Object-typed dependency property that markup can read
            // and write.
            case "DravoNia.UI.Lite.Switch.CheckedContent":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.Switch");
                xamlMember = new XamlMember(this, "CheckedContent", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_12_Switch_CheckedContent;
                xamlMember.Setter = set_12_Switch_CheckedContent;
                break;
            // ListPageTemplate opens the six DataTemplate members of
            // AddCourseViewContentTemplateSelector. Like the other five, it is a plain property
            // with no dependency-property flag and both accessors.
            case "QuataTix.Views.Controls.AddCourseViewContentTemplateSelector.ListPageTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.AddCourseViewContentTemplateSelector");
                xamlMember = new XamlMember(this, "ListPageTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_13_AddCourseViewContentTemplateSelector_ListPageTemplate;
                xamlMember.Setter = set_13_AddCourseViewContentTemplateSelector_ListPageTemplate;
                break;
            // NewSubjectTemplate is a plain read-write DataTemplate property of the same selector.
            case "QuataTix.Views.Controls.AddCourseViewContentTemplateSelector.NewSubjectTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.AddCourseViewContentTemplateSelector");
                xamlMember = new XamlMember(this, "NewSubjectTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_14_AddCourseViewContentTemplateSelector_NewSubjectTemplate;
                xamlMember.Setter = set_14_AddCourseViewContentTemplateSelector_NewSubjectTemplate;
                break;
            // ConflictSubjectTemplate is a plain read-write DataTemplate property of the same
            // selector.
            case "QuataTix.Views.Controls.AddCourseViewContentTemplateSelector.ConflictSubjectTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.AddCourseViewContentTemplateSelector");
                xamlMember = new XamlMember(this, "ConflictSubjectTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_15_AddCourseViewContentTemplateSelector_ConflictSubjectTemplate;
                xamlMember.Setter = set_15_AddCourseViewContentTemplateSelector_ConflictSubjectTemplate;
                break;
            // ConfirmPageTemplate is another plain DataTemplate property, readable and writable.
            case "QuataTix.Views.Controls.AddCourseViewContentTemplateSelector.ConfirmPageTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.AddCourseViewContentTemplateSelector");
                xamlMember = new XamlMember(this, "ConfirmPageTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_16_AddCourseViewContentTemplateSelector_ConfirmPageTemplate;
                xamlMember.Setter = set_16_AddCourseViewContentTemplateSelector_ConfirmPageTemplate;
                break;
            // UnknownTemplate of this selector; several other selectors below declare an
            // UnknownTemplate, each under its own full key.
            case "QuataTix.Views.Controls.AddCourseViewContentTemplateSelector.UnknownTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.AddCourseViewContentTemplateSelector");
                xamlMember = new XamlMember(this, "UnknownTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_17_AddCourseViewContentTemplateSelector_UnknownTemplate;
                xamlMember.Setter = set_17_AddCourseViewContentTemplateSelector_UnknownTemplate;
                break;
            // UserGroupListPageTemplate is the last DataTemplate of
            // AddCourseViewContentTemplateSelector, plain and read-write.
            case "QuataTix.Views.Controls.AddCourseViewContentTemplateSelector.UserGroupListPageTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.AddCourseViewContentTemplateSelector");
                xamlMember = new XamlMember(this, "UserGroupListPageTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_18_AddCourseViewContentTemplateSelector_UserGroupListPageTemplate;
                xamlMember.Setter = set_18_AddCourseViewContentTemplateSelector_UserGroupListPageTemplate;
                break;
            // Content of EdgeInOutPanel is typed Object and is a read-write dependency property.
            // It is the first of eleven EdgeInOutPanel members.
            case "DravoNia.UI.Lite.EdgeInOutPanel.Content":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                xamlMember = new XamlMember(this, "Content", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_19_EdgeInOutPanel_Content;
                xamlMember.Setter = set_19_EdgeInOutPanel_Content;
                break;
            // IsVisibleContent of EdgeInOutPanel is a Boolean dependency property with both
            // accessors.
            case "DravoNia.UI.Lite.EdgeInOutPanel.IsVisibleContent":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                xamlMember = new XamlMember(this, "IsVisibleContent", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_20_EdgeInOutPanel_IsVisibleContent;
                xamlMember.Setter = set_20_EdgeInOutPanel_IsVisibleContent;
                break;
            // IsDesignTimeVisible is a read-write Boolean dependency property of EdgeInOutPanel.
            case "DravoNia.UI.Lite.EdgeInOutPanel.IsDesignTimeVisible":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                xamlMember = new XamlMember(this, "IsDesignTimeVisible", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_21_EdgeInOutPanel_IsDesignTimeVisible;
                xamlMember.Setter = set_21_EdgeInOutPanel_IsDesignTimeVisible;
                break;
            // IsAnimationSuspended of EdgeInOutPanel is writable here; the EdgeInOutDialogPanel
            // member of the same name, further down, is read-only.
            case "DravoNia.UI.Lite.EdgeInOutPanel.IsAnimationSuspended":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                xamlMember = new XamlMember(this, "IsAnimationSuspended", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_22_EdgeInOutPanel_IsAnimationSuspended;
                xamlMember.Setter = set_22_EdgeInOutPanel_IsAnimationSuspended;
                break;
            // Placement has the type name "DravoNia.UI.Lite.EdgeInOutPlacement", which
            // EdgeInOutDialogPanel.Placement shares. It is a read-write dependency property.
            case "DravoNia.UI.Lite.EdgeInOutPanel.Placement":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                xamlMember = new XamlMember(this, "Placement", "DravoNia.UI.Lite.EdgeInOutPlacement");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_23_EdgeInOutPanel_Placement;
                xamlMember.Setter = set_23_EdgeInOutPanel_Placement;
                break;
            // ReverseOut is a read-write Boolean dependency property of EdgeInOutPanel.
            case "DravoNia.UI.Lite.EdgeInOutPanel.ReverseOut":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                xamlMember = new XamlMember(this, "ReverseOut", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_24_EdgeInOutPanel_ReverseOut;
                xamlMember.Setter = set_24_EdgeInOutPanel_ReverseOut;
                break;
            // VisibleLength is a read-only Double dependency property. Only a Getter is attached,
            // so it can be read but not set through this member.
            case "DravoNia.UI.Lite.EdgeInOutPanel.VisibleLength":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                xamlMember = new XamlMember(this, "VisibleLength", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_25_EdgeInOutPanel_VisibleLength;
                xamlMember.SetIsReadOnly();
                break;
            // VisibleState is read-only like VisibleLength, with the type name
            // "DravoNia.UI.Lite.VisibleState"; the member and its type share the short name.
            case "DravoNia.UI.Lite.EdgeInOutPanel.VisibleState":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                xamlMember = new XamlMember(this, "VisibleState", "DravoNia.UI.Lite.VisibleState");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_26_EdgeInOutPanel_VisibleState;
                xamlMember.SetIsReadOnly();
                break;
            // NotifyVisibleStateCommand is a writable ICommand dependency property, so it has a
            // Setter, unlike ToggleVisibleContentCommand below.
            case "DravoNia.UI.Lite.EdgeInOutPanel.NotifyVisibleStateCommand":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                xamlMember = new XamlMember(this, "NotifyVisibleStateCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_27_EdgeInOutPanel_NotifyVisibleStateCommand;
                xamlMember.Setter = set_27_EdgeInOutPanel_NotifyVisibleStateCommand;
                break;
            // EdgeInOutDuration has the type name "Windows.UI.Xaml.Duration" and is a read-write
            // dependency property. EdgeInOutDialogPanel has a member of the same name and type.
            case "DravoNia.UI.Lite.EdgeInOutPanel.EdgeInOutDuration":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                xamlMember = new XamlMember(this, "EdgeInOutDuration", "Windows.UI.Xaml.Duration");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_28_EdgeInOutPanel_EdgeInOutDuration;
                xamlMember.Setter = set_28_EdgeInOutPanel_EdgeInOutDuration;
                break;
            // ToggleVisibleContentCommand is read-only and, unlike the other EdgeInOutPanel
            // members, is not marked as a dependency property: a plain property reached through a
            // Getter alone.
            case "DravoNia.UI.Lite.EdgeInOutPanel.ToggleVisibleContentCommand":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutPanel");
                xamlMember = new XamlMember(this, "ToggleVisibleContentCommand", "System.Windows.Input.ICommand");
                xamlMember.Getter = get_29_EdgeInOutPanel_ToggleVisibleContentCommand;
                xamlMember.SetIsReadOnly();
                break;
            // ContentTemplate of DialogPanel is a read-write DataTemplate dependency property;
            // PageStackView and the dialog panels below declare their own under separate keys.
            case "DravoNia.UI.Lite.DialogPanel.ContentTemplate":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.DialogPanel");
                xamlMember = new XamlMember(this, "ContentTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_30_DialogPanel_ContentTemplate;
                xamlMember.Setter = set_30_DialogPanel_ContentTemplate;
                break;
            // ContentSource of DialogPanel is Object-typed and read-write.
            case "DravoNia.UI.Lite.DialogPanel.ContentSource":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.DialogPanel");
                xamlMember = new XamlMember(this, "ContentSource", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_31_DialogPanel_ContentSource;
                xamlMember.Setter = set_31_DialogPanel_ContentSource;
                break;
            // IsVisibleDialog of DialogPanel is a read-write Boolean dependency property.
            case "DravoNia.UI.Lite.DialogPanel.IsVisibleDialog":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.DialogPanel");
                xamlMember = new XamlMember(this, "IsVisibleDialog", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_32_DialogPanel_IsVisibleDialog;
                xamlMember.Setter = set_32_DialogPanel_IsVisibleDialog;
                break;
            // IsShown is a read-only Boolean dependency property, with a Getter only and the
            // read-only flag raised.
            case "DravoNia.UI.Lite.DialogPanel.IsShown":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.DialogPanel");
                xamlMember = new XamlMember(this, "IsShown", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_33_DialogPanel_IsShown;
                xamlMember.SetIsReadOnly();
                break;
            // ContentTemplateSelector has the type name
            // "Windows.UI.Xaml.Controls.DataTemplateSelector" and is a read-write dependency
            // property.
            case "DravoNia.UI.Lite.DialogPanel.ContentTemplateSelector":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.DialogPanel");
                xamlMember = new XamlMember(this, "ContentTemplateSelector", "Windows.UI.Xaml.Controls.DataTemplateSelector");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_34_DialogPanel_ContentTemplateSelector;
                xamlMember.Setter = set_34_DialogPanel_ContentTemplateSelector;
                break;
            // ContentRoot of DialogPanel is a read-only FrameworkElement dependency property with
            // a Getter only.
            case "DravoNia.UI.Lite.DialogPanel.ContentRoot":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.DialogPanel");
                xamlMember = new XamlMember(this, "ContentRoot", "Windows.UI.Xaml.FrameworkElement");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_35_DialogPanel_ContentRoot;
                xamlMember.SetIsReadOnly();
                break;
            // HideWaitTimeSpan uses the short type name "TimeSpan", not "System.TimeSpan". It is a
            // read-write dependency property.
            case "DravoNia.UI.Lite.DialogPanel.HideWaitTimeSpan":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.DialogPanel");
                xamlMember = new XamlMember(this, "HideWaitTimeSpan", "TimeSpan");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_36_DialogPanel_HideWaitTimeSpan;
                xamlMember.Setter = set_36_DialogPanel_HideWaitTimeSpan;
                break;
            // SelectedIndex of FlipWizardView is an Int32 dependency property with both accessors.
            case "DravoNia.UI.Lite.FlipWizardView.SelectedIndex":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                xamlMember = new XamlMember(this, "SelectedIndex", "Int32");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_893_FlipWizardView_SelectedIndex;
                xamlMember.Setter = set_893_FlipWizardView_SelectedIndex;
                break;
            // AvailableItemCount is a read-write Int32 dependency property of FlipWizardView.
            case "DravoNia.UI.Lite.FlipWizardView.AvailableItemCount":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                xamlMember = new XamlMember(this, "AvailableItemCount", "Int32");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_894_FlipWizardView_AvailableItemCount;
                xamlMember.Setter = set_894_FlipWizardView_AvailableItemCount;
                break;
            // IsReadOnly here is the name of a Boolean property of FlipWizardView. The member
            // itself is writable, since SetIsReadOnly is not called in this case.
            case "DravoNia.UI.Lite.FlipWizardView.IsReadOnly":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                xamlMember = new XamlMember(this, "IsReadOnly", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_895_FlipWizardView_IsReadOnly;
                xamlMember.Setter = set_895_FlipWizardView_IsReadOnly;
                break;
            // IsActive of NaturalProgressRing is a read-write Boolean dependency property, kept
            // apart from LiteProgressRing.IsActive by its key.
            case "DravoNia.UI.Lite.NaturalProgressRing.IsActive":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.NaturalProgressRing");
                xamlMember = new XamlMember(this, "IsActive", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_37_NaturalProgressRing_IsActive;
                xamlMember.Setter = set_37_NaturalProgressRing_IsActive;
                break;
            // StackDepth of PageStackView is a read-write Int32 dependency property.
            case "DravoNia.UI.Lite.PageStackView.StackDepth":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PageStackView");
                xamlMember = new XamlMember(this, "StackDepth", "Int32");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_38_PageStackView_StackDepth;
                xamlMember.Setter = set_38_PageStackView_StackDepth;
                break;
            // Content1 of PageStackView is an Object-typed, read-write dependency property.
            case "DravoNia.UI.Lite.PageStackView.Content1":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PageStackView");
                xamlMember = new XamlMember(this, "Content1", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_39_PageStackView_Content1;
                xamlMember.Setter = set_39_PageStackView_Content1;
                break;
            // Content2 is the second Object-typed content member of PageStackView, also
            // read-write.
            case "DravoNia.UI.Lite.PageStackView.Content2":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PageStackView");
                xamlMember = new XamlMember(this, "Content2", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_40_PageStackView_Content2;
                xamlMember.Setter = set_40_PageStackView_Content2;
                break;
            // ContentTemplate of PageStackView is a read-write DataTemplate dependency property.
            case "DravoNia.UI.Lite.PageStackView.ContentTemplate":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PageStackView");
                xamlMember = new XamlMember(this, "ContentTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_41_PageStackView_ContentTemplate;
                xamlMember.Setter = set_41_PageStackView_ContentTemplate;
                break;
            // ContentTemplateSelector of PageStackView is typed DataTemplateSelector and is
            // read-write.
            case "DravoNia.UI.Lite.PageStackView.ContentTemplateSelector":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PageStackView");
                xamlMember = new XamlMember(this, "ContentTemplateSelector", "Windows.UI.Xaml.Controls.DataTemplateSelector");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_42_PageStackView_ContentTemplateSelector;
                xamlMember.Setter = set_42_PageStackView_ContentTemplateSelector;
                break;
            // Part is attachable to any DependencyObject, like AutoWireViewModel: it has a target
            // type, is marked as a dependency property, and has the type name
            // "DravoNia.UI.Lite.HeaderPart".
            case "DravoNia.UI.Lite.HeaderPanel.Part":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.HeaderPanel");
                xamlMember = new XamlMember(this, "Part", "DravoNia.UI.Lite.HeaderPart");
                xamlMember.SetTargetTypeName("Windows.UI.Xaml.DependencyObject");
                xamlMember.SetIsAttachable();
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_43_HeaderPanel_Part;
                xamlMember.Setter = set_43_HeaderPanel_Part;
                break;
            // BottomBackground opens the four Brush members of PlaceResevePanel; each is a
            // read-write dependency property.
            case "DravoNia.UI.Lite.PlaceResevePanel.BottomBackground":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "BottomBackground", "Windows.UI.Xaml.Media.Brush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_44_PlaceResevePanel_BottomBackground;
                xamlMember.Setter = set_44_PlaceResevePanel_BottomBackground;
                break;
            // TopBackground is a read-write Brush dependency property.
            case "DravoNia.UI.Lite.PlaceResevePanel.TopBackground":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "TopBackground", "Windows.UI.Xaml.Media.Brush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_45_PlaceResevePanel_TopBackground;
                xamlMember.Setter = set_45_PlaceResevePanel_TopBackground;
                break;
            // LeftBackground is a read-write Brush dependency property.
            case "DravoNia.UI.Lite.PlaceResevePanel.LeftBackground":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "LeftBackground", "Windows.UI.Xaml.Media.Brush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_46_PlaceResevePanel_LeftBackground;
                xamlMember.Setter = set_46_PlaceResevePanel_LeftBackground;
                break;
            // RightBackground is the last of the four background brushes, and is read-write.
            case "DravoNia.UI.Lite.PlaceResevePanel.RightBackground":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "RightBackground", "Windows.UI.Xaml.Media.Brush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_47_PlaceResevePanel_RightBackground;
                xamlMember.Setter = set_47_PlaceResevePanel_RightBackground;
                break;
            // BottomReservedHeight is a Double dependency property with both accessors. The four
            // reserved lengths are the only writable Double members of PlaceResevePanel in this
            // switch.
            case "DravoNia.UI.Lite.PlaceResevePanel.BottomReservedHeight":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "BottomReservedHeight", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_48_PlaceResevePanel_BottomReservedHeight;
                xamlMember.Setter = set_48_PlaceResevePanel_BottomReservedHeight;
                break;
            // TopReservedHeight is a read-write Double dependency property.
            case "DravoNia.UI.Lite.PlaceResevePanel.TopReservedHeight":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "TopReservedHeight", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_49_PlaceResevePanel_TopReservedHeight;
                xamlMember.Setter = set_49_PlaceResevePanel_TopReservedHeight;
                break;
            // LeftReservedWidth is a read-write Double dependency property.
            case "DravoNia.UI.Lite.PlaceResevePanel.LeftReservedWidth":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "LeftReservedWidth", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_50_PlaceResevePanel_LeftReservedWidth;
                xamlMember.Setter = set_50_PlaceResevePanel_LeftReservedWidth;
                break;
            // RightReservedWidth is a read-write Double dependency property.
            case "DravoNia.UI.Lite.PlaceResevePanel.RightReservedWidth":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "RightReservedWidth", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_51_PlaceResevePanel_RightReservedWidth;
                xamlMember.Setter = set_51_PlaceResevePanel_RightReservedWidth;
                break;
            // PendingLeftLength opens three groups of four read-only Doubles (Pending, Previous
            // and Current). Each of them is marked read-only and given a Getter only.
            case "DravoNia.UI.Lite.PlaceResevePanel.PendingLeftLength":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "PendingLeftLength", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_52_PlaceResevePanel_PendingLeftLength;
                xamlMember.SetIsReadOnly();
                break;
            // PendingTopLength is read-only, with a Getter only.
            case "DravoNia.UI.Lite.PlaceResevePanel.PendingTopLength":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "PendingTopLength", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_53_PlaceResevePanel_PendingTopLength;
                xamlMember.SetIsReadOnly();
                break;
            // PendingRightLength is read-only, with a Getter only.
            case "DravoNia.UI.Lite.PlaceResevePanel.PendingRightLength":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "PendingRightLength", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_54_PlaceResevePanel_PendingRightLength;
                xamlMember.SetIsReadOnly();
                break;
            // PendingBottomLength is read-only, with a Getter only.
            case "DravoNia.UI.Lite.PlaceResevePanel.PendingBottomLength":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "PendingBottomLength", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_55_PlaceResevePanel_PendingBottomLength;
                xamlMember.SetIsReadOnly();
                break;
            // PreviousLeftLength is a read-only Double dependency property.
            case "DravoNia.UI.Lite.PlaceResevePanel.PreviousLeftLength":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "PreviousLeftLength", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_56_PlaceResevePanel_PreviousLeftLength;
                xamlMember.SetIsReadOnly();
                break;
            // PreviousTopLength is read-only, with no Setter.
            case "DravoNia.UI.Lite.PlaceResevePanel.PreviousTopLength":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "PreviousTopLength", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_57_PlaceResevePanel_PreviousTopLength;
                xamlMember.SetIsReadOnly();
                break;
            // PreviousRightLength is read-only, with no Setter.
            case "DravoNia.UI.Lite.PlaceResevePanel.PreviousRightLength":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "PreviousRightLength", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_58_PlaceResevePanel_PreviousRightLength;
                xamlMember.SetIsReadOnly();
                break;
            // PreviousBottomLength is read-only, with no Setter.
            case "DravoNia.UI.Lite.PlaceResevePanel.PreviousBottomLength":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "PreviousBottomLength", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_59_PlaceResevePanel_PreviousBottomLength;
                xamlMember.SetIsReadOnly();
                break;
            // CurrentLeftLength is a read-only Double dependency property.
            case "DravoNia.UI.Lite.PlaceResevePanel.CurrentLeftLength":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "CurrentLeftLength", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_60_PlaceResevePanel_CurrentLeftLength;
                xamlMember.SetIsReadOnly();
                break;
            // CurrentTopLength is read-only, with no Setter.
            case "DravoNia.UI.Lite.PlaceResevePanel.CurrentTopLength":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "CurrentTopLength", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_61_PlaceResevePanel_CurrentTopLength;
                xamlMember.SetIsReadOnly();
                break;
            // CurrentRightLength is read-only, with no Setter.
            case "DravoNia.UI.Lite.PlaceResevePanel.CurrentRightLength":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "CurrentRightLength", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_62_PlaceResevePanel_CurrentRightLength;
                xamlMember.SetIsReadOnly();
                break;
            // CurrentBottomLength is the last read-only length of PlaceResevePanel.
            case "DravoNia.UI.Lite.PlaceResevePanel.CurrentBottomLength":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "CurrentBottomLength", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_63_PlaceResevePanel_CurrentBottomLength;
                xamlMember.SetIsReadOnly();
                break;
            // IsAnimationSuspended of PlaceResevePanel is a read-write Boolean dependency
            // property.
            case "DravoNia.UI.Lite.PlaceResevePanel.IsAnimationSuspended":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.PlaceResevePanel");
                xamlMember = new XamlMember(this, "IsAnimationSuspended", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_64_PlaceResevePanel_IsAnimationSuspended;
                xamlMember.Setter = set_64_PlaceResevePanel_IsAnimationSuspended;
                break;
            // ItemClickCommand of LiteListView is an ICommand dependency property with both
            // accessors; CompatListView has its own ItemClickCommand key below.
            case "DravoNia.UI.Lite.LiteListView.ItemClickCommand":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.LiteListView");
                xamlMember = new XamlMember(this, "ItemClickCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_65_LiteListView_ItemClickCommand;
                xamlMember.Setter = set_65_LiteListView_ItemClickCommand;
                break;
            // CommandParameterConverter has the type name "Object" rather than a converter
            // interface, so the member fits any value. It is a read-write dependency property.
            case "DravoNia.UI.Lite.LiteListView.CommandParameterConverter":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.LiteListView");
                xamlMember = new XamlMember(this, "CommandParameterConverter", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_66_LiteListView_CommandParameterConverter;
                xamlMember.Setter = set_66_LiteListView_CommandParameterConverter;
                break;
            // CheckedBrush of BrushSelector is a read-write Brush dependency property.
            case "DravoNia.UI.Lite.BrushSelector.CheckedBrush":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.BrushSelector");
                xamlMember = new XamlMember(this, "CheckedBrush", "Windows.UI.Xaml.Media.Brush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_67_BrushSelector_CheckedBrush;
                xamlMember.Setter = set_67_BrushSelector_CheckedBrush;
                break;
            // UncheckedBrush of BrushSelector is a read-write Brush dependency property.
            case "DravoNia.UI.Lite.BrushSelector.UncheckedBrush":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.BrushSelector");
                xamlMember = new XamlMember(this, "UncheckedBrush", "Windows.UI.Xaml.Media.Brush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_68_BrushSelector_UncheckedBrush;
                xamlMember.Setter = set_68_BrushSelector_UncheckedBrush;
                break;
            // Source of UIElementLocationPicker has the type name "Windows.UI.Xaml.UIElement" and
            // is a read-write dependency property.
            case "DravoNia.UI.Lite.UIElementLocationPicker.Source":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.UIElementLocationPicker");
                xamlMember = new XamlMember(this, "Source", "Windows.UI.Xaml.UIElement");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_69_UIElementLocationPicker_Source;
                xamlMember.Setter = set_69_UIElementLocationPicker_Source;
                break;
            // AbsentBrush opens the members of SubmitDocumentBrushProvider and is a read-write
            // Brush dependency property.
            case "QuataTix.Views.Controls.SubmitDocumentBrushProvider.AbsentBrush":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SubmitDocumentBrushProvider");
                xamlMember = new XamlMember(this, "AbsentBrush", "Windows.UI.Xaml.Media.Brush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_70_SubmitDocumentBrushProvider_AbsentBrush;
                xamlMember.Setter = set_70_SubmitDocumentBrushProvider_AbsentBrush;
                break;
            // HasNoDocumentBrush is a read-write Brush dependency property.
            case "QuataTix.Views.Controls.SubmitDocumentBrushProvider.HasNoDocumentBrush":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SubmitDocumentBrushProvider");
                xamlMember = new XamlMember(this, "HasNoDocumentBrush", "Windows.UI.Xaml.Media.Brush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_71_SubmitDocumentBrushProvider_HasNoDocumentBrush;
                xamlMember.Setter = set_71_SubmitDocumentBrushProvider_HasNoDocumentBrush;
                break;
            // HasDocumentBrush is a read-write Brush dependency property.
            case "QuataTix.Views.Controls.SubmitDocumentBrushProvider.HasDocumentBrush":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SubmitDocumentBrushProvider");
                xamlMember = new XamlMember(this, "HasDocumentBrush", "Windows.UI.Xaml.Media.Brush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_72_SubmitDocumentBrushProvider_HasDocumentBrush;
                xamlMember.Setter = set_72_SubmitDocumentBrushProvider_HasDocumentBrush;
                break;
            // InSubmission is a read-write Boolean dependency property of the same provider.
            case "QuataTix.Views.Controls.SubmitDocumentBrushProvider.InSubmission":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SubmitDocumentBrushProvider");
                xamlMember = new XamlMember(this, "InSubmission", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_73_SubmitDocumentBrushProvider_InSubmission;
                xamlMember.Setter = set_73_SubmitDocumentBrushProvider_InSubmission;
                break;
            // HasDocument is a read-write Boolean dependency property.
            case "QuataTix.Views.Controls.SubmitDocumentBrushProvider.HasDocument":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SubmitDocumentBrushProvider");
                xamlMember = new XamlMember(this, "HasDocument", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_74_SubmitDocumentBrushProvider_HasDocument;
                xamlMember.Setter = set_74_SubmitDocumentBrushProvider_HasDocument;
                break;
            // IsMasked is a read-write Boolean dependency property.
            case "QuataTix.Views.Controls.SubmitDocumentBrushProvider.IsMasked":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SubmitDocumentBrushProvider");
                xamlMember = new XamlMember(this, "IsMasked", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_75_SubmitDocumentBrushProvider_IsMasked;
                xamlMember.Setter = set_75_SubmitDocumentBrushProvider_IsMasked;
                break;
            // HasNoDocumentMaskBrush is a read-write Brush dependency property.
            case "QuataTix.Views.Controls.SubmitDocumentBrushProvider.HasNoDocumentMaskBrush":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SubmitDocumentBrushProvider");
                xamlMember = new XamlMember(this, "HasNoDocumentMaskBrush", "Windows.UI.Xaml.Media.Brush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_76_SubmitDocumentBrushProvider_HasNoDocumentMaskBrush;
                xamlMember.Setter = set_76_SubmitDocumentBrushProvider_HasNoDocumentMaskBrush;
                break;
            // HasDocumentMaskBrush is a read-write Brush dependency property.
            case "QuataTix.Views.Controls.SubmitDocumentBrushProvider.HasDocumentMaskBrush":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SubmitDocumentBrushProvider");
                xamlMember = new XamlMember(this, "HasDocumentMaskBrush", "Windows.UI.Xaml.Media.Brush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_77_SubmitDocumentBrushProvider_HasDocumentMaskBrush;
                xamlMember.Setter = set_77_SubmitDocumentBrushProvider_HasDocumentMaskBrush;
                break;
            // CurrentBrush is the one read-only member of SubmitDocumentBrushProvider: every other
            // member of that type here has a Setter, while this one has a Getter only.
            case "QuataTix.Views.Controls.SubmitDocumentBrushProvider.CurrentBrush":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SubmitDocumentBrushProvider");
                xamlMember = new XamlMember(this, "CurrentBrush", "Windows.UI.Xaml.Media.Brush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_78_SubmitDocumentBrushProvider_CurrentBrush;
                xamlMember.SetIsReadOnly();
                break;
            // ThumbnailSource of DXThumbnailView2 is Object-typed and read-write; DXThumbnailView
            // has its own ThumbnailSource further down.
            case "DravoNia.UI.DX.DXThumbnailView2.ThumbnailSource":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView2");
                xamlMember = new XamlMember(this, "ThumbnailSource", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_79_DXThumbnailView2_ThumbnailSource;
                xamlMember.Setter = set_79_DXThumbnailView2_ThumbnailSource;
                break;
            // AlwaysAsyncLoading is a read-write Boolean dependency property.
            case "DravoNia.UI.DX.DXThumbnailView2.AlwaysAsyncLoading":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView2");
                xamlMember = new XamlMember(this, "AlwaysAsyncLoading", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_80_DXThumbnailView2_AlwaysAsyncLoading;
                xamlMember.Setter = set_80_DXThumbnailView2_AlwaysAsyncLoading;
                break;
            // Stretch has the type name "Windows.UI.Xaml.Media.Stretch" and is a read-write
            // dependency property.
            case "DravoNia.UI.DX.DXThumbnailView2.Stretch":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView2");
                xamlMember = new XamlMember(this, "Stretch", "Windows.UI.Xaml.Media.Stretch");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_81_DXThumbnailView2_Stretch;
                xamlMember.Setter = set_81_DXThumbnailView2_Stretch;
                break;
            // IsSuspendiing is spelled this way in both the key and the short name. A lookup must
            // use the same spelling, since the switch matches exactly.
            case "DravoNia.UI.DX.DXThumbnailView2.IsSuspendiing":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView2");
                xamlMember = new XamlMember(this, "IsSuspendiing", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_82_DXThumbnailView2_IsSuspendiing;
                xamlMember.Setter = set_82_DXThumbnailView2_IsSuspendiing;
                break;
            // LoadingState is read-only and not marked as a dependency property; its type name is
            // "DravoNia.Foundation.LoadingState".
            case "DravoNia.UI.DX.DXThumbnailView2.LoadingState":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView2");
                xamlMember = new XamlMember(this, "LoadingState", "DravoNia.Foundation.LoadingState");
                xamlMember.Getter = get_83_DXThumbnailView2_LoadingState;
                xamlMember.SetIsReadOnly();
                break;
            // IsActive of LiteIntermediateProgressBar is read-only here, unlike IsActive on
            // LiteProgressRing and NaturalProgressRing, which have Setters.
            case "DravoNia.UI.Lite.LiteIntermediateProgressBar.IsActive":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.LiteIntermediateProgressBar");
                xamlMember = new XamlMember(this, "IsActive", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_84_LiteIntermediateProgressBar_IsActive;
                xamlMember.SetIsReadOnly();
                break;
            // IsMuted of VolumeSlider is a plain property with no dependency-property flag. Both
            // accessors are set, so it is still writable.
            case "QuataTix.Views.Controls.VolumeSlider.IsMuted":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.VolumeSlider");
                xamlMember = new XamlMember(this, "IsMuted", "Boolean");
                xamlMember.Getter = get_572_VolumeSlider_IsMuted;
                xamlMember.Setter = set_572_VolumeSlider_IsMuted;
                break;
            // IsMuted of VolumeControlPanel is a plain read-write Boolean, kept apart from the
            // VolumeSlider and SlideshowControlView members of that name by its key.
            case "QuataTix.Views.Controls.VolumeControlPanel.IsMuted":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.VolumeControlPanel");
                xamlMember = new XamlMember(this, "IsMuted", "Boolean");
                xamlMember.Getter = get_573_VolumeControlPanel_IsMuted;
                xamlMember.Setter = set_573_VolumeControlPanel_IsMuted;
                break;
            // Volume of VolumeControlPanel is a plain read-write Double.
            case "QuataTix.Views.Controls.VolumeControlPanel.Volume":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.VolumeControlPanel");
                xamlMember = new XamlMember(this, "Volume", "Double");
                xamlMember.Getter = get_574_VolumeControlPanel_Volume;
                xamlMember.Setter = set_574_VolumeControlPanel_Volume;
                break;
            // InfoBoxText of DraggablePin is a read-write String dependency property.
            case "QuataTix.Views.Controls.DraggablePin.InfoBoxText":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.DraggablePin");
                xamlMember = new XamlMember(this, "InfoBoxText", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_575_DraggablePin_InfoBoxText;
                xamlMember.Setter = set_575_DraggablePin_InfoBoxText;
                break;
            // IsInfoBoxTextModified is a read-write Boolean dependency property.
            case "QuataTix.Views.Controls.DraggablePin.IsInfoBoxTextModified":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.DraggablePin");
                xamlMember = new XamlMember(this, "IsInfoBoxTextModified", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_576_DraggablePin_IsInfoBoxTextModified;
                xamlMember.Setter = set_576_DraggablePin_IsInfoBoxTextModified;
                break;
            // Draggable is a read-write Boolean dependency property.
            case "QuataTix.Views.Controls.DraggablePin.Draggable":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.DraggablePin");
                xamlMember = new XamlMember(this, "Draggable", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_577_DraggablePin_Draggable;
                xamlMember.Setter = set_577_DraggablePin_Draggable;
                break;
            // IsVisibleInfoBox is a read-write Boolean dependency property.
            case "QuataTix.Views.Controls.DraggablePin.IsVisibleInfoBox":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.DraggablePin");
                xamlMember = new XamlMember(this, "IsVisibleInfoBox", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_578_DraggablePin_IsVisibleInfoBox;
                xamlMember.Setter = set_578_DraggablePin_IsVisibleInfoBox;
                break;
            // IsSelected is a read-write Boolean dependency property of DraggablePin.
            case "QuataTix.Views.Controls.DraggablePin.IsSelected":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.DraggablePin");
                xamlMember = new XamlMember(this, "IsSelected", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_579_DraggablePin_IsSelected;
                xamlMember.Setter = set_579_DraggablePin_IsSelected;
                break;
            // IsPlaying opens the PlayControlPanel members, none of which is marked as a
            // dependency property. This one is a plain read-write Boolean.
            case "QuataTix.Views.Controls.PlayControlPanel.IsPlaying":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.PlayControlPanel");
                xamlMember = new XamlMember(this, "IsPlaying", "Boolean");
                xamlMember.Getter = get_580_PlayControlPanel_IsPlaying;
                xamlMember.Setter = set_580_PlayControlPanel_IsPlaying;
                break;
            // DurationSeconds is a plain read-write Double.
            case "QuataTix.Views.Controls.PlayControlPanel.DurationSeconds":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.PlayControlPanel");
                xamlMember = new XamlMember(this, "DurationSeconds", "Double");
                xamlMember.Getter = get_581_PlayControlPanel_DurationSeconds;
                xamlMember.Setter = set_581_PlayControlPanel_DurationSeconds;
                break;
            // CurrentSeconds is a plain read-write Double.
            case "QuataTix.Views.Controls.PlayControlPanel.CurrentSeconds":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.PlayControlPanel");
                xamlMember = new XamlMember(this, "CurrentSeconds", "Double");
                xamlMember.Getter = get_582_PlayControlPanel_CurrentSeconds;
                xamlMember.Setter = set_582_PlayControlPanel_CurrentSeconds;
                break;
            // ClipDurationSeconds is read-only, with a Getter only and the read-only flag set.
            case "QuataTix.Views.Controls.PlayControlPanel.ClipDurationSeconds":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.PlayControlPanel");
                xamlMember = new XamlMember(this, "ClipDurationSeconds", "Double");
                xamlMember.Getter = get_583_PlayControlPanel_ClipDurationSeconds;
                xamlMember.SetIsReadOnly();
                break;
            // DisplayCurrentSeconds is read-only as well: a plain Double with a Getter only.
            case "QuataTix.Views.Controls.PlayControlPanel.DisplayCurrentSeconds":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.PlayControlPanel");
                xamlMember = new XamlMember(this, "DisplayCurrentSeconds", "Double");
                xamlMember.Getter = get_584_PlayControlPanel_DisplayCurrentSeconds;
                xamlMember.SetIsReadOnly();
                break;
            // InSeconds is a plain read-write Double.
            case "QuataTix.Views.Controls.PlayControlPanel.InSeconds":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.PlayControlPanel");
                xamlMember = new XamlMember(this, "InSeconds", "Double");
                xamlMember.Getter = get_585_PlayControlPanel_InSeconds;
                xamlMember.Setter = set_585_PlayControlPanel_InSeconds;
                break;
            // OutSeconds is a plain read-write Double.
            case "QuataTix.Views.Controls.PlayControlPanel.OutSeconds":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.PlayControlPanel");
                xamlMember = new XamlMember(this, "OutSeconds", "Double");
                xamlMember.Getter = get_586_PlayControlPanel_OutSeconds;
                xamlMember.Setter = set_586_PlayControlPanel_OutSeconds;
                break;
            // BeginSeekingCommand is a plain read-write ICommand.
            case "QuataTix.Views.Controls.PlayControlPanel.BeginSeekingCommand":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.PlayControlPanel");
                xamlMember = new XamlMember(this, "BeginSeekingCommand", "System.Windows.Input.ICommand");
                xamlMember.Getter = get_587_PlayControlPanel_BeginSeekingCommand;
                xamlMember.Setter = set_587_PlayControlPanel_BeginSeekingCommand;
                break;
            // EndSeekingCommand is a plain read-write ICommand.
            case "QuataTix.Views.Controls.PlayControlPanel.EndSeekingCommand":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.PlayControlPanel");
                xamlMember = new XamlMember(this, "EndSeekingCommand", "System.Windows.Input.ICommand");
                xamlMember.Getter = get_588_PlayControlPanel_EndSeekingCommand;
                xamlMember.Setter = set_588_PlayControlPanel_EndSeekingCommand;
                break;
            // IsSeeking is a plain read-write Boolean.
            case "QuataTix.Views.Controls.PlayControlPanel.IsSeeking":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.PlayControlPanel");
                xamlMember = new XamlMember(this, "IsSeeking", "Boolean");
                xamlMember.Getter = get_589_PlayControlPanel_IsSeeking;
                xamlMember.Setter = set_589_PlayControlPanel_IsSeeking;
                break;
            // TogglePlayCommand is a plain read-write ICommand. SlideshowControlView declares one
            // marked as a dependency property under its own key.
            case "QuataTix.Views.Controls.PlayControlPanel.TogglePlayCommand":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.PlayControlPanel");
                xamlMember = new XamlMember(this, "TogglePlayCommand", "System.Windows.Input.ICommand");
                xamlMember.Getter = get_590_PlayControlPanel_TogglePlayCommand;
                xamlMember.Setter = set_590_PlayControlPanel_TogglePlayCommand;
                break;
            // TemplateSettings of LiteProgressBar is read-only like LiteProgressRing's, with the
            // type name "DravoNia.UI.Lite.LiteProgressBarTemplateSettings".
            case "DravoNia.UI.Lite.LiteProgressBar.TemplateSettings":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.LiteProgressBar");
                xamlMember = new XamlMember(this, "TemplateSettings", "DravoNia.UI.Lite.LiteProgressBarTemplateSettings");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_591_LiteProgressBar_TemplateSettings;
                xamlMember.SetIsReadOnly();
                break;
            // Minimum of MakeRange is a read-write Double dependency property.
            case "DravoNia.UI.Lite.MakeRange.Minimum":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.MakeRange");
                xamlMember = new XamlMember(this, "Minimum", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_592_MakeRange_Minimum;
                xamlMember.Setter = set_592_MakeRange_Minimum;
                break;
            // Maximum of MakeRange is a read-write Double dependency property.
            case "DravoNia.UI.Lite.MakeRange.Maximum":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.MakeRange");
                xamlMember = new XamlMember(this, "Maximum", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_593_MakeRange_Maximum;
                xamlMember.Setter = set_593_MakeRange_Maximum;
                break;
            // Range is read-only, with the type name "DravoNia.Foundation.Range"; only Minimum and
            // Maximum are writable on MakeRange.
            case "DravoNia.UI.Lite.MakeRange.Range":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.MakeRange");
                xamlMember = new XamlMember(this, "Range", "DravoNia.Foundation.Range");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_594_MakeRange_Range;
                xamlMember.SetIsReadOnly();
                break;
            // TouchControlCommand of CardSeriesThumbnailView is a read-write ICommand dependency
            // property.
            case "DravoNia.UI.Desktop.CardSeriesThumbnailView.TouchControlCommand":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Desktop.CardSeriesThumbnailView");
                xamlMember = new XamlMember(this, "TouchControlCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_595_CardSeriesThumbnailView_TouchControlCommand;
                xamlMember.Setter = set_595_CardSeriesThumbnailView_TouchControlCommand;
                break;
            // Stretch of FillBox is a read-write dependency property, kept apart from the Stretch
            // members of the thumbnail views by its key.
            case "DravoNia.UI.Lite.FillBox.Stretch":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FillBox");
                xamlMember = new XamlMember(this, "Stretch", "Windows.UI.Xaml.Media.Stretch");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_596_FillBox_Stretch;
                xamlMember.Setter = set_596_FillBox_Stretch;
                break;
            // ContentSize has the type name "Windows.Foundation.Size" and is a read-write
            // dependency property.
            case "DravoNia.UI.Lite.FillBox.ContentSize":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FillBox");
                xamlMember = new XamlMember(this, "ContentSize", "Windows.Foundation.Size");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_597_FillBox_ContentSize;
                xamlMember.Setter = set_597_FillBox_ContentSize;
                break;
            // TargetSize is also a Size, and is read-write.
            case "DravoNia.UI.Lite.FillBox.TargetSize":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FillBox");
                xamlMember = new XamlMember(this, "TargetSize", "Windows.Foundation.Size");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_598_FillBox_TargetSize;
                xamlMember.Setter = set_598_FillBox_TargetSize;
                break;
            // ClipRect of FillBox is read-only, with a Getter only and the type name
            // "Windows.Foundation.Rect".
            case "DravoNia.UI.Lite.FillBox.ClipRect":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FillBox");
                xamlMember = new XamlMember(this, "ClipRect", "Windows.Foundation.Rect");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_599_FillBox_ClipRect;
                xamlMember.SetIsReadOnly();
                break;
            // ViewTransform is read-only, with the type name
            // "Windows.UI.Xaml.Media.MatrixTransform".
            case "DravoNia.UI.Lite.FillBox.ViewTransform":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FillBox");
                xamlMember = new XamlMember(this, "ViewTransform", "Windows.UI.Xaml.Media.MatrixTransform");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_600_FillBox_ViewTransform;
                xamlMember.SetIsReadOnly();
                break;
            // Text of LiteTextBox is a read-write String dependency property.
            case "DravoNia.UI.Lite.LiteTextBox.Text":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.LiteTextBox");
                xamlMember = new XamlMember(this, "Text", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_601_LiteTextBox_Text;
                xamlMember.Setter = set_601_LiteTextBox_Text;
                break;
            // TextAlignment has the type name "Windows.UI.Xaml.TextAlignment" and is read-write.
            case "DravoNia.UI.Lite.LiteTextBox.TextAlignment":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.LiteTextBox");
                xamlMember = new XamlMember(this, "TextAlignment", "Windows.UI.Xaml.TextAlignment");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_602_LiteTextBox_TextAlignment;
                xamlMember.Setter = set_602_LiteTextBox_TextAlignment;
                break;
            // TextWrapping has the type name "Windows.UI.Xaml.TextWrapping" and is read-write.
            case "DravoNia.UI.Lite.LiteTextBox.TextWrapping":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.LiteTextBox");
                xamlMember = new XamlMember(this, "TextWrapping", "Windows.UI.Xaml.TextWrapping");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_603_LiteTextBox_TextWrapping;
                xamlMember.Setter = set_603_LiteTextBox_TextWrapping;
                break;
            // IsFocusRequested is a read-write Boolean dependency property.
            case "DravoNia.UI.Lite.LiteTextBox.IsFocusRequested":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.LiteTextBox");
                xamlMember = new XamlMember(this, "IsFocusRequested", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_604_LiteTextBox_IsFocusRequested;
                xamlMember.Setter = set_604_LiteTextBox_IsFocusRequested;
                break;
            // LineHeightRatio is a read-write Double dependency property.
            case "DravoNia.UI.Lite.LiteTextBox.LineHeightRatio":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.LiteTextBox");
                xamlMember = new XamlMember(this, "LineHeightRatio", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_605_LiteTextBox_LineHeightRatio;
                xamlMember.Setter = set_605_LiteTextBox_LineHeightRatio;
                break;
            // IsActive of LiteTextBox is a read-write Boolean dependency property.
            case "DravoNia.UI.Lite.LiteTextBox.IsActive":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.LiteTextBox");
                xamlMember = new XamlMember(this, "IsActive", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_606_LiteTextBox_IsActive;
                xamlMember.Setter = set_606_LiteTextBox_IsActive;
                break;
            // HasFocus is the read-only member of LiteTextBox, with a Getter only.
            case "DravoNia.UI.Lite.LiteTextBox.HasFocus":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.LiteTextBox");
                xamlMember = new XamlMember(this, "HasFocus", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_607_LiteTextBox_HasFocus;
                xamlMember.SetIsReadOnly();
                break;
            // SelectionHighlightColor is registered with the Brush type name
            // "Windows.UI.Xaml.Media.Brush" and is a read-write dependency property.
            case "DravoNia.UI.Lite.LiteTextBox.SelectionHighlightColor":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.LiteTextBox");
                xamlMember = new XamlMember(this, "SelectionHighlightColor", "Windows.UI.Xaml.Media.Brush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_608_LiteTextBox_SelectionHighlightColor;
                xamlMember.Setter = set_608_LiteTextBox_SelectionHighlightColor;
                break;
            // Actions of EventTriggerBehavior is read-only and not marked as a dependency
            // property; its type name is "Microsoft.Xaml.Interactivity.ActionCollection".
            case "Microsoft.Xaml.Interactions.Core.EventTriggerBehavior.Actions":
                userType = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.EventTriggerBehavior");
                xamlMember = new XamlMember(this, "Actions", "Microsoft.Xaml.Interactivity.ActionCollection");
                xamlMember.Getter = get_609_EventTriggerBehavior_Actions;
                xamlMember.SetIsReadOnly();
                break;
            // EventName is a plain read-write String.
            case "Microsoft.Xaml.Interactions.Core.EventTriggerBehavior.EventName":
                userType = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.EventTriggerBehavior");
                xamlMember = new XamlMember(this, "EventName", "String");
                xamlMember.Getter = get_610_EventTriggerBehavior_EventName;
                xamlMember.Setter = set_610_EventTriggerBehavior_EventName;
                break;
            // SourceObject is a plain read-write Object.
            case "Microsoft.Xaml.Interactions.Core.EventTriggerBehavior.SourceObject":
                userType = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.EventTriggerBehavior");
                xamlMember = new XamlMember(this, "SourceObject", "Object");
                xamlMember.Getter = get_611_EventTriggerBehavior_SourceObject;
                xamlMember.Setter = set_611_EventTriggerBehavior_SourceObject;
                break;
            // AssociatedObject is read-only, with the type name
            // "Windows.UI.Xaml.DependencyObject".
            case "Microsoft.Xaml.Interactions.Core.EventTriggerBehavior.AssociatedObject":
                userType = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.EventTriggerBehavior");
                xamlMember = new XamlMember(this, "AssociatedObject", "Windows.UI.Xaml.DependencyObject");
                xamlMember.Getter = get_612_EventTriggerBehavior_AssociatedObject;
                xamlMember.SetIsReadOnly();
                break;
            // Command of InvokeCommandAction is a plain read-write ICommand.
            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.Command":
                userType = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                xamlMember = new XamlMember(this, "Command", "System.Windows.Input.ICommand");
                xamlMember.Getter = get_613_InvokeCommandAction_Command;
                xamlMember.Setter = set_613_InvokeCommandAction_Command;
                break;
            // CommandParameter is a plain read-write Object.
            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.CommandParameter":
                userType = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                xamlMember = new XamlMember(this, "CommandParameter", "Object");
                xamlMember.Getter = get_614_InvokeCommandAction_CommandParameter;
                xamlMember.Setter = set_614_InvokeCommandAction_CommandParameter;
                break;
            // InputConverter has the type name "Windows.UI.Xaml.Data.IValueConverter" and is plain
            // and read-write.
            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.InputConverter":
                userType = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                xamlMember = new XamlMember(this, "InputConverter", "Windows.UI.Xaml.Data.IValueConverter");
                xamlMember.Getter = get_615_InvokeCommandAction_InputConverter;
                xamlMember.Setter = set_615_InvokeCommandAction_InputConverter;
                break;
            // InputConverterParameter is a plain read-write Object.
            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.InputConverterParameter":
                userType = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                xamlMember = new XamlMember(this, "InputConverterParameter", "Object");
                xamlMember.Getter = get_616_InvokeCommandAction_InputConverterParameter;
                xamlMember.Setter = set_616_InvokeCommandAction_InputConverterParameter;
                break;
            // InputConverterLanguage is a plain read-write String.
            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.InputConverterLanguage":
                userType = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                xamlMember = new XamlMember(this, "InputConverterLanguage", "String");
                xamlMember.Getter = get_617_InvokeCommandAction_InputConverterLanguage;
                xamlMember.Setter = set_617_InvokeCommandAction_InputConverterLanguage;
                break;
            // TargetObject of CallMethodAction is a plain read-write Object.
            case "Microsoft.Xaml.Interactions.Core.CallMethodAction.TargetObject":
                userType = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.CallMethodAction");
                xamlMember = new XamlMember(this, "TargetObject", "Object");
                xamlMember.Getter = get_618_CallMethodAction_TargetObject;
                xamlMember.Setter = set_618_CallMethodAction_TargetObject;
                break;
            // MethodName of CallMethodAction is a plain read-write String.
            case "Microsoft.Xaml.Interactions.Core.CallMethodAction.MethodName":
                userType = (XamlUserType)GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.CallMethodAction");
                xamlMember = new XamlMember(this, "MethodName", "String");
                xamlMember.Getter = get_619_CallMethodAction_MethodName;
                xamlMember.Setter = set_619_CallMethodAction_MethodName;
                break;
            // Foreground of TextCardTemplate has the type name
            // "Windows.UI.Xaml.Media.SolidColorBrush", narrower than Brush. It is a read-write
            // dependency property.
            case "QuataTix.ViewModels.Edit.TextCardTemplate.Foreground":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.ViewModels.Edit.TextCardTemplate");
                xamlMember = new XamlMember(this, "Foreground", "Windows.UI.Xaml.Media.SolidColorBrush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_620_TextCardTemplate_Foreground;
                xamlMember.Setter = set_620_TextCardTemplate_Foreground;
                break;
            // Background is also a SolidColorBrush, and is read-write.
            case "QuataTix.ViewModels.Edit.TextCardTemplate.Background":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.ViewModels.Edit.TextCardTemplate");
                xamlMember = new XamlMember(this, "Background", "Windows.UI.Xaml.Media.SolidColorBrush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_621_TextCardTemplate_Background;
                xamlMember.Setter = set_621_TextCardTemplate_Background;
                break;
            // LeftTemplate opens the five DataTemplate members of
            // HorizontalAlignmentTemplateSelector, all plain read-write properties.
            case "QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector.LeftTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector");
                xamlMember = new XamlMember(this, "LeftTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_622_HorizontalAlignmentTemplateSelector_LeftTemplate;
                xamlMember.Setter = set_622_HorizontalAlignmentTemplateSelector_LeftTemplate;
                break;
            // CenterTemplate; VerticalAlignmentTemplateSelector has one of the same name under its
            // own key.
            case "QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector.CenterTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector");
                xamlMember = new XamlMember(this, "CenterTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_623_HorizontalAlignmentTemplateSelector_CenterTemplate;
                xamlMember.Setter = set_623_HorizontalAlignmentTemplateSelector_CenterTemplate;
                break;
            // RightTemplate is plain and read-write.
            case "QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector.RightTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector");
                xamlMember = new XamlMember(this, "RightTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_624_HorizontalAlignmentTemplateSelector_RightTemplate;
                xamlMember.Setter = set_624_HorizontalAlignmentTemplateSelector_RightTemplate;
                break;
            // UnknownTemplate of this selector is plain and read-write.
            case "QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector.UnknownTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector");
                xamlMember = new XamlMember(this, "UnknownTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_625_HorizontalAlignmentTemplateSelector_UnknownTemplate;
                xamlMember.Setter = set_625_HorizontalAlignmentTemplateSelector_UnknownTemplate;
                break;
            // StretchTemplate is plain and read-write.
            case "QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector.StretchTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.HorizontalAlignmentTemplateSelector");
                xamlMember = new XamlMember(this, "StretchTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_626_HorizontalAlignmentTemplateSelector_StretchTemplate;
                xamlMember.Setter = set_626_HorizontalAlignmentTemplateSelector_StretchTemplate;
                break;
            // TopTemplate opens the five members of VerticalAlignmentTemplateSelector, again plain
            // read-write DataTemplates.
            case "QuataTix.Views.Controls.VerticalAlignmentTemplateSelector.TopTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.VerticalAlignmentTemplateSelector");
                xamlMember = new XamlMember(this, "TopTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_627_VerticalAlignmentTemplateSelector_TopTemplate;
                xamlMember.Setter = set_627_VerticalAlignmentTemplateSelector_TopTemplate;
                break;
            // CenterTemplate of VerticalAlignmentTemplateSelector is plain and read-write.
            case "QuataTix.Views.Controls.VerticalAlignmentTemplateSelector.CenterTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.VerticalAlignmentTemplateSelector");
                xamlMember = new XamlMember(this, "CenterTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_628_VerticalAlignmentTemplateSelector_CenterTemplate;
                xamlMember.Setter = set_628_VerticalAlignmentTemplateSelector_CenterTemplate;
                break;
            // BottomTemplate is plain and read-write.
            case "QuataTix.Views.Controls.VerticalAlignmentTemplateSelector.BottomTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.VerticalAlignmentTemplateSelector");
                xamlMember = new XamlMember(this, "BottomTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_629_VerticalAlignmentTemplateSelector_BottomTemplate;
                xamlMember.Setter = set_629_VerticalAlignmentTemplateSelector_BottomTemplate;
                break;
            // UnknownTemplate is plain and read-write.
            case "QuataTix.Views.Controls.VerticalAlignmentTemplateSelector.UnknownTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.VerticalAlignmentTemplateSelector");
                xamlMember = new XamlMember(this, "UnknownTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_630_VerticalAlignmentTemplateSelector_UnknownTemplate;
                xamlMember.Setter = set_630_VerticalAlignmentTemplateSelector_UnknownTemplate;
                break;
            // StretchTemplate is plain and read-write.
            case "QuataTix.Views.Controls.VerticalAlignmentTemplateSelector.StretchTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.VerticalAlignmentTemplateSelector");
                xamlMember = new XamlMember(this, "StretchTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_631_VerticalAlignmentTemplateSelector_StretchTemplate;
                xamlMember.Setter = set_631_VerticalAlignmentTemplateSelector_StretchTemplate;
                break;
            // Brushes uses the C#-style generic type name
            // "System.Collections.Generic.List<Windows.UI.Xaml.Media.Brush>" and is a plain
            // read-write property.
            case "DravoNia.UI.Lite.BrushList.Brushes":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.BrushList");
                xamlMember = new XamlMember(this, "Brushes", "System.Collections.Generic.List<Windows.UI.Xaml.Media.Brush>");
                xamlMember.Getter = get_632_BrushList_Brushes;
                xamlMember.Setter = set_632_BrushList_Brushes;
                break;
            // Styles of StyleList uses the same generic naming form, for a List of Style.
            case "DravoNia.UI.Lite.StyleList.Styles":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.StyleList");
                xamlMember = new XamlMember(this, "Styles", "System.Collections.Generic.List<Windows.UI.Xaml.Style>");
                xamlMember.Getter = get_633_StyleList_Styles;
                xamlMember.Setter = set_633_StyleList_Styles;
                break;
            // ClipRect of VerticalScrollViewer has a Setter, unlike the read-only ClipRect of
            // FillBox.
            case "DravoNia.UI.Lite.VerticalScrollViewer.ClipRect":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.VerticalScrollViewer");
                xamlMember = new XamlMember(this, "ClipRect", "Windows.Foundation.Rect");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_634_VerticalScrollViewer_ClipRect;
                xamlMember.Setter = set_634_VerticalScrollViewer_ClipRect;
                break;
            // ScrollableHeight is a read-only Double dependency property.
            case "DravoNia.UI.Lite.VerticalScrollViewer.ScrollableHeight":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.VerticalScrollViewer");
                xamlMember = new XamlMember(this, "ScrollableHeight", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_635_VerticalScrollViewer_ScrollableHeight;
                xamlMember.SetIsReadOnly();
                break;
            // ComputedVerticalScrollBarVisibility is read-only, with the type name
            // "Windows.UI.Xaml.Visibility".
            case "DravoNia.UI.Lite.VerticalScrollViewer.ComputedVerticalScrollBarVisibility":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.VerticalScrollViewer");
                xamlMember = new XamlMember(this, "ComputedVerticalScrollBarVisibility", "Windows.UI.Xaml.Visibility");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_636_VerticalScrollViewer_ComputedVerticalScrollBarVisibility;
                xamlMember.SetIsReadOnly();
                break;
            // ViewportHeight is a read-only Double dependency property.
            case "DravoNia.UI.Lite.VerticalScrollViewer.ViewportHeight":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.VerticalScrollViewer");
                xamlMember = new XamlMember(this, "ViewportHeight", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_637_VerticalScrollViewer_ViewportHeight;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.Lite.MakeRect.X":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.MakeRect");
                xamlMember = new XamlMember(this, "X", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_638_MakeRect_X;
                xamlMember.Setter = set_638_MakeRect_X;
                break;
            case "DravoNia.UI.Lite.MakeRect.Y":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.MakeRect");
                xamlMember = new XamlMember(this, "Y", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_639_MakeRect_Y;
                xamlMember.Setter = set_639_MakeRect_Y;
                break;
            // Width of MakeRect is a read-write Double dependency property.
            case "DravoNia.UI.Lite.MakeRect.Width":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.MakeRect");
                xamlMember = new XamlMember(this, "Width", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_640_MakeRect_Width;
                xamlMember.Setter = set_640_MakeRect_Width;
                break;
            // Height of MakeRect is a read-write Double dependency property.
            case "DravoNia.UI.Lite.MakeRect.Height":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.MakeRect");
                xamlMember = new XamlMember(this, "Height", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_641_MakeRect_Height;
                xamlMember.Setter = set_641_MakeRect_Height;
                break;
            // Rect of MakeRect is read-only, with the type name "Windows.Foundation.Rect"; the
            // other MakeRect members are writable.
            case "DravoNia.UI.Lite.MakeRect.Rect":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.MakeRect");
                xamlMember = new XamlMember(this, "Rect", "Windows.Foundation.Rect");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_642_MakeRect_Rect;
                xamlMember.SetIsReadOnly();
                break;
            // ContentLocation of SlideInPanel has the type name
            // "DravoNia.UI.Lite.SlideInPanelContentLocation" and is read-write.
            case "DravoNia.UI.Lite.SlideInPanel.ContentLocation":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.SlideInPanel");
                xamlMember = new XamlMember(this, "ContentLocation", "DravoNia.UI.Lite.SlideInPanelContentLocation");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_643_SlideInPanel_ContentLocation;
                xamlMember.Setter = set_643_SlideInPanel_ContentLocation;
                break;
            // OnSlideInCompletedCommand is a read-write ICommand dependency property.
            case "DravoNia.UI.Lite.SlideInPanel.OnSlideInCompletedCommand":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.SlideInPanel");
                xamlMember = new XamlMember(this, "OnSlideInCompletedCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_644_SlideInPanel_OnSlideInCompletedCommand;
                xamlMember.Setter = set_644_SlideInPanel_OnSlideInCompletedCommand;
                break;
            // SlideOutContent is Object-typed and read-write.
            case "DravoNia.UI.Lite.SlideInPanel.SlideOutContent":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.SlideInPanel");
                xamlMember = new XamlMember(this, "SlideOutContent", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_645_SlideInPanel_SlideOutContent;
                xamlMember.Setter = set_645_SlideInPanel_SlideOutContent;
                break;
            // InTransition is a Boolean dependency property with both accessors.
            case "DravoNia.UI.Lite.SlideInPanel.InTransition":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.SlideInPanel");
                xamlMember = new XamlMember(this, "InTransition", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_646_SlideInPanel_InTransition;
                xamlMember.Setter = set_646_SlideInPanel_InTransition;
                break;
            // PullingX is read-only, with a Getter only.
            case "DravoNia.UI.Lite.SlideInPanel.PullingX":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.SlideInPanel");
                xamlMember = new XamlMember(this, "PullingX", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_647_SlideInPanel_PullingX;
                xamlMember.SetIsReadOnly();
                break;
            // SlideOutContentOffsetX is read-only as well.
            case "DravoNia.UI.Lite.SlideInPanel.SlideOutContentOffsetX":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.SlideInPanel");
                xamlMember = new XamlMember(this, "SlideOutContentOffsetX", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_648_SlideInPanel_SlideOutContentOffsetX;
                xamlMember.SetIsReadOnly();
                break;
            // IsActive of DXTrajectoryPointerView is a read-write Boolean dependency property.
            case "DravoNia.UI.DX.DXTrajectoryPointerView.IsActive":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXTrajectoryPointerView");
                xamlMember = new XamlMember(this, "IsActive", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_649_DXTrajectoryPointerView_IsActive;
                xamlMember.Setter = set_649_DXTrajectoryPointerView_IsActive;
                break;
            // Source is Object-typed and read-write.
            case "DravoNia.UI.DX.DXTrajectoryPointerView.Source":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXTrajectoryPointerView");
                xamlMember = new XamlMember(this, "Source", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_650_DXTrajectoryPointerView_Source;
                xamlMember.Setter = set_650_DXTrajectoryPointerView_Source;
                break;
            // BufferingSeconds is a read-write Double dependency property.
            case "DravoNia.UI.DX.DXTrajectoryPointerView.BufferingSeconds":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXTrajectoryPointerView");
                xamlMember = new XamlMember(this, "BufferingSeconds", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_651_DXTrajectoryPointerView_BufferingSeconds;
                xamlMember.Setter = set_651_DXTrajectoryPointerView_BufferingSeconds;
                break;
            // RenderPanel here is writable, with the type name "DravoNiaDX.DXVSyncPanel";
            // DXVSyncView.RenderPanel, of the same type, is read-only.
            case "DravoNia.UI.DX.DXTrajectoryPointerView.RenderPanel":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXTrajectoryPointerView");
                xamlMember = new XamlMember(this, "RenderPanel", "DravoNiaDX.DXVSyncPanel");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_652_DXTrajectoryPointerView_RenderPanel;
                xamlMember.Setter = set_652_DXTrajectoryPointerView_RenderPanel;
                break;
            // ClipRect of DXTrajectoryPointerView is read-only, with a Getter only.
            case "DravoNia.UI.DX.DXTrajectoryPointerView.ClipRect":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXTrajectoryPointerView");
                xamlMember = new XamlMember(this, "ClipRect", "Windows.Foundation.Rect");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_653_DXTrajectoryPointerView_ClipRect;
                xamlMember.SetIsReadOnly();
                break;
            // BottomPadding of ScreenReceiverView is a plain read-write Double.
            case "QuataTix.Views.Controls.ScreenReceiverView.BottomPadding":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.ScreenReceiverView");
                xamlMember = new XamlMember(this, "BottomPadding", "Double");
                xamlMember.Getter = get_654_ScreenReceiverView_BottomPadding;
                xamlMember.Setter = set_654_ScreenReceiverView_BottomPadding;
                break;
            // BottomPaddingForPlayer is a plain read-write Double.
            case "QuataTix.Views.Controls.ScreenReceiverView.BottomPaddingForPlayer":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.ScreenReceiverView");
                xamlMember = new XamlMember(this, "BottomPaddingForPlayer", "Double");
                xamlMember.Getter = get_655_ScreenReceiverView_BottomPaddingForPlayer;
                xamlMember.Setter = set_655_ScreenReceiverView_BottomPaddingForPlayer;
                break;
            // UnknownTemplate of SelectNotePageTemplateSelector is plain and read-write.
            case "QuataTix.Views.Controls.SelectNotePageTemplateSelector.UnknownTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SelectNotePageTemplateSelector");
                xamlMember = new XamlMember(this, "UnknownTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_656_SelectNotePageTemplateSelector_UnknownTemplate;
                xamlMember.Setter = set_656_SelectNotePageTemplateSelector_UnknownTemplate;
                break;
            // ListPageContentTemplate is plain and read-write.
            case "QuataTix.Views.Controls.SelectNotePageTemplateSelector.ListPageContentTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SelectNotePageTemplateSelector");
                xamlMember = new XamlMember(this, "ListPageContentTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_657_SelectNotePageTemplateSelector_ListPageContentTemplate;
                xamlMember.Setter = set_657_SelectNotePageTemplateSelector_ListPageContentTemplate;
                break;
            // NoteListTemplate is plain and read-write.
            case "QuataTix.Views.Controls.SelectNotePageTemplateSelector.NoteListTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SelectNotePageTemplateSelector");
                xamlMember = new XamlMember(this, "NoteListTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_658_SelectNotePageTemplateSelector_NoteListTemplate;
                xamlMember.Setter = set_658_SelectNotePageTemplateSelector_NoteListTemplate;
                break;
            // OwnCourseListTemplate is plain and read-write.
            case "QuataTix.Views.Controls.SelectNotePageTemplateSelector.OwnCourseListTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SelectNotePageTemplateSelector");
                xamlMember = new XamlMember(this, "OwnCourseListTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_659_SelectNotePageTemplateSelector_OwnCourseListTemplate;
                xamlMember.Setter = set_659_SelectNotePageTemplateSelector_OwnCourseListTemplate;
                break;
            // InitialText of TextValidator is a read-write String dependency property.
            case "QuataTix.Converters.TextValidator.InitialText":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Converters.TextValidator");
                xamlMember = new XamlMember(this, "InitialText", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_660_TextValidator_InitialText;
                xamlMember.Setter = set_660_TextValidator_InitialText;
                break;
            // ShouldChanged is read-only, so InitialText is the only writable TextValidator member
            // here.
            case "QuataTix.Converters.TextValidator.ShouldChanged":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Converters.TextValidator");
                xamlMember = new XamlMember(this, "ShouldChanged", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_661_TextValidator_ShouldChanged;
                xamlMember.SetIsReadOnly();
                break;
            case "Bing.Maps.Directions.ItineraryItemDataSource.Index":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.ItineraryItemDataSource");
                xamlMember = new XamlMember(this, "Index", "UInt32");
                xamlMember.Setter = set_848_ItineraryItemDataSource_Index;
                break;
            // RouteLegIndex of ItineraryItemDataSource has the type name "UInt32" and is a plain
            // read-write property.
            case "Bing.Maps.Directions.ItineraryItemDataSource.RouteLegIndex":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.ItineraryItemDataSource");
                xamlMember = new XamlMember(this, "RouteLegIndex", "UInt32");
                xamlMember.Getter = get_849_ItineraryItemDataSource_RouteLegIndex;
                xamlMember.Setter = set_849_ItineraryItemDataSource_RouteLegIndex;
                break;
            // TransitStop is a plain read-write String.
            case "Bing.Maps.Directions.ItineraryItemDataSource.TransitStop":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.ItineraryItemDataSource");
                xamlMember = new XamlMember(this, "TransitStop", "String");
                xamlMember.Getter = get_850_ItineraryItemDataSource_TransitStop;
                xamlMember.Setter = set_850_ItineraryItemDataSource_TransitStop;
                break;
            // TransitDepartureTime has the type String, not a time type, and is plain and
            // read-write.
            case "Bing.Maps.Directions.ItineraryItemDataSource.TransitDepartureTime":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.ItineraryItemDataSource");
                xamlMember = new XamlMember(this, "TransitDepartureTime", "String");
                xamlMember.Getter = get_851_ItineraryItemDataSource_TransitDepartureTime;
                xamlMember.Setter = set_851_ItineraryItemDataSource_TransitDepartureTime;
                break;
            // TransitArrivalTime is also typed String.
            case "Bing.Maps.Directions.ItineraryItemDataSource.TransitArrivalTime":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.ItineraryItemDataSource");
                xamlMember = new XamlMember(this, "TransitArrivalTime", "String");
                xamlMember.Getter = get_852_ItineraryItemDataSource_TransitArrivalTime;
                xamlMember.Setter = set_852_ItineraryItemDataSource_TransitArrivalTime;
                break;
            // TransitArrivalInstructionHeader is a plain read-write String.
            case "Bing.Maps.Directions.ItineraryItemDataSource.TransitArrivalInstructionHeader":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.ItineraryItemDataSource");
                xamlMember = new XamlMember(this, "TransitArrivalInstructionHeader", "String");
                xamlMember.Getter = get_853_ItineraryItemDataSource_TransitArrivalInstructionHeader;
                xamlMember.Setter = set_853_ItineraryItemDataSource_TransitArrivalInstructionHeader;
                break;
            // TransitArrivalInstruction is a plain read-write String.
            case "Bing.Maps.Directions.ItineraryItemDataSource.TransitArrivalInstruction":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.ItineraryItemDataSource");
                xamlMember = new XamlMember(this, "TransitArrivalInstruction", "String");
                xamlMember.Getter = get_854_ItineraryItemDataSource_TransitArrivalInstruction;
                xamlMember.Setter = set_854_ItineraryItemDataSource_TransitArrivalInstruction;
                break;
            // TransitInstructionHeader is a plain read-write String.
            case "Bing.Maps.Directions.ItineraryItemDataSource.TransitInstructionHeader":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.ItineraryItemDataSource");
                xamlMember = new XamlMember(this, "TransitInstructionHeader", "String");
                xamlMember.Getter = get_855_ItineraryItemDataSource_TransitInstructionHeader;
                xamlMember.Setter = set_855_ItineraryItemDataSource_TransitInstructionHeader;
                break;
            // DisplayIndex has the type String, not a number type.
            case "Bing.Maps.Directions.ItineraryItemDataSource.DisplayIndex":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.ItineraryItemDataSource");
                xamlMember = new XamlMember(this, "DisplayIndex", "String");
                xamlMember.Getter = get_856_ItineraryItemDataSource_DisplayIndex;
                xamlMember.Setter = set_856_ItineraryItemDataSource_DisplayIndex;
                break;
            // Instruction is a plain read-write String.
            case "Bing.Maps.Directions.ItineraryItemDataSource.Instruction":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.ItineraryItemDataSource");
                xamlMember = new XamlMember(this, "Instruction", "String");
                xamlMember.Getter = get_857_ItineraryItemDataSource_Instruction;
                xamlMember.Setter = set_857_ItineraryItemDataSource_Instruction;
                break;
            // Distance is typed String as well.
            case "Bing.Maps.Directions.ItineraryItemDataSource.Distance":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.ItineraryItemDataSource");
                xamlMember = new XamlMember(this, "Distance", "String");
                xamlMember.Getter = get_858_ItineraryItemDataSource_Distance;
                xamlMember.Setter = set_858_ItineraryItemDataSource_Distance;
                break;
            // Items is read-only and uses the backtick arity form
            // "Windows.Foundation.Collections.IObservableVector`1<Object>", unlike the C#-style
            // generic names of BrushList and StyleList.
            case "Bing.Maps.Directions.RouteLegDataSource.Items":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.RouteLegDataSource");
                xamlMember = new XamlMember(this, "Items", "Windows.Foundation.Collections.IObservableVector`1<Object>");
                xamlMember.Getter = get_859_RouteLegDataSource_Items;
                xamlMember.SetIsReadOnly();
                break;
            // AutomationName of RouteLegDataSource is a plain read-write String.
            case "Bing.Maps.Directions.RouteLegDataSource.AutomationName":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.RouteLegDataSource");
                xamlMember = new XamlMember(this, "AutomationName", "String");
                xamlMember.Getter = get_860_RouteLegDataSource_AutomationName;
                xamlMember.Setter = set_860_RouteLegDataSource_AutomationName;
                break;
            // Header is a plain read-write String.
            case "Bing.Maps.Directions.RouteLegDataSource.Header":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.RouteLegDataSource");
                xamlMember = new XamlMember(this, "Header", "String");
                xamlMember.Getter = get_861_RouteLegDataSource_Header;
                xamlMember.Setter = set_861_RouteLegDataSource_Header;
                break;
            // AutomationName of TransitRouteDataSource is kept apart from RouteLegDataSource's by
            // its key.
            case "Bing.Maps.Directions.TransitRouteDataSource.AutomationName":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.TransitRouteDataSource");
                xamlMember = new XamlMember(this, "AutomationName", "String");
                xamlMember.Getter = get_862_TransitRouteDataSource_AutomationName;
                xamlMember.Setter = set_862_TransitRouteDataSource_AutomationName;
                break;
            // Icon has the type String and is plain and read-write.
            case "Bing.Maps.Directions.TransitRouteDataSource.Icon":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.TransitRouteDataSource");
                xamlMember = new XamlMember(this, "Icon", "String");
                xamlMember.Getter = get_863_TransitRouteDataSource_Icon;
                xamlMember.Setter = set_863_TransitRouteDataSource_Icon;
                break;
            // Summary is a plain read-write String.
            case "Bing.Maps.Directions.TransitRouteDataSource.Summary":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.TransitRouteDataSource");
                xamlMember = new XamlMember(this, "Summary", "String");
                xamlMember.Getter = get_864_TransitRouteDataSource_Summary;
                xamlMember.Setter = set_864_TransitRouteDataSource_Summary;
                break;
            // RouteLegHeaderItemTemplate opens the seven DataTemplate members of
            // RouteLegDataTemplateSelector, all plain and read-write.
            case "Bing.Maps.Directions.RouteLegDataTemplateSelector.RouteLegHeaderItemTemplate":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.RouteLegDataTemplateSelector");
                xamlMember = new XamlMember(this, "RouteLegHeaderItemTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_865_RouteLegDataTemplateSelector_RouteLegHeaderItemTemplate;
                xamlMember.Setter = set_865_RouteLegDataTemplateSelector_RouteLegHeaderItemTemplate;
                break;
            // GroupRouteLegHeaderItemTemplate is plain and read-write.
            case "Bing.Maps.Directions.RouteLegDataTemplateSelector.GroupRouteLegHeaderItemTemplate":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.RouteLegDataTemplateSelector");
                xamlMember = new XamlMember(this, "GroupRouteLegHeaderItemTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_866_RouteLegDataTemplateSelector_GroupRouteLegHeaderItemTemplate;
                xamlMember.Setter = set_866_RouteLegDataTemplateSelector_GroupRouteLegHeaderItemTemplate;
                break;
            // WalkItineraryItemTemplate is plain and read-write.
            case "Bing.Maps.Directions.RouteLegDataTemplateSelector.WalkItineraryItemTemplate":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.RouteLegDataTemplateSelector");
                xamlMember = new XamlMember(this, "WalkItineraryItemTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_867_RouteLegDataTemplateSelector_WalkItineraryItemTemplate;
                xamlMember.Setter = set_867_RouteLegDataTemplateSelector_WalkItineraryItemTemplate;
                break;
            // TransitWaypointTemplate is plain and read-write.
            case "Bing.Maps.Directions.RouteLegDataTemplateSelector.TransitWaypointTemplate":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.RouteLegDataTemplateSelector");
                xamlMember = new XamlMember(this, "TransitWaypointTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_868_RouteLegDataTemplateSelector_TransitWaypointTemplate;
                xamlMember.Setter = set_868_RouteLegDataTemplateSelector_TransitWaypointTemplate;
                break;
            // TransitItineraryItemTemplate is plain and read-write.
            case "Bing.Maps.Directions.RouteLegDataTemplateSelector.TransitItineraryItemTemplate":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.RouteLegDataTemplateSelector");
                xamlMember = new XamlMember(this, "TransitItineraryItemTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_869_RouteLegDataTemplateSelector_TransitItineraryItemTemplate;
                xamlMember.Setter = set_869_RouteLegDataTemplateSelector_TransitItineraryItemTemplate;
                break;
            // ItineraryItemTemplate is plain and read-write.
            case "Bing.Maps.Directions.RouteLegDataTemplateSelector.ItineraryItemTemplate":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.RouteLegDataTemplateSelector");
                xamlMember = new XamlMember(this, "ItineraryItemTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_870_RouteLegDataTemplateSelector_ItineraryItemTemplate;
                xamlMember.Setter = set_870_RouteLegDataTemplateSelector_ItineraryItemTemplate;
                break;
            // WaypointTemplate is the last template of this selector.
            case "Bing.Maps.Directions.RouteLegDataTemplateSelector.WaypointTemplate":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.RouteLegDataTemplateSelector");
                xamlMember = new XamlMember(this, "WaypointTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_871_RouteLegDataTemplateSelector_WaypointTemplate;
                xamlMember.Setter = set_871_RouteLegDataTemplateSelector_WaypointTemplate;
                break;
            // UnSelectableStyle of DirectionsContainerSelector is a plain read-write Style.
            case "Bing.Maps.Directions.DirectionsContainerSelector.UnSelectableStyle":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.DirectionsContainerSelector");
                xamlMember = new XamlMember(this, "UnSelectableStyle", "Windows.UI.Xaml.Style");
                xamlMember.Getter = get_872_DirectionsContainerSelector_UnSelectableStyle;
                xamlMember.Setter = set_872_DirectionsContainerSelector_UnSelectableStyle;
                break;
            // SelectableStyle is a plain read-write Style.
            case "Bing.Maps.Directions.DirectionsContainerSelector.SelectableStyle":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.DirectionsContainerSelector");
                xamlMember = new XamlMember(this, "SelectableStyle", "Windows.UI.Xaml.Style");
                xamlMember.Getter = get_873_DirectionsContainerSelector_SelectableStyle;
                xamlMember.Setter = set_873_DirectionsContainerSelector_SelectableStyle;
                break;
            // Type of Warning is read-only, with the type name "Bing.Maps.Directions.WarningType";
            // all three Warning members have Getters only.
            case "Bing.Maps.Directions.Warning.Type":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.Warning");
                xamlMember = new XamlMember(this, "Type", "Bing.Maps.Directions.WarningType");
                xamlMember.Getter = get_874_Warning_Type;
                xamlMember.SetIsReadOnly();
                break;
            // Severity is read-only, with the type name "Bing.Maps.Directions.WarningSeverity".
            case "Bing.Maps.Directions.Warning.Severity":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.Warning");
                xamlMember = new XamlMember(this, "Severity", "Bing.Maps.Directions.WarningSeverity");
                xamlMember.Getter = get_875_Warning_Severity;
                xamlMember.SetIsReadOnly();
                break;
            // Message is a read-only String.
            case "Bing.Maps.Directions.Warning.Message":
                userType = (XamlUserType)GetXamlTypeByName("Bing.Maps.Directions.Warning");
                xamlMember = new XamlMember(this, "Message", "String");
                xamlMember.Getter = get_876_Warning_Message;
                xamlMember.SetIsReadOnly();
                break;
            // Generation of DXInkLayer is an Int64; every DXInkLayer member here is read-only.
            case "DravoNiaDX.DXInkLayer.Generation":
                userType = (XamlUserType)GetXamlTypeByName("DravoNiaDX.DXInkLayer");
                xamlMember = new XamlMember(this, "Generation", "Int64");
                xamlMember.Getter = get_877_DXInkLayer_Generation;
                xamlMember.SetIsReadOnly();
                break;
            // Size is a read-only "Windows.Foundation.Size".
            case "DravoNiaDX.DXInkLayer.Size":
                userType = (XamlUserType)GetXamlTypeByName("DravoNiaDX.DXInkLayer");
                xamlMember = new XamlMember(this, "Size", "Windows.Foundation.Size");
                xamlMember.Getter = get_878_DXInkLayer_Size;
                xamlMember.SetIsReadOnly();
                break;
            // Opacity is a read-only Double.
            case "DravoNiaDX.DXInkLayer.Opacity":
                userType = (XamlUserType)GetXamlTypeByName("DravoNiaDX.DXInkLayer");
                xamlMember = new XamlMember(this, "Opacity", "Double");
                xamlMember.Getter = get_879_DXInkLayer_Opacity;
                xamlMember.SetIsReadOnly();
                break;
            // IsDrawSuspending is the only DXInkLayer member marked as a dependency property, and
            // it is still read-only.
            case "DravoNiaDX.DXInkLayer.IsDrawSuspending":
                userType = (XamlUserType)GetXamlTypeByName("DravoNiaDX.DXInkLayer");
                xamlMember = new XamlMember(this, "IsDrawSuspending", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_880_DXInkLayer_IsDrawSuspending;
                xamlMember.SetIsReadOnly();
                break;
            // CanErase is a read-only Boolean.
            case "DravoNiaDX.DXInkLayer.CanErase":
                userType = (XamlUserType)GetXamlTypeByName("DravoNiaDX.DXInkLayer");
                xamlMember = new XamlMember(this, "CanErase", "Boolean");
                xamlMember.Getter = get_881_DXInkLayer_CanErase;
                xamlMember.SetIsReadOnly();
                break;
            // CanRedo is a read-only Boolean.
            case "DravoNiaDX.DXInkLayer.CanRedo":
                userType = (XamlUserType)GetXamlTypeByName("DravoNiaDX.DXInkLayer");
                xamlMember = new XamlMember(this, "CanRedo", "Boolean");
                xamlMember.Getter = get_882_DXInkLayer_CanRedo;
                xamlMember.SetIsReadOnly();
                break;
            // CanUndo is a read-only Boolean.
            case "DravoNiaDX.DXInkLayer.CanUndo":
                userType = (XamlUserType)GetXamlTypeByName("DravoNiaDX.DXInkLayer");
                xamlMember = new XamlMember(this, "CanUndo", "Boolean");
                xamlMember.Getter = get_883_DXInkLayer_CanUndo;
                xamlMember.SetIsReadOnly();
                break;
            // ViewMode of CompatListView is read-write; its Setter casts the value to
            // CompatListViewMode before assigning it.
            case "DravoNia.Compat.CompatListView.ViewMode":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.Compat.CompatListView");
                xamlMember = new XamlMember(this, "ViewMode", "DravoNia.Compat.CompatListViewMode");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_884_CompatListView_ViewMode;
                xamlMember.Setter = set_884_CompatListView_ViewMode;
                break;
            // ItemClickCommand of CompatListView: the Setter casts to ICommand, so null is
            // accepted and an object that does not implement ICommand throws InvalidCastException.
            case "DravoNia.Compat.CompatListView.ItemClickCommand":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.Compat.CompatListView");
                xamlMember = new XamlMember(this, "ItemClickCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_885_CompatListView_ItemClickCommand;
                xamlMember.Setter = set_885_CompatListView_ItemClickCommand;
                break;
            // ItemDeleteCommand follows the same cast rule as ItemClickCommand.
            case "DravoNia.Compat.CompatListView.ItemDeleteCommand":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.Compat.CompatListView");
                xamlMember = new XamlMember(this, "ItemDeleteCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_886_CompatListView_ItemDeleteCommand;
                xamlMember.Setter = set_886_CompatListView_ItemDeleteCommand;
                break;
            // ViewModel of MaterialThumbnailRect has the interface type
            // "QuataTix.ViewModels.DataExchange.IMaterialBoxItemViewModel"; the Setter accepts any
            // object implementing it, and null.
            case "QuataTix.Views.Controls.MaterialThumbnailRect.ViewModel":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.MaterialThumbnailRect");
                xamlMember = new XamlMember(this, "ViewModel", "QuataTix.ViewModels.DataExchange.IMaterialBoxItemViewModel");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_887_MaterialThumbnailRect_ViewModel;
                xamlMember.Setter = set_887_MaterialThumbnailRect_ViewModel;
                break;
            // IsItemsLoading of DesktopView: the Setter unboxes to bool, so the value must be a
            // boxed Boolean.
            case "DravoNia.UI.Desktop.DesktopView.IsItemsLoading":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Desktop.DesktopView");
                xamlMember = new XamlMember(this, "IsItemsLoading", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_888_DesktopView_IsItemsLoading;
                xamlMember.Setter = set_888_DesktopView_IsItemsLoading;
                break;
            // Value1 of BooleanOr; Value2 follows, and Result sits under a separate key further
            // down.
            case "DravoNia.UI.Lite.BooleanOr.Value1":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.BooleanOr");
                xamlMember = new XamlMember(this, "Value1", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_889_BooleanOr_Value1;
                xamlMember.Setter = set_889_BooleanOr_Value1;
                break;
            // Value2 of BooleanOr is read-write and is unboxed to bool by its Setter.
            case "DravoNia.UI.Lite.BooleanOr.Value2":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.BooleanOr");
                xamlMember = new XamlMember(this, "Value2", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_890_BooleanOr_Value2;
                xamlMember.Setter = set_890_BooleanOr_Value2;
                break;
            // Label of CommunicationButton is a String that the Setter casts without conversion,
            // so a non-string value throws InvalidCastException.
            case "QuataTix.Views.Controls.CommunicationButton.Label":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.CommunicationButton");
                xamlMember = new XamlMember(this, "Label", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_891_CommunicationButton_Label;
                xamlMember.Setter = set_891_CommunicationButton_Label;
                break;
            // AllowSending is a Boolean dependency property, unboxed to bool by its Setter.
            case "QuataTix.Views.Controls.CommunicationButton.AllowSending":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.CommunicationButton");
                xamlMember = new XamlMember(this, "AllowSending", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1801_CommunicationButton_AllowSending;
                xamlMember.Setter = set_1801_CommunicationButton_AllowSending;
                break;
            // UnreadCount is Int32: the Setter unboxes to int, so a boxed long or double throws
            // InvalidCastException.
            case "QuataTix.Views.Controls.CommunicationButton.UnreadCount":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.CommunicationButton");
                xamlMember = new XamlMember(this, "UnreadCount", "Int32");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1802_CommunicationButton_UnreadCount;
                xamlMember.Setter = set_1802_CommunicationButton_UnreadCount;
                break;
            // UnreadCountBadgeVisibility is writable here, with the type Visibility; its Setter
            // unboxes that enum.
            case "QuataTix.Views.Controls.CommunicationButton.UnreadCountBadgeVisibility":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.CommunicationButton");
                xamlMember = new XamlMember(this, "UnreadCountBadgeVisibility", "Windows.UI.Xaml.Visibility");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1807_CommunicationButton_UnreadCountBadgeVisibility;
                xamlMember.Setter = set_1807_CommunicationButton_UnreadCountBadgeVisibility;
                break;
            // Expected of TestRole has the type name "QuataTix.Models.Remote.Role" and is a
            // read-write dependency property.
            case "QuataTix.Converters.TestRole.Expected":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Converters.TestRole");
                xamlMember = new XamlMember(this, "Expected", "QuataTix.Models.Remote.Role");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1803_TestRole_Expected;
                xamlMember.Setter = set_1803_TestRole_Expected;
                break;
            // SelectedTool of DrawPaletteView has the type name "DravoNia.UI.DX.DrawingTool",
            // which DXVSyncView.ActiveDrawingTool and DrawToolItem.Tool share.
            case "QuataTix.Views.Controls.DrawPaletteView.SelectedTool":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.DrawPaletteView");
                xamlMember = new XamlMember(this, "SelectedTool", "DravoNia.UI.DX.DrawingTool");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1804_DrawPaletteView_SelectedTool;
                xamlMember.Setter = set_1804_DrawPaletteView_SelectedTool;
                break;
            // SelectedColor has the type name "Windows.UI.Color", a struct that the Setter
            // unboxes.
            case "QuataTix.Views.Controls.DrawPaletteView.SelectedColor":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.DrawPaletteView");
                xamlMember = new XamlMember(this, "SelectedColor", "Windows.UI.Color");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1805_DrawPaletteView_SelectedColor;
                xamlMember.Setter = set_1805_DrawPaletteView_SelectedColor;
                break;
            // SelectedWidth is a Double dependency property; its Setter accepts only a boxed
            // double.
            case "QuataTix.Views.Controls.DrawPaletteView.SelectedWidth":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.DrawPaletteView");
                xamlMember = new XamlMember(this, "SelectedWidth", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1806_DrawPaletteView_SelectedWidth;
                xamlMember.Setter = set_1806_DrawPaletteView_SelectedWidth;
                break;
            // SelectCommand of TextCardPresetView is a read-write ICommand dependency property.
            case "QuataTix.Views.Controls.TextCardPresetView.SelectCommand":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.TextCardPresetView");
                xamlMember = new XamlMember(this, "SelectCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_892_TextCardPresetView_SelectCommand;
                xamlMember.Setter = set_892_TextCardPresetView_SelectCommand;
                break;
            // UnlockCommand of ScreenLockPanel is a read-write ICommand dependency property.
            case "QuataTix.Views.Controls.ScreenLockPanel.UnlockCommand":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.ScreenLockPanel");
                xamlMember = new XamlMember(this, "UnlockCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_893_ScreenLockPanel_UnlockCommand;
                xamlMember.Setter = set_893_ScreenLockPanel_UnlockCommand;
                break;
            // IsVisible of TrashBox is a read-write Boolean dependency property.
            case "QuataTix.Views.Controls.TrashBox.IsVisible":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.TrashBox");
                xamlMember = new XamlMember(this, "IsVisible", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_901_TrashBox_IsVisible;
                xamlMember.Setter = set_901_TrashBox_IsVisible;
                break;
            // IsDragOver of TrashBox is a read-write Boolean dependency property.
            case "QuataTix.Views.Controls.TrashBox.IsDragOver":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.TrashBox");
                xamlMember = new XamlMember(this, "IsDragOver", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_902_TrashBox_IsDragOver;
                xamlMember.Setter = set_902_TrashBox_IsDragOver;
                break;
            // UnknownTemplate of CardTemplateSelector is a plain read-write DataTemplate.
            case "QuataTix.Views.Controls.CardTemplateSelector.UnknownTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.CardTemplateSelector");
                xamlMember = new XamlMember(this, "UnknownTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_903_CardTemplateSelector_UnknownTemplate;
                xamlMember.Setter = set_903_CardTemplateSelector_UnknownTemplate;
                break;
            // TitleTemplate is a plain read-write DataTemplate.
            case "QuataTix.Views.Controls.CardTemplateSelector.TitleTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.CardTemplateSelector");
                xamlMember = new XamlMember(this, "TitleTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = get_904_CardTemplateSelector_TitleTemplate;
                xamlMember.Setter = set_904_CardTemplateSelector_TitleTemplate;
                break;
            // EntranceKey of EntranceSpot is a read-write String dependency property.
            case "DravoNia.UI.Desktop.EntranceSpot.EntranceKey":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Desktop.EntranceSpot");
                xamlMember = new XamlMember(this, "EntranceKey", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_905_EntranceSpot_EntranceKey;
                xamlMember.Setter = set_905_EntranceSpot_EntranceKey;
                break;
            // TargetName of EntranceSpot is a read-write String dependency property.
            case "DravoNia.UI.Desktop.EntranceSpot.TargetName":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Desktop.EntranceSpot");
                xamlMember = new XamlMember(this, "TargetName", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_906_EntranceSpot_TargetName;
                xamlMember.Setter = set_906_EntranceSpot_TargetName;
                break;
            // Area of FitAreaPanel is a read-write Double dependency property.
            case "DravoNia.UI.Lite.FitAreaPanel.Area":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FitAreaPanel");
                xamlMember = new XamlMember(this, "Area", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_907_FitAreaPanel_Area;
                xamlMember.Setter = set_907_FitAreaPanel_Area;
                break;
            // AspectSource is a Size dependency property; its Setter unboxes the struct.
            case "DravoNia.UI.Lite.FitAreaPanel.AspectSource":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FitAreaPanel");
                xamlMember = new XamlMember(this, "AspectSource", "Windows.Foundation.Size");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_908_FitAreaPanel_AspectSource;
                xamlMember.Setter = set_908_FitAreaPanel_AspectSource;
                break;
            // Color of DrawColorItem is a plain read-write property, not marked as a dependency
            // property.
            case "QuataTix.Views.Controls.DrawColorItem.Color":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.DrawColorItem");
                xamlMember = new XamlMember(this, "Color", "Windows.UI.Color");
                xamlMember.Getter = get_1808_DrawColorItem_Color;
                xamlMember.Setter = set_1808_DrawColorItem_Color;
                break;
            // Row of DrawColorItem is a plain read-write Int32.
            case "QuataTix.Views.Controls.DrawColorItem.Row":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.DrawColorItem");
                xamlMember = new XamlMember(this, "Row", "Int32");
                xamlMember.Getter = get_1809_DrawColorItem_Row;
                xamlMember.Setter = set_1809_DrawColorItem_Row;
                break;
            // Column of DrawColorItem is a plain read-write Int32.
            case "QuataTix.Views.Controls.DrawColorItem.Column":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.DrawColorItem");
                xamlMember = new XamlMember(this, "Column", "Int32");
                xamlMember.Getter = get_1810_DrawColorItem_Column;
                xamlMember.Setter = set_1810_DrawColorItem_Column;
                break;
            // Tool of DrawToolItem is a plain read-write DrawingTool.
            case "QuataTix.Views.Controls.DrawToolItem.Tool":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.DrawToolItem");
                xamlMember = new XamlMember(this, "Tool", "DravoNia.UI.DX.DrawingTool");
                xamlMember.Getter = get_1811_DrawToolItem_Tool;
                xamlMember.Setter = set_1811_DrawToolItem_Tool;
                break;
            // Width of DrawWidthItem is a plain read-write Double.
            case "QuataTix.Views.Controls.DrawWidthItem.Width":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.DrawWidthItem");
                xamlMember = new XamlMember(this, "Width", "Double");
                xamlMember.Getter = get_1812_DrawWidthItem_Width;
                xamlMember.Setter = set_1812_DrawWidthItem_Width;
                break;
            // IsItemsInitialized of DesktopView is a read-write Boolean dependency property.
            case "DravoNia.UI.Desktop.DesktopView.IsItemsInitialized":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Desktop.DesktopView");
                xamlMember = new XamlMember(this, "IsItemsInitialized", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1813_DesktopView_IsItemsInitialized;
                xamlMember.Setter = set_1813_DesktopView_IsItemsInitialized;
                break;
            // EditCardFrameCommand uses the backtick arity form
            // "DravoNia.UI.IAsyncCommand`1<DravoNia.UI.Desktop.EditCardFrameCommandArgs>" for its
            // closed generic type.
            case "DravoNia.UI.Desktop.DesktopView.EditCardFrameCommand":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Desktop.DesktopView");
                xamlMember = new XamlMember(this, "EditCardFrameCommand", "DravoNia.UI.IAsyncCommand`1<DravoNia.UI.Desktop.EditCardFrameCommandArgs>");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1814_DesktopView_EditCardFrameCommand;
                xamlMember.Setter = set_1814_DesktopView_EditCardFrameCommand;
                break;
            // EntranceSpots has the type name "DravoNia.UI.Desktop.EntranceSpotCollection" and is
            // read-write.
            case "DravoNia.UI.Desktop.DesktopView.EntranceSpots":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Desktop.DesktopView");
                xamlMember = new XamlMember(this, "EntranceSpots", "DravoNia.UI.Desktop.EntranceSpotCollection");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1815_DesktopView_EntranceSpots;
                xamlMember.Setter = set_1815_DesktopView_EntranceSpots;
                break;
            // IsPlaying opens the SlideshowControlView members, which, unlike PlayControlPanel's,
            // are all marked as dependency properties.
            case "QuataTix.Views.Controls.SlideshowControlView.IsPlaying":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "IsPlaying", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1816_SlideshowControlView_IsPlaying;
                xamlMember.Setter = set_1816_SlideshowControlView_IsPlaying;
                break;
            // TogglePlayCommand of SlideshowControlView is a read-write ICommand dependency
            // property.
            case "QuataTix.Views.Controls.SlideshowControlView.TogglePlayCommand":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "TogglePlayCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1817_SlideshowControlView_TogglePlayCommand;
                xamlMember.Setter = set_1817_SlideshowControlView_TogglePlayCommand;
                break;
            // DurationSeconds is a read-write Double dependency property.
            case "QuataTix.Views.Controls.SlideshowControlView.DurationSeconds":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "DurationSeconds", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1818_SlideshowControlView_DurationSeconds;
                xamlMember.Setter = set_1818_SlideshowControlView_DurationSeconds;
                break;
            // CurrentSeconds is a read-write Double dependency property.
            case "QuataTix.Views.Controls.SlideshowControlView.CurrentSeconds":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "CurrentSeconds", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1819_SlideshowControlView_CurrentSeconds;
                xamlMember.Setter = set_1819_SlideshowControlView_CurrentSeconds;
                break;
            // InSeconds is a read-write Double dependency property.
            case "QuataTix.Views.Controls.SlideshowControlView.InSeconds":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "InSeconds", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1820_SlideshowControlView_InSeconds;
                xamlMember.Setter = set_1820_SlideshowControlView_InSeconds;
                break;
            // OutSeconds is a read-write Double dependency property.
            case "QuataTix.Views.Controls.SlideshowControlView.OutSeconds":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "OutSeconds", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1821_SlideshowControlView_OutSeconds;
                xamlMember.Setter = set_1821_SlideshowControlView_OutSeconds;
                break;
            // BeginSeekingCommand is a read-write ICommand dependency property.
            case "QuataTix.Views.Controls.SlideshowControlView.BeginSeekingCommand":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "BeginSeekingCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1822_SlideshowControlView_BeginSeekingCommand;
                xamlMember.Setter = set_1822_SlideshowControlView_BeginSeekingCommand;
                break;
            // EndSeekingCommand is a read-write ICommand dependency property.
            case "QuataTix.Views.Controls.SlideshowControlView.EndSeekingCommand":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "EndSeekingCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1823_SlideshowControlView_EndSeekingCommand;
                xamlMember.Setter = set_1823_SlideshowControlView_EndSeekingCommand;
                break;
            // CanEditInOutSeconds is a read-write Boolean dependency property.
            case "QuataTix.Views.Controls.SlideshowControlView.CanEditInOutSeconds":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "CanEditInOutSeconds", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1824_SlideshowControlView_CanEditInOutSeconds;
                xamlMember.Setter = set_1824_SlideshowControlView_CanEditInOutSeconds;
                break;
            // SetCurrentToInSecondsCommand is a read-write ICommand dependency property.
            case "QuataTix.Views.Controls.SlideshowControlView.SetCurrentToInSecondsCommand":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "SetCurrentToInSecondsCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1825_SlideshowControlView_SetCurrentToInSecondsCommand;
                xamlMember.Setter = set_1825_SlideshowControlView_SetCurrentToInSecondsCommand;
                break;
            // SetCurrentToOutSecondsCommand is a read-write ICommand dependency property.
            case "QuataTix.Views.Controls.SlideshowControlView.SetCurrentToOutSecondsCommand":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "SetCurrentToOutSecondsCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1826_SlideshowControlView_SetCurrentToOutSecondsCommand;
                xamlMember.Setter = set_1826_SlideshowControlView_SetCurrentToOutSecondsCommand;
                break;
            // IsVisibleVolumeControl is a read-write Boolean dependency property.
            case "QuataTix.Views.Controls.SlideshowControlView.IsVisibleVolumeControl":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "IsVisibleVolumeControl", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1827_SlideshowControlView_IsVisibleVolumeControl;
                xamlMember.Setter = set_1827_SlideshowControlView_IsVisibleVolumeControl;
                break;
            // Volume is a read-write Double dependency property.
            case "QuataTix.Views.Controls.SlideshowControlView.Volume":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "Volume", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1828_SlideshowControlView_Volume;
                xamlMember.Setter = set_1828_SlideshowControlView_Volume;
                break;
            // IsMuted of SlideshowControlView is a read-write Boolean dependency property.
            case "QuataTix.Views.Controls.SlideshowControlView.IsMuted":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "IsMuted", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1829_SlideshowControlView_IsMuted;
                xamlMember.Setter = set_1829_SlideshowControlView_IsMuted;
                break;
            // IsVisiblePlayButton is a read-write Boolean dependency property.
            case "QuataTix.Views.Controls.SlideshowControlView.IsVisiblePlayButton":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "IsVisiblePlayButton", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1830_SlideshowControlView_IsVisiblePlayButton;
                xamlMember.Setter = set_1830_SlideshowControlView_IsVisiblePlayButton;
                break;
            // IsVisibleSeekSlider is a read-write Boolean dependency property.
            case "QuataTix.Views.Controls.SlideshowControlView.IsVisibleSeekSlider":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "IsVisibleSeekSlider", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1831_SlideshowControlView_IsVisibleSeekSlider;
                xamlMember.Setter = set_1831_SlideshowControlView_IsVisibleSeekSlider;
                break;
            // IsVisibleThumbnails is a read-write Boolean dependency property.
            case "QuataTix.Views.Controls.SlideshowControlView.IsVisibleThumbnails":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "IsVisibleThumbnails", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1832_SlideshowControlView_IsVisibleThumbnails;
                xamlMember.Setter = set_1832_SlideshowControlView_IsVisibleThumbnails;
                break;
            // ItemsSource is Object-typed; its Setter passes any value through unchecked.
            case "QuataTix.Views.Controls.SlideshowControlView.ItemsSource":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "ItemsSource", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1833_SlideshowControlView_ItemsSource;
                xamlMember.Setter = set_1833_SlideshowControlView_ItemsSource;
                break;
            // ItemTemplate is a read-write DataTemplate dependency property.
            case "QuataTix.Views.Controls.SlideshowControlView.ItemTemplate":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "ItemTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1834_SlideshowControlView_ItemTemplate;
                xamlMember.Setter = set_1834_SlideshowControlView_ItemTemplate;
                break;
            // DisplayCurrentSeconds is read-only: a Getter only and the read-only flag.
            case "QuataTix.Views.Controls.SlideshowControlView.DisplayCurrentSeconds":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "DisplayCurrentSeconds", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1835_SlideshowControlView_DisplayCurrentSeconds;
                xamlMember.SetIsReadOnly();
                break;
            // ClipDurationSeconds is read-only as well.
            case "QuataTix.Views.Controls.SlideshowControlView.ClipDurationSeconds":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SlideshowControlView");
                xamlMember = new XamlMember(this, "ClipDurationSeconds", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1836_SlideshowControlView_ClipDurationSeconds;
                xamlMember.SetIsReadOnly();
                break;
            // InPoint of SeekSlider is a read-write Double dependency property.
            case "QuataTix.Views.Controls.SeekSlider.InPoint":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SeekSlider");
                xamlMember = new XamlMember(this, "InPoint", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1837_SeekSlider_InPoint;
                xamlMember.Setter = set_1837_SeekSlider_InPoint;
                break;
            // OutPoint of SeekSlider is a read-write Double dependency property.
            case "QuataTix.Views.Controls.SeekSlider.OutPoint":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SeekSlider");
                xamlMember = new XamlMember(this, "OutPoint", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1838_SeekSlider_OutPoint;
                xamlMember.Setter = set_1838_SeekSlider_OutPoint;
                break;
            // BeginSeekingCommand of SeekSlider is a read-write ICommand dependency property.
            case "QuataTix.Views.Controls.SeekSlider.BeginSeekingCommand":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SeekSlider");
                xamlMember = new XamlMember(this, "BeginSeekingCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1839_SeekSlider_BeginSeekingCommand;
                xamlMember.Setter = set_1839_SeekSlider_BeginSeekingCommand;
                break;
            // EndSeekingCommand of SeekSlider is a read-write ICommand dependency property.
            case "QuataTix.Views.Controls.SeekSlider.EndSeekingCommand":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.SeekSlider");
                xamlMember = new XamlMember(this, "EndSeekingCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1840_SeekSlider_EndSeekingCommand;
                xamlMember.Setter = set_1840_SeekSlider_EndSeekingCommand;
                break;
            // Value1 of DoubleMax is a read-write Double dependency property.
            case "DravoNia.UI.Lite.DoubleMax.Value1":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.DoubleMax");
                xamlMember = new XamlMember(this, "Value1", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1841_DoubleMax_Value1;
                xamlMember.Setter = set_1841_DoubleMax_Value1;
                break;
            // Result of DoubleMax has a Setter and no read-only flag, so it is writable through
            // this member.
            case "DravoNia.UI.Lite.DoubleMax.Result":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.DoubleMax");
                xamlMember = new XamlMember(this, "Result", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1842_DoubleMax_Result;
                xamlMember.Setter = set_1842_DoubleMax_Result;
                break;
            // Bottom of MakeThickness is a read-write Double dependency property.
            case "DravoNia.UI.Lite.MakeThickness.Bottom":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.MakeThickness");
                xamlMember = new XamlMember(this, "Bottom", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1843_MakeThickness_Bottom;
                xamlMember.Setter = set_1843_MakeThickness_Bottom;
                break;
            // IsEnabled of MakeThickness is a read-write Boolean dependency property.
            case "DravoNia.UI.Lite.MakeThickness.IsEnabled":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.MakeThickness");
                xamlMember = new XamlMember(this, "IsEnabled", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1844_MakeThickness_IsEnabled;
                xamlMember.Setter = set_1844_MakeThickness_IsEnabled;
                break;
            // Thickness is read-only, with the type name "Windows.UI.Xaml.Thickness".
            case "DravoNia.UI.Lite.MakeThickness.Thickness":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.MakeThickness");
                xamlMember = new XamlMember(this, "Thickness", "Windows.UI.Xaml.Thickness");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1845_MakeThickness_Thickness;
                xamlMember.SetIsReadOnly();
                break;
            // DeleteButtonText of CompatListViewItem is a read-write String dependency property.
            case "DravoNia.Compat.CompatListViewItem.DeleteButtonText":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.Compat.CompatListViewItem");
                xamlMember = new XamlMember(this, "DeleteButtonText", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1846_CompatListViewItem_DeleteButtonText;
                xamlMember.Setter = set_1846_CompatListViewItem_DeleteButtonText;
                break;
            // DocumentThumbnailSource is Object-typed; its Setter casts to System.Object, which
            // checks nothing.
            case "QuataTix.Views.Controls.DocumentThumbnailView.DocumentThumbnailSource":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.DocumentThumbnailView");
                xamlMember = new XamlMember(this, "DocumentThumbnailSource", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1847_DocumentThumbnailView_DocumentThumbnailSource;
                xamlMember.Setter = set_1847_DocumentThumbnailView_DocumentThumbnailSource;
                break;
            // FillColor of DXDynamicLabel is a read-write Color dependency property.
            case "DravoNia.UI.DX.DXDynamicLabel.FillColor":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXDynamicLabel");
                xamlMember = new XamlMember(this, "FillColor", "Windows.UI.Color");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1848_DXDynamicLabel_FillColor;
                xamlMember.Setter = set_1848_DXDynamicLabel_FillColor;
                break;
            // StrokeColor of DXDynamicLabel is a read-write Color dependency property.
            case "DravoNia.UI.DX.DXDynamicLabel.StrokeColor":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXDynamicLabel");
                xamlMember = new XamlMember(this, "StrokeColor", "Windows.UI.Color");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1849_DXDynamicLabel_StrokeColor;
                xamlMember.Setter = set_1849_DXDynamicLabel_StrokeColor;
                break;
            // TextAlignment of DXDynamicLabel is a read-write dependency property.
            case "DravoNia.UI.DX.DXDynamicLabel.TextAlignment":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXDynamicLabel");
                xamlMember = new XamlMember(this, "TextAlignment", "Windows.UI.Xaml.TextAlignment");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1850_DXDynamicLabel_TextAlignment;
                xamlMember.Setter = set_1850_DXDynamicLabel_TextAlignment;
                break;
            // FillColor of DXTextBlock is kept apart from DXDynamicLabel's by its key.
            case "DravoNia.UI.DX.DXTextBlock.FillColor":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXTextBlock");
                xamlMember = new XamlMember(this, "FillColor", "Windows.UI.Color");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1851_DXTextBlock_FillColor;
                xamlMember.Setter = set_1851_DXTextBlock_FillColor;
                break;
            // StrokeColor of DXTextBlock is a read-write Color dependency property.
            case "DravoNia.UI.DX.DXTextBlock.StrokeColor":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXTextBlock");
                xamlMember = new XamlMember(this, "StrokeColor", "Windows.UI.Color");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1852_DXTextBlock_StrokeColor;
                xamlMember.Setter = set_1852_DXTextBlock_StrokeColor;
                break;
            // TextAlignment of DXTextBlock is a read-write dependency property.
            case "DravoNia.UI.DX.DXTextBlock.TextAlignment":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXTextBlock");
                xamlMember = new XamlMember(this, "TextAlignment", "Windows.UI.Xaml.TextAlignment");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1853_DXTextBlock_TextAlignment;
                xamlMember.Setter = set_1853_DXTextBlock_TextAlignment;
                break;
            // Stretch of DXThumbnailView is a read-write dependency property.
            case "DravoNia.UI.DX.DXThumbnailView.Stretch":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView");
                xamlMember = new XamlMember(this, "Stretch", "Windows.UI.Xaml.Media.Stretch");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1854_DXThumbnailView_Stretch;
                xamlMember.Setter = set_1854_DXThumbnailView_Stretch;
                break;
            // ThumbnailSource of DXThumbnailView is Object-typed and read-write.
            case "DravoNia.UI.DX.DXThumbnailView.ThumbnailSource":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXThumbnailView");
                xamlMember = new XamlMember(this, "ThumbnailSource", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1855_DXThumbnailView_ThumbnailSource;
                xamlMember.Setter = set_1855_DXThumbnailView_ThumbnailSource;
                break;
            // ActiveDrawingColor opens the DXVSyncView members and is a read-write Color
            // dependency property.
            case "DravoNia.UI.DX.DXVSyncView.ActiveDrawingColor":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new XamlMember(this, "ActiveDrawingColor", "Windows.UI.Color");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1856_DXVSyncView_ActiveDrawingColor;
                xamlMember.Setter = set_1856_DXVSyncView_ActiveDrawingColor;
                break;
            // ActiveDrawingTool is a read-write DrawingTool dependency property.
            case "DravoNia.UI.DX.DXVSyncView.ActiveDrawingTool":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new XamlMember(this, "ActiveDrawingTool", "DravoNia.UI.DX.DrawingTool");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1857_DXVSyncView_ActiveDrawingTool;
                xamlMember.Setter = set_1857_DXVSyncView_ActiveDrawingTool;
                break;
            // ActiveDrawingWidth is a read-write Double dependency property.
            case "DravoNia.UI.DX.DXVSyncView.ActiveDrawingWidth":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new XamlMember(this, "ActiveDrawingWidth", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1858_DXVSyncView_ActiveDrawingWidth;
                xamlMember.Setter = set_1858_DXVSyncView_ActiveDrawingWidth;
                break;
            // DrawTarget has the type name "DravoNia.UI.DX.DXDrawTarget" and is read-write.
            case "DravoNia.UI.DX.DXVSyncView.DrawTarget":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new XamlMember(this, "DrawTarget", "DravoNia.UI.DX.DXDrawTarget");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1859_DXVSyncView_DrawTarget;
                xamlMember.Setter = set_1859_DXVSyncView_DrawTarget;
                break;
            // EraserWidth is a read-write Double dependency property.
            case "DravoNia.UI.DX.DXVSyncView.EraserWidth":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new XamlMember(this, "EraserWidth", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1860_DXVSyncView_EraserWidth;
                xamlMember.Setter = set_1860_DXVSyncView_EraserWidth;
                break;
            // IsDrawEnabled is a read-write Boolean dependency property.
            case "DravoNia.UI.DX.DXVSyncView.IsDrawEnabled":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new XamlMember(this, "IsDrawEnabled", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1861_DXVSyncView_IsDrawEnabled;
                xamlMember.Setter = set_1861_DXVSyncView_IsDrawEnabled;
                break;
            // IsTextInputing is a read-write Boolean dependency property.
            case "DravoNia.UI.DX.DXVSyncView.IsTextInputing":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new XamlMember(this, "IsTextInputing", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1862_DXVSyncView_IsTextInputing;
                xamlMember.Setter = set_1862_DXVSyncView_IsTextInputing;
                break;
            // IsTrajectoryPointerEnabled is a read-write Boolean dependency property.
            case "DravoNia.UI.DX.DXVSyncView.IsTrajectoryPointerEnabled":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new XamlMember(this, "IsTrajectoryPointerEnabled", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1863_DXVSyncView_IsTrajectoryPointerEnabled;
                xamlMember.Setter = set_1863_DXVSyncView_IsTrajectoryPointerEnabled;
                break;
            // OverlayContent is Object-typed and read-write.
            case "DravoNia.UI.DX.DXVSyncView.OverlayContent":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new XamlMember(this, "OverlayContent", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1864_DXVSyncView_OverlayContent;
                xamlMember.Setter = set_1864_DXVSyncView_OverlayContent;
                break;
            // PinchOutCommand is a read-write ICommand dependency property.
            case "DravoNia.UI.DX.DXVSyncView.PinchOutCommand":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new XamlMember(this, "PinchOutCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1865_DXVSyncView_PinchOutCommand;
                xamlMember.Setter = set_1865_DXVSyncView_PinchOutCommand;
                break;
            // PlayEndedCommand is a read-write ICommand dependency property.
            case "DravoNia.UI.DX.DXVSyncView.PlayEndedCommand":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new XamlMember(this, "PlayEndedCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1866_DXVSyncView_PlayEndedCommand;
                xamlMember.Setter = set_1866_DXVSyncView_PlayEndedCommand;
                break;
            // RenderPanel of DXVSyncView is read-only, unlike the writable one on
            // DXTrajectoryPointerView.
            case "DravoNia.UI.DX.DXVSyncView.RenderPanel":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new XamlMember(this, "RenderPanel", "DravoNiaDX.DXVSyncPanel");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1867_DXVSyncView_RenderPanel;
                xamlMember.SetIsReadOnly();
                break;
            // ScreenOrigin is read-only, with the type name "Windows.Foundation.Point".
            case "DravoNia.UI.DX.DXVSyncView.ScreenOrigin":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new XamlMember(this, "ScreenOrigin", "Windows.Foundation.Point");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1868_DXVSyncView_ScreenOrigin;
                xamlMember.SetIsReadOnly();
                break;
            // Source of DXVSyncView is Object-typed and read-write.
            case "DravoNia.UI.DX.DXVSyncView.Source":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new XamlMember(this, "Source", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1869_DXVSyncView_Source;
                xamlMember.Setter = set_1869_DXVSyncView_Source;
                break;
            // SubstituteContent is Object-typed and read-write.
            case "DravoNia.UI.DX.DXVSyncView.SubstituteContent":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new XamlMember(this, "SubstituteContent", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1870_DXVSyncView_SubstituteContent;
                xamlMember.Setter = set_1870_DXVSyncView_SubstituteContent;
                break;
            // TapCommand is a read-write ICommand dependency property.
            case "DravoNia.UI.DX.DXVSyncView.TapCommand":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new XamlMember(this, "TapCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1871_DXVSyncView_TapCommand;
                xamlMember.Setter = set_1871_DXVSyncView_TapCommand;
                break;
            // TextTapCommand is a read-write ICommand dependency property.
            case "DravoNia.UI.DX.DXVSyncView.TextTapCommand":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new XamlMember(this, "TextTapCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1872_DXVSyncView_TextTapCommand;
                xamlMember.Setter = set_1872_DXVSyncView_TextTapCommand;
                break;
            // BottomBar opens the fifteen AppPanel members. It is Object-typed and read-write.
            case "DravoNia.UI.Lite.AppPanel.BottomBar":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                xamlMember = new XamlMember(this, "BottomBar", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1873_AppPanel_BottomBar;
                xamlMember.Setter = set_1873_AppPanel_BottomBar;
                break;
            // BottomBarBackground is a read-write Brush dependency property.
            case "DravoNia.UI.Lite.AppPanel.BottomBarBackground":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                xamlMember = new XamlMember(this, "BottomBarBackground", "Windows.UI.Xaml.Media.Brush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1874_AppPanel_BottomBarBackground;
                xamlMember.Setter = set_1874_AppPanel_BottomBarBackground;
                break;
            // BottomBarBorderBrush is a read-write Brush dependency property.
            case "DravoNia.UI.Lite.AppPanel.BottomBarBorderBrush":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                xamlMember = new XamlMember(this, "BottomBarBorderBrush", "Windows.UI.Xaml.Media.Brush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1875_AppPanel_BottomBarBorderBrush;
                xamlMember.Setter = set_1875_AppPanel_BottomBarBorderBrush;
                break;
            // BottomBarBorderThickness has the type name "Windows.UI.Xaml.Thickness", a struct
            // unboxed by its Setter.
            case "DravoNia.UI.Lite.AppPanel.BottomBarBorderThickness":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                xamlMember = new XamlMember(this, "BottomBarBorderThickness", "Windows.UI.Xaml.Thickness");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1876_AppPanel_BottomBarBorderThickness;
                xamlMember.Setter = set_1876_AppPanel_BottomBarBorderThickness;
                break;
            // BottomBarHorizontalContentAlignment has the type name
            // "Windows.UI.Xaml.HorizontalAlignment" and is read-write.
            case "DravoNia.UI.Lite.AppPanel.BottomBarHorizontalContentAlignment":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                xamlMember = new XamlMember(this, "BottomBarHorizontalContentAlignment", "Windows.UI.Xaml.HorizontalAlignment");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1877_AppPanel_BottomBarHorizontalContentAlignment;
                xamlMember.Setter = set_1877_AppPanel_BottomBarHorizontalContentAlignment;
                break;
            // BottomBarPadding is a read-write Thickness dependency property.
            case "DravoNia.UI.Lite.AppPanel.BottomBarPadding":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                xamlMember = new XamlMember(this, "BottomBarPadding", "Windows.UI.Xaml.Thickness");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1878_AppPanel_BottomBarPadding;
                xamlMember.Setter = set_1878_AppPanel_BottomBarPadding;
                break;
            // BottomBarVerticalContentAlignment has the type name
            // "Windows.UI.Xaml.VerticalAlignment" and is read-write.
            case "DravoNia.UI.Lite.AppPanel.BottomBarVerticalContentAlignment":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                xamlMember = new XamlMember(this, "BottomBarVerticalContentAlignment", "Windows.UI.Xaml.VerticalAlignment");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1879_AppPanel_BottomBarVerticalContentAlignment;
                xamlMember.Setter = set_1879_AppPanel_BottomBarVerticalContentAlignment;
                break;
            // Content of AppPanel is Object-typed and read-write.
            case "DravoNia.UI.Lite.AppPanel.Content":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                xamlMember = new XamlMember(this, "Content", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1880_AppPanel_Content;
                xamlMember.Setter = set_1880_AppPanel_Content;
                break;
            // TopBar mirrors BottomBar: Object-typed and read-write.
            case "DravoNia.UI.Lite.AppPanel.TopBar":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                xamlMember = new XamlMember(this, "TopBar", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1881_AppPanel_TopBar;
                xamlMember.Setter = set_1881_AppPanel_TopBar;
                break;
            // TopBarBackground is a read-write Brush dependency property.
            case "DravoNia.UI.Lite.AppPanel.TopBarBackground":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                xamlMember = new XamlMember(this, "TopBarBackground", "Windows.UI.Xaml.Media.Brush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1882_AppPanel_TopBarBackground;
                xamlMember.Setter = set_1882_AppPanel_TopBarBackground;
                break;
            // TopBarBorderBrush is a read-write Brush dependency property.
            case "DravoNia.UI.Lite.AppPanel.TopBarBorderBrush":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                xamlMember = new XamlMember(this, "TopBarBorderBrush", "Windows.UI.Xaml.Media.Brush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1883_AppPanel_TopBarBorderBrush;
                xamlMember.Setter = set_1883_AppPanel_TopBarBorderBrush;
                break;
            // TopBarBorderThickness is a read-write Thickness dependency property.
            case "DravoNia.UI.Lite.AppPanel.TopBarBorderThickness":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                xamlMember = new XamlMember(this, "TopBarBorderThickness", "Windows.UI.Xaml.Thickness");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1884_AppPanel_TopBarBorderThickness;
                xamlMember.Setter = set_1884_AppPanel_TopBarBorderThickness;
                break;
            // TopBarHorizontalContentAlignment is a read-write HorizontalAlignment dependency
            // property.
            case "DravoNia.UI.Lite.AppPanel.TopBarHorizontalContentAlignment":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                xamlMember = new XamlMember(this, "TopBarHorizontalContentAlignment", "Windows.UI.Xaml.HorizontalAlignment");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1885_AppPanel_TopBarHorizontalContentAlignment;
                xamlMember.Setter = set_1885_AppPanel_TopBarHorizontalContentAlignment;
                break;
            // TopBarPadding is a read-write Thickness dependency property.
            case "DravoNia.UI.Lite.AppPanel.TopBarPadding":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                xamlMember = new XamlMember(this, "TopBarPadding", "Windows.UI.Xaml.Thickness");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1886_AppPanel_TopBarPadding;
                xamlMember.Setter = set_1886_AppPanel_TopBarPadding;
                break;
            // TopBarVerticalContentAlignment is the last AppPanel member, and is read-write.
            case "DravoNia.UI.Lite.AppPanel.TopBarVerticalContentAlignment":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.AppPanel");
                xamlMember = new XamlMember(this, "TopBarVerticalContentAlignment", "Windows.UI.Xaml.VerticalAlignment");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1887_AppPanel_TopBarVerticalContentAlignment;
                xamlMember.Setter = set_1887_AppPanel_TopBarVerticalContentAlignment;
                break;
            // Result of BooleanAnd has a Setter and no read-only flag, so it is writable through
            // this member.
            case "DravoNia.UI.Lite.BooleanAnd.Result":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.BooleanAnd");
                xamlMember = new XamlMember(this, "Result", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1888_BooleanAnd_Result;
                xamlMember.Setter = set_1888_BooleanAnd_Result;
                break;
            // Value1 of BooleanAnd is a read-write Boolean dependency property.
            case "DravoNia.UI.Lite.BooleanAnd.Value1":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.BooleanAnd");
                xamlMember = new XamlMember(this, "Value1", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1889_BooleanAnd_Value1;
                xamlMember.Setter = set_1889_BooleanAnd_Value1;
                break;
            // Result of BooleanOr is writable here, like BooleanAnd's.
            case "DravoNia.UI.Lite.BooleanOr.Result":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.BooleanOr");
                xamlMember = new XamlMember(this, "Result", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1890_BooleanOr_Result;
                xamlMember.Setter = set_1890_BooleanOr_Result;
                break;
            // IsChecked of CheckButton is a read-write Boolean dependency property.
            case "DravoNia.UI.Lite.CheckButton.IsChecked":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.CheckButton");
                xamlMember = new XamlMember(this, "IsChecked", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1891_CheckButton_IsChecked;
                xamlMember.Setter = set_1891_CheckButton_IsChecked;
                break;
            // Command of CommandProxy is a read-write ICommand dependency property.
            case "DravoNia.UI.Lite.CommandProxy.Command":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.CommandProxy");
                xamlMember = new XamlMember(this, "Command", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1892_CommandProxy_Command;
                xamlMember.Setter = set_1892_CommandProxy_Command;
                break;
            // Result of DoubleSum is writable through this member.
            case "DravoNia.UI.Lite.DoubleSum.Result":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.DoubleSum");
                xamlMember = new XamlMember(this, "Result", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1893_DoubleSum_Result;
                xamlMember.Setter = set_1893_DoubleSum_Result;
                break;
            // Value1 of DoubleSum is a read-write Double dependency property.
            case "DravoNia.UI.Lite.DoubleSum.Value1":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.DoubleSum");
                xamlMember = new XamlMember(this, "Value1", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1894_DoubleSum_Value1;
                xamlMember.Setter = set_1894_DoubleSum_Value1;
                break;
            // ContentBackground opens the EdgeInOutDialogPanel members and is a read-write Brush
            // dependency property.
            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.ContentBackground":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                xamlMember = new XamlMember(this, "ContentBackground", "Windows.UI.Xaml.Media.Brush");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1895_EdgeInOutDialogPanel_ContentBackground;
                xamlMember.Setter = set_1895_EdgeInOutDialogPanel_ContentBackground;
                break;
            // ContentRoot of EdgeInOutDialogPanel is read-only, with a Getter only.
            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.ContentRoot":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                xamlMember = new XamlMember(this, "ContentRoot", "Windows.UI.Xaml.FrameworkElement");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1896_EdgeInOutDialogPanel_ContentRoot;
                xamlMember.SetIsReadOnly();
                break;
            // ContentSource is Object-typed and read-write.
            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.ContentSource":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                xamlMember = new XamlMember(this, "ContentSource", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1897_EdgeInOutDialogPanel_ContentSource;
                xamlMember.Setter = set_1897_EdgeInOutDialogPanel_ContentSource;
                break;
            // ContentTemplate is a read-write DataTemplate dependency property.
            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.ContentTemplate":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                xamlMember = new XamlMember(this, "ContentTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1898_EdgeInOutDialogPanel_ContentTemplate;
                xamlMember.Setter = set_1898_EdgeInOutDialogPanel_ContentTemplate;
                break;
            // EdgeInOutDuration is a Duration struct, unboxed by its Setter.
            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.EdgeInOutDuration":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                xamlMember = new XamlMember(this, "EdgeInOutDuration", "Windows.UI.Xaml.Duration");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1899_EdgeInOutDialogPanel_EdgeInOutDuration;
                xamlMember.Setter = set_1899_EdgeInOutDialogPanel_EdgeInOutDuration;
                break;
            // IsAnimationSuspended is read-only here, unlike the EdgeInOutPanel member of that
            // name.
            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.IsAnimationSuspended":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                xamlMember = new XamlMember(this, "IsAnimationSuspended", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1900_EdgeInOutDialogPanel_IsAnimationSuspended;
                xamlMember.SetIsReadOnly();
                break;
            // IsVisibleDialog is a read-write Boolean dependency property.
            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.IsVisibleDialog":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                xamlMember = new XamlMember(this, "IsVisibleDialog", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1901_EdgeInOutDialogPanel_IsVisibleDialog;
                xamlMember.Setter = set_1901_EdgeInOutDialogPanel_IsVisibleDialog;
                break;
            // OnVisibleStateChangedCommand is read-only, with a Getter only.
            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.OnVisibleStateChangedCommand":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                xamlMember = new XamlMember(this, "OnVisibleStateChangedCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1902_EdgeInOutDialogPanel_OnVisibleStateChangedCommand;
                xamlMember.SetIsReadOnly();
                break;
            // Placement shares its type name with EdgeInOutPanel.Placement and is read-write.
            case "DravoNia.UI.Lite.EdgeInOutDialogPanel.Placement":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.EdgeInOutDialogPanel");
                xamlMember = new XamlMember(this, "Placement", "DravoNia.UI.Lite.EdgeInOutPlacement");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1903_EdgeInOutDialogPanel_Placement;
                xamlMember.Setter = set_1903_EdgeInOutDialogPanel_Placement;
                break;
            // ContentRoot of FadeInOutDialogPanel is read-only.
            case "DravoNia.UI.Lite.FadeInOutDialogPanel.ContentRoot":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutDialogPanel");
                xamlMember = new XamlMember(this, "ContentRoot", "Windows.UI.Xaml.FrameworkElement");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1904_FadeInOutDialogPanel_ContentRoot;
                xamlMember.SetIsReadOnly();
                break;
            // ContentSource is Object-typed and read-write.
            case "DravoNia.UI.Lite.FadeInOutDialogPanel.ContentSource":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutDialogPanel");
                xamlMember = new XamlMember(this, "ContentSource", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1905_FadeInOutDialogPanel_ContentSource;
                xamlMember.Setter = set_1905_FadeInOutDialogPanel_ContentSource;
                break;
            // ContentTemplate is a read-write DataTemplate dependency property.
            case "DravoNia.UI.Lite.FadeInOutDialogPanel.ContentTemplate":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutDialogPanel");
                xamlMember = new XamlMember(this, "ContentTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1906_FadeInOutDialogPanel_ContentTemplate;
                xamlMember.Setter = set_1906_FadeInOutDialogPanel_ContentTemplate;
                break;
            // IsVisibleDialog of FadeInOutDialogPanel is a read-write Boolean dependency property.
            case "DravoNia.UI.Lite.FadeInOutDialogPanel.IsVisibleDialog":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutDialogPanel");
                xamlMember = new XamlMember(this, "IsVisibleDialog", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1907_FadeInOutDialogPanel_IsVisibleDialog;
                xamlMember.Setter = set_1907_FadeInOutDialogPanel_IsVisibleDialog;
                break;
            // Content of FadeInOutPanel is Object-typed and read-write.
            case "DravoNia.UI.Lite.FadeInOutPanel.Content":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new XamlMember(this, "Content", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1908_FadeInOutPanel_Content;
                xamlMember.Setter = set_1908_FadeInOutPanel_Content;
                break;
            // IsVisibleContent of FadeInOutPanel is a read-write Boolean dependency property.
            case "DravoNia.UI.Lite.FadeInOutPanel.IsVisibleContent":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FadeInOutPanel");
                xamlMember = new XamlMember(this, "IsVisibleContent", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1909_FadeInOutPanel_IsVisibleContent;
                xamlMember.Setter = set_1909_FadeInOutPanel_IsVisibleContent;
                break;
            // ViewboxLayout has the type name "DravoNia.UI.Lite.FlexViewboxLayout" and is
            // read-write.
            case "DravoNia.UI.Lite.FlexViewbox.ViewboxLayout":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FlexViewbox");
                xamlMember = new XamlMember(this, "ViewboxLayout", "DravoNia.UI.Lite.FlexViewboxLayout");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1910_FlexViewbox_ViewboxLayout;
                xamlMember.Setter = set_1910_FlexViewbox_ViewboxLayout;
                break;
            // BackgroundContent of FlipWizardView is Object-typed and read-write.
            case "DravoNia.UI.Lite.FlipWizardView.BackgroundContent":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                xamlMember = new XamlMember(this, "BackgroundContent", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1911_FlipWizardView_BackgroundContent;
                xamlMember.Setter = set_1911_FlipWizardView_BackgroundContent;
                break;
            // ClipRect of FlipWizardView has a Setter, unlike the read-only ClipRect of FillBox
            // and DXTrajectoryPointerView.
            case "DravoNia.UI.Lite.FlipWizardView.ClipRect":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                xamlMember = new XamlMember(this, "ClipRect", "Windows.Foundation.Rect");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1912_FlipWizardView_ClipRect;
                xamlMember.Setter = set_1912_FlipWizardView_ClipRect;
                break;
            // HeaderContent is Object-typed and read-write.
            case "DravoNia.UI.Lite.FlipWizardView.HeaderContent":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                xamlMember = new XamlMember(this, "HeaderContent", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1913_FlipWizardView_HeaderContent;
                xamlMember.Setter = set_1913_FlipWizardView_HeaderContent;
                break;
            // UnderContent is Object-typed and read-write.
            case "DravoNia.UI.Lite.FlipWizardView.UnderContent":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                xamlMember = new XamlMember(this, "UnderContent", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1914_FlipWizardView_UnderContent;
                xamlMember.Setter = set_1914_FlipWizardView_UnderContent;
                break;
            // InfoBox of InfoBoxAnchor has the type name "DravoNia.UI.Lite.InfoBox" and is a
            // read-write dependency property.
            case "DravoNia.UI.Lite.InfoBoxAnchor.InfoBox":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.InfoBoxAnchor");
                xamlMember = new XamlMember(this, "InfoBox", "DravoNia.UI.Lite.InfoBox");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1915_InfoBoxAnchor_InfoBox;
                xamlMember.Setter = set_1915_InfoBoxAnchor_InfoBox;
                break;
            // ContentRoot of QuickZoomInOutDialogPanel has a Setter and no read-only flag, unlike
            // the ContentRoot of the other dialog panels in this switch.
            case "DravoNia.UI.Lite.QuickZoomInOutDialogPanel.ContentRoot":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.QuickZoomInOutDialogPanel");
                xamlMember = new XamlMember(this, "ContentRoot", "Windows.UI.Xaml.FrameworkElement");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1916_QuickZoomInOutDialogPanel_ContentRoot;
                xamlMember.Setter = set_1916_QuickZoomInOutDialogPanel_ContentRoot;
                break;
            // ContentSource is Object-typed and read-write.
            case "DravoNia.UI.Lite.QuickZoomInOutDialogPanel.ContentSource":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.QuickZoomInOutDialogPanel");
                xamlMember = new XamlMember(this, "ContentSource", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1917_QuickZoomInOutDialogPanel_ContentSource;
                xamlMember.Setter = set_1917_QuickZoomInOutDialogPanel_ContentSource;
                break;
            // ContentTemplate is a read-write DataTemplate dependency property.
            case "DravoNia.UI.Lite.QuickZoomInOutDialogPanel.ContentTemplate":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.QuickZoomInOutDialogPanel");
                xamlMember = new XamlMember(this, "ContentTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1918_QuickZoomInOutDialogPanel_ContentTemplate;
                xamlMember.Setter = set_1918_QuickZoomInOutDialogPanel_ContentTemplate;
                break;
            // IsLayoutMode of RealTimeLayoutView is a read-write Boolean dependency property.
            case "DravoNia.UI.Lite.RealTimeLayoutView.IsLayoutMode":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutView");
                xamlMember = new XamlMember(this, "IsLayoutMode", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1919_RealTimeLayoutView_IsLayoutMode;
                xamlMember.Setter = set_1919_RealTimeLayoutView_IsLayoutMode;
                break;
            // RemoveItemCommand is a read-write ICommand dependency property.
            case "DravoNia.UI.Lite.RealTimeLayoutView.RemoveItemCommand":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.RealTimeLayoutView");
                xamlMember = new XamlMember(this, "RemoveItemCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1920_RealTimeLayoutView_RemoveItemCommand;
                xamlMember.Setter = set_1920_RealTimeLayoutView_RemoveItemCommand;
                break;
            // ContentClip of SlidePanel is read-only, with the type name
            // "Windows.UI.Xaml.Media.RectangleGeometry".
            case "DravoNia.UI.Lite.SlidePanel.ContentClip":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.SlidePanel");
                xamlMember = new XamlMember(this, "ContentClip", "Windows.UI.Xaml.Media.RectangleGeometry");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1921_SlidePanel_ContentClip;
                xamlMember.SetIsReadOnly();
                break;
            // CurrentTranslateX is read-only.
            case "DravoNia.UI.Lite.SlidePanel.CurrentTranslateX":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.SlidePanel");
                xamlMember = new XamlMember(this, "CurrentTranslateX", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1922_SlidePanel_CurrentTranslateX;
                xamlMember.SetIsReadOnly();
                break;
            // CurrentTranslateY is read-only.
            case "DravoNia.UI.Lite.SlidePanel.CurrentTranslateY":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.SlidePanel");
                xamlMember = new XamlMember(this, "CurrentTranslateY", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1923_SlidePanel_CurrentTranslateY;
                xamlMember.SetIsReadOnly();
                break;
            // ClipBounds of VirtualFlipView is a read-only Rect.
            case "DravoNia.UI.Lite.VirtualFlipView.ClipBounds":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                xamlMember = new XamlMember(this, "ClipBounds", "Windows.Foundation.Rect");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1924_VirtualFlipView_ClipBounds;
                xamlMember.SetIsReadOnly();
                break;
            // IsAnimationSuspended of VirtualFlipView is writable.
            case "DravoNia.UI.Lite.VirtualFlipView.IsAnimationSuspended":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                xamlMember = new XamlMember(this, "IsAnimationSuspended", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1925_VirtualFlipView_IsAnimationSuspended;
                xamlMember.Setter = set_1925_VirtualFlipView_IsAnimationSuspended;
                break;
            // IsReadOnly names a Boolean of VirtualFlipView; the member itself is writable.
            case "DravoNia.UI.Lite.VirtualFlipView.IsReadOnly":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                xamlMember = new XamlMember(this, "IsReadOnly", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1926_VirtualFlipView_IsReadOnly;
                xamlMember.Setter = set_1926_VirtualFlipView_IsReadOnly;
                break;
            // ItemTapCommand is a read-write ICommand dependency property.
            case "DravoNia.UI.Lite.VirtualFlipView.ItemTapCommand":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                xamlMember = new XamlMember(this, "ItemTapCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1927_VirtualFlipView_ItemTapCommand;
                xamlMember.Setter = set_1927_VirtualFlipView_ItemTapCommand;
                break;
            // ItemTemplate is a read-write DataTemplate dependency property.
            case "DravoNia.UI.Lite.VirtualFlipView.ItemTemplate":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                xamlMember = new XamlMember(this, "ItemTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1928_VirtualFlipView_ItemTemplate;
                xamlMember.Setter = set_1928_VirtualFlipView_ItemTemplate;
                break;
            // ItemsPanel is read-only and not marked as a dependency property; its type name is
            // "DravoNia.UI.Lite.VirtualFlipPanel".
            case "DravoNia.UI.Lite.VirtualFlipView.ItemsPanel":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                xamlMember = new XamlMember(this, "ItemsPanel", "DravoNia.UI.Lite.VirtualFlipPanel");
                xamlMember.Getter = get_1929_VirtualFlipView_ItemsPanel;
                xamlMember.SetIsReadOnly();
                break;
            case "DravoNia.UI.Lite.VirtualFlipView.ItemsSource":
                // ItemsSource is Object-typed; its Setter passes any value through.
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.VirtualFlipView");
                xamlMember = new XamlMember(this, "ItemsSource", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1930_VirtualFlipView_ItemsSource;
                xamlMember.Setter = set_1930_VirtualFlipView_ItemsSource;
                break;
            // ContentPadding of ZoomInOutPanel is a Thickness dependency property.
            case "DravoNia.UI.Lite.ZoomInOutPanel.ContentPadding":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.ZoomInOutPanel");
                xamlMember = new XamlMember(this, "ContentPadding", "Windows.UI.Xaml.Thickness");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1931_ZoomInOutPanel_ContentPadding;
                xamlMember.Setter = set_1931_ZoomInOutPanel_ContentPadding;
                break;
            // DrawingSettings has the type name
            // "QuataTix.ViewModels.Edit.DrawingSettingsViewModel" and is read-write.
            case "QuataTix.Views.Controls.DrawingSettingsProxy.DrawingSettings":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.DrawingSettingsProxy");
                xamlMember = new XamlMember(this, "DrawingSettings", "QuataTix.ViewModels.Edit.DrawingSettingsViewModel");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1932_DrawingSettingsProxy_DrawingSettings;
                xamlMember.Setter = set_1932_DrawingSettingsProxy_DrawingSettings;
                break;
            // DisplayOffset of FlipWizardView is a read-write Double, listed apart from the other
            // FlipWizardView members.
            case "DravoNia.UI.Lite.FlipWizardView.DisplayOffset":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.Lite.FlipWizardView");
                xamlMember = new XamlMember(this, "DisplayOffset", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1933_FlipWizardView_DisplayOffset;
                xamlMember.Setter = set_1933_FlipWizardView_DisplayOffset;
                break;
            // IsActive of BingMapView is a read-write Boolean dependency property.
            case "QuataTix.Views.Controls.BingMapView.IsActive":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.BingMapView");
                xamlMember = new XamlMember(this, "IsActive", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1934_BingMapView_IsActive;
                xamlMember.Setter = set_1934_BingMapView_IsActive;
                break;
            // InitialLayout has the type name "QuataTix.Models.Cards.Contents.MapLayout" and is
            // read-write.
            case "QuataTix.Views.Controls.BingMapView.InitialLayout":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.BingMapView");
                xamlMember = new XamlMember(this, "InitialLayout", "QuataTix.Models.Cards.Contents.MapLayout");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1935_BingMapView_InitialLayout;
                xamlMember.Setter = set_1935_BingMapView_InitialLayout;
                break;
            // MaybeWillComing is read-only, with a Getter only.
            case "QuataTix.Views.Controls.CommunicationButton.MaybeWillComing":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.CommunicationButton");
                xamlMember = new XamlMember(this, "MaybeWillComing", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1936_CommunicationButton_MaybeWillComing;
                xamlMember.SetIsReadOnly();
                break;
            // MaybeWillComingAt has the type name "System.DateTimeOffset", a struct unboxed by its
            // Setter.
            case "QuataTix.Views.Controls.CommunicationButton.MaybeWillComingAt":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.CommunicationButton");
                xamlMember = new XamlMember(this, "MaybeWillComingAt", "System.DateTimeOffset");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1937_CommunicationButton_MaybeWillComingAt;
                xamlMember.Setter = set_1937_CommunicationButton_MaybeWillComingAt;
                break;
            // WillComingSoon is a read-write Boolean dependency property.
            case "QuataTix.Views.Controls.CommunicationButton.WillComingSoon":
                userType = (XamlUserType)GetXamlTypeByName("QuataTix.Views.Controls.CommunicationButton");
                xamlMember = new XamlMember(this, "WillComingSoon", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1938_CommunicationButton_WillComingSoon;
                xamlMember.Setter = set_1938_CommunicationButton_WillComingSoon;
                break;
            // IsVisibleAnnotationDrawnLayer of DXVSyncView is a read-write Boolean dependency
            // property.
            case "DravoNia.UI.DX.DXVSyncView.IsVisibleAnnotationDrawnLayer":
                userType = (XamlUserType)GetXamlTypeByName("DravoNia.UI.DX.DXVSyncView");
                xamlMember = new XamlMember(this, "IsVisibleAnnotationDrawnLayer", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = get_1939_DXVSyncView_IsVisibleAnnotationDrawnLayer;
                xamlMember.Setter = set_1939_DXVSyncView_IsVisibleAnnotationDrawnLayer;
                break;
            default:
                // a member of a library type that the library's own provider describes
                int dot = longMemberName.LastIndexOf('.');
                // Splits at the last dot: "DravoNia.UI.Lite.Foo.Bar" asks for type
                // "DravoNia.UI.Lite.Foo" and member "Bar". A name without a dot, such as "Bar",
                // gives null, and a type no other provider knows gives null through the ?.
                // operator.
                return dot < 0 ? null : CheckOtherMetadataProvidersForName(longMemberName.Substring(0, dot))?.GetMember(longMemberName.Substring(dot + 1));
            }
            // Reached only from a matched case, so this is the member that case just built.
            return xamlMember;
        }
        /// <summary>
        /// Casts instance to CompatListView before reading, so an instance of any other type throws
        /// InvalidCastException and a null instance throws NullReferenceException; every getter
        /// below works the same way for its own type.
        /// </summary>
        private object get_884_CompatListView_ViewMode(object instance)
        {
            return ((global::DravoNia.Compat.CompatListView)instance).ViewMode;
        }
        /// <summary>
        /// Casts the value to CompatListViewMode before assigning it to the view.
        /// </summary>
        private void set_884_CompatListView_ViewMode(object instance, object Value)
        {
            ((global::DravoNia.Compat.CompatListView)instance).ViewMode = (global::DravoNia.Compat.CompatListViewMode)Value;
        }
        /// <summary>
        /// Returns whatever the property gives back, null included.
        /// </summary>
        private object get_885_CompatListView_ItemClickCommand(object instance)
        {
            return ((global::DravoNia.Compat.CompatListView)instance).ItemClickCommand;
        }
        /// <summary>
        /// A reference cast to ICommand: null passes through, while an object that does not
        /// implement ICommand throws InvalidCastException.
        /// </summary>
        private void set_885_CompatListView_ItemClickCommand(object instance, object Value)
        {
            ((global::DravoNia.Compat.CompatListView)instance).ItemClickCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// Reads ItemDeleteCommand the same way as ItemClickCommand.
        /// </summary>
        private object get_886_CompatListView_ItemDeleteCommand(object instance)
        {
            return ((global::DravoNia.Compat.CompatListView)instance).ItemDeleteCommand;
        }
        /// <summary>
        /// Same ICommand cast rule as the ItemClickCommand setter.
        /// </summary>
        private void set_886_CompatListView_ItemDeleteCommand(object instance, object Value)
        {
            ((global::DravoNia.Compat.CompatListView)instance).ItemDeleteCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// Returns the view model through its interface-typed property.
        /// </summary>
        private object get_887_MaterialThumbnailRect_ViewModel(object instance)
        {
            return ((global::QuataTix.Views.Controls.MaterialThumbnailRect)instance).ViewModel;
        }
        /// <summary>
        /// Casts to the IMaterialBoxItemViewModel interface, so any implementing object, or null,
        /// is accepted.
        /// </summary>
        private void set_887_MaterialThumbnailRect_ViewModel(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.MaterialThumbnailRect)instance).ViewModel = (global::QuataTix.ViewModels.DataExchange.IMaterialBoxItemViewModel)Value;
        }
        /// <summary>
        /// Boxes the Boolean into a new object on every call.
        /// </summary>
        private object get_888_DesktopView_IsItemsLoading(object instance)
        {
            return ((global::DravoNia.UI.Desktop.DesktopView)instance).IsItemsLoading;
        }
        /// <summary>
        /// Unboxes to bool: a boxed Boolean passes, null throws NullReferenceException, and a boxed
        /// string such as "True" throws InvalidCastException.
        /// </summary>
        private void set_888_DesktopView_IsItemsLoading(object instance, object Value)
        {
            ((global::DravoNia.UI.Desktop.DesktopView)instance).IsItemsLoading = (bool)Value;
        }
        /// <summary>
        /// Reads Value1 of BooleanOr and boxes it.
        /// </summary>
        private object get_889_BooleanOr_Value1(object instance)
        {
            return ((global::DravoNia.UI.Lite.BooleanOr)instance).Value1;
        }
        /// <summary>
        /// Same bool unboxing rule as IsItemsLoading.
        /// </summary>
        private void set_889_BooleanOr_Value1(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.BooleanOr)instance).Value1 = (bool)Value;
        }
        /// <summary>
        /// Value2 is read and boxed like Value1.
        /// </summary>
        private object get_890_BooleanOr_Value2(object instance)
        {
            return ((global::DravoNia.UI.Lite.BooleanOr)instance).Value2;
        }
        /// <summary>
        /// Unboxes to bool; null throws NullReferenceException.
        /// </summary>
        private void set_890_BooleanOr_Value2(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.BooleanOr)instance).Value2 = (bool)Value;
        }
        /// <summary>
        /// Returns the label string, null included.
        /// </summary>
        private object get_891_CommunicationButton_Label(object instance)
        {
            return ((global::QuataTix.Views.Controls.CommunicationButton)instance).Label;
        }
        /// <summary>
        /// A reference cast to string: null passes, and a non-string such as a boxed number throws
        /// InvalidCastException rather than being formatted.
        /// </summary>
        private void set_891_CommunicationButton_Label(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.CommunicationButton)instance).Label = (string)Value;
        }
        /// <summary>
        /// Boxes AllowSending.
        /// </summary>
        private object get_1801_CommunicationButton_AllowSending(object instance)
        {
            return ((global::QuataTix.Views.Controls.CommunicationButton)instance).AllowSending;
        }
        /// <summary>
        /// Unboxes to bool, so only a boxed Boolean passes.
        /// </summary>
        private void set_1801_CommunicationButton_AllowSending(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.CommunicationButton)instance).AllowSending = (bool)Value;
        }
        /// <summary>
        /// Boxes the Int32 count.
        /// </summary>
        private object get_1802_CommunicationButton_UnreadCount(object instance)
        {
            return ((global::QuataTix.Views.Controls.CommunicationButton)instance).UnreadCount;
        }
        /// <summary>
        /// Unboxes to int, so the value must be a boxed Int32: a boxed double 3.0 or a boxed long 3
        /// throws InvalidCastException.
        /// </summary>
        private void set_1802_CommunicationButton_UnreadCount(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.CommunicationButton)instance).UnreadCount = (int)Value;
        }
        /// <summary>
        /// Boxes the Visibility value.
        /// </summary>
        private object get_1807_CommunicationButton_UnreadCountBadgeVisibility(object instance)
        {
            return ((global::QuataTix.Views.Controls.CommunicationButton)instance).UnreadCountBadgeVisibility;
        }
        /// <summary>
        /// Unboxes to Visibility; null throws NullReferenceException.
        /// </summary>
        private void set_1807_CommunicationButton_UnreadCountBadgeVisibility(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.CommunicationButton)instance).UnreadCountBadgeVisibility = (global::Windows.UI.Xaml.Visibility)Value;
        }
        /// <summary>
        /// Reads Expected and returns it as object.
        /// </summary>
        private object get_1803_TestRole_Expected(object instance)
        {
            return ((global::QuataTix.Converters.TestRole)instance).Expected;
        }
        /// <summary>
        /// Casts the value to Role before assigning it.
        /// </summary>
        private void set_1803_TestRole_Expected(object instance, object Value)
        {
            ((global::QuataTix.Converters.TestRole)instance).Expected = (global::QuataTix.Models.Remote.Role)Value;
        }
        /// <summary>
        /// Returns the selected tool as object.
        /// </summary>
        private object get_1804_DrawPaletteView_SelectedTool(object instance)
        {
            return ((global::QuataTix.Views.Controls.DrawPaletteView)instance).SelectedTool;
        }
        /// <summary>
        /// Casts the value to DrawingTool before assigning it.
        /// </summary>
        private void set_1804_DrawPaletteView_SelectedTool(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.DrawPaletteView)instance).SelectedTool = (global::DravoNia.UI.DX.DrawingTool)Value;
        }
        /// <summary>
        /// Boxes the Color struct, so the returned object holds a copy of the palette's value.
        /// </summary>
        private object get_1805_DrawPaletteView_SelectedColor(object instance)
        {
            return ((global::QuataTix.Views.Controls.DrawPaletteView)instance).SelectedColor;
        }
        /// <summary>
        /// Unboxes a Color; null throws NullReferenceException.
        /// </summary>
        private void set_1805_DrawPaletteView_SelectedColor(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.DrawPaletteView)instance).SelectedColor = (global::Windows.UI.Color)Value;
        }
        /// <summary>
        /// Boxes the width as a double.
        /// </summary>
        private object get_1806_DrawPaletteView_SelectedWidth(object instance)
        {
            return ((global::QuataTix.Views.Controls.DrawPaletteView)instance).SelectedWidth;
        }
        /// <summary>
        /// Unboxes to double: a boxed int such as 2 throws InvalidCastException, and only a boxed
        /// double such as 2.0 passes.
        /// </summary>
        private void set_1806_DrawPaletteView_SelectedWidth(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.DrawPaletteView)instance).SelectedWidth = (double)Value;
        }
        /// <summary>
        /// Returns SelectCommand as the property gives it.
        /// </summary>
        private object get_892_TextCardPresetView_SelectCommand(object instance)
        {
            return ((global::QuataTix.Views.Controls.TextCardPresetView)instance).SelectCommand;
        }
        /// <summary>
        /// ICommand cast; null passes.
        /// </summary>
        private void set_892_TextCardPresetView_SelectCommand(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.TextCardPresetView)instance).SelectCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// Returns UnlockCommand.
        /// </summary>
        private object get_893_ScreenLockPanel_UnlockCommand(object instance)
        {
            return ((global::QuataTix.Views.Controls.ScreenLockPanel)instance).UnlockCommand;
        }
        /// <summary>
        /// ICommand cast, with the same rule.
        /// </summary>
        private void set_893_ScreenLockPanel_UnlockCommand(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.ScreenLockPanel)instance).UnlockCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// Boxes TrashBox.IsVisible.
        /// </summary>
        private object get_901_TrashBox_IsVisible(object instance)
        {
            return ((global::QuataTix.Views.Controls.TrashBox)instance).IsVisible;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_901_TrashBox_IsVisible(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.TrashBox)instance).IsVisible = (bool)Value;
        }
        /// <summary>
        /// Boxes IsDragOver.
        /// </summary>
        private object get_902_TrashBox_IsDragOver(object instance)
        {
            return ((global::QuataTix.Views.Controls.TrashBox)instance).IsDragOver;
        }
        /// <summary>
        /// Unboxes to bool; null throws NullReferenceException.
        /// </summary>
        private void set_902_TrashBox_IsDragOver(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.TrashBox)instance).IsDragOver = (bool)Value;
        }
        /// <summary>
        /// Returns the template reference.
        /// </summary>
        private object get_903_CardTemplateSelector_UnknownTemplate(object instance)
        {
            return ((global::QuataTix.Views.Controls.CardTemplateSelector)instance).UnknownTemplate;
        }
        /// <summary>
        /// A reference cast to DataTemplate: null passes, and any other object type throws
        /// InvalidCastException.
        /// </summary>
        private void set_903_CardTemplateSelector_UnknownTemplate(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.CardTemplateSelector)instance).UnknownTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        /// <summary>
        /// Returns TitleTemplate.
        /// </summary>
        private object get_904_CardTemplateSelector_TitleTemplate(object instance)
        {
            return ((global::QuataTix.Views.Controls.CardTemplateSelector)instance).TitleTemplate;
        }
        /// <summary>
        /// Same DataTemplate cast rule as UnknownTemplate.
        /// </summary>
        private void set_904_CardTemplateSelector_TitleTemplate(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.CardTemplateSelector)instance).TitleTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        /// <summary>
        /// Returns the key string.
        /// </summary>
        private object get_905_EntranceSpot_EntranceKey(object instance)
        {
            return ((global::DravoNia.UI.Desktop.EntranceSpot)instance).EntranceKey;
        }
        /// <summary>
        /// String cast; null passes.
        /// </summary>
        private void set_905_EntranceSpot_EntranceKey(object instance, object Value)
        {
            ((global::DravoNia.UI.Desktop.EntranceSpot)instance).EntranceKey = (string)Value;
        }
        /// <summary>
        /// Returns TargetName.
        /// </summary>
        private object get_906_EntranceSpot_TargetName(object instance)
        {
            return ((global::DravoNia.UI.Desktop.EntranceSpot)instance).TargetName;
        }
        /// <summary>
        /// String cast; null passes.
        /// </summary>
        private void set_906_EntranceSpot_TargetName(object instance, object Value)
        {
            ((global::DravoNia.UI.Desktop.EntranceSpot)instance).TargetName = (string)Value;
        }
        /// <summary>
        /// Boxes Area as a double.
        /// </summary>
        private object get_907_FitAreaPanel_Area(object instance)
        {
            return ((global::DravoNia.UI.Lite.FitAreaPanel)instance).Area;
        }
        /// <summary>
        /// Unboxes to double, so 1 boxed as an int fails and 1.0 passes.
        /// </summary>
        private void set_907_FitAreaPanel_Area(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FitAreaPanel)instance).Area = (double)Value;
        }
        /// <summary>
        /// Boxes the Size struct into a new object.
        /// </summary>
        private object get_908_FitAreaPanel_AspectSource(object instance)
        {
            return ((global::DravoNia.UI.Lite.FitAreaPanel)instance).AspectSource;
        }
        /// <summary>
        /// Unboxes a Size; null throws NullReferenceException.
        /// </summary>
        private void set_908_FitAreaPanel_AspectSource(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FitAreaPanel)instance).AspectSource = (global::Windows.Foundation.Size)Value;
        }
        /// <summary>
        /// Boxes the Color.
        /// </summary>
        private object get_1808_DrawColorItem_Color(object instance)
        {
            return ((global::QuataTix.Views.Controls.DrawColorItem)instance).Color;
        }
        /// <summary>
        /// Unboxes a Color; null throws NullReferenceException.
        /// </summary>
        private void set_1808_DrawColorItem_Color(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.DrawColorItem)instance).Color = (global::Windows.UI.Color)Value;
        }
        /// <summary>
        /// Boxes Row as an Int32.
        /// </summary>
        private object get_1809_DrawColorItem_Row(object instance)
        {
            return ((global::QuataTix.Views.Controls.DrawColorItem)instance).Row;
        }
        /// <summary>
        /// Unboxes to int; a boxed double throws InvalidCastException.
        /// </summary>
        private void set_1809_DrawColorItem_Row(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.DrawColorItem)instance).Row = (int)Value;
        }
        /// <summary>
        /// Boxes Column.
        /// </summary>
        private object get_1810_DrawColorItem_Column(object instance)
        {
            return ((global::QuataTix.Views.Controls.DrawColorItem)instance).Column;
        }
        /// <summary>
        /// Same int unboxing as Row.
        /// </summary>
        private void set_1810_DrawColorItem_Column(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.DrawColorItem)instance).Column = (int)Value;
        }
        /// <summary>
        /// Returns Tool as object.
        /// </summary>
        private object get_1811_DrawToolItem_Tool(object instance)
        {
            return ((global::QuataTix.Views.Controls.DrawToolItem)instance).Tool;
        }
        /// <summary>
        /// Casts to DrawingTool before assigning.
        /// </summary>
        private void set_1811_DrawToolItem_Tool(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.DrawToolItem)instance).Tool = (global::DravoNia.UI.DX.DrawingTool)Value;
        }
        /// <summary>
        /// Boxes Width as a double.
        /// </summary>
        private object get_1812_DrawWidthItem_Width(object instance)
        {
            return ((global::QuataTix.Views.Controls.DrawWidthItem)instance).Width;
        }
        /// <summary>
        /// Unboxes to double; a boxed int throws InvalidCastException.
        /// </summary>
        private void set_1812_DrawWidthItem_Width(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.DrawWidthItem)instance).Width = (double)Value;
        }
        /// <summary>
        /// Boxes IsItemsInitialized.
        /// </summary>
        private object get_1813_DesktopView_IsItemsInitialized(object instance)
        {
            return ((global::DravoNia.UI.Desktop.DesktopView)instance).IsItemsInitialized;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1813_DesktopView_IsItemsInitialized(object instance, object Value)
        {
            ((global::DravoNia.UI.Desktop.DesktopView)instance).IsItemsInitialized = (bool)Value;
        }
        /// <summary>
        /// Returns the command through its generic interface type.
        /// </summary>
        private object get_1814_DesktopView_EditCardFrameCommand(object instance)
        {
            return ((global::DravoNia.UI.Desktop.DesktopView)instance).EditCardFrameCommand;
        }
        /// <summary>
        /// Casts to the closed generic IAsyncCommand&lt;EditCardFrameCommandArgs&gt;: null passes,
        /// while an object implementing the interface only for another argument type throws
        /// InvalidCastException.
        /// </summary>
        private void set_1814_DesktopView_EditCardFrameCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.Desktop.DesktopView)instance).EditCardFrameCommand = (global::DravoNia.UI.IAsyncCommand<global::DravoNia.UI.Desktop.EditCardFrameCommandArgs>)Value;
        }
        /// <summary>
        /// Returns the collection.
        /// </summary>
        private object get_1815_DesktopView_EntranceSpots(object instance)
        {
            return ((global::DravoNia.UI.Desktop.DesktopView)instance).EntranceSpots;
        }
        /// <summary>
        /// Casts to EntranceSpotCollection before assigning.
        /// </summary>
        private void set_1815_DesktopView_EntranceSpots(object instance, object Value)
        {
            ((global::DravoNia.UI.Desktop.DesktopView)instance).EntranceSpots = (global::DravoNia.UI.Desktop.EntranceSpotCollection)Value;
        }
        /// <summary>
        /// Boxes IsPlaying of SlideshowControlView.
        /// </summary>
        private object get_1816_SlideshowControlView_IsPlaying(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).IsPlaying;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1816_SlideshowControlView_IsPlaying(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).IsPlaying = (bool)Value;
        }
        /// <summary>
        /// Returns TogglePlayCommand.
        /// </summary>
        private object get_1817_SlideshowControlView_TogglePlayCommand(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).TogglePlayCommand;
        }
        /// <summary>
        /// ICommand cast; null passes.
        /// </summary>
        private void set_1817_SlideshowControlView_TogglePlayCommand(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).TogglePlayCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// Boxes DurationSeconds.
        /// </summary>
        private object get_1818_SlideshowControlView_DurationSeconds(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).DurationSeconds;
        }
        /// <summary>
        /// Unboxes to double; only a boxed double passes.
        /// </summary>
        private void set_1818_SlideshowControlView_DurationSeconds(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).DurationSeconds = (double)Value;
        }
        /// <summary>
        /// Boxes CurrentSeconds.
        /// </summary>
        private object get_1819_SlideshowControlView_CurrentSeconds(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).CurrentSeconds;
        }
        /// <summary>
        /// Unboxes to double.
        /// </summary>
        private void set_1819_SlideshowControlView_CurrentSeconds(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).CurrentSeconds = (double)Value;
        }
        /// <summary>
        /// Boxes InSeconds.
        /// </summary>
        private object get_1820_SlideshowControlView_InSeconds(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).InSeconds;
        }
        /// <summary>
        /// Unboxes to double.
        /// </summary>
        private void set_1820_SlideshowControlView_InSeconds(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).InSeconds = (double)Value;
        }
        /// <summary>
        /// Boxes OutSeconds.
        /// </summary>
        private object get_1821_SlideshowControlView_OutSeconds(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).OutSeconds;
        }
        /// <summary>
        /// Unboxes to double; a boxed int such as 5 throws InvalidCastException.
        /// </summary>
        private void set_1821_SlideshowControlView_OutSeconds(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).OutSeconds = (double)Value;
        }
        /// <summary>
        /// Returns BeginSeekingCommand.
        /// </summary>
        private object get_1822_SlideshowControlView_BeginSeekingCommand(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).BeginSeekingCommand;
        }
        /// <summary>
        /// ICommand cast.
        /// </summary>
        private void set_1822_SlideshowControlView_BeginSeekingCommand(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).BeginSeekingCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// Returns EndSeekingCommand.
        /// </summary>
        private object get_1823_SlideshowControlView_EndSeekingCommand(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).EndSeekingCommand;
        }
        /// <summary>
        /// ICommand cast.
        /// </summary>
        private void set_1823_SlideshowControlView_EndSeekingCommand(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).EndSeekingCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// Boxes CanEditInOutSeconds.
        /// </summary>
        private object get_1824_SlideshowControlView_CanEditInOutSeconds(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).CanEditInOutSeconds;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1824_SlideshowControlView_CanEditInOutSeconds(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).CanEditInOutSeconds = (bool)Value;
        }
        /// <summary>
        /// Returns SetCurrentToInSecondsCommand.
        /// </summary>
        private object get_1825_SlideshowControlView_SetCurrentToInSecondsCommand(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).SetCurrentToInSecondsCommand;
        }
        /// <summary>
        /// ICommand cast; null passes.
        /// </summary>
        private void set_1825_SlideshowControlView_SetCurrentToInSecondsCommand(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).SetCurrentToInSecondsCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// Returns SetCurrentToOutSecondsCommand.
        /// </summary>
        private object get_1826_SlideshowControlView_SetCurrentToOutSecondsCommand(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).SetCurrentToOutSecondsCommand;
        }
        /// <summary>
        /// ICommand cast; null passes.
        /// </summary>
        private void set_1826_SlideshowControlView_SetCurrentToOutSecondsCommand(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).SetCurrentToOutSecondsCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// Boxes IsVisibleVolumeControl.
        /// </summary>
        private object get_1827_SlideshowControlView_IsVisibleVolumeControl(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).IsVisibleVolumeControl;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1827_SlideshowControlView_IsVisibleVolumeControl(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).IsVisibleVolumeControl = (bool)Value;
        }
        /// <summary>
        /// Boxes Volume.
        /// </summary>
        private object get_1828_SlideshowControlView_Volume(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).Volume;
        }
        /// <summary>
        /// Unboxes to double.
        /// </summary>
        private void set_1828_SlideshowControlView_Volume(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).Volume = (double)Value;
        }
        /// <summary>
        /// Boxes IsMuted.
        /// </summary>
        private object get_1829_SlideshowControlView_IsMuted(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).IsMuted;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1829_SlideshowControlView_IsMuted(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).IsMuted = (bool)Value;
        }
        /// <summary>
        /// Boxes IsVisiblePlayButton.
        /// </summary>
        private object get_1830_SlideshowControlView_IsVisiblePlayButton(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).IsVisiblePlayButton;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1830_SlideshowControlView_IsVisiblePlayButton(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).IsVisiblePlayButton = (bool)Value;
        }
        /// <summary>
        /// Boxes IsVisibleSeekSlider.
        /// </summary>
        private object get_1831_SlideshowControlView_IsVisibleSeekSlider(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).IsVisibleSeekSlider;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1831_SlideshowControlView_IsVisibleSeekSlider(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).IsVisibleSeekSlider = (bool)Value;
        }
        /// <summary>
        /// Boxes IsVisibleThumbnails.
        /// </summary>
        private object get_1832_SlideshowControlView_IsVisibleThumbnails(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).IsVisibleThumbnails;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1832_SlideshowControlView_IsVisibleThumbnails(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).IsVisibleThumbnails = (bool)Value;
        }
        /// <summary>
        /// Returns ItemsSource as it is.
        /// </summary>
        private object get_1833_SlideshowControlView_ItemsSource(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).ItemsSource;
        }
        /// <summary>
        /// The cast to object checks nothing, so any value, null included, reaches ItemsSource.
        /// </summary>
        private void set_1833_SlideshowControlView_ItemsSource(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).ItemsSource = (object)Value;
        }
        /// <summary>
        /// Returns ItemTemplate.
        /// </summary>
        private object get_1834_SlideshowControlView_ItemTemplate(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).ItemTemplate;
        }
        /// <summary>
        /// DataTemplate cast; null passes.
        /// </summary>
        private void set_1834_SlideshowControlView_ItemTemplate(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SlideshowControlView)instance).ItemTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        /// <summary>
        /// No setter follows: DisplayCurrentSeconds is read-only in the switch, so only this getter
        /// exists.
        /// </summary>
        private object get_1835_SlideshowControlView_DisplayCurrentSeconds(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).DisplayCurrentSeconds;
        }
        /// <summary>
        /// Getter only, matching the read-only member.
        /// </summary>
        private object get_1836_SlideshowControlView_ClipDurationSeconds(object instance)
        {
            return ((global::QuataTix.Views.Controls.SlideshowControlView)instance).ClipDurationSeconds;
        }
        /// <summary>
        /// Boxes InPoint.
        /// </summary>
        private object get_1837_SeekSlider_InPoint(object instance)
        {
            return ((global::QuataTix.Views.Controls.SeekSlider)instance).InPoint;
        }
        /// <summary>
        /// Unboxes to double.
        /// </summary>
        private void set_1837_SeekSlider_InPoint(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SeekSlider)instance).InPoint = (double)Value;
        }
        /// <summary>
        /// Boxes OutPoint.
        /// </summary>
        private object get_1838_SeekSlider_OutPoint(object instance)
        {
            return ((global::QuataTix.Views.Controls.SeekSlider)instance).OutPoint;
        }
        /// <summary>
        /// Unboxes to double.
        /// </summary>
        private void set_1838_SeekSlider_OutPoint(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SeekSlider)instance).OutPoint = (double)Value;
        }
        /// <summary>
        /// Returns BeginSeekingCommand of SeekSlider.
        /// </summary>
        private object get_1839_SeekSlider_BeginSeekingCommand(object instance)
        {
            return ((global::QuataTix.Views.Controls.SeekSlider)instance).BeginSeekingCommand;
        }
        /// <summary>
        /// ICommand cast.
        /// </summary>
        private void set_1839_SeekSlider_BeginSeekingCommand(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SeekSlider)instance).BeginSeekingCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// Returns EndSeekingCommand of SeekSlider.
        /// </summary>
        private object get_1840_SeekSlider_EndSeekingCommand(object instance)
        {
            return ((global::QuataTix.Views.Controls.SeekSlider)instance).EndSeekingCommand;
        }
        /// <summary>
        /// ICommand cast.
        /// </summary>
        private void set_1840_SeekSlider_EndSeekingCommand(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.SeekSlider)instance).EndSeekingCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// Boxes Value1 of DoubleMax.
        /// </summary>
        private object get_1841_DoubleMax_Value1(object instance)
        {
            return ((global::DravoNia.UI.Lite.DoubleMax)instance).Value1;
        }
        /// <summary>
        /// Unboxes to double.
        /// </summary>
        private void set_1841_DoubleMax_Value1(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DoubleMax)instance).Value1 = (double)Value;
        }
        /// <summary>
        /// Boxes Result of DoubleMax.
        /// </summary>
        private object get_1842_DoubleMax_Result(object instance)
        {
            return ((global::DravoNia.UI.Lite.DoubleMax)instance).Result;
        }
        /// <summary>
        /// Writes Result directly, unboxing to double.
        /// </summary>
        private void set_1842_DoubleMax_Result(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DoubleMax)instance).Result = (double)Value;
        }
        /// <summary>
        /// Boxes Bottom.
        /// </summary>
        private object get_1843_MakeThickness_Bottom(object instance)
        {
            return ((global::DravoNia.UI.Lite.MakeThickness)instance).Bottom;
        }
        /// <summary>
        /// Unboxes to double.
        /// </summary>
        private void set_1843_MakeThickness_Bottom(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.MakeThickness)instance).Bottom = (double)Value;
        }
        /// <summary>
        /// Boxes IsEnabled.
        /// </summary>
        private object get_1844_MakeThickness_IsEnabled(object instance)
        {
            return ((global::DravoNia.UI.Lite.MakeThickness)instance).IsEnabled;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1844_MakeThickness_IsEnabled(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.MakeThickness)instance).IsEnabled = (bool)Value;
        }
        /// <summary>
        /// Boxes the Thickness struct; there is no setter, as the member is read-only.
        /// </summary>
        private object get_1845_MakeThickness_Thickness(object instance)
        {
            return ((global::DravoNia.UI.Lite.MakeThickness)instance).Thickness;
        }
        /// <summary>
        /// Returns the button text.
        /// </summary>
        private object get_1846_CompatListViewItem_DeleteButtonText(object instance)
        {
            return ((global::DravoNia.Compat.CompatListViewItem)instance).DeleteButtonText;
        }
        /// <summary>
        /// String cast; null passes.
        /// </summary>
        private void set_1846_CompatListViewItem_DeleteButtonText(object instance, object Value)
        {
            ((global::DravoNia.Compat.CompatListViewItem)instance).DeleteButtonText = (string)Value;
        }
        /// <summary>
        /// Returns the source object as it is.
        /// </summary>
        private object get_1847_DocumentThumbnailView_DocumentThumbnailSource(object instance)
        {
            return ((global::QuataTix.Views.Controls.DocumentThumbnailView)instance).DocumentThumbnailSource;
        }
        /// <summary>
        /// The cast to System.Object checks nothing, so any value passes.
        /// </summary>
        private void set_1847_DocumentThumbnailView_DocumentThumbnailSource(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.DocumentThumbnailView)instance).DocumentThumbnailSource = (global::System.Object)Value;
        }
        /// <summary>
        /// Boxes FillColor.
        /// </summary>
        private object get_1848_DXDynamicLabel_FillColor(object instance)
        {
            return ((global::DravoNia.UI.DX.DXDynamicLabel)instance).FillColor;
        }
        /// <summary>
        /// Unboxes a Color.
        /// </summary>
        private void set_1848_DXDynamicLabel_FillColor(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXDynamicLabel)instance).FillColor = (global::Windows.UI.Color)Value;
        }
        /// <summary>
        /// Boxes StrokeColor.
        /// </summary>
        private object get_1849_DXDynamicLabel_StrokeColor(object instance)
        {
            return ((global::DravoNia.UI.DX.DXDynamicLabel)instance).StrokeColor;
        }
        /// <summary>
        /// Unboxes a Color.
        /// </summary>
        private void set_1849_DXDynamicLabel_StrokeColor(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXDynamicLabel)instance).StrokeColor = (global::Windows.UI.Color)Value;
        }
        /// <summary>
        /// Boxes the TextAlignment value.
        /// </summary>
        private object get_1850_DXDynamicLabel_TextAlignment(object instance)
        {
            return ((global::DravoNia.UI.DX.DXDynamicLabel)instance).TextAlignment;
        }
        /// <summary>
        /// Unboxes to TextAlignment; null throws NullReferenceException.
        /// </summary>
        private void set_1850_DXDynamicLabel_TextAlignment(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXDynamicLabel)instance).TextAlignment = (global::Windows.UI.Xaml.TextAlignment)Value;
        }
        /// <summary>
        /// Boxes FillColor of DXTextBlock.
        /// </summary>
        private object get_1851_DXTextBlock_FillColor(object instance)
        {
            return ((global::DravoNia.UI.DX.DXTextBlock)instance).FillColor;
        }
        /// <summary>
        /// Unboxes a Color.
        /// </summary>
        private void set_1851_DXTextBlock_FillColor(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXTextBlock)instance).FillColor = (global::Windows.UI.Color)Value;
        }
        /// <summary>
        /// Boxes StrokeColor.
        /// </summary>
        private object get_1852_DXTextBlock_StrokeColor(object instance)
        {
            return ((global::DravoNia.UI.DX.DXTextBlock)instance).StrokeColor;
        }
        /// <summary>
        /// Unboxes a Color.
        /// </summary>
        private void set_1852_DXTextBlock_StrokeColor(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXTextBlock)instance).StrokeColor = (global::Windows.UI.Color)Value;
        }
        /// <summary>
        /// Boxes TextAlignment.
        /// </summary>
        private object get_1853_DXTextBlock_TextAlignment(object instance)
        {
            return ((global::DravoNia.UI.DX.DXTextBlock)instance).TextAlignment;
        }
        /// <summary>
        /// Unboxes to TextAlignment.
        /// </summary>
        private void set_1853_DXTextBlock_TextAlignment(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXTextBlock)instance).TextAlignment = (global::Windows.UI.Xaml.TextAlignment)Value;
        }
        /// <summary>
        /// Boxes the Stretch value.
        /// </summary>
        private object get_1854_DXThumbnailView_Stretch(object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView)instance).Stretch;
        }
        /// <summary>
        /// Unboxes to Stretch; null throws NullReferenceException.
        /// </summary>
        private void set_1854_DXThumbnailView_Stretch(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXThumbnailView)instance).Stretch = (global::Windows.UI.Xaml.Media.Stretch)Value;
        }
        /// <summary>
        /// Returns ThumbnailSource.
        /// </summary>
        private object get_1855_DXThumbnailView_ThumbnailSource(object instance)
        {
            return ((global::DravoNia.UI.DX.DXThumbnailView)instance).ThumbnailSource;
        }
        /// <summary>
        /// Passes any value through.
        /// </summary>
        private void set_1855_DXThumbnailView_ThumbnailSource(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXThumbnailView)instance).ThumbnailSource = (object)Value;
        }
        /// <summary>
        /// Boxes ActiveDrawingColor.
        /// </summary>
        private object get_1856_DXVSyncView_ActiveDrawingColor(object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).ActiveDrawingColor;
        }
        /// <summary>
        /// Unboxes a Color.
        /// </summary>
        private void set_1856_DXVSyncView_ActiveDrawingColor(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).ActiveDrawingColor = (global::Windows.UI.Color)Value;
        }
        /// <summary>
        /// Returns ActiveDrawingTool.
        /// </summary>
        private object get_1857_DXVSyncView_ActiveDrawingTool(object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).ActiveDrawingTool;
        }
        /// <summary>
        /// Casts to DrawingTool.
        /// </summary>
        private void set_1857_DXVSyncView_ActiveDrawingTool(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).ActiveDrawingTool = (global::DravoNia.UI.DX.DrawingTool)Value;
        }
        /// <summary>
        /// Boxes ActiveDrawingWidth.
        /// </summary>
        private object get_1858_DXVSyncView_ActiveDrawingWidth(object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).ActiveDrawingWidth;
        }
        /// <summary>
        /// Unboxes to double.
        /// </summary>
        private void set_1858_DXVSyncView_ActiveDrawingWidth(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).ActiveDrawingWidth = (double)Value;
        }
        /// <summary>
        /// Returns DrawTarget.
        /// </summary>
        private object get_1859_DXVSyncView_DrawTarget(object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).DrawTarget;
        }
        /// <summary>
        /// Casts to DXDrawTarget.
        /// </summary>
        private void set_1859_DXVSyncView_DrawTarget(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).DrawTarget = (global::DravoNia.UI.DX.DXDrawTarget)Value;
        }
        /// <summary>
        /// Boxes EraserWidth.
        /// </summary>
        private object get_1860_DXVSyncView_EraserWidth(object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).EraserWidth;
        }
        /// <summary>
        /// Unboxes to double.
        /// </summary>
        private void set_1860_DXVSyncView_EraserWidth(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).EraserWidth = (double)Value;
        }
        /// <summary>
        /// Boxes IsDrawEnabled.
        /// </summary>
        private object get_1861_DXVSyncView_IsDrawEnabled(object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsDrawEnabled;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1861_DXVSyncView_IsDrawEnabled(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).IsDrawEnabled = (bool)Value;
        }
        /// <summary>
        /// Boxes IsTextInputing.
        /// </summary>
        private object get_1862_DXVSyncView_IsTextInputing(object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsTextInputing;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1862_DXVSyncView_IsTextInputing(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).IsTextInputing = (bool)Value;
        }
        /// <summary>
        /// Boxes IsTrajectoryPointerEnabled.
        /// </summary>
        private object get_1863_DXVSyncView_IsTrajectoryPointerEnabled(object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsTrajectoryPointerEnabled;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1863_DXVSyncView_IsTrajectoryPointerEnabled(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).IsTrajectoryPointerEnabled = (bool)Value;
        }
        /// <summary>
        /// Returns OverlayContent.
        /// </summary>
        private object get_1864_DXVSyncView_OverlayContent(object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).OverlayContent;
        }
        /// <summary>
        /// Passes any value through.
        /// </summary>
        private void set_1864_DXVSyncView_OverlayContent(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).OverlayContent = (object)Value;
        }
        /// <summary>
        /// Returns PinchOutCommand.
        /// </summary>
        private object get_1865_DXVSyncView_PinchOutCommand(object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).PinchOutCommand;
        }
        /// <summary>
        /// ICommand cast.
        /// </summary>
        private void set_1865_DXVSyncView_PinchOutCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).PinchOutCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// Returns PlayEndedCommand.
        /// </summary>
        private object get_1866_DXVSyncView_PlayEndedCommand(object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).PlayEndedCommand;
        }
        /// <summary>
        /// ICommand cast.
        /// </summary>
        private void set_1866_DXVSyncView_PlayEndedCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).PlayEndedCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// Getter only; RenderPanel is read-only on DXVSyncView.
        /// </summary>
        private object get_1867_DXVSyncView_RenderPanel(object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).RenderPanel;
        }
        /// <summary>
        /// Boxes the Point struct; read-only, so no setter.
        /// </summary>
        private object get_1868_DXVSyncView_ScreenOrigin(object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).ScreenOrigin;
        }
        /// <summary>
        /// Returns Source.
        /// </summary>
        private object get_1869_DXVSyncView_Source(object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).Source;
        }
        /// <summary>
        /// Passes any value through.
        /// </summary>
        private void set_1869_DXVSyncView_Source(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).Source = (object)Value;
        }
        /// <summary>
        /// Returns SubstituteContent.
        /// </summary>
        private object get_1870_DXVSyncView_SubstituteContent(object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).SubstituteContent;
        }
        /// <summary>
        /// Passes any value through.
        /// </summary>
        private void set_1870_DXVSyncView_SubstituteContent(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).SubstituteContent = (object)Value;
        }
        /// <summary>
        /// Returns TapCommand.
        /// </summary>
        private object get_1871_DXVSyncView_TapCommand(object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).TapCommand;
        }
        /// <summary>
        /// ICommand cast.
        /// </summary>
        private void set_1871_DXVSyncView_TapCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).TapCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// Returns TextTapCommand.
        /// </summary>
        private object get_1872_DXVSyncView_TextTapCommand(object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).TextTapCommand;
        }
        /// <summary>
        /// ICommand cast.
        /// </summary>
        private void set_1872_DXVSyncView_TextTapCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).TextTapCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// Returns BottomBar as it is.
        /// </summary>
        private object get_1873_AppPanel_BottomBar(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBar;
        }
        /// <summary>
        /// Passes any value through.
        /// </summary>
        private void set_1873_AppPanel_BottomBar(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBar = (object)Value;
        }
        /// <summary>
        /// Returns the brush.
        /// </summary>
        private object get_1874_AppPanel_BottomBarBackground(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarBackground;
        }
        /// <summary>
        /// A reference cast to Brush: null passes, and other types throw InvalidCastException.
        /// </summary>
        private void set_1874_AppPanel_BottomBarBackground(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// Returns the border brush.
        /// </summary>
        private object get_1875_AppPanel_BottomBarBorderBrush(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarBorderBrush;
        }
        /// <summary>
        /// Brush cast.
        /// </summary>
        private void set_1875_AppPanel_BottomBarBorderBrush(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarBorderBrush = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// Boxes the Thickness struct.
        /// </summary>
        private object get_1876_AppPanel_BottomBarBorderThickness(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarBorderThickness;
        }
        /// <summary>
        /// Unboxes a Thickness; null throws NullReferenceException.
        /// </summary>
        private void set_1876_AppPanel_BottomBarBorderThickness(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarBorderThickness = (global::Windows.UI.Xaml.Thickness)Value;
        }
        /// <summary>
        /// Boxes the alignment.
        /// </summary>
        private object get_1877_AppPanel_BottomBarHorizontalContentAlignment(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarHorizontalContentAlignment;
        }
        /// <summary>
        /// Unboxes to HorizontalAlignment.
        /// </summary>
        private void set_1877_AppPanel_BottomBarHorizontalContentAlignment(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarHorizontalContentAlignment = (global::Windows.UI.Xaml.HorizontalAlignment)Value;
        }
        /// <summary>
        /// Boxes the padding.
        /// </summary>
        private object get_1878_AppPanel_BottomBarPadding(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarPadding;
        }
        /// <summary>
        /// Unboxes a Thickness.
        /// </summary>
        private void set_1878_AppPanel_BottomBarPadding(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarPadding = (global::Windows.UI.Xaml.Thickness)Value;
        }
        /// <summary>
        /// Boxes the alignment.
        /// </summary>
        private object get_1879_AppPanel_BottomBarVerticalContentAlignment(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarVerticalContentAlignment;
        }
        /// <summary>
        /// Unboxes to VerticalAlignment.
        /// </summary>
        private void set_1879_AppPanel_BottomBarVerticalContentAlignment(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarVerticalContentAlignment = (global::Windows.UI.Xaml.VerticalAlignment)Value;
        }
        /// <summary>
        /// Returns Content.
        /// </summary>
        private object get_1880_AppPanel_Content(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).Content;
        }
        /// <summary>
        /// Passes any value through.
        /// </summary>
        private void set_1880_AppPanel_Content(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).Content = (object)Value;
        }
        /// <summary>
        /// Returns TopBar.
        /// </summary>
        private object get_1881_AppPanel_TopBar(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).TopBar;
        }
        /// <summary>
        /// Passes any value through.
        /// </summary>
        private void set_1881_AppPanel_TopBar(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).TopBar = (object)Value;
        }
        /// <summary>
        /// Returns the brush.
        /// </summary>
        private object get_1882_AppPanel_TopBarBackground(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarBackground;
        }
        /// <summary>
        /// Brush cast.
        /// </summary>
        private void set_1882_AppPanel_TopBarBackground(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// Returns the border brush.
        /// </summary>
        private object get_1883_AppPanel_TopBarBorderBrush(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarBorderBrush;
        }
        /// <summary>
        /// Brush cast.
        /// </summary>
        private void set_1883_AppPanel_TopBarBorderBrush(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarBorderBrush = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// Boxes the Thickness.
        /// </summary>
        private object get_1884_AppPanel_TopBarBorderThickness(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarBorderThickness;
        }
        /// <summary>
        /// Unboxes a Thickness.
        /// </summary>
        private void set_1884_AppPanel_TopBarBorderThickness(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarBorderThickness = (global::Windows.UI.Xaml.Thickness)Value;
        }
        /// <summary>
        /// Boxes the alignment.
        /// </summary>
        private object get_1885_AppPanel_TopBarHorizontalContentAlignment(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarHorizontalContentAlignment;
        }
        /// <summary>
        /// Unboxes to HorizontalAlignment.
        /// </summary>
        private void set_1885_AppPanel_TopBarHorizontalContentAlignment(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarHorizontalContentAlignment = (global::Windows.UI.Xaml.HorizontalAlignment)Value;
        }
        /// <summary>
        /// Boxes the padding.
        /// </summary>
        private object get_1886_AppPanel_TopBarPadding(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarPadding;
        }
        /// <summary>
        /// Unboxes a Thickness.
        /// </summary>
        private void set_1886_AppPanel_TopBarPadding(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarPadding = (global::Windows.UI.Xaml.Thickness)Value;
        }
        /// <summary>
        /// Boxes the alignment.
        /// </summary>
        private object get_1887_AppPanel_TopBarVerticalContentAlignment(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarVerticalContentAlignment;
        }
        /// <summary>
        /// Unboxes to VerticalAlignment.
        /// </summary>
        private void set_1887_AppPanel_TopBarVerticalContentAlignment(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarVerticalContentAlignment = (global::Windows.UI.Xaml.VerticalAlignment)Value;
        }
        /// <summary>
        /// Boxes Result of BooleanAnd.
        /// </summary>
        private object get_1888_BooleanAnd_Result(object instance)
        {
            return ((global::DravoNia.UI.Lite.BooleanAnd)instance).Result;
        }
        /// <summary>
        /// Writes Result directly, unboxing to bool.
        /// </summary>
        private void set_1888_BooleanAnd_Result(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.BooleanAnd)instance).Result = (bool)Value;
        }
        /// <summary>
        /// Boxes Value1.
        /// </summary>
        private object get_1889_BooleanAnd_Value1(object instance)
        {
            return ((global::DravoNia.UI.Lite.BooleanAnd)instance).Value1;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1889_BooleanAnd_Value1(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.BooleanAnd)instance).Value1 = (bool)Value;
        }
        /// <summary>
        /// Boxes Result of BooleanOr.
        /// </summary>
        private object get_1890_BooleanOr_Result(object instance)
        {
            return ((global::DravoNia.UI.Lite.BooleanOr)instance).Result;
        }
        /// <summary>
        /// Writes Result directly, unboxing to bool.
        /// </summary>
        private void set_1890_BooleanOr_Result(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.BooleanOr)instance).Result = (bool)Value;
        }
        /// <summary>
        /// Boxes IsChecked.
        /// </summary>
        private object get_1891_CheckButton_IsChecked(object instance)
        {
            return ((global::DravoNia.UI.Lite.CheckButton)instance).IsChecked;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1891_CheckButton_IsChecked(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.CheckButton)instance).IsChecked = (bool)Value;
        }
        /// <summary>
        /// Returns the proxied command.
        /// </summary>
        private object get_1892_CommandProxy_Command(object instance)
        {
            return ((global::DravoNia.UI.Lite.CommandProxy)instance).Command;
        }
        /// <summary>
        /// ICommand cast; null passes.
        /// </summary>
        private void set_1892_CommandProxy_Command(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.CommandProxy)instance).Command = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// Boxes Result of DoubleSum.
        /// </summary>
        private object get_1893_DoubleSum_Result(object instance)
        {
            return ((global::DravoNia.UI.Lite.DoubleSum)instance).Result;
        }
        /// <summary>
        /// Writes Result directly, unboxing to double.
        /// </summary>
        private void set_1893_DoubleSum_Result(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DoubleSum)instance).Result = (double)Value;
        }
        /// <summary>
        /// Boxes Value1.
        /// </summary>
        private object get_1894_DoubleSum_Value1(object instance)
        {
            return ((global::DravoNia.UI.Lite.DoubleSum)instance).Value1;
        }
        /// <summary>
        /// Unboxes to double.
        /// </summary>
        private void set_1894_DoubleSum_Value1(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DoubleSum)instance).Value1 = (double)Value;
        }
        /// <summary>
        /// Returns ContentBackground.
        /// </summary>
        private object get_1895_EdgeInOutDialogPanel_ContentBackground(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).ContentBackground;
        }
        /// <summary>
        /// Brush cast.
        /// </summary>
        private void set_1895_EdgeInOutDialogPanel_ContentBackground(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).ContentBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// Getter only; ContentRoot is read-only on this panel.
        /// </summary>
        private object get_1896_EdgeInOutDialogPanel_ContentRoot(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).ContentRoot;
        }
        /// <summary>
        /// Returns ContentSource.
        /// </summary>
        private object get_1897_EdgeInOutDialogPanel_ContentSource(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).ContentSource;
        }
        /// <summary>
        /// Passes any value through.
        /// </summary>
        private void set_1897_EdgeInOutDialogPanel_ContentSource(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).ContentSource = (object)Value;
        }
        /// <summary>
        /// Returns ContentTemplate.
        /// </summary>
        private object get_1898_EdgeInOutDialogPanel_ContentTemplate(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).ContentTemplate;
        }
        /// <summary>
        /// DataTemplate cast.
        /// </summary>
        private void set_1898_EdgeInOutDialogPanel_ContentTemplate(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).ContentTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        /// <summary>
        /// Boxes the Duration struct.
        /// </summary>
        private object get_1899_EdgeInOutDialogPanel_EdgeInOutDuration(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).EdgeInOutDuration;
        }
        /// <summary>
        /// Unboxes a Duration; null throws NullReferenceException.
        /// </summary>
        private void set_1899_EdgeInOutDialogPanel_EdgeInOutDuration(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).EdgeInOutDuration = (global::Windows.UI.Xaml.Duration)Value;
        }
        /// <summary>
        /// Getter only, since IsAnimationSuspended is read-only here.
        /// </summary>
        private object get_1900_EdgeInOutDialogPanel_IsAnimationSuspended(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).IsAnimationSuspended;
        }
        /// <summary>
        /// Boxes IsVisibleDialog.
        /// </summary>
        private object get_1901_EdgeInOutDialogPanel_IsVisibleDialog(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).IsVisibleDialog;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1901_EdgeInOutDialogPanel_IsVisibleDialog(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).IsVisibleDialog = (bool)Value;
        }
        /// <summary>
        /// Getter only, for the read-only command.
        /// </summary>
        private object get_1902_EdgeInOutDialogPanel_OnVisibleStateChangedCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).OnVisibleStateChangedCommand;
        }
        /// <summary>
        /// Returns Placement.
        /// </summary>
        private object get_1903_EdgeInOutDialogPanel_Placement(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).Placement;
        }
        /// <summary>
        /// Casts to EdgeInOutPlacement.
        /// </summary>
        private void set_1903_EdgeInOutDialogPanel_Placement(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutDialogPanel)instance).Placement = (global::DravoNia.UI.Lite.EdgeInOutPlacement)Value;
        }
        /// <summary>
        /// Getter only; ContentRoot is read-only.
        /// </summary>
        private object get_1904_FadeInOutDialogPanel_ContentRoot(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutDialogPanel)instance).ContentRoot;
        }
        /// <summary>
        /// Returns ContentSource.
        /// </summary>
        private object get_1905_FadeInOutDialogPanel_ContentSource(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutDialogPanel)instance).ContentSource;
        }
        /// <summary>
        /// Passes any value through.
        /// </summary>
        private void set_1905_FadeInOutDialogPanel_ContentSource(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutDialogPanel)instance).ContentSource = (object)Value;
        }
        /// <summary>
        /// Returns ContentTemplate.
        /// </summary>
        private object get_1906_FadeInOutDialogPanel_ContentTemplate(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutDialogPanel)instance).ContentTemplate;
        }
        /// <summary>
        /// DataTemplate cast.
        /// </summary>
        private void set_1906_FadeInOutDialogPanel_ContentTemplate(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutDialogPanel)instance).ContentTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        /// <summary>
        /// Boxes IsVisibleDialog.
        /// </summary>
        private object get_1907_FadeInOutDialogPanel_IsVisibleDialog(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutDialogPanel)instance).IsVisibleDialog;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1907_FadeInOutDialogPanel_IsVisibleDialog(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutDialogPanel)instance).IsVisibleDialog = (bool)Value;
        }
        /// <summary>
        /// Returns Content.
        /// </summary>
        private object get_1908_FadeInOutPanel_Content(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).Content;
        }
        /// <summary>
        /// Passes any value through.
        /// </summary>
        private void set_1908_FadeInOutPanel_Content(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).Content = (object)Value;
        }
        /// <summary>
        /// Boxes IsVisibleContent.
        /// </summary>
        private object get_1909_FadeInOutPanel_IsVisibleContent(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).IsVisibleContent;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1909_FadeInOutPanel_IsVisibleContent(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).IsVisibleContent = (bool)Value;
        }
        /// <summary>
        /// Returns ViewboxLayout.
        /// </summary>
        private object get_1910_FlexViewbox_ViewboxLayout(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlexViewbox)instance).ViewboxLayout;
        }
        /// <summary>
        /// Casts to FlexViewboxLayout.
        /// </summary>
        private void set_1910_FlexViewbox_ViewboxLayout(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlexViewbox)instance).ViewboxLayout = (global::DravoNia.UI.Lite.FlexViewboxLayout)Value;
        }
        /// <summary>
        /// Returns BackgroundContent.
        /// </summary>
        private object get_1911_FlipWizardView_BackgroundContent(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).BackgroundContent;
        }
        /// <summary>
        /// Passes any value through.
        /// </summary>
        private void set_1911_FlipWizardView_BackgroundContent(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlipWizardView)instance).BackgroundContent = (object)Value;
        }
        /// <summary>
        /// Boxes the Rect struct.
        /// </summary>
        private object get_1912_FlipWizardView_ClipRect(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).ClipRect;
        }
        /// <summary>
        /// Unboxes a Rect; null throws NullReferenceException.
        /// </summary>
        private void set_1912_FlipWizardView_ClipRect(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlipWizardView)instance).ClipRect = (global::Windows.Foundation.Rect)Value;
        }
        /// <summary>
        /// Returns HeaderContent.
        /// </summary>
        private object get_1913_FlipWizardView_HeaderContent(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).HeaderContent;
        }
        /// <summary>
        /// Passes any value through.
        /// </summary>
        private void set_1913_FlipWizardView_HeaderContent(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlipWizardView)instance).HeaderContent = (object)Value;
        }
        /// <summary>
        /// Returns UnderContent.
        /// </summary>
        private object get_1914_FlipWizardView_UnderContent(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).UnderContent;
        }
        /// <summary>
        /// Passes any value through.
        /// </summary>
        private void set_1914_FlipWizardView_UnderContent(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlipWizardView)instance).UnderContent = (object)Value;
        }
        /// <summary>
        /// Returns InfoBox.
        /// </summary>
        private object get_1915_InfoBoxAnchor_InfoBox(object instance)
        {
            return ((global::DravoNia.UI.Lite.InfoBoxAnchor)instance).InfoBox;
        }
        /// <summary>
        /// InfoBox is a reference type, since InfoBoxAnchor reads it with the as operator, so null
        /// passes this cast.
        /// </summary>
        private void set_1915_InfoBoxAnchor_InfoBox(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.InfoBoxAnchor)instance).InfoBox = (global::DravoNia.UI.Lite.InfoBox)Value;
        }
        /// <summary>
        /// Returns ContentRoot.
        /// </summary>
        private object get_1916_QuickZoomInOutDialogPanel_ContentRoot(object instance)
        {
            return ((global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel)instance).ContentRoot;
        }
        /// <summary>
        /// FrameworkElement cast; null passes.
        /// </summary>
        private void set_1916_QuickZoomInOutDialogPanel_ContentRoot(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel)instance).ContentRoot = (global::Windows.UI.Xaml.FrameworkElement)Value;
        }
        /// <summary>
        /// Returns ContentSource.
        /// </summary>
        private object get_1917_QuickZoomInOutDialogPanel_ContentSource(object instance)
        {
            return ((global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel)instance).ContentSource;
        }
        /// <summary>
        /// Passes any value through.
        /// </summary>
        private void set_1917_QuickZoomInOutDialogPanel_ContentSource(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel)instance).ContentSource = (object)Value;
        }
        /// <summary>
        /// Returns ContentTemplate.
        /// </summary>
        private object get_1918_QuickZoomInOutDialogPanel_ContentTemplate(object instance)
        {
            return ((global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel)instance).ContentTemplate;
        }
        /// <summary>
        /// DataTemplate cast.
        /// </summary>
        private void set_1918_QuickZoomInOutDialogPanel_ContentTemplate(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel)instance).ContentTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        /// <summary>
        /// Boxes IsLayoutMode.
        /// </summary>
        private object get_1919_RealTimeLayoutView_IsLayoutMode(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).IsLayoutMode;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1919_RealTimeLayoutView_IsLayoutMode(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).IsLayoutMode = (bool)Value;
        }
        /// <summary>
        /// Returns RemoveItemCommand.
        /// </summary>
        private object get_1920_RealTimeLayoutView_RemoveItemCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).RemoveItemCommand;
        }
        /// <summary>
        /// ICommand cast.
        /// </summary>
        private void set_1920_RealTimeLayoutView_RemoveItemCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.RealTimeLayoutView)instance).RemoveItemCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// Getter only; ContentClip is read-only.
        /// </summary>
        private object get_1921_SlidePanel_ContentClip(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlidePanel)instance).ContentClip;
        }
        /// <summary>
        /// Boxes CurrentTranslateX; read-only, so no setter.
        /// </summary>
        private object get_1922_SlidePanel_CurrentTranslateX(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlidePanel)instance).CurrentTranslateX;
        }
        /// <summary>
        /// Boxes CurrentTranslateY; read-only, so no setter.
        /// </summary>
        private object get_1923_SlidePanel_CurrentTranslateY(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlidePanel)instance).CurrentTranslateY;
        }
        /// <summary>
        /// Boxes the Rect; read-only, so no setter.
        /// </summary>
        private object get_1924_VirtualFlipView_ClipBounds(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ClipBounds;
        }
        /// <summary>
        /// Boxes IsAnimationSuspended.
        /// </summary>
        private object get_1925_VirtualFlipView_IsAnimationSuspended(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).IsAnimationSuspended;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1925_VirtualFlipView_IsAnimationSuspended(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).IsAnimationSuspended = (bool)Value;
        }
        /// <summary>
        /// Boxes IsReadOnly.
        /// </summary>
        private object get_1926_VirtualFlipView_IsReadOnly(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).IsReadOnly;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1926_VirtualFlipView_IsReadOnly(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).IsReadOnly = (bool)Value;
        }
        /// <summary>
        /// Returns ItemTapCommand.
        /// </summary>
        private object get_1927_VirtualFlipView_ItemTapCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ItemTapCommand;
        }
        /// <summary>
        /// ICommand cast.
        /// </summary>
        private void set_1927_VirtualFlipView_ItemTapCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ItemTapCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// Returns ItemTemplate.
        /// </summary>
        private object get_1928_VirtualFlipView_ItemTemplate(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ItemTemplate;
        }
        /// <summary>
        /// DataTemplate cast.
        /// </summary>
        private void set_1928_VirtualFlipView_ItemTemplate(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ItemTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        /// <summary>
        /// Getter only; ItemsPanel is read-only.
        /// </summary>
        private object get_1929_VirtualFlipView_ItemsPanel(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ItemsPanel;
        }
        /// <summary>
        /// Returns ItemsSource.
        /// </summary>
        private object get_1930_VirtualFlipView_ItemsSource(object instance)
        {
            return ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ItemsSource;
        }
        /// <summary>
        /// Passes any value, null included, to ItemsSource.
        /// </summary>
        private void set_1930_VirtualFlipView_ItemsSource(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VirtualFlipView)instance).ItemsSource = (object)Value;
        }
        /// <summary>
        /// Boxes ContentPadding.
        /// </summary>
        private object get_1931_ZoomInOutPanel_ContentPadding(object instance)
        {
            return ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).ContentPadding;
        }
        /// <summary>
        /// Unboxes a Thickness.
        /// </summary>
        private void set_1931_ZoomInOutPanel_ContentPadding(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).ContentPadding = (global::Windows.UI.Xaml.Thickness)Value;
        }
        /// <summary>
        /// Returns DrawingSettings.
        /// </summary>
        private object get_1932_DrawingSettingsProxy_DrawingSettings(object instance)
        {
            return ((global::QuataTix.Views.Controls.DrawingSettingsProxy)instance).DrawingSettings;
        }
        /// <summary>
        /// Casts to DrawingSettingsViewModel.
        /// </summary>
        private void set_1932_DrawingSettingsProxy_DrawingSettings(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.DrawingSettingsProxy)instance).DrawingSettings = (global::QuataTix.ViewModels.Edit.DrawingSettingsViewModel)Value;
        }
        /// <summary>
        /// Boxes DisplayOffset.
        /// </summary>
        private object get_1933_FlipWizardView_DisplayOffset(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).DisplayOffset;
        }
        /// <summary>
        /// Unboxes to double.
        /// </summary>
        private void set_1933_FlipWizardView_DisplayOffset(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlipWizardView)instance).DisplayOffset = (double)Value;
        }
        /// <summary>
        /// Boxes IsActive.
        /// </summary>
        private object get_1934_BingMapView_IsActive(object instance)
        {
            return ((global::QuataTix.Views.Controls.BingMapView)instance).IsActive;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1934_BingMapView_IsActive(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.BingMapView)instance).IsActive = (bool)Value;
        }
        /// <summary>
        /// Returns InitialLayout.
        /// </summary>
        private object get_1935_BingMapView_InitialLayout(object instance)
        {
            return ((global::QuataTix.Views.Controls.BingMapView)instance).InitialLayout;
        }
        /// <summary>
        /// Casts to MapLayout.
        /// </summary>
        private void set_1935_BingMapView_InitialLayout(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.BingMapView)instance).InitialLayout = (global::QuataTix.Models.Cards.Contents.MapLayout)Value;
        }
        /// <summary>
        /// Getter only; MaybeWillComing is read-only.
        /// </summary>
        private object get_1936_CommunicationButton_MaybeWillComing(object instance)
        {
            return ((global::QuataTix.Views.Controls.CommunicationButton)instance).MaybeWillComing;
        }
        /// <summary>
        /// Boxes the DateTimeOffset struct.
        /// </summary>
        private object get_1937_CommunicationButton_MaybeWillComingAt(object instance)
        {
            return ((global::QuataTix.Views.Controls.CommunicationButton)instance).MaybeWillComingAt;
        }
        /// <summary>
        /// Unboxes a DateTimeOffset; null throws NullReferenceException.
        /// </summary>
        private void set_1937_CommunicationButton_MaybeWillComingAt(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.CommunicationButton)instance).MaybeWillComingAt = (global::System.DateTimeOffset)Value;
        }
        /// <summary>
        /// Boxes WillComingSoon.
        /// </summary>
        private object get_1938_CommunicationButton_WillComingSoon(object instance)
        {
            return ((global::QuataTix.Views.Controls.CommunicationButton)instance).WillComingSoon;
        }
        /// <summary>
        /// Unboxes to bool.
        /// </summary>
        private void set_1938_CommunicationButton_WillComingSoon(object instance, object Value)
        {
            ((global::QuataTix.Views.Controls.CommunicationButton)instance).WillComingSoon = (bool)Value;
        }
        /// <summary>
        /// Boxes IsVisibleAnnotationDrawnLayer.
        /// </summary>
        private object get_1939_DXVSyncView_IsVisibleAnnotationDrawnLayer(object instance)
        {
            return ((global::DravoNia.UI.DX.DXVSyncView)instance).IsVisibleAnnotationDrawnLayer;
        }
        /// <summary>
        /// Unboxes to bool; null throws NullReferenceException.
        /// </summary>
        private void set_1939_DXVSyncView_IsVisibleAnnotationDrawnLayer(object instance, object Value)
        {
            ((global::DravoNia.UI.DX.DXVSyncView)instance).IsVisibleAnnotationDrawnLayer = (bool)Value;
        }
    }
}
