// The getters and setters that CreateXamlMember (XamlLateBindingTypeInfo.g.cs) names and that no
// other piece of this provider holds (members 0-120 and 239-371), written in the form of
// DravoNia_UI_Lite_XamlTypeInfo.2.g.cs from the member list of CreateXamlMember.
namespace DravoNia.UI.Lite.DravoNia_UI_Lite_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        /// <summary>
        /// Casts the instance to BrushSelector and returns the brush as object. Any other instance
        /// type throws InvalidCastException, and a null instance throws NullReferenceException.
        /// </summary>
        private object get_0_BrushSelector_UncheckedBrush(object instance)
        {
            return ((global::DravoNia.UI.Lite.BrushSelector)instance).UncheckedBrush;
        }
        /// <summary>
        /// A null Value clears the brush, since a reference cast passes null through; an object
        /// that is not a Brush throws InvalidCastException.
        /// </summary>
        private void set_0_BrushSelector_UncheckedBrush(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.BrushSelector)instance).UncheckedBrush = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// Same cast rules as UncheckedBrush: the instance must be a BrushSelector, and the brush
        /// is returned as the stored reference.
        /// </summary>
        private object get_1_BrushSelector_CheckedBrush(object instance)
        {
            return ((global::DravoNia.UI.Lite.BrushSelector)instance).CheckedBrush;
        }
        /// <summary>
        /// Accepts null or any Brush subclass; other values throw InvalidCastException before the
        /// property is touched.
        /// </summary>
        private void set_1_BrushSelector_CheckedBrush(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.BrushSelector)instance).CheckedBrush = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// The bool is boxed into a new object on every read, so two reads are equal by value but
        /// not by reference.
        /// </summary>
        private object get_2_AppBarCheckButton_IsChecked(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppBarCheckButton)instance).IsChecked;
        }
        /// <summary>
        /// Unboxing needs a boxed bool. A null Value throws NullReferenceException, and a string
        /// such as "True" throws InvalidCastException, so text must be converted before it reaches
        /// here.
        /// </summary>
        private void set_2_AppBarCheckButton_IsChecked(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppBarCheckButton)instance).IsChecked = (bool)Value;
        }
        /// <summary>
        /// Content is typed object, so whatever is stored comes back unchanged, null included.
        /// </summary>
        private object get_3_Switch_Content(object instance)
        {
            return ((global::DravoNia.UI.Lite.Switch)instance).Content;
        }
        /// <summary>
        /// The object cast never fails, so any value, including null, is stored as it is.
        /// </summary>
        private void set_3_Switch_Content(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.Switch)instance).Content = (object)Value;
        }
        /// <summary>
        /// Each accessor casts to its own type, so passing a Switch to the AppBarCheckButton
        /// accessor above would throw InvalidCastException despite the shared member name.
        /// </summary>
        private object get_4_Switch_IsChecked(object instance)
        {
            return ((global::DravoNia.UI.Lite.Switch)instance).IsChecked;
        }
        /// <summary>
        /// Same unboxing rule as every bool setter here: only a boxed bool is accepted, and null
        /// throws NullReferenceException.
        /// </summary>
        private void set_4_Switch_IsChecked(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.Switch)instance).IsChecked = (bool)Value;
        }
        /// <summary>
        /// CheckedContent is an object like Content, so it is returned without conversion.
        /// </summary>
        private object get_5_Switch_CheckedContent(object instance)
        {
            return ((global::DravoNia.UI.Lite.Switch)instance).CheckedContent;
        }
        /// <summary>
        /// Stores any value, null included, without conversion.
        /// </summary>
        private void set_5_Switch_CheckedContent(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.Switch)instance).CheckedContent = (object)Value;
        }
        /// <summary>
        /// Reads IsChecked from a CheckButton and returns it as a boxed bool.
        /// </summary>
        private object get_6_CheckButton_IsChecked(object instance)
        {
            return ((global::DravoNia.UI.Lite.CheckButton)instance).IsChecked;
        }
        /// <summary>
        /// Throws NullReferenceException for null and InvalidCastException for anything but a boxed
        /// bool.
        /// </summary>
        private void set_6_CheckButton_IsChecked(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.CheckButton)instance).IsChecked = (bool)Value;
        }
        /// <summary>
        /// Returns the panel's content object exactly as stored.
        /// </summary>
        private object get_7_EdgeInOutPanel_Content(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).Content;
        }
        /// <summary>
        /// No conversion happens: the value is assigned as it arrives, null included.
        /// </summary>
        private void set_7_EdgeInOutPanel_Content(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).Content = (object)Value;
        }
        /// <summary>
        /// Returns the placement boxed as EdgeInOutPlacement, not as a number or a name.
        /// </summary>
        private object get_8_EdgeInOutPanel_Placement(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).Placement;
        }
        /// <summary>
        /// Needs a boxed EdgeInOutPlacement; a string such as a member name throws
        /// InvalidCastException, since unboxing does no parsing.
        /// </summary>
        private void set_8_EdgeInOutPanel_Placement(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).Placement = (global::DravoNia.UI.Lite.EdgeInOutPlacement)Value;
        }
        /// <summary>
        /// This flag is independent of FadeInOutPanel.IsVisibleContent and
        /// PassThroughPanel.IsVisibleContent, which have their own accessors casting to their own
        /// types.
        /// </summary>
        private object get_9_EdgeInOutPanel_IsVisibleContent(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).IsVisibleContent;
        }
        /// <summary>
        /// Only a boxed bool is accepted; null throws NullReferenceException.
        /// </summary>
        private void set_9_EdgeInOutPanel_IsVisibleContent(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).IsVisibleContent = (bool)Value;
        }
        /// <summary>
        /// Returns the command object or null; the command is not invoked here.
        /// </summary>
        private object get_10_EdgeInOutPanel_NotifyVisibleStateCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).NotifyVisibleStateCommand;
        }
        /// <summary>
        /// Null is allowed; an object that does not implement ICommand throws InvalidCastException.
        /// </summary>
        private void set_10_EdgeInOutPanel_NotifyVisibleStateCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).NotifyVisibleStateCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// The name IsAnimationSuspended also appears on PlaceResevePanel, SlidePanel, WizardView
        /// and FlipWizardView, each with accessors that cast to their own type.
        /// </summary>
        private object get_11_EdgeInOutPanel_IsAnimationSuspended(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).IsAnimationSuspended;
        }
        /// <summary>
        /// Unboxes to bool, with the usual failures for null and for other boxed types.
        /// </summary>
        private void set_11_EdgeInOutPanel_IsAnimationSuspended(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).IsAnimationSuspended = (bool)Value;
        }
        /// <summary>
        /// Returns a boxed Windows.UI.Xaml.Duration struct, a different type from the TimeSpan
        /// durations on FadeInOutPanel.
        /// </summary>
        private object get_12_EdgeInOutPanel_EdgeInOutDuration(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).EdgeInOutDuration;
        }
        /// <summary>
        /// Unboxing needs a boxed Duration exactly: a boxed TimeSpan throws InvalidCastException,
        /// so a TimeSpan must be wrapped in a Duration first.
        /// </summary>
        private void set_12_EdgeInOutPanel_EdgeInOutDuration(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).EdgeInOutDuration = (global::Windows.UI.Xaml.Duration)Value;
        }
        /// <summary>
        /// Read with the same cast rules as the other EdgeInOutPanel getters; a wrong instance type
        /// throws before the property is read.
        /// </summary>
        private object get_13_EdgeInOutPanel_IsDesignTimeVisible(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).IsDesignTimeVisible;
        }
        /// <summary>
        /// Only a boxed bool is accepted here.
        /// </summary>
        private void set_13_EdgeInOutPanel_IsDesignTimeVisible(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).IsDesignTimeVisible = (bool)Value;
        }
        /// <summary>
        /// ReverseOut comes back as a boxed bool.
        /// </summary>
        private object get_14_EdgeInOutPanel_ReverseOut(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).ReverseOut;
        }
        /// <summary>
        /// A boxed bool is required; null throws NullReferenceException.
        /// </summary>
        private void set_14_EdgeInOutPanel_ReverseOut(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).ReverseOut = (bool)Value;
        }
        /// <summary>
        /// Only a getter exists in this class for VisibleLength, so it can be read through here but
        /// never assigned.
        /// </summary>
        private object get_15_EdgeInOutPanel_VisibleLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).VisibleLength;
        }
        /// <summary>
        /// Getter only, like VisibleLength: VisibleState has no setter in this class.
        /// </summary>
        private object get_16_EdgeInOutPanel_VisibleState(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).VisibleState;
        }
        /// <summary>
        /// The toggle command can be read but not replaced through these accessors, since no setter
        /// is defined for it.
        /// </summary>
        private object get_17_EdgeInOutPanel_ToggleVisibleContentCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.EdgeInOutPanel)instance).ToggleVisibleContentCommand;
        }
        /// <summary>
        /// FadeInOutPanel's accessors mirror EdgeInOutPanel's for Content and IsVisibleContent but
        /// cast to FadeInOutPanel, so the two panels cannot be mixed.
        /// </summary>
        private object get_18_FadeInOutPanel_Content(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).Content;
        }
        /// <summary>
        /// Any object, null included, is stored unchanged.
        /// </summary>
        private void set_18_FadeInOutPanel_Content(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).Content = (object)Value;
        }
        /// <summary>
        /// Returns the visibility flag boxed as bool.
        /// </summary>
        private object get_19_FadeInOutPanel_IsVisibleContent(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).IsVisibleContent;
        }
        /// <summary>
        /// Requires a boxed bool, as every bool setter here does.
        /// </summary>
        private void set_19_FadeInOutPanel_IsVisibleContent(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).IsVisibleContent = (bool)Value;
        }
        /// <summary>
        /// UseTransitions comes back as a boxed bool.
        /// </summary>
        private object get_20_FadeInOutPanel_UseTransitions(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).UseTransitions;
        }
        /// <summary>
        /// A boxed bool is required; other boxed types throw InvalidCastException.
        /// </summary>
        private void set_20_FadeInOutPanel_UseTransitions(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).UseTransitions = (bool)Value;
        }
        /// <summary>
        /// Same flag name as EdgeInOutPanel.IsDesignTimeVisible but read from a FadeInOutPanel
        /// instance.
        /// </summary>
        private object get_21_FadeInOutPanel_IsDesignTimeVisible(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).IsDesignTimeVisible;
        }
        /// <summary>
        /// Unboxes to bool; null throws NullReferenceException.
        /// </summary>
        private void set_21_FadeInOutPanel_IsDesignTimeVisible(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).IsDesignTimeVisible = (bool)Value;
        }
        /// <summary>
        /// CurrentOpacity is read-only through this class: it has a getter and no setter.
        /// </summary>
        private object get_22_FadeInOutPanel_CurrentOpacity(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).CurrentOpacity;
        }
        /// <summary>
        /// TargetOpacity, unlike CurrentOpacity, has both a getter and a setter here.
        /// </summary>
        private object get_23_FadeInOutPanel_TargetOpacity(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).TargetOpacity;
        }
        /// <summary>
        /// Unboxing to double needs a boxed double: a boxed int such as 1 throws
        /// InvalidCastException, while 1.0 works.
        /// </summary>
        private void set_23_FadeInOutPanel_TargetOpacity(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).TargetOpacity = (double)Value;
        }
        /// <summary>
        /// Returns a boxed System.TimeSpan, unlike EdgeInOutDuration, which is a Duration struct.
        /// </summary>
        private object get_24_FadeInOutPanel_FadeInDuration(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeInDuration;
        }
        /// <summary>
        /// Needs a boxed TimeSpan; a boxed Duration or a plain number of seconds throws
        /// InvalidCastException.
        /// </summary>
        private void set_24_FadeInOutPanel_FadeInDuration(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeInDuration = (global::System.TimeSpan)Value;
        }
        /// <summary>
        /// Of the fade-in members, only FadeInDuration and FadeInDelay have setters;
        /// FadeInDurationWithDelay, FadeInBeginTime and FadeInEndTime can be read but not set
        /// through here.
        /// </summary>
        private object get_25_FadeInOutPanel_FadeInDurationWithDelay(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeInDurationWithDelay;
        }
        /// <summary>
        /// Read-only through here, like FadeInDurationWithDelay.
        /// </summary>
        private object get_26_FadeInOutPanel_FadeInBeginTime(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeInBeginTime;
        }
        /// <summary>
        /// Read-only through here as well.
        /// </summary>
        private object get_27_FadeInOutPanel_FadeInEndTime(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeInEndTime;
        }
        /// <summary>
        /// FadeInDelay has both accessors, unlike the fade-in times just above it.
        /// </summary>
        private object get_28_FadeInOutPanel_FadeInDelay(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeInDelay;
        }
        /// <summary>
        /// Requires a boxed TimeSpan; null throws NullReferenceException.
        /// </summary>
        private void set_28_FadeInOutPanel_FadeInDelay(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeInDelay = (global::System.TimeSpan)Value;
        }
        /// <summary>
        /// The fade-out members follow the fade-in pattern: duration and delay have setters, and
        /// the derived-looking times after FadeOutDuration are getters only.
        /// </summary>
        private object get_29_FadeInOutPanel_FadeOutDuration(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeOutDuration;
        }
        /// <summary>
        /// Requires a boxed TimeSpan, as for FadeInDuration.
        /// </summary>
        private void set_29_FadeInOutPanel_FadeOutDuration(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeOutDuration = (global::System.TimeSpan)Value;
        }
        /// <summary>
        /// Getter only; no setter exists for FadeOutDurationWithDelay in this class.
        /// </summary>
        private object get_30_FadeInOutPanel_FadeOutDurationWithDelay(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeOutDurationWithDelay;
        }
        /// <summary>
        /// Getter only, like FadeInBeginTime.
        /// </summary>
        private object get_31_FadeInOutPanel_FadeOutBeginTime(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeOutBeginTime;
        }
        /// <summary>
        /// Getter only, like FadeInEndTime.
        /// </summary>
        private object get_32_FadeInOutPanel_FadeOutEndTime(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeOutEndTime;
        }
        /// <summary>
        /// FadeOutDelay is readable here and writable through the setter below.
        /// </summary>
        private object get_33_FadeInOutPanel_FadeOutDelay(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeOutDelay;
        }
        /// <summary>
        /// Requires a boxed TimeSpan, as for FadeInDelay.
        /// </summary>
        private void set_33_FadeInOutPanel_FadeOutDelay(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).FadeOutDelay = (global::System.TimeSpan)Value;
        }
        /// <summary>
        /// Returns IsPlaceReserved as a boxed bool.
        /// </summary>
        private object get_34_FadeInOutPanel_IsPlaceReserved(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).IsPlaceReserved;
        }
        /// <summary>
        /// A boxed bool is required; null throws NullReferenceException.
        /// </summary>
        private void set_34_FadeInOutPanel_IsPlaceReserved(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).IsPlaceReserved = (bool)Value;
        }
        /// <summary>
        /// Getter only, like the EdgeInOutPanel toggle command.
        /// </summary>
        private object get_35_FadeInOutPanel_ToggleVisibleContentCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).ToggleVisibleContentCommand;
        }
        /// <summary>
        /// InitialAnimation is a bool with both a getter and a setter.
        /// </summary>
        private object get_36_FadeInOutPanel_InitialAnimation(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).InitialAnimation;
        }
        /// <summary>
        /// Null or a non-bool throws when unboxed.
        /// </summary>
        private void set_36_FadeInOutPanel_InitialAnimation(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).InitialAnimation = (bool)Value;
        }
        /// <summary>
        /// VisibleWidth and VisibleHeight are doubles that can be read and written here.
        /// </summary>
        private object get_37_FadeInOutPanel_VisibleWidth(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).VisibleWidth;
        }
        /// <summary>
        /// Needs a boxed double; a boxed float or int throws InvalidCastException.
        /// </summary>
        private void set_37_FadeInOutPanel_VisibleWidth(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).VisibleWidth = (double)Value;
        }
        /// <summary>
        /// Returns VisibleHeight as a boxed double.
        /// </summary>
        private object get_38_FadeInOutPanel_VisibleHeight(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).VisibleHeight;
        }
        /// <summary>
        /// Same boxed-double rule as VisibleWidth.
        /// </summary>
        private void set_38_FadeInOutPanel_VisibleHeight(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).VisibleHeight = (double)Value;
        }
        /// <summary>
        /// InVisible is read-only through this class.
        /// </summary>
        private object get_39_FadeInOutPanel_InVisible(object instance)
        {
            return ((global::DravoNia.UI.Lite.FadeInOutPanel)instance).InVisible;
        }
        /// <summary>
        /// EnsureSizePanel's EnsureWidth and EnsureHeight are settable, whereas the SlidePanel
        /// members of the same names further down have getters only.
        /// </summary>
        private object get_40_EnsureSizePanel_EnsureWidth(object instance)
        {
            return ((global::DravoNia.UI.Lite.EnsureSizePanel)instance).EnsureWidth;
        }
        /// <summary>
        /// Requires a boxed double; a boxed int such as 200 throws, 200.0 does not.
        /// </summary>
        private void set_40_EnsureSizePanel_EnsureWidth(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EnsureSizePanel)instance).EnsureWidth = (double)Value;
        }
        /// <summary>
        /// Returns EnsureHeight as a boxed double.
        /// </summary>
        private object get_41_EnsureSizePanel_EnsureHeight(object instance)
        {
            return ((global::DravoNia.UI.Lite.EnsureSizePanel)instance).EnsureHeight;
        }
        /// <summary>
        /// Requires a boxed double, as for EnsureWidth.
        /// </summary>
        private void set_41_EnsureSizePanel_EnsureHeight(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.EnsureSizePanel)instance).EnsureHeight = (double)Value;
        }
        /// <summary>
        /// Each of the four side backgrounds has its own getter and setter, and all of them cast to
        /// Brush.
        /// </summary>
        private object get_42_PlaceResevePanel_BottomBackground(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).BottomBackground;
        }
        /// <summary>
        /// Null or any Brush is accepted; other objects throw InvalidCastException.
        /// </summary>
        private void set_42_PlaceResevePanel_BottomBackground(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).BottomBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// Top background, read with the same cast rules as the bottom one.
        /// </summary>
        private object get_43_PlaceResevePanel_TopBackground(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).TopBackground;
        }
        /// <summary>
        /// Null or any Brush is accepted.
        /// </summary>
        private void set_43_PlaceResevePanel_TopBackground(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).TopBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// Left background, returned as the stored Brush reference.
        /// </summary>
        private object get_44_PlaceResevePanel_LeftBackground(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).LeftBackground;
        }
        /// <summary>
        /// Null or any Brush is accepted.
        /// </summary>
        private void set_44_PlaceResevePanel_LeftBackground(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).LeftBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// Right background, returned as the stored Brush reference.
        /// </summary>
        private object get_45_PlaceResevePanel_RightBackground(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).RightBackground;
        }
        /// <summary>
        /// Null or any Brush is accepted; other objects throw.
        /// </summary>
        private void set_45_PlaceResevePanel_RightBackground(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).RightBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// The four reserved lengths are doubles, each with both accessors.
        /// </summary>
        private object get_46_PlaceResevePanel_BottomReservedHeight(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).BottomReservedHeight;
        }
        /// <summary>
        /// Requires a boxed double; a boxed int such as 48 throws, 48.0 does not.
        /// </summary>
        private void set_46_PlaceResevePanel_BottomReservedHeight(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).BottomReservedHeight = (double)Value;
        }
        /// <summary>
        /// Returns TopReservedHeight as a boxed double.
        /// </summary>
        private object get_47_PlaceResevePanel_TopReservedHeight(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).TopReservedHeight;
        }
        /// <summary>
        /// Same boxed-double rule as BottomReservedHeight.
        /// </summary>
        private void set_47_PlaceResevePanel_TopReservedHeight(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).TopReservedHeight = (double)Value;
        }
        /// <summary>
        /// Returns LeftReservedWidth as a boxed double.
        /// </summary>
        private object get_48_PlaceResevePanel_LeftReservedWidth(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).LeftReservedWidth;
        }
        /// <summary>
        /// Requires a boxed double.
        /// </summary>
        private void set_48_PlaceResevePanel_LeftReservedWidth(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).LeftReservedWidth = (double)Value;
        }
        /// <summary>
        /// Returns RightReservedWidth as a boxed double.
        /// </summary>
        private object get_49_PlaceResevePanel_RightReservedWidth(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).RightReservedWidth;
        }
        /// <summary>
        /// Requires a boxed double.
        /// </summary>
        private void set_49_PlaceResevePanel_RightReservedWidth(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).RightReservedWidth = (double)Value;
        }
        /// <summary>
        /// The Pending, Previous and Current lengths for the four sides, from here through get_61,
        /// have getters only, so they can be observed but not set through these accessors.
        /// </summary>
        private object get_50_PlaceResevePanel_PendingLeftLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).PendingLeftLength;
        }
        private object get_51_PlaceResevePanel_PendingTopLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).PendingTopLength;
        }
        private object get_52_PlaceResevePanel_PendingRightLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).PendingRightLength;
        }
        private object get_53_PlaceResevePanel_PendingBottomLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).PendingBottomLength;
        }
        /// <summary>
        /// The Previous lengths are read-only here, like the Pending ones.
        /// </summary>
        private object get_54_PlaceResevePanel_PreviousLeftLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).PreviousLeftLength;
        }
        private object get_55_PlaceResevePanel_PreviousTopLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).PreviousTopLength;
        }
        private object get_56_PlaceResevePanel_PreviousRightLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).PreviousRightLength;
        }
        private object get_57_PlaceResevePanel_PreviousBottomLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).PreviousBottomLength;
        }
        /// <summary>
        /// The Current lengths are read-only here as well.
        /// </summary>
        private object get_58_PlaceResevePanel_CurrentLeftLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).CurrentLeftLength;
        }
        private object get_59_PlaceResevePanel_CurrentTopLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).CurrentTopLength;
        }
        private object get_60_PlaceResevePanel_CurrentRightLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).CurrentRightLength;
        }
        private object get_61_PlaceResevePanel_CurrentBottomLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).CurrentBottomLength;
        }
        /// <summary>
        /// IsAnimationSuspended on PlaceResevePanel has both accessors.
        /// </summary>
        private object get_62_PlaceResevePanel_IsAnimationSuspended(object instance)
        {
            return ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).IsAnimationSuspended;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_62_PlaceResevePanel_IsAnimationSuspended(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PlaceResevePanel)instance).IsAnimationSuspended = (bool)Value;
        }
        /// <summary>
        /// On SlidePanel, EnsureWidth and EnsureHeight have getters only, unlike on
        /// EnsureSizePanel.
        /// </summary>
        private object get_63_SlidePanel_EnsureWidth(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlidePanel)instance).EnsureWidth;
        }
        /// <summary>
        /// Getter only, like EnsureWidth on this panel.
        /// </summary>
        private object get_64_SlidePanel_EnsureHeight(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlidePanel)instance).EnsureHeight;
        }
        /// <summary>
        /// IsContentClipping has both accessors, while ContentClip below is read-only.
        /// </summary>
        private object get_65_SlidePanel_IsContentClipping(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlidePanel)instance).IsContentClipping;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_65_SlidePanel_IsContentClipping(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.SlidePanel)instance).IsContentClipping = (bool)Value;
        }
        /// <summary>
        /// ContentClip has no setter here.
        /// </summary>
        private object get_66_SlidePanel_ContentClip(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlidePanel)instance).ContentClip;
        }
        /// <summary>
        /// SlidePanel's own IsAnimationSuspended, cast to SlidePanel.
        /// </summary>
        private object get_67_SlidePanel_IsAnimationSuspended(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlidePanel)instance).IsAnimationSuspended;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_67_SlidePanel_IsAnimationSuspended(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.SlidePanel)instance).IsAnimationSuspended = (bool)Value;
        }
        /// <summary>
        /// SlideLength is a double with both accessors.
        /// </summary>
        private object get_68_SlidePanel_SlideLength(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlidePanel)instance).SlideLength;
        }
        /// <summary>
        /// Needs a boxed double; a boxed int throws InvalidCastException.
        /// </summary>
        private void set_68_SlidePanel_SlideLength(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.SlidePanel)instance).SlideLength = (double)Value;
        }
        /// <summary>
        /// Direction comes back boxed as SlideDirection.
        /// </summary>
        private object get_69_SlidePanel_Direction(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlidePanel)instance).Direction;
        }
        /// <summary>
        /// Needs a boxed SlideDirection; a string name throws InvalidCastException, since unboxing
        /// does no parsing.
        /// </summary>
        private void set_69_SlidePanel_Direction(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.SlidePanel)instance).Direction = (global::DravoNia.UI.Lite.SlideDirection)Value;
        }
        /// <summary>
        /// The six translate values, Pending, Previous and Current for X and Y, are getters only.
        /// </summary>
        private object get_70_SlidePanel_PendingTranslateX(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlidePanel)instance).PendingTranslateX;
        }
        private object get_71_SlidePanel_PendingTranslateY(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlidePanel)instance).PendingTranslateY;
        }
        private object get_72_SlidePanel_PreviousTranslateX(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlidePanel)instance).PreviousTranslateX;
        }
        private object get_73_SlidePanel_PreviousTranslateY(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlidePanel)instance).PreviousTranslateY;
        }
        private object get_74_SlidePanel_CurrentTranslateX(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlidePanel)instance).CurrentTranslateX;
        }
        private object get_75_SlidePanel_CurrentTranslateY(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlidePanel)instance).CurrentTranslateY;
        }
        /// <summary>
        /// ContentTemplate and ContentTemplateSelector are reference types, so their setters accept
        /// null.
        /// </summary>
        private object get_76_PageStackView_ContentTemplate(object instance)
        {
            return ((global::DravoNia.UI.Lite.PageStackView)instance).ContentTemplate;
        }
        /// <summary>
        /// A null Value is stored as null; an object that is not a DataTemplate throws
        /// InvalidCastException.
        /// </summary>
        private void set_76_PageStackView_ContentTemplate(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PageStackView)instance).ContentTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        /// <summary>
        /// Returns the selector as the stored reference.
        /// </summary>
        private object get_77_PageStackView_ContentTemplateSelector(object instance)
        {
            return ((global::DravoNia.UI.Lite.PageStackView)instance).ContentTemplateSelector;
        }
        /// <summary>
        /// Accepts null or any DataTemplateSelector subclass.
        /// </summary>
        private void set_77_PageStackView_ContentTemplateSelector(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PageStackView)instance).ContentTemplateSelector = (global::Windows.UI.Xaml.Controls.DataTemplateSelector)Value;
        }
        /// <summary>
        /// Content1 and Content2 are objects stored and returned without conversion.
        /// </summary>
        private object get_78_PageStackView_Content1(object instance)
        {
            return ((global::DravoNia.UI.Lite.PageStackView)instance).Content1;
        }
        private void set_78_PageStackView_Content1(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PageStackView)instance).Content1 = (object)Value;
        }
        /// <summary>
        /// Content2 follows the same rules as Content1.
        /// </summary>
        private object get_79_PageStackView_Content2(object instance)
        {
            return ((global::DravoNia.UI.Lite.PageStackView)instance).Content2;
        }
        private void set_79_PageStackView_Content2(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PageStackView)instance).Content2 = (object)Value;
        }
        /// <summary>
        /// StackDepth is an int with both accessors.
        /// </summary>
        private object get_80_PageStackView_StackDepth(object instance)
        {
            return ((global::DravoNia.UI.Lite.PageStackView)instance).StackDepth;
        }
        /// <summary>
        /// Unboxing needs a boxed int: a boxed long or a double such as 2.0 throws
        /// InvalidCastException.
        /// </summary>
        private void set_80_PageStackView_StackDepth(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PageStackView)instance).StackDepth = (int)Value;
        }
        /// <summary>
        /// Of AppPanel's members, from here to BottomBarVisibleHeight, only ContentPadding lacks a
        /// setter.
        /// </summary>
        private object get_81_AppPanel_Content(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).Content;
        }
        /// <summary>
        /// Any object, null included, is stored unchanged.
        /// </summary>
        private void set_81_AppPanel_Content(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).Content = (object)Value;
        }
        /// <summary>
        /// Returns the top bar background as the stored Brush reference.
        /// </summary>
        private object get_82_AppPanel_TopBarBackground(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarBackground;
        }
        /// <summary>
        /// Null or any Brush; other objects throw InvalidCastException.
        /// </summary>
        private void set_82_AppPanel_TopBarBackground(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// Returns the top bar border brush reference.
        /// </summary>
        private object get_83_AppPanel_TopBarBorderBrush(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarBorderBrush;
        }
        /// <summary>
        /// Null or any Brush is accepted.
        /// </summary>
        private void set_83_AppPanel_TopBarBorderBrush(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarBorderBrush = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// Thickness is a struct, so the value returned is a boxed copy of the panel's current
        /// thickness.
        /// </summary>
        private object get_84_AppPanel_TopBarBorderThickness(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarBorderThickness;
        }
        /// <summary>
        /// Unboxing needs a boxed Thickness exactly; a boxed double such as a uniform 1.0 throws
        /// InvalidCastException.
        /// </summary>
        private void set_84_AppPanel_TopBarBorderThickness(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarBorderThickness = (global::Windows.UI.Xaml.Thickness)Value;
        }
        /// <summary>
        /// TopBarPadding is a Thickness too and comes back as a boxed copy.
        /// </summary>
        private object get_85_AppPanel_TopBarPadding(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarPadding;
        }
        /// <summary>
        /// Needs a boxed Thickness; null throws NullReferenceException.
        /// </summary>
        private void set_85_AppPanel_TopBarPadding(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarPadding = (global::Windows.UI.Xaml.Thickness)Value;
        }
        /// <summary>
        /// Returns the alignment boxed as HorizontalAlignment.
        /// </summary>
        private object get_86_AppPanel_TopBarHorizontalContentAlignment(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarHorizontalContentAlignment;
        }
        /// <summary>
        /// Needs a boxed HorizontalAlignment; a string such as "Left" throws InvalidCastException,
        /// since unboxing does no parsing.
        /// </summary>
        private void set_86_AppPanel_TopBarHorizontalContentAlignment(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarHorizontalContentAlignment = (global::Windows.UI.Xaml.HorizontalAlignment)Value;
        }
        /// <summary>
        /// Returns the alignment boxed as VerticalAlignment.
        /// </summary>
        private object get_87_AppPanel_TopBarVerticalContentAlignment(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarVerticalContentAlignment;
        }
        /// <summary>
        /// Needs a boxed VerticalAlignment; a string name throws InvalidCastException.
        /// </summary>
        private void set_87_AppPanel_TopBarVerticalContentAlignment(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarVerticalContentAlignment = (global::Windows.UI.Xaml.VerticalAlignment)Value;
        }
        /// <summary>
        /// The bottom bar members mirror the top bar ones above, with the same types and cast
        /// rules.
        /// </summary>
        private object get_88_AppPanel_BottomBarBackground(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarBackground;
        }
        /// <summary>
        /// Null or any Brush is accepted.
        /// </summary>
        private void set_88_AppPanel_BottomBarBackground(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// Returns the bottom bar border brush reference.
        /// </summary>
        private object get_89_AppPanel_BottomBarBorderBrush(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarBorderBrush;
        }
        /// <summary>
        /// Null or any Brush is accepted.
        /// </summary>
        private void set_89_AppPanel_BottomBarBorderBrush(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarBorderBrush = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// Boxed copy of the bottom bar's Thickness.
        /// </summary>
        private object get_90_AppPanel_BottomBarBorderThickness(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarBorderThickness;
        }
        /// <summary>
        /// Needs a boxed Thickness exactly.
        /// </summary>
        private void set_90_AppPanel_BottomBarBorderThickness(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarBorderThickness = (global::Windows.UI.Xaml.Thickness)Value;
        }
        /// <summary>
        /// Boxed copy of the bottom bar padding.
        /// </summary>
        private object get_91_AppPanel_BottomBarPadding(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarPadding;
        }
        /// <summary>
        /// Needs a boxed Thickness; a number throws InvalidCastException.
        /// </summary>
        private void set_91_AppPanel_BottomBarPadding(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarPadding = (global::Windows.UI.Xaml.Thickness)Value;
        }
        /// <summary>
        /// Returns the bottom bar alignment boxed as HorizontalAlignment.
        /// </summary>
        private object get_92_AppPanel_BottomBarHorizontalContentAlignment(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarHorizontalContentAlignment;
        }
        /// <summary>
        /// Needs a boxed HorizontalAlignment.
        /// </summary>
        private void set_92_AppPanel_BottomBarHorizontalContentAlignment(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarHorizontalContentAlignment = (global::Windows.UI.Xaml.HorizontalAlignment)Value;
        }
        /// <summary>
        /// Returns the bottom bar alignment boxed as VerticalAlignment.
        /// </summary>
        private object get_93_AppPanel_BottomBarVerticalContentAlignment(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarVerticalContentAlignment;
        }
        /// <summary>
        /// Needs a boxed VerticalAlignment.
        /// </summary>
        private void set_93_AppPanel_BottomBarVerticalContentAlignment(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarVerticalContentAlignment = (global::Windows.UI.Xaml.VerticalAlignment)Value;
        }
        /// <summary>
        /// TopBar is an object, stored and returned as it is.
        /// </summary>
        private object get_94_AppPanel_TopBar(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).TopBar;
        }
        /// <summary>
        /// Any object, null included, is assigned without conversion.
        /// </summary>
        private void set_94_AppPanel_TopBar(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).TopBar = (object)Value;
        }
        /// <summary>
        /// IsTopBarOpen is a bool with both accessors.
        /// </summary>
        private object get_95_AppPanel_IsTopBarOpen(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).IsTopBarOpen;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_95_AppPanel_IsTopBarOpen(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).IsTopBarOpen = (bool)Value;
        }
        /// <summary>
        /// BottomBar is an object like TopBar.
        /// </summary>
        private object get_96_AppPanel_BottomBar(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBar;
        }
        /// <summary>
        /// Any object, null included, is assigned without conversion.
        /// </summary>
        private void set_96_AppPanel_BottomBar(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBar = (object)Value;
        }
        /// <summary>
        /// IsBottomBarOpen is a bool with both accessors.
        /// </summary>
        private object get_97_AppPanel_IsBottomBarOpen(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).IsBottomBarOpen;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_97_AppPanel_IsBottomBarOpen(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).IsBottomBarOpen = (bool)Value;
        }
        /// <summary>
        /// ContentPadding is read-only through these accessors.
        /// </summary>
        private object get_98_AppPanel_ContentPadding(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).ContentPadding;
        }
        /// <summary>
        /// TopBarVisibleHeight and BottomBarVisibleHeight are doubles with both accessors.
        /// </summary>
        private object get_99_AppPanel_TopBarVisibleHeight(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarVisibleHeight;
        }
        /// <summary>
        /// Needs a boxed double; a boxed int throws InvalidCastException.
        /// </summary>
        private void set_99_AppPanel_TopBarVisibleHeight(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).TopBarVisibleHeight = (double)Value;
        }
        /// <summary>
        /// Returns BottomBarVisibleHeight as a boxed double.
        /// </summary>
        private object get_100_AppPanel_BottomBarVisibleHeight(object instance)
        {
            return ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarVisibleHeight;
        }
        /// <summary>
        /// Needs a boxed double.
        /// </summary>
        private void set_100_AppPanel_BottomBarVisibleHeight(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.AppPanel)instance).BottomBarVisibleHeight = (double)Value;
        }
        /// <summary>
        /// SpotlightX, SpotlightY, SpotlightWidth and SpotlightHeight are doubles, each with a
        /// getter and a setter.
        /// </summary>
        private object get_101_SpotlightPanel_SpotlightX(object instance)
        {
            return ((global::DravoNia.UI.Lite.SpotlightPanel)instance).SpotlightX;
        }
        /// <summary>
        /// Needs a boxed double; a boxed int such as 0 throws, so write 0.0.
        /// </summary>
        private void set_101_SpotlightPanel_SpotlightX(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.SpotlightPanel)instance).SpotlightX = (double)Value;
        }
        /// <summary>
        /// Returns SpotlightY as a boxed double.
        /// </summary>
        private object get_102_SpotlightPanel_SpotlightY(object instance)
        {
            return ((global::DravoNia.UI.Lite.SpotlightPanel)instance).SpotlightY;
        }
        /// <summary>
        /// Needs a boxed double.
        /// </summary>
        private void set_102_SpotlightPanel_SpotlightY(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.SpotlightPanel)instance).SpotlightY = (double)Value;
        }
        /// <summary>
        /// Returns SpotlightWidth as a boxed double.
        /// </summary>
        private object get_103_SpotlightPanel_SpotlightWidth(object instance)
        {
            return ((global::DravoNia.UI.Lite.SpotlightPanel)instance).SpotlightWidth;
        }
        /// <summary>
        /// Needs a boxed double.
        /// </summary>
        private void set_103_SpotlightPanel_SpotlightWidth(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.SpotlightPanel)instance).SpotlightWidth = (double)Value;
        }
        /// <summary>
        /// Returns SpotlightHeight as a boxed double.
        /// </summary>
        private object get_104_SpotlightPanel_SpotlightHeight(object instance)
        {
            return ((global::DravoNia.UI.Lite.SpotlightPanel)instance).SpotlightHeight;
        }
        /// <summary>
        /// Needs a boxed double.
        /// </summary>
        private void set_104_SpotlightPanel_SpotlightHeight(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.SpotlightPanel)instance).SpotlightHeight = (double)Value;
        }
        /// <summary>
        /// IsLighting is a bool with both accessors.
        /// </summary>
        private object get_105_SpotlightPanel_IsLighting(object instance)
        {
            return ((global::DravoNia.UI.Lite.SpotlightPanel)instance).IsLighting;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_105_SpotlightPanel_IsLighting(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.SpotlightPanel)instance).IsLighting = (bool)Value;
        }
        /// <summary>
        /// SpotlightBrush is a Brush; its setter accepts null.
        /// </summary>
        private object get_106_SpotlightPanel_SpotlightBrush(object instance)
        {
            return ((global::DravoNia.UI.Lite.SpotlightPanel)instance).SpotlightBrush;
        }
        /// <summary>
        /// Null or any Brush; other objects throw InvalidCastException.
        /// </summary>
        private void set_106_SpotlightPanel_SpotlightBrush(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.SpotlightPanel)instance).SpotlightBrush = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// InfoBox has three double sizes, EnsureWidth, EnsureHalfWidth and EnsureHeight, each
        /// settable here.
        /// </summary>
        private object get_107_InfoBox_EnsureWidth(object instance)
        {
            return ((global::DravoNia.UI.Lite.InfoBox)instance).EnsureWidth;
        }
        /// <summary>
        /// Needs a boxed double.
        /// </summary>
        private void set_107_InfoBox_EnsureWidth(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.InfoBox)instance).EnsureWidth = (double)Value;
        }
        /// <summary>
        /// EnsureHalfWidth is set on its own; nothing here derives it from EnsureWidth.
        /// </summary>
        private object get_108_InfoBox_EnsureHalfWidth(object instance)
        {
            return ((global::DravoNia.UI.Lite.InfoBox)instance).EnsureHalfWidth;
        }
        /// <summary>
        /// Needs a boxed double.
        /// </summary>
        private void set_108_InfoBox_EnsureHalfWidth(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.InfoBox)instance).EnsureHalfWidth = (double)Value;
        }
        /// <summary>
        /// Returns EnsureHeight as a boxed double.
        /// </summary>
        private object get_109_InfoBox_EnsureHeight(object instance)
        {
            return ((global::DravoNia.UI.Lite.InfoBox)instance).EnsureHeight;
        }
        /// <summary>
        /// Needs a boxed double.
        /// </summary>
        private void set_109_InfoBox_EnsureHeight(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.InfoBox)instance).EnsureHeight = (double)Value;
        }
        /// <summary>
        /// Returns the anchored InfoBox, typed as InfoBox but handed out as object.
        /// </summary>
        private object get_110_InfoBoxAnchor_InfoBox(object instance)
        {
            return ((global::DravoNia.UI.Lite.InfoBoxAnchor)instance).InfoBox;
        }
        /// <summary>
        /// Accepts null or an InfoBox; any other control throws InvalidCastException.
        /// </summary>
        private void set_110_InfoBoxAnchor_InfoBox(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.InfoBoxAnchor)instance).InfoBox = (global::DravoNia.UI.Lite.InfoBox)Value;
        }
        /// <summary>
        /// InfoBoxAnchor.Placement is an InfoBoxPlacement, a different enum type from
        /// EdgeInOutPanel's placement.
        /// </summary>
        private object get_111_InfoBoxAnchor_Placement(object instance)
        {
            return ((global::DravoNia.UI.Lite.InfoBoxAnchor)instance).Placement;
        }
        /// <summary>
        /// Needs a boxed InfoBoxPlacement; a string name throws InvalidCastException.
        /// </summary>
        private void set_111_InfoBoxAnchor_Placement(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.InfoBoxAnchor)instance).Placement = (global::DravoNia.UI.Lite.InfoBoxPlacement)Value;
        }
        /// <summary>
        /// ContentSize and TargetSize are Windows.Foundation.Size structs with both accessors.
        /// </summary>
        private object get_112_FillBox_ContentSize(object instance)
        {
            return ((global::DravoNia.UI.Lite.FillBox)instance).ContentSize;
        }
        /// <summary>
        /// Needs a boxed Size; null throws NullReferenceException.
        /// </summary>
        private void set_112_FillBox_ContentSize(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FillBox)instance).ContentSize = (global::Windows.Foundation.Size)Value;
        }
        /// <summary>
        /// Returns a boxed copy of TargetSize.
        /// </summary>
        private object get_113_FillBox_TargetSize(object instance)
        {
            return ((global::DravoNia.UI.Lite.FillBox)instance).TargetSize;
        }
        /// <summary>
        /// Needs a boxed Size.
        /// </summary>
        private void set_113_FillBox_TargetSize(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FillBox)instance).TargetSize = (global::Windows.Foundation.Size)Value;
        }
        /// <summary>
        /// ClipRect and ViewTransform are getters only on FillBox.
        /// </summary>
        private object get_114_FillBox_ClipRect(object instance)
        {
            return ((global::DravoNia.UI.Lite.FillBox)instance).ClipRect;
        }
        private object get_115_FillBox_ViewTransform(object instance)
        {
            return ((global::DravoNia.UI.Lite.FillBox)instance).ViewTransform;
        }
        /// <summary>
        /// Stretch comes back boxed as Windows.UI.Xaml.Media.Stretch.
        /// </summary>
        private object get_116_FillBox_Stretch(object instance)
        {
            return ((global::DravoNia.UI.Lite.FillBox)instance).Stretch;
        }
        /// <summary>
        /// Needs a boxed Stretch; a string name throws InvalidCastException.
        /// </summary>
        private void set_116_FillBox_Stretch(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FillBox)instance).Stretch = (global::Windows.UI.Xaml.Media.Stretch)Value;
        }
        /// <summary>
        /// Text is a string, returned as the stored reference.
        /// </summary>
        private object get_117_LiteTextBox_Text(object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteTextBox)instance).Text;
        }
        /// <summary>
        /// This is a reference cast: null is stored, and a non-string such as a boxed number throws
        /// InvalidCastException instead of being turned into text.
        /// </summary>
        private void set_117_LiteTextBox_Text(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.LiteTextBox)instance).Text = (string)Value;
        }
        /// <summary>
        /// Returns TextAlignment boxed as Windows.UI.Xaml.TextAlignment.
        /// </summary>
        private object get_118_LiteTextBox_TextAlignment(object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteTextBox)instance).TextAlignment;
        }
        /// <summary>
        /// Needs a boxed TextAlignment.
        /// </summary>
        private void set_118_LiteTextBox_TextAlignment(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.LiteTextBox)instance).TextAlignment = (global::Windows.UI.Xaml.TextAlignment)Value;
        }
        /// <summary>
        /// SelectionHighlightColor is typed Brush here, so it returns a Brush and not a Color.
        /// </summary>
        private object get_119_LiteTextBox_SelectionHighlightColor(object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteTextBox)instance).SelectionHighlightColor;
        }
        /// <summary>
        /// Accepts null or a Brush; a boxed Windows.UI.Color throws InvalidCastException, so a
        /// colour must be wrapped in a brush such as SolidColorBrush.
        /// </summary>
        private void set_119_LiteTextBox_SelectionHighlightColor(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.LiteTextBox)instance).SelectionHighlightColor = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// Returns TextWrapping boxed as Windows.UI.Xaml.TextWrapping.
        /// </summary>
        private object get_120_LiteTextBox_TextWrapping(object instance)
        {
            return ((global::DravoNia.UI.Lite.LiteTextBox)instance).TextWrapping;
        }
        /// <summary>
        /// Needs a boxed TextWrapping; a string name throws InvalidCastException.
        /// </summary>
        private void set_120_LiteTextBox_TextWrapping(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.LiteTextBox)instance).TextWrapping = (global::Windows.UI.Xaml.TextWrapping)Value;
        }
        /// <summary>
        /// ZoomInOutPanel's six members here are getters only, so none of them can be set through
        /// these accessors.
        /// </summary>
        private object get_239_ZoomInOutPanel_VisibleState(object instance)
        {
            return ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).VisibleState;
        }
        private object get_240_ZoomInOutPanel_IsClipped(object instance)
        {
            return ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).IsClipped;
        }
        /// <summary>
        /// Read-only like VisibleState.
        /// </summary>
        private object get_241_ZoomInOutPanel_PreviousVisibleStateCore(object instance)
        {
            return ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).PreviousVisibleStateCore;
        }
        private object get_242_ZoomInOutPanel_PreviousBackgroundOpacity(object instance)
        {
            return ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).PreviousBackgroundOpacity;
        }
        /// <summary>
        /// The two scale-translation settings are read-only here as well.
        /// </summary>
        private object get_243_ZoomInOutPanel_TempScaleTranslationSettings(object instance)
        {
            return ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).TempScaleTranslationSettings;
        }
        private object get_244_ZoomInOutPanel_TargetScaleTranslationSettings(object instance)
        {
            return ((global::DravoNia.UI.Lite.ZoomInOutPanel)instance).TargetScaleTranslationSettings;
        }
        /// <summary>
        /// QuickZoomInOutDialogPanel's content and transition members all have setters, and each
        /// setter accepts null.
        /// </summary>
        private object get_245_QuickZoomInOutDialogPanel_ContentTemplate(object instance)
        {
            return ((global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel)instance).ContentTemplate;
        }
        /// <summary>
        /// Null or a DataTemplate; other objects throw InvalidCastException.
        /// </summary>
        private void set_245_QuickZoomInOutDialogPanel_ContentTemplate(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel)instance).ContentTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_246_QuickZoomInOutDialogPanel_ContentSource(object instance)
        {
            return ((global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel)instance).ContentSource;
        }
        /// <summary>
        /// ContentSource is an object, stored without conversion.
        /// </summary>
        private void set_246_QuickZoomInOutDialogPanel_ContentSource(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel)instance).ContentSource = (object)Value;
        }
        /// <summary>
        /// Returns ContentRoot as the stored FrameworkElement reference.
        /// </summary>
        private object get_247_QuickZoomInOutDialogPanel_ContentRoot(object instance)
        {
            return ((global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel)instance).ContentRoot;
        }
        /// <summary>
        /// Accepts null or any FrameworkElement; a value that is not an element throws
        /// InvalidCastException.
        /// </summary>
        private void set_247_QuickZoomInOutDialogPanel_ContentRoot(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel)instance).ContentRoot = (global::Windows.UI.Xaml.FrameworkElement)Value;
        }
        private object get_248_QuickZoomInOutDialogPanel_ContentTemplateSelector(object instance)
        {
            return ((global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel)instance).ContentTemplateSelector;
        }
        /// <summary>
        /// Accepts null or any DataTemplateSelector subclass.
        /// </summary>
        private void set_248_QuickZoomInOutDialogPanel_ContentTemplateSelector(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel)instance).ContentTemplateSelector = (global::Windows.UI.Xaml.Controls.DataTemplateSelector)Value;
        }
        /// <summary>
        /// TransitionTemplate is a DataTemplate, separate from ContentTemplate.
        /// </summary>
        private object get_249_QuickZoomInOutDialogPanel_TransitionTemplate(object instance)
        {
            return ((global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel)instance).TransitionTemplate;
        }
        /// <summary>
        /// Null or a DataTemplate is accepted.
        /// </summary>
        private void set_249_QuickZoomInOutDialogPanel_TransitionTemplate(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel)instance).TransitionTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_250_QuickZoomInOutDialogPanel_TransitionTemplateSelector(object instance)
        {
            return ((global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel)instance).TransitionTemplateSelector;
        }
        /// <summary>
        /// Accepts null or any DataTemplateSelector subclass.
        /// </summary>
        private void set_250_QuickZoomInOutDialogPanel_TransitionTemplateSelector(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.QuickZoomInOutDialogPanel)instance).TransitionTemplateSelector = (global::Windows.UI.Xaml.Controls.DataTemplateSelector)Value;
        }
        /// <summary>
        /// Returns ViewboxLayout as object.
        /// </summary>
        private object get_251_FlexViewbox_ViewboxLayout(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlexViewbox)instance).ViewboxLayout;
        }
        /// <summary>
        /// Casts to FlexViewboxLayout; a value of another type throws InvalidCastException.
        /// </summary>
        private void set_251_FlexViewbox_ViewboxLayout(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlexViewbox)instance).ViewboxLayout = (global::DravoNia.UI.Lite.FlexViewboxLayout)Value;
        }
        /// <summary>
        /// PassThroughPanel's IsVisibleContent is a third flag of that name, cast to this panel
        /// type.
        /// </summary>
        private object get_252_PassThroughPanel_IsVisibleContent(object instance)
        {
            return ((global::DravoNia.UI.Lite.PassThroughPanel)instance).IsVisibleContent;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_252_PassThroughPanel_IsVisibleContent(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PassThroughPanel)instance).IsVisibleContent = (bool)Value;
        }
        /// <summary>
        /// AppealTimeSpan is a TimeSpan with both accessors.
        /// </summary>
        private object get_253_PassThroughPanel_AppealTimeSpan(object instance)
        {
            return ((global::DravoNia.UI.Lite.PassThroughPanel)instance).AppealTimeSpan;
        }
        /// <summary>
        /// Needs a boxed TimeSpan; a number of seconds throws InvalidCastException.
        /// </summary>
        private void set_253_PassThroughPanel_AppealTimeSpan(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PassThroughPanel)instance).AppealTimeSpan = (global::System.TimeSpan)Value;
        }
        /// <summary>
        /// The key times, Duration and the four Content direction values from here through get_261
        /// are getters only.
        /// </summary>
        private object get_254_PassThroughPanel_AppealStartKeyTime(object instance)
        {
            return ((global::DravoNia.UI.Lite.PassThroughPanel)instance).AppealStartKeyTime;
        }
        private object get_255_PassThroughPanel_AppealEndKeyTime(object instance)
        {
            return ((global::DravoNia.UI.Lite.PassThroughPanel)instance).AppealEndKeyTime;
        }
        private object get_256_PassThroughPanel_VisibleEndKeyTime(object instance)
        {
            return ((global::DravoNia.UI.Lite.PassThroughPanel)instance).VisibleEndKeyTime;
        }
        private object get_257_PassThroughPanel_Duration(object instance)
        {
            return ((global::DravoNia.UI.Lite.PassThroughPanel)instance).Duration;
        }
        private object get_258_PassThroughPanel_ContentBottomToTop(object instance)
        {
            return ((global::DravoNia.UI.Lite.PassThroughPanel)instance).ContentBottomToTop;
        }
        private object get_259_PassThroughPanel_ContentTopToBottom(object instance)
        {
            return ((global::DravoNia.UI.Lite.PassThroughPanel)instance).ContentTopToBottom;
        }
        private object get_260_PassThroughPanel_ContentRightToLeft(object instance)
        {
            return ((global::DravoNia.UI.Lite.PassThroughPanel)instance).ContentRightToLeft;
        }
        private object get_261_PassThroughPanel_ContentLeftToRight(object instance)
        {
            return ((global::DravoNia.UI.Lite.PassThroughPanel)instance).ContentLeftToRight;
        }
        /// <summary>
        /// EntrancePlacement is a PassThroughEntrancePlacement with both accessors.
        /// </summary>
        private object get_262_PassThroughPanel_EntrancePlacement(object instance)
        {
            return ((global::DravoNia.UI.Lite.PassThroughPanel)instance).EntrancePlacement;
        }
        /// <summary>
        /// Needs a boxed PassThroughEntrancePlacement; a string name throws InvalidCastException.
        /// </summary>
        private void set_262_PassThroughPanel_EntrancePlacement(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.PassThroughPanel)instance).EntrancePlacement = (global::DravoNia.UI.Lite.PassThroughEntrancePlacement)Value;
        }
        /// <summary>
        /// WizardViewItem has only ArrangeWidth here, and only a getter for it.
        /// </summary>
        private object get_263_WizardViewItem_ArrangeWidth(object instance)
        {
            return ((global::DravoNia.UI.Lite.WizardViewItem)instance).ArrangeWidth;
        }
        /// <summary>
        /// WizardView.IsAnimationSuspended has both accessors.
        /// </summary>
        private object get_264_WizardView_IsAnimationSuspended(object instance)
        {
            return ((global::DravoNia.UI.Lite.WizardView)instance).IsAnimationSuspended;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_264_WizardView_IsAnimationSuspended(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.WizardView)instance).IsAnimationSuspended = (bool)Value;
        }
        /// <summary>
        /// IsWizardHeader is a bool with both accessors.
        /// </summary>
        private object get_265_WizardView_IsWizardHeader(object instance)
        {
            return ((global::DravoNia.UI.Lite.WizardView)instance).IsWizardHeader;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_265_WizardView_IsWizardHeader(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.WizardView)instance).IsWizardHeader = (bool)Value;
        }
        /// <summary>
        /// WizardView.ClipRect is read-only here, while FlipWizardView.ClipRect below has a setter.
        /// </summary>
        private object get_266_WizardView_ClipRect(object instance)
        {
            return ((global::DravoNia.UI.Lite.WizardView)instance).ClipRect;
        }
        /// <summary>
        /// SelectedIndex is an int with both accessors.
        /// </summary>
        private object get_267_WizardView_SelectedIndex(object instance)
        {
            return ((global::DravoNia.UI.Lite.WizardView)instance).SelectedIndex;
        }
        /// <summary>
        /// Needs a boxed int; a boxed long or a double throws InvalidCastException.
        /// </summary>
        private void set_267_WizardView_SelectedIndex(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.WizardView)instance).SelectedIndex = (int)Value;
        }
        /// <summary>
        /// DesignTimeIndex is a separate int from SelectedIndex.
        /// </summary>
        private object get_268_WizardView_DesignTimeIndex(object instance)
        {
            return ((global::DravoNia.UI.Lite.WizardView)instance).DesignTimeIndex;
        }
        /// <summary>
        /// Needs a boxed int.
        /// </summary>
        private void set_268_WizardView_DesignTimeIndex(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.WizardView)instance).DesignTimeIndex = (int)Value;
        }
        /// <summary>
        /// Pump's MoveDistance, Top and Bottom are doubles with both accessors.
        /// </summary>
        private object get_269_Pump_MoveDistance(object instance)
        {
            return ((global::DravoNia.UI.Lite.Pump)instance).MoveDistance;
        }
        /// <summary>
        /// Needs a boxed double.
        /// </summary>
        private void set_269_Pump_MoveDistance(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.Pump)instance).MoveDistance = (double)Value;
        }
        /// <summary>
        /// Returns Top as a boxed double.
        /// </summary>
        private object get_270_Pump_Top(object instance)
        {
            return ((global::DravoNia.UI.Lite.Pump)instance).Top;
        }
        /// <summary>
        /// Needs a boxed double.
        /// </summary>
        private void set_270_Pump_Top(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.Pump)instance).Top = (double)Value;
        }
        /// <summary>
        /// Returns Bottom as a boxed double.
        /// </summary>
        private object get_271_Pump_Bottom(object instance)
        {
            return ((global::DravoNia.UI.Lite.Pump)instance).Bottom;
        }
        /// <summary>
        /// Needs a boxed double.
        /// </summary>
        private void set_271_Pump_Bottom(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.Pump)instance).Bottom = (double)Value;
        }
        /// <summary>
        /// UpKeyTime, IdleKeyTime and DownKeyTime are Windows.UI.Xaml.Media.Animation.KeyTime
        /// structs with both accessors.
        /// </summary>
        private object get_272_Pump_UpKeyTime(object instance)
        {
            return ((global::DravoNia.UI.Lite.Pump)instance).UpKeyTime;
        }
        /// <summary>
        /// Needs a boxed KeyTime; a boxed TimeSpan throws InvalidCastException, so it must be
        /// converted to KeyTime first.
        /// </summary>
        private void set_272_Pump_UpKeyTime(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.Pump)instance).UpKeyTime = (global::Windows.UI.Xaml.Media.Animation.KeyTime)Value;
        }
        private object get_273_Pump_IdleKeyTime(object instance)
        {
            return ((global::DravoNia.UI.Lite.Pump)instance).IdleKeyTime;
        }
        /// <summary>
        /// Same KeyTime rule as UpKeyTime.
        /// </summary>
        private void set_273_Pump_IdleKeyTime(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.Pump)instance).IdleKeyTime = (global::Windows.UI.Xaml.Media.Animation.KeyTime)Value;
        }
        private object get_274_Pump_DownKeyTime(object instance)
        {
            return ((global::DravoNia.UI.Lite.Pump)instance).DownKeyTime;
        }
        /// <summary>
        /// Same KeyTime rule; null throws NullReferenceException.
        /// </summary>
        private void set_274_Pump_DownKeyTime(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.Pump)instance).DownKeyTime = (global::Windows.UI.Xaml.Media.Animation.KeyTime)Value;
        }
        /// <summary>
        /// IsActive is a bool with both accessors.
        /// </summary>
        private object get_275_Pump_IsActive(object instance)
        {
            return ((global::DravoNia.UI.Lite.Pump)instance).IsActive;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_275_Pump_IsActive(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.Pump)instance).IsActive = (bool)Value;
        }
        /// <summary>
        /// TapeLabel.Text is a string returned as the stored reference.
        /// </summary>
        private object get_276_TapeLabel_Text(object instance)
        {
            return ((global::DravoNia.UI.Lite.TapeLabel)instance).Text;
        }
        /// <summary>
        /// Null is stored; non-strings throw InvalidCastException.
        /// </summary>
        private void set_276_TapeLabel_Text(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.TapeLabel)instance).Text = (string)Value;
        }
        /// <summary>
        /// TapeGeometry has a getter only.
        /// </summary>
        private object get_277_TapeLabel_TapeGeometry(object instance)
        {
            return ((global::DravoNia.UI.Lite.TapeLabel)instance).TapeGeometry;
        }
        /// <summary>
        /// CheckmarkVisibility is a Visibility enum rather than a bool.
        /// </summary>
        private object get_278_TapeLabel_CheckmarkVisibility(object instance)
        {
            return ((global::DravoNia.UI.Lite.TapeLabel)instance).CheckmarkVisibility;
        }
        /// <summary>
        /// Needs a boxed Visibility; a boxed bool such as true throws InvalidCastException.
        /// </summary>
        private void set_278_TapeLabel_CheckmarkVisibility(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.TapeLabel)instance).CheckmarkVisibility = (global::Windows.UI.Xaml.Visibility)Value;
        }
        /// <summary>
        /// HighlightTextButton's Text, Highlight, three highlight brushes, CornerRadius and
        /// PlaceholderText have setters; the three Active brushes after them do not.
        /// </summary>
        private object get_279_HighlightTextButton_Text(object instance)
        {
            return ((global::DravoNia.UI.Lite.HighlightTextButton)instance).Text;
        }
        /// <summary>
        /// Null is stored; non-strings throw InvalidCastException.
        /// </summary>
        private void set_279_HighlightTextButton_Text(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.HighlightTextButton)instance).Text = (string)Value;
        }
        /// <summary>
        /// Highlight is a bool with both accessors.
        /// </summary>
        private object get_280_HighlightTextButton_Highlight(object instance)
        {
            return ((global::DravoNia.UI.Lite.HighlightTextButton)instance).Highlight;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_280_HighlightTextButton_Highlight(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.HighlightTextButton)instance).Highlight = (bool)Value;
        }
        private object get_281_HighlightTextButton_HighlightBorderBrush(object instance)
        {
            return ((global::DravoNia.UI.Lite.HighlightTextButton)instance).HighlightBorderBrush;
        }
        /// <summary>
        /// Null or any Brush is accepted.
        /// </summary>
        private void set_281_HighlightTextButton_HighlightBorderBrush(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.HighlightTextButton)instance).HighlightBorderBrush = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        private object get_282_HighlightTextButton_HighlightForeground(object instance)
        {
            return ((global::DravoNia.UI.Lite.HighlightTextButton)instance).HighlightForeground;
        }
        /// <summary>
        /// Null or any Brush is accepted.
        /// </summary>
        private void set_282_HighlightTextButton_HighlightForeground(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.HighlightTextButton)instance).HighlightForeground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        private object get_283_HighlightTextButton_HighlightBackground(object instance)
        {
            return ((global::DravoNia.UI.Lite.HighlightTextButton)instance).HighlightBackground;
        }
        /// <summary>
        /// Null or any Brush is accepted.
        /// </summary>
        private void set_283_HighlightTextButton_HighlightBackground(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.HighlightTextButton)instance).HighlightBackground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// CornerRadius is a struct, returned as a boxed copy.
        /// </summary>
        private object get_284_HighlightTextButton_CornerRadius(object instance)
        {
            return ((global::DravoNia.UI.Lite.HighlightTextButton)instance).CornerRadius;
        }
        /// <summary>
        /// Needs a boxed CornerRadius; a boxed double for a uniform radius throws
        /// InvalidCastException.
        /// </summary>
        private void set_284_HighlightTextButton_CornerRadius(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.HighlightTextButton)instance).CornerRadius = (global::Windows.UI.Xaml.CornerRadius)Value;
        }
        /// <summary>
        /// PlaceholderText is a string with both accessors.
        /// </summary>
        private object get_285_HighlightTextButton_PlaceholderText(object instance)
        {
            return ((global::DravoNia.UI.Lite.HighlightTextButton)instance).PlaceholderText;
        }
        /// <summary>
        /// Null is accepted; non-strings throw InvalidCastException.
        /// </summary>
        private void set_285_HighlightTextButton_PlaceholderText(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.HighlightTextButton)instance).PlaceholderText = (string)Value;
        }
        /// <summary>
        /// ActiveBorderBrush, ActiveBackground and ActiveForeground are getters only.
        /// </summary>
        private object get_286_HighlightTextButton_ActiveBorderBrush(object instance)
        {
            return ((global::DravoNia.UI.Lite.HighlightTextButton)instance).ActiveBorderBrush;
        }
        private object get_287_HighlightTextButton_ActiveBackground(object instance)
        {
            return ((global::DravoNia.UI.Lite.HighlightTextButton)instance).ActiveBackground;
        }
        private object get_288_HighlightTextButton_ActiveForeground(object instance)
        {
            return ((global::DravoNia.UI.Lite.HighlightTextButton)instance).ActiveForeground;
        }
        /// <summary>
        /// FlipWizardView's DesignTimeIndex is its own int, cast to FlipWizardView.
        /// </summary>
        private object get_289_FlipWizardView_DesignTimeIndex(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).DesignTimeIndex;
        }
        /// <summary>
        /// Needs a boxed int.
        /// </summary>
        private void set_289_FlipWizardView_DesignTimeIndex(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlipWizardView)instance).DesignTimeIndex = (int)Value;
        }
        /// <summary>
        /// HeaderContent, BackgroundContent and UnderContent are objects stored without conversion.
        /// </summary>
        private object get_290_FlipWizardView_HeaderContent(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).HeaderContent;
        }
        private void set_290_FlipWizardView_HeaderContent(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlipWizardView)instance).HeaderContent = (object)Value;
        }
        private object get_291_FlipWizardView_BackgroundContent(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).BackgroundContent;
        }
        private void set_291_FlipWizardView_BackgroundContent(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlipWizardView)instance).BackgroundContent = (object)Value;
        }
        /// <summary>
        /// DisplayOffset is a double with both accessors.
        /// </summary>
        private object get_292_FlipWizardView_DisplayOffset(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).DisplayOffset;
        }
        /// <summary>
        /// Needs a boxed double.
        /// </summary>
        private void set_292_FlipWizardView_DisplayOffset(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlipWizardView)instance).DisplayOffset = (double)Value;
        }
        /// <summary>
        /// IsReadOnly is a bool with both accessors.
        /// </summary>
        private object get_293_FlipWizardView_IsReadOnly(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).IsReadOnly;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_293_FlipWizardView_IsReadOnly(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlipWizardView)instance).IsReadOnly = (bool)Value;
        }
        private object get_294_FlipWizardView_IsAnimationSuspended(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).IsAnimationSuspended;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_294_FlipWizardView_IsAnimationSuspended(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlipWizardView)instance).IsAnimationSuspended = (bool)Value;
        }
        /// <summary>
        /// SelectedIndex and AvailableItemCount are ints with both accessors.
        /// </summary>
        private object get_295_FlipWizardView_SelectedIndex(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).SelectedIndex;
        }
        /// <summary>
        /// Needs a boxed int; a boxed double throws InvalidCastException.
        /// </summary>
        private void set_295_FlipWizardView_SelectedIndex(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlipWizardView)instance).SelectedIndex = (int)Value;
        }
        private object get_296_FlipWizardView_AvailableItemCount(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).AvailableItemCount;
        }
        /// <summary>
        /// Needs a boxed int.
        /// </summary>
        private void set_296_FlipWizardView_AvailableItemCount(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlipWizardView)instance).AvailableItemCount = (int)Value;
        }
        /// <summary>
        /// ClipRect is a Windows.Foundation.Rect and is settable on this panel.
        /// </summary>
        private object get_297_FlipWizardView_ClipRect(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).ClipRect;
        }
        /// <summary>
        /// Needs a boxed Rect; null throws NullReferenceException.
        /// </summary>
        private void set_297_FlipWizardView_ClipRect(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlipWizardView)instance).ClipRect = (global::Windows.Foundation.Rect)Value;
        }
        private object get_298_FlipWizardView_UnderContent(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).UnderContent;
        }
        private void set_298_FlipWizardView_UnderContent(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.FlipWizardView)instance).UnderContent = (object)Value;
        }
        /// <summary>
        /// IsUnderContentEnabled, AvailableSize and UnderContentDisplayRaito are getters only.
        /// </summary>
        private object get_299_FlipWizardView_IsUnderContentEnabled(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).IsUnderContentEnabled;
        }
        private object get_300_FlipWizardView_AvailableSize(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).AvailableSize;
        }
        private object get_301_FlipWizardView_UnderContentDisplayRaito(object instance)
        {
            return ((global::DravoNia.UI.Lite.FlipWizardView)instance).UnderContentDisplayRaito;
        }
        /// <summary>
        /// VerticalScrollViewer.ClipRect has both accessors; the three members after it do not.
        /// </summary>
        private object get_302_VerticalScrollViewer_ClipRect(object instance)
        {
            return ((global::DravoNia.UI.Lite.VerticalScrollViewer)instance).ClipRect;
        }
        /// <summary>
        /// Needs a boxed Rect.
        /// </summary>
        private void set_302_VerticalScrollViewer_ClipRect(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.VerticalScrollViewer)instance).ClipRect = (global::Windows.Foundation.Rect)Value;
        }
        private object get_303_VerticalScrollViewer_ScrollableHeight(object instance)
        {
            return ((global::DravoNia.UI.Lite.VerticalScrollViewer)instance).ScrollableHeight;
        }
        private object get_304_VerticalScrollViewer_ComputedVerticalScrollBarVisibility(object instance)
        {
            return ((global::DravoNia.UI.Lite.VerticalScrollViewer)instance).ComputedVerticalScrollBarVisibility;
        }
        private object get_305_VerticalScrollViewer_ViewportHeight(object instance)
        {
            return ((global::DravoNia.UI.Lite.VerticalScrollViewer)instance).ViewportHeight;
        }
        /// <summary>
        /// ItemCount and CurrentIndex are ints with both accessors.
        /// </summary>
        private object get_306_NavigationBulletView_ItemCount(object instance)
        {
            return ((global::DravoNia.UI.Lite.NavigationBulletView)instance).ItemCount;
        }
        /// <summary>
        /// Needs a boxed int.
        /// </summary>
        private void set_306_NavigationBulletView_ItemCount(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.NavigationBulletView)instance).ItemCount = (int)Value;
        }
        private object get_307_NavigationBulletView_CurrentIndex(object instance)
        {
            return ((global::DravoNia.UI.Lite.NavigationBulletView)instance).CurrentIndex;
        }
        /// <summary>
        /// Needs a boxed int.
        /// </summary>
        private void set_307_NavigationBulletView_CurrentIndex(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.NavigationBulletView)instance).CurrentIndex = (int)Value;
        }
        /// <summary>
        /// ItemsPanel has no setter here.
        /// </summary>
        private object get_308_NavigationBulletView_ItemsPanel(object instance)
        {
            return ((global::DravoNia.UI.Lite.NavigationBulletView)instance).ItemsPanel;
        }
        /// <summary>
        /// SelectedForeground is a Brush with both accessors.
        /// </summary>
        private object get_309_NavigationBulletViewItem_SelectedForeground(object instance)
        {
            return ((global::DravoNia.UI.Lite.NavigationBulletViewItem)instance).SelectedForeground;
        }
        /// <summary>
        /// Null or any Brush is accepted.
        /// </summary>
        private void set_309_NavigationBulletViewItem_SelectedForeground(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.NavigationBulletViewItem)instance).SelectedForeground = (global::Windows.UI.Xaml.Media.Brush)Value;
        }
        /// <summary>
        /// IsSelected on NavigationBulletViewItem is a bool with both accessors.
        /// </summary>
        private object get_310_NavigationBulletViewItem_IsSelected(object instance)
        {
            return ((global::DravoNia.UI.Lite.NavigationBulletViewItem)instance).IsSelected;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_310_NavigationBulletViewItem_IsSelected(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.NavigationBulletViewItem)instance).IsSelected = (bool)Value;
        }
        /// <summary>
        /// ActiveForeground has a getter only.
        /// </summary>
        private object get_311_NavigationBulletViewItem_ActiveForeground(object instance)
        {
            return ((global::DravoNia.UI.Lite.NavigationBulletViewItem)instance).ActiveForeground;
        }
        /// <summary>
        /// IsSelectingMode and IsSelected on GridLayoutViewItem are bools with both accessors.
        /// </summary>
        private object get_312_GridLayoutViewItem_IsSelectingMode(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutViewItem)instance).IsSelectingMode;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_312_GridLayoutViewItem_IsSelectingMode(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.GridLayoutViewItem)instance).IsSelectingMode = (bool)Value;
        }
        private object get_313_GridLayoutViewItem_IsSelected(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutViewItem)instance).IsSelected;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_313_GridLayoutViewItem_IsSelected(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.GridLayoutViewItem)instance).IsSelected = (bool)Value;
        }
        /// <summary>
        /// PendingContentRect and PreviousContentRect are read-only here, while CurrentContentRect
        /// has a setter.
        /// </summary>
        private object get_314_GridLayoutViewItem_PendingContentRect(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutViewItem)instance).PendingContentRect;
        }
        private object get_315_GridLayoutViewItem_PreviousContentRect(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutViewItem)instance).PreviousContentRect;
        }
        private object get_316_GridLayoutViewItem_CurrentContentRect(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutViewItem)instance).CurrentContentRect;
        }
        /// <summary>
        /// Needs a boxed Rect.
        /// </summary>
        private void set_316_GridLayoutViewItem_CurrentContentRect(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.GridLayoutViewItem)instance).CurrentContentRect = (global::Windows.Foundation.Rect)Value;
        }
        /// <summary>
        /// LayoutTransformDuration has a getter only.
        /// </summary>
        private object get_317_GridLayoutViewItem_LayoutTransformDuration(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutViewItem)instance).LayoutTransformDuration;
        }
        /// <summary>
        /// Item is typed GridLayoutItem.
        /// </summary>
        private object get_318_GridLayoutViewItem_Item(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutViewItem)instance).Item;
        }
        /// <summary>
        /// Accepts null or a GridLayoutItem; other objects throw InvalidCastException.
        /// </summary>
        private void set_318_GridLayoutViewItem_Item(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.GridLayoutViewItem)instance).Item = (global::DravoNia.UI.Lite.GridLayoutItem)Value;
        }
        /// <summary>
        /// GridLayoutView has setters only for ItemsSource, ItemTemplate, ItemTemplateSelector,
        /// SelectionCallback, BaseItemSize, MinimumCellWidth, IsSelectingMode, OrderResolver and
        /// CurrentScrollBarOffset; its other members here are read-only.
        /// </summary>
        private object get_319_GridLayoutView_ItemsPanel(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).ItemsPanel;
        }
        private object get_320_GridLayoutView_AvailableSize(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).AvailableSize;
        }
        private object get_321_GridLayoutView_BaseCellSize(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).BaseCellSize;
        }
        /// <summary>
        /// ItemsSource is typed object, so any value or null is stored unchanged.
        /// </summary>
        private object get_322_GridLayoutView_ItemsSource(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).ItemsSource;
        }
        private void set_322_GridLayoutView_ItemsSource(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.GridLayoutView)instance).ItemsSource = (object)Value;
        }
        private object get_323_GridLayoutView_ItemTemplate(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).ItemTemplate;
        }
        /// <summary>
        /// Null or a DataTemplate is accepted.
        /// </summary>
        private void set_323_GridLayoutView_ItemTemplate(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.GridLayoutView)instance).ItemTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_324_GridLayoutView_ItemTemplateSelector(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).ItemTemplateSelector;
        }
        /// <summary>
        /// Accepts null or any DataTemplateSelector subclass.
        /// </summary>
        private void set_324_GridLayoutView_ItemTemplateSelector(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.GridLayoutView)instance).ItemTemplateSelector = (global::Windows.UI.Xaml.Controls.DataTemplateSelector)Value;
        }
        /// <summary>
        /// SelectionCallback is typed object here, so no delegate type is checked on assignment.
        /// </summary>
        private object get_325_GridLayoutView_SelectionCallback(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).SelectionCallback;
        }
        private void set_325_GridLayoutView_SelectionCallback(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.GridLayoutView)instance).SelectionCallback = (object)Value;
        }
        private object get_326_GridLayoutView_ClipRect(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).ClipRect;
        }
        /// <summary>
        /// BaseItemSize is a Size with both accessors.
        /// </summary>
        private object get_327_GridLayoutView_BaseItemSize(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).BaseItemSize;
        }
        /// <summary>
        /// Needs a boxed Size.
        /// </summary>
        private void set_327_GridLayoutView_BaseItemSize(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.GridLayoutView)instance).BaseItemSize = (global::Windows.Foundation.Size)Value;
        }
        /// <summary>
        /// MinimumCellWidth is a settable double, while MinimumCellSize below is read-only.
        /// </summary>
        private object get_328_GridLayoutView_MinimumCellWidth(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).MinimumCellWidth;
        }
        /// <summary>
        /// Needs a boxed double.
        /// </summary>
        private void set_328_GridLayoutView_MinimumCellWidth(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.GridLayoutView)instance).MinimumCellWidth = (double)Value;
        }
        private object get_329_GridLayoutView_MinimumCellSize(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).MinimumCellSize;
        }
        private object get_330_GridLayoutView_PendingTransform(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).PendingTransform;
        }
        private object get_331_GridLayoutView_PreviousTransform(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).PreviousTransform;
        }
        private object get_332_GridLayoutView_CurrentTransform(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).CurrentTransform;
        }
        private object get_333_GridLayoutView_TransformDuration(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).TransformDuration;
        }
        private object get_334_GridLayoutView_PendingScroll(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).PendingScroll;
        }
        private object get_335_GridLayoutView_PreviousScroll(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).PreviousScroll;
        }
        private object get_336_GridLayoutView_CurrentScroll(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).CurrentScroll;
        }
        private object get_337_GridLayoutView_IsManipulating(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).IsManipulating;
        }
        /// <summary>
        /// IsSelectingMode on GridLayoutView is a bool with both accessors.
        /// </summary>
        private object get_338_GridLayoutView_IsSelectingMode(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).IsSelectingMode;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_338_GridLayoutView_IsSelectingMode(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.GridLayoutView)instance).IsSelectingMode = (bool)Value;
        }
        /// <summary>
        /// OrderResolver is typed object, so it is stored without checking its type.
        /// </summary>
        private object get_339_GridLayoutView_OrderResolver(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).OrderResolver;
        }
        private void set_339_GridLayoutView_OrderResolver(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.GridLayoutView)instance).OrderResolver = (object)Value;
        }
        private object get_340_GridLayoutView_ViewportHeight(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).ViewportHeight;
        }
        private object get_341_GridLayoutView_ScrollableHeight(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).ScrollableHeight;
        }
        private object get_342_GridLayoutView_PendingScrollBarOffset(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).PendingScrollBarOffset;
        }
        private object get_343_GridLayoutView_PreviousScrollBarOffset(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).PreviousScrollBarOffset;
        }
        /// <summary>
        /// Of the three scroll-bar offsets, only the current one has a setter.
        /// </summary>
        private object get_344_GridLayoutView_CurrentScrollBarOffset(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).CurrentScrollBarOffset;
        }
        /// <summary>
        /// Needs a boxed double.
        /// </summary>
        private void set_344_GridLayoutView_CurrentScrollBarOffset(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.GridLayoutView)instance).CurrentScrollBarOffset = (double)Value;
        }
        private object get_345_GridLayoutView_IndicatorMode(object instance)
        {
            return ((global::DravoNia.UI.Lite.GridLayoutView)instance).IndicatorMode;
        }
        /// <summary>
        /// ItemsOwner is an attached member: the static GetItemsOwner is called on any UIElement,
        /// so the instance need not be a GridLayoutView.
        /// </summary>
        private object get_346_GridLayoutView_ItemsOwner(object instance)
        {
            return global::DravoNia.UI.Lite.GridLayoutView.GetItemsOwner((global::Windows.UI.Xaml.UIElement)instance);
        }
        /// <summary>
        /// The target must be a UIElement and the value null or a GridLayoutView; otherwise
        /// InvalidCastException is thrown before SetItemsOwner runs.
        /// </summary>
        private void set_346_GridLayoutView_ItemsOwner(object instance, object Value)
        {
            global::DravoNia.UI.Lite.GridLayoutView.SetItemsOwner((global::Windows.UI.Xaml.UIElement)instance, (global::DravoNia.UI.Lite.GridLayoutView)Value);
        }
        /// <summary>
        /// OnSlideInCompletedCommand is an ICommand with both accessors.
        /// </summary>
        private object get_347_SlideInPanel_OnSlideInCompletedCommand(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlideInPanel)instance).OnSlideInCompletedCommand;
        }
        /// <summary>
        /// Accepts null or any ICommand.
        /// </summary>
        private void set_347_SlideInPanel_OnSlideInCompletedCommand(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.SlideInPanel)instance).OnSlideInCompletedCommand = (global::System.Windows.Input.ICommand)Value;
        }
        /// <summary>
        /// InTransition is a bool with both accessors.
        /// </summary>
        private object get_348_SlideInPanel_InTransition(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlideInPanel)instance).InTransition;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_348_SlideInPanel_InTransition(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.SlideInPanel)instance).InTransition = (bool)Value;
        }
        /// <summary>
        /// PullingX has a getter only.
        /// </summary>
        private object get_349_SlideInPanel_PullingX(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlideInPanel)instance).PullingX;
        }
        /// <summary>
        /// SlideOutContent is an object stored without conversion; its offset below is read-only.
        /// </summary>
        private object get_350_SlideInPanel_SlideOutContent(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlideInPanel)instance).SlideOutContent;
        }
        private void set_350_SlideInPanel_SlideOutContent(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.SlideInPanel)instance).SlideOutContent = (object)Value;
        }
        private object get_351_SlideInPanel_SlideOutContentOffsetX(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlideInPanel)instance).SlideOutContentOffsetX;
        }
        /// <summary>
        /// ContentLocation is a SlideInPanelContentLocation with both accessors.
        /// </summary>
        private object get_352_SlideInPanel_ContentLocation(object instance)
        {
            return ((global::DravoNia.UI.Lite.SlideInPanel)instance).ContentLocation;
        }
        /// <summary>
        /// Needs a boxed SlideInPanelContentLocation; a string name throws InvalidCastException.
        /// </summary>
        private void set_352_SlideInPanel_ContentLocation(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.SlideInPanel)instance).ContentLocation = (global::DravoNia.UI.Lite.SlideInPanelContentLocation)Value;
        }
        /// <summary>
        /// BooleanProxy.Value is a bool with both accessors.
        /// </summary>
        private object get_353_BooleanProxy_Value(object instance)
        {
            return ((global::DravoNia.UI.Lite.BooleanProxy)instance).Value;
        }
        /// <summary>
        /// The parameter named Value and the property Value differ: the boxed parameter is unboxed
        /// and stored in the property.
        /// </summary>
        private void set_353_BooleanProxy_Value(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.BooleanProxy)instance).Value = (bool)Value;
        }
        /// <summary>
        /// BooleanAnd exposes Value1, Value2 and Result, all bools with setters, Result included.
        /// </summary>
        private object get_354_BooleanAnd_Value1(object instance)
        {
            return ((global::DravoNia.UI.Lite.BooleanAnd)instance).Value1;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_354_BooleanAnd_Value1(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.BooleanAnd)instance).Value1 = (bool)Value;
        }
        private object get_355_BooleanAnd_Value2(object instance)
        {
            return ((global::DravoNia.UI.Lite.BooleanAnd)instance).Value2;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_355_BooleanAnd_Value2(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.BooleanAnd)instance).Value2 = (bool)Value;
        }
        private object get_356_BooleanAnd_Result(object instance)
        {
            return ((global::DravoNia.UI.Lite.BooleanAnd)instance).Result;
        }
        /// <summary>
        /// Result has a setter here too, so it can be assigned directly.
        /// </summary>
        private void set_356_BooleanAnd_Result(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.BooleanAnd)instance).Result = (bool)Value;
        }
        /// <summary>
        /// DoubleProxy.Value is a double with both accessors.
        /// </summary>
        private object get_357_DoubleProxy_Value(object instance)
        {
            return ((global::DravoNia.UI.Lite.DoubleProxy)instance).Value;
        }
        /// <summary>
        /// Needs a boxed double; a boxed int throws InvalidCastException.
        /// </summary>
        private void set_357_DoubleProxy_Value(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DoubleProxy)instance).Value = (double)Value;
        }
        /// <summary>
        /// IntProxy.Value is an int with both accessors.
        /// </summary>
        private object get_358_IntProxy_Value(object instance)
        {
            return ((global::DravoNia.UI.Lite.IntProxy)instance).Value;
        }
        /// <summary>
        /// Needs a boxed int; a boxed double such as 3.0 throws InvalidCastException.
        /// </summary>
        private void set_358_IntProxy_Value(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.IntProxy)instance).Value = (int)Value;
        }
        /// <summary>
        /// MakeRect has settable X, Y, Width and Height doubles, and a Rect with a getter only.
        /// </summary>
        private object get_359_MakeRect_X(object instance)
        {
            return ((global::DravoNia.UI.Lite.MakeRect)instance).X;
        }
        /// <summary>
        /// Needs a boxed double.
        /// </summary>
        private void set_359_MakeRect_X(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.MakeRect)instance).X = (double)Value;
        }
        private object get_360_MakeRect_Y(object instance)
        {
            return ((global::DravoNia.UI.Lite.MakeRect)instance).Y;
        }
        private void set_360_MakeRect_Y(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.MakeRect)instance).Y = (double)Value;
        }
        private object get_361_MakeRect_Width(object instance)
        {
            return ((global::DravoNia.UI.Lite.MakeRect)instance).Width;
        }
        /// <summary>
        /// Needs a boxed double.
        /// </summary>
        private void set_361_MakeRect_Width(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.MakeRect)instance).Width = (double)Value;
        }
        private object get_362_MakeRect_Height(object instance)
        {
            return ((global::DravoNia.UI.Lite.MakeRect)instance).Height;
        }
        private void set_362_MakeRect_Height(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.MakeRect)instance).Height = (double)Value;
        }
        /// <summary>
        /// Rect can be read here but not assigned.
        /// </summary>
        private object get_363_MakeRect_Rect(object instance)
        {
            return ((global::DravoNia.UI.Lite.MakeRect)instance).Rect;
        }
        /// <summary>
        /// DoubleSum has the doubles Value1, Value2 and Result and two bool switches, all with
        /// setters.
        /// </summary>
        private object get_364_DoubleSum_Value1(object instance)
        {
            return ((global::DravoNia.UI.Lite.DoubleSum)instance).Value1;
        }
        /// <summary>
        /// Needs a boxed double.
        /// </summary>
        private void set_364_DoubleSum_Value1(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DoubleSum)instance).Value1 = (double)Value;
        }
        private object get_365_DoubleSum_Value2(object instance)
        {
            return ((global::DravoNia.UI.Lite.DoubleSum)instance).Value2;
        }
        private void set_365_DoubleSum_Value2(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DoubleSum)instance).Value2 = (double)Value;
        }
        /// <summary>
        /// IsValue1Enabled and IsValue2Enabled are bools with both accessors.
        /// </summary>
        private object get_366_DoubleSum_IsValue1Enabled(object instance)
        {
            return ((global::DravoNia.UI.Lite.DoubleSum)instance).IsValue1Enabled;
        }
        /// <summary>
        /// Requires a boxed bool.
        /// </summary>
        private void set_366_DoubleSum_IsValue1Enabled(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DoubleSum)instance).IsValue1Enabled = (bool)Value;
        }
        private object get_367_DoubleSum_IsValue2Enabled(object instance)
        {
            return ((global::DravoNia.UI.Lite.DoubleSum)instance).IsValue2Enabled;
        }
        private void set_367_DoubleSum_IsValue2Enabled(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DoubleSum)instance).IsValue2Enabled = (bool)Value;
        }
        /// <summary>
        /// Result can be set directly through here as well as read.
        /// </summary>
        private object get_368_DoubleSum_Result(object instance)
        {
            return ((global::DravoNia.UI.Lite.DoubleSum)instance).Result;
        }
        /// <summary>
        /// Needs a boxed double.
        /// </summary>
        private void set_368_DoubleSum_Result(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.DoubleSum)instance).Result = (double)Value;
        }
        /// <summary>
        /// MakePoint has settable X and Y doubles and a settable Point, unlike MakeRect, whose Rect
        /// is read-only.
        /// </summary>
        private object get_369_MakePoint_X(object instance)
        {
            return ((global::DravoNia.UI.Lite.MakePoint)instance).X;
        }
        /// <summary>
        /// Needs a boxed double.
        /// </summary>
        private void set_369_MakePoint_X(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.MakePoint)instance).X = (double)Value;
        }
        private object get_370_MakePoint_Y(object instance)
        {
            return ((global::DravoNia.UI.Lite.MakePoint)instance).Y;
        }
        private void set_370_MakePoint_Y(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.MakePoint)instance).Y = (double)Value;
        }
        /// <summary>
        /// Point is a Windows.Foundation.Point struct, returned as a boxed copy.
        /// </summary>
        private object get_371_MakePoint_Point(object instance)
        {
            return ((global::DravoNia.UI.Lite.MakePoint)instance).Point;
        }
        /// <summary>
        /// Needs a boxed Point; null throws NullReferenceException.
        /// </summary>
        private void set_371_MakePoint_Point(object instance, object Value)
        {
            ((global::DravoNia.UI.Lite.MakePoint)instance).Point = (global::Windows.Foundation.Point)Value;
        }
    }
}
