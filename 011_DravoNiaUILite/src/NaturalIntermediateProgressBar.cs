/*
 * A templated progress control that shows IsActive by switching between its template's Active and
 * Inactive visual states. No state is applied until the template has been applied and the control
 * has been sized once. Whichever of those happens second performs the first state switch, without
 * animation. After that, IsActive changes drive the state, animated when the value flips.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite {
  public sealed class NaturalIntermediateProgressBar : Control {
    public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(NaturalIntermediateProgressBar), new PropertyMetadata(false, OnIsActivePropertyChanged));

    /// <summary>
    /// Both flags only ever go from false to true. After the first SizeChanged, further size
    /// changes no longer touch the visual state.
    /// </summary>
    private bool _isTemplateAvailable;
    private bool _isSizeAvailable;

    private static void OnIsActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var control = d as NaturalIntermediateProgressBar;
      if (control == null) {
        return;
      }
      var useTransition = false;
      // useTransition is true only when both the old and new values are present and differ;
      // otherwise the state is set without animation.
      if (e.NewValue != null) {
        var newValue = (Boolean) e.NewValue;
        if (e.OldValue != null) {
          var oldValue = (Boolean) e.OldValue;
          if (newValue != oldValue) {
            useTransition = true;
          }
        }
      }
      control.UpdateActiveState(useTransition);
    }

    public bool IsActive {
      get { return (bool) GetValue(IsActiveProperty); }
      set { SetValue(IsActiveProperty, value); }
    }

    public NaturalIntermediateProgressBar() {
      DefaultStyleKey = typeof(NaturalIntermediateProgressBar);
      SizeChanged += NaturalIntermediateProgressBar_SizeChanged;
    }

    private void NaturalIntermediateProgressBar_SizeChanged(object sender, SizeChangedEventArgs e) {
      var oldIsSizeAvabilable = _isSizeAvailable;
      _isSizeAvailable = true;
      if (_isTemplateAvailable && oldIsSizeAvabilable != _isSizeAvailable) {
        UpdateActiveState(false);
      }
    }

    protected override void OnApplyTemplate() {
      base.OnApplyTemplate();
      _isTemplateAvailable = true;
      if (_isSizeAvailable) {
        UpdateActiveState(false);
      }
    }

    private void UpdateActiveState(bool useTransition) {
      if (!_isTemplateAvailable || !_isSizeAvailable) {
        return;
      }
      if (IsActive) {
        VisualStateManager.GoToState(this, "Active", useTransition);
      }
      else {
        VisualStateManager.GoToState(this, "Inactive", useTransition);
      }
    }
  }
}
