/*
 * A ring-style progress control whose IsActive flag maps to the Active or Inactive visual state of
 * its template. UpdateActiveState does nothing until _isTemplateAvailable and _isSizeAvailable are
 * both set. The first state is therefore applied, without animation, by whichever comes last:
 * OnApplyTemplate or the first SizeChanged.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite {
  public sealed class NaturalProgressRing : Control {
    public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(NaturalProgressRing), new PropertyMetadata(false, OnIsActivePropertyChanged));

    private bool _isTemplateAvailable;
    private bool _isSizeAvailable;

    private static void OnIsActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var control = d as NaturalProgressRing;
      if (control == null) {
        return;
      }
      var useTransition = false;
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

    private void UpdateActiveState(bool useTransition) {
      // An IsActive change that arrives before both flags are true is dropped here. The later
      // initial call reads the current IsActive instead, so the final state is still correct.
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

    public bool IsActive {
      get { return (bool) GetValue(IsActiveProperty); }
      set { SetValue(IsActiveProperty, value); }
    }

    public NaturalProgressRing() {
      DefaultStyleKey = typeof(NaturalProgressRing);
      SizeChanged += NaturalProgressRing_SizeChanged;
    }

    private void NaturalProgressRing_SizeChanged(object sender, SizeChangedEventArgs e) {
      var oldIsSizeAvabilable = _isSizeAvailable;
      _isSizeAvailable = true;
      // Comparing the old and new flag values makes only the first SizeChanged count. Resizes
      // after that leave the state alone.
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
  }
}
