/*
 * Shows the top of a page stack using two content slots, Content1 and Content2, chosen by the
 * parity of StackDepth. The first page and template application snap to a Front state, while later
 * depth changes play Forward or Backward transitions between the slots. Nothing here writes
 * Content1 or Content2, so each page's content has to arrive through the slot the new depth
 * selects.
 */
using System.Diagnostics.CodeAnalysis;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite {
  /// <summary>
  /// All eight states belong to one group, so entering one leaves the previous one. GoToState finds
  /// them by these exact names in the template.
  /// </summary>
  [TemplateVisualState(GroupName = "PageStackStates", Name = "FrontIsEmpty")]
  [TemplateVisualState(GroupName = "PageStackStates", Name = "FrontIsContent1")]
  [TemplateVisualState(GroupName = "PageStackStates", Name = "FrontIsContent2")]
  [TemplateVisualState(GroupName = "PageStackStates", Name = "ForwardContent1To2")]
  [TemplateVisualState(GroupName = "PageStackStates", Name = "ForwardContent2To1")]
  [TemplateVisualState(GroupName = "PageStackStates", Name = "BackwardContent1To2")]
  [TemplateVisualState(GroupName = "PageStackStates", Name = "BackwardContent2To1")]
  [TemplateVisualState(GroupName = "PageStackStates", Name = "BackwardContent1ToEmpty")]
  public sealed class PageStackView : Control {
    public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(PageStackView), new PropertyMetadata(null));
    public static readonly DependencyProperty ContentTemplateSelectorProperty = DependencyProperty.Register("ContentTemplateSelector", typeof(DataTemplateSelector), typeof(PageStackView), new PropertyMetadata(null));
    public static readonly DependencyProperty Content1Property = DependencyProperty.Register("Content1", typeof(object), typeof(PageStackView), new PropertyMetadata(null));
    public static readonly DependencyProperty Content2Property = DependencyProperty.Register("Content2", typeof(object), typeof(PageStackView), new PropertyMetadata(null));
    public static readonly DependencyProperty StackDepthProperty = DependencyProperty.Register("StackDepth", typeof(int), typeof(PageStackView), new PropertyMetadata(0, OnStackDepthPropertyChanged));

    public DataTemplate ContentTemplate {
      get { return (DataTemplate) GetValue(ContentTemplateProperty); }
      set { SetValue(ContentTemplateProperty, value); }
    }

    public DataTemplateSelector ContentTemplateSelector {
      get { return (DataTemplateSelector) GetValue(ContentTemplateSelectorProperty); }
      set { SetValue(ContentTemplateSelectorProperty, value); }
    }

    public object Content1 {
      get { return GetValue(Content1Property); }
      set { SetValue(Content1Property, value); }
    }

    public object Content2 {
      get { return GetValue(Content2Property); }
      set { SetValue(Content2Property, value); }
    }

    public int StackDepth {
      get { return (int) GetValue(StackDepthProperty); }
      set { SetValue(StackDepthProperty, value); }
    }

    private static void OnStackDepthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var pageStackView = d as PageStackView;
      if (pageStackView != null) {
        pageStackView.OnStackDepthChanged(e);
      }
    }

    /// <summary>
    /// This runs after StackDepth already holds its new value, so GoForward, GoBackward and
    /// UpdateFront all read the new depth. A jump of several levels is handled the same as a single
    /// push or pop.
    /// </summary>
    private void OnStackDepthChanged(DependencyPropertyChangedEventArgs e) {
      if (e.NewValue == null) {
        return;
      }

      var newDepth = (int) e.NewValue;
      if (e.OldValue == null) {
        UpdateFront();
        return;
      }

      var oldDepth = (int) e.OldValue;
      if (newDepth == oldDepth) {
        return;
      }

      // Going from empty to the first page has no outgoing slot to animate from, so it snaps
      // straight to FrontIsContent1.
      if (oldDepth == 0 && newDepth == 1) {
        UpdateFront();
        return;
      }

      if (newDepth < oldDepth) {
        GoBackward();
      }
      else {
        GoForward();
      }
    }

    /// <summary>
    /// アニメーションをして Front を更新する。
    /// </summary>
    private void GoForward() {
      // Traced at the new depth: going from 1 to 2 gives FrontIndex 1 and plays
      // ForwardContent1To2; going from 2 to 3 gives FrontIndex 0 and plays ForwardContent2To1.
      if (FrontIndex == 0) {
        VisualStateManager.GoToState(this, "ForwardContent2To1", true);
      }
      else {
        VisualStateManager.GoToState(this, "ForwardContent1To2", true);
      }
    }

    /// <summary>
    /// アニメーションをして Front を更新する。
    /// </summary>
    private void GoBackward() {
      // Going from 1 to 0 plays BackwardContent1ToEmpty. Going from 2 to 1 gives FrontIndex 0 and
      // plays BackwardContent2To1, and going from 3 to 2 gives FrontIndex 1 and plays
      // BackwardContent1To2.
      if (StackDepth == 0) {
        VisualStateManager.GoToState(this, "BackwardContent1ToEmpty", true);
      }
      else if (FrontIndex == 0) {
        VisualStateManager.GoToState(this, "BackwardContent2To1", true);
      }
      else {
        VisualStateManager.GoToState(this, "BackwardContent1To2", true);
      }
    }

    private void UpdateFront() {
      if (StackDepth == 0) {
        VisualStateManager.GoToState(this, "FrontIsEmpty", false);
      }
      else if (FrontIndex == 0) {
        VisualStateManager.GoToState(this, "FrontIsContent1", false);
      }
      else {
        VisualStateManager.GoToState(this, "FrontIsContent2", false);
      }
    }

    /// <summary>
    /// Odd depths give 0 (Content1) and positive even depths give 1 (Content2): depth 1 gives 0, 2
    /// gives 1, 3 gives 0. Depth 0 also gives 1, which is why callers test StackDepth == 0 first.
    /// </summary>
    private int FrontIndex {
      get { return (StackDepth + 1) % 2; }
    }

    public PageStackView() {
      DefaultStyleKey = typeof(PageStackView);
    }

    protected override void OnApplyTemplate() {
      base.OnApplyTemplate();
      // Applies the state for the current depth without animation once the template's states
      // exist, so a depth set before the template loaded is still shown.
      UpdateFront();
    }
  }
}
