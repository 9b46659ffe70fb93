/*
 * Shows or hides its Content by moving between three visual states: ContentVisible,
 * ContentTransparent when IsPlaceReserved keeps the space, and ContentCollapsed otherwise. Changes
 * to IsVisibleContent (directly or through the toggle command), IsPlaceReserved and
 * IsDesignTimeVisible all go through UpdateContentVisibilityState. That method does nothing until
 * both OnApplyTemplate and ArrangeOverride have run. It then refreshes VisibleWidth/VisibleHeight
 * from the last arranged size and passes only real visibility changes to a SingleTaskAgent built
 * around UpdateVisibleStateAsync. Fade timings are set as TimeSpans and also exposed as read-only
 * Duration and KeyTime values, recomputed from delay plus duration whenever either changes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.Logging;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media.Animation;

namespace DravoNia.UI.Lite
{
	[TemplateVisualState(GroupName = "ContentVisibilityStates", Name = "ContentCollapsed")]
	[TemplateVisualState(GroupName = "ContentVisibilityStates", Name = "ContentVisible")]
	[TemplateVisualState(GroupName = "ContentVisibilityStates", Name = "ContentTransparent")]
	[ContentProperty(Name = "Content")]
	public sealed class FadeInOutPanel : Control
	{
		/// <summary>
		/// Forces ContentVisible in the designer so hidden content can still be edited; it has no
		/// effect at run time.
		/// </summary>
		public static readonly DependencyProperty IsDesignTimeVisibleProperty =
			DependencyProperty.Register("IsDesignTimeVisible", typeof(bool), typeof(FadeInOutPanel), new PropertyMetadata(false, OnIsDesignTimeVisiblePropertyChanged));

		public bool IsDesignTimeVisible
		{
			get { return (bool)GetValue(IsDesignTimeVisibleProperty); }
			set { SetValue(IsDesignTimeVisibleProperty, value); }
		}

		private static void OnIsDesignTimeVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Outside design mode the value is ignored entirely, so setting it in markup is
			// harmless at run time.
			if (!DesignMode.DesignModeEnabled)
			{
				return;
			}
			if (e.NewValue == null)
			{
				return;
			}

			var isNewValue = (bool)e.NewValue;
			var isOldValue = (bool?)e.OldValue;
			// Comparing against a nullable old value lets the first assignment, where the old
			// value may not be a bool, still count as a change.
			if (isNewValue == isOldValue)
			{
				return;
			}

			var instance = d as FadeInOutPanel;
			if (instance != null)
			{
				// Design-time switches are applied without transitions.
				instance.UpdateContentVisibilityState(false);
			}
		}

		#region Content 依存関係プロパティ

		public static readonly DependencyProperty ContentProperty =
			DependencyProperty.Register("Content", typeof(object), typeof(FadeInOutPanel), new PropertyMetadata(null));

		public object Content
		{
			get { return GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}

		#endregion

		#region IsVisibleContent 依存関係プロパティ

		public static readonly DependencyProperty IsVisibleContentProperty =
			DependencyProperty.Register("IsVisibleContent", typeof(bool), typeof(FadeInOutPanel), new PropertyMetadata(false, OnIsVisibleContentPropertyChanged));

		/// <summary>
		/// Same null and equality guard as above, so setting the current value again does not
		/// restart the fade.
		/// </summary>
		private static void OnIsVisibleContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
			{
				return;
			}

			var isNewValue = (bool)e.NewValue;
			var isOldValue = (bool?)e.OldValue;
			if (isNewValue == isOldValue)
			{
				return;
			}

			var instance = d as FadeInOutPanel;
			if (instance != null)
			{
				// Only this path honours UseTransitions; IsPlaceReserved and design-time changes
				// always pass false.
				instance.UpdateContentVisibilityState(instance.UseTransitions);
			}
		}

		public bool IsVisibleContent
		{
			get { return (bool)GetValue(IsVisibleContentProperty); }
			set { SetValue(IsVisibleContentProperty, value); }
		}

		#endregion

		#region CurrentOpacity & TargetOpacity 依存関係プロパティ

		/// <summary>
		/// Written only by UpdateVisibleStateAsync, which copies TargetOpacity into it just before
		/// a hide state is entered.
		/// </summary>
		public static readonly DependencyProperty CurrentOpacityProperty =
			DependencyProperty.Register("CurrentOpacity", typeof(double), typeof(FadeInOutPanel), new PropertyMetadata(0.0));

		public double CurrentOpacity
		{
			get { return (double)GetValue(CurrentOpacityProperty); }
			private set { SetValue(CurrentOpacityProperty, value); }
		}

		/// <summary>
		/// The value CurrentOpacity takes on when the content is hidden.
		/// </summary>
		public static readonly DependencyProperty TargetOpacityProperty =
			DependencyProperty.Register("TargetOpacity", typeof(double), typeof(FadeInOutPanel), new PropertyMetadata(0.0));
		
		public double TargetOpacity
		{
			get { return (double)GetValue(TargetOpacityProperty); }
			set { SetValue(TargetOpacityProperty, value); }
		}

		/// <summary>
		/// Defaults to true, so toggling IsVisibleContent animates unless this is turned off.
		/// </summary>
		public static readonly DependencyProperty UseTransitionsProperty =
			DependencyProperty.Register("UseTransitions", typeof(bool), typeof(FadeInOutPanel), new PropertyMetadata(true));

		public bool UseTransitions
		{
			get { return (bool)GetValue(UseTransitionsProperty); }
			set { SetValue(UseTransitionsProperty, value); }
		}

		#endregion

		#region FadeInDuration 依存関係プロパティ

		/// <summary>
		/// Default fade-in of 240 ms; changing it recomputes the derived timing properties below.
		/// </summary>
		public static readonly DependencyProperty FadeInDurationProperty =
			DependencyProperty.Register("FadeInDuration", typeof(TimeSpan), typeof(FadeInOutPanel),
			new PropertyMetadata(TimeSpan.FromMilliseconds(240), OnFadeInDurationPropertyChanged));

		private static void OnFadeInDurationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var instance = d as FadeInOutPanel;
			if (instance != null)
			{
				instance.OnFadeInDurationChanged();
			}
		}

		public TimeSpan FadeInDuration
		{
			get { return (TimeSpan)GetValue(FadeInDurationProperty); }
			set { SetValue(FadeInDurationProperty, value); }
		}

		/// <summary>
		/// Derived read-only values: with FadeInDelay 100 ms and FadeInDuration 240 ms,
		/// FadeInBeginTime is 100 ms, FadeInEndTime and FadeInDurationWithDelay are 340 ms.
		/// </summary>
		public static readonly DependencyProperty FadeInDurationWithDelayProperty =
			DependencyProperty.Register("FadeInDurationWithDelay", typeof(Duration), typeof(FadeInOutPanel), new PropertyMetadata(new Duration()));

		public Duration FadeInDurationWithDelay
		{
			get { return (Duration)GetValue(FadeInDurationWithDelayProperty); }
			private set { SetValue(FadeInDurationWithDelayProperty, value); }
		}

		public static readonly DependencyProperty FadeInBeginTimeProperty =
			DependencyProperty.Register("FadeInBeginTime", typeof(KeyTime), typeof(FadeInOutPanel), new PropertyMetadata(new KeyTime()));

		public KeyTime FadeInBeginTime
		{
			get { return (KeyTime)GetValue(FadeInBeginTimeProperty); }
			private set { SetValue(FadeInBeginTimeProperty, value); }
		}

		public static readonly DependencyProperty FadeInEndTimeProperty =
			DependencyProperty.Register("FadeInEndTime", typeof(KeyTime), typeof(FadeInOutPanel), new PropertyMetadata(new KeyTime()));

		public KeyTime FadeInEndTime
		{
			get { return (KeyTime)GetValue(FadeInEndTimeProperty); }
			private set { SetValue(FadeInEndTimeProperty, value); }
		}

		public static readonly DependencyProperty FadeInDelayProperty =
			DependencyProperty.Register("FadeInDelay", typeof(TimeSpan), typeof(FadeInOutPanel),
			new PropertyMetadata(TimeSpan.Zero, OnFadeInDelayPropertyChanged));

		/// <summary>
		/// The delay shares the duration's recompute method because every derived value depends on
		/// both.
		/// </summary>
		private static void OnFadeInDelayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var instance = d as FadeInOutPanel;
			if (instance != null)
			{
				instance.OnFadeInDurationChanged();
			}
		}

		public TimeSpan FadeInDelay
		{
			get { return (TimeSpan)GetValue(FadeInDelayProperty); }
			set { SetValue(FadeInDelayProperty, value); }
		}

		#endregion

		#region FadeOutDuration 依存関係プロパティ

		public static readonly DependencyProperty FadeOutDurationProperty =
			DependencyProperty.Register("FadeOutDuration", typeof(TimeSpan), typeof(FadeInOutPanel),
			new PropertyMetadata(TimeSpan.FromMilliseconds(240), OnFadeOutDurationPropertyChanged));

		private static void OnFadeOutDurationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var instance = d as FadeInOutPanel;
			if (instance != null)
			{
				instance.OnFadeOutDurationChanged();
			}
		}

		public TimeSpan FadeOutDuration
		{
			get { return (TimeSpan)GetValue(FadeOutDurationProperty); }
			set { SetValue(FadeOutDurationProperty, value); }
		}

		/// <summary>
		/// Fade-out counterparts of the derived fade-in values; FadeOutEndTime is also how long
		/// UpdateVisibleStateAsync waits before updating InVisible after a hide.
		/// </summary>
		public static readonly DependencyProperty FadeOutDurationWithDelayProperty =
			DependencyProperty.Register("FadeOutDurationWithDelay", typeof(Duration), typeof(FadeInOutPanel), new PropertyMetadata(new Duration()));

		public Duration FadeOutDurationWithDelay
		{
			get { return (Duration)GetValue(FadeOutDurationWithDelayProperty); }
			private set { SetValue(FadeOutDurationWithDelayProperty, value); }
		}

		public static readonly DependencyProperty FadeOutBeginTimeProperty =
			DependencyProperty.Register("FadeOutBeginTime", typeof(KeyTime), typeof(FadeInOutPanel), new PropertyMetadata(new KeyTime()));

		public KeyTime FadeOutBeginTime
		{
			get { return (KeyTime)GetValue(FadeOutBeginTimeProperty); }
			private set { SetValue(FadeOutBeginTimeProperty, value); }
		}

		public static readonly DependencyProperty FadeOutEndTimeProperty =
			DependencyProperty.Register("FadeOutEndTime", typeof(KeyTime), typeof(FadeInOutPanel), new PropertyMetadata(new KeyTime()));

		public KeyTime FadeOutEndTime
		{
			get { return (KeyTime)GetValue(FadeOutEndTimeProperty); }
			private set { SetValue(FadeOutEndTimeProperty, value); }
		}

		public static readonly DependencyProperty FadeOutDelayProperty =
			DependencyProperty.Register("FadeOutDelay", typeof(TimeSpan), typeof(FadeInOutPanel),
			new PropertyMetadata(TimeSpan.Zero, OnFadeOutDelayPropertyChanged));

		private static void OnFadeOutDelayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var instance = d as FadeInOutPanel;
			if (instance != null)
			{
				instance.OnFadeOutDurationChanged();
			}
		}

		public TimeSpan FadeOutDelay
		{
			get { return (TimeSpan)GetValue(FadeOutDelayProperty); }
			set { SetValue(FadeOutDelayProperty, value); }
		}

		#endregion

		#region IsPlaceReserved 依存関係プロパティ

		/// <summary>
		/// When true, hiding uses ContentTransparent and VisibleWidth/VisibleHeight keep the
		/// arranged size instead of dropping to zero.
		/// </summary>
		public static readonly DependencyProperty IsPlaceReservedProperty =
			DependencyProperty.Register("IsPlaceReserved", typeof(bool), typeof(FadeInOutPanel), new PropertyMetadata(false, OnPlaceReservedPropertyChanged));

		private static void OnPlaceReservedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
			{
				return;
			}

			var isNewValue = (bool)e.NewValue;
			var isOldValue = (bool?)e.OldValue;
			if (isNewValue == isOldValue)
			{
				return;
			}

			var instance = d as FadeInOutPanel;
			if (instance != null)
			{
				// This reaches UpdateContentVisibilityState, which re-applies the size at once but
				// pushes a new visual state only if IsVisibleContent differs from the cached
				// value.
				instance.UpdateContentVisibilityState(false);
			}
		}

		public bool IsPlaceReserved
		{
			get { return (bool)GetValue(IsPlaceReservedProperty); }
			set { SetValue(IsPlaceReservedProperty, value); }
		}

		#endregion

		#region ToggleVisibleContentCommand コマンド

		/// <summary>
		/// Flips IsVisibleContent through ToggleVisibleContent, so it goes through the same change
		/// callback as a direct set.
		/// </summary>
		public ICommand ToggleVisibleContentCommand { get; private set; }

		#endregion

		#region InitialAnimation 依存関係プロパティ

		/// <summary>
		/// Passed as the useTransitions flag for the first state push after template and layout are
		/// ready, so the initial state can fade in or snap.
		/// </summary>
		public static readonly DependencyProperty InitialAnimationProperty =
			DependencyProperty.Register("InitialAnimation", typeof(bool), typeof(FadeInOutPanel), new PropertyMetadata(false));

		public bool InitialAnimation
		{
			get { return (bool)GetValue(InitialAnimationProperty); }
			set { SetValue(InitialAnimationProperty, value); }
		}

		#endregion
		#region VisibleWidth & VisibleHeight 依存関係プロパティ

		/// <summary>
		/// Mirrors the arranged size while the content is visible or its place is reserved, and is
		/// 0 otherwise.
		/// </summary>
		public static readonly DependencyProperty VisibleWidthProperty =
			DependencyProperty.Register("VisibleWidth", typeof(double), typeof(FadeInOutPanel), new PropertyMetadata(0.0));

		public double VisibleWidth
		{
			get { return (double)GetValue(VisibleWidthProperty); }
			set { SetValue(VisibleWidthProperty, value); }
		}

		public static readonly DependencyProperty VisibleHeightProperty =
			DependencyProperty.Register("VisibleHeight", typeof(double), typeof(FadeInOutPanel), new PropertyMetadata(0.0));

		public double VisibleHeight
		{
			get { return (double)GetValue(VisibleHeightProperty); }
			set { SetValue(VisibleHeightProperty, value); }
		}

		#endregion

		#region InVisible 依存関係プロパティ

		/// <summary>
		/// Set to the target visibility (true when shown), but after a transitioned hide only once
		/// the fade-out has had time to finish.
		/// </summary>
		public static readonly DependencyProperty InVisibleProperty =
			DependencyProperty.Register("InVisible", typeof(bool), typeof(FadeInOutPanel), new PropertyMetadata(false));

		public bool InVisible
		{
			get { return (bool)GetValue(InVisibleProperty); }
			private set { SetValue(InVisibleProperty, value); }
		}

		#endregion

		/// <summary>
		/// Last size returned by base.ArrangeOverride, kept so visibility changes can re-apply it
		/// without a new layout pass.
		/// </summary>
		Size _ensureSize;

		public FadeInOutPanel()
		{
			DefaultStyleKey = typeof(FadeInOutPanel);
			// Fills the derived timing properties from the default durations and zero delays,
			// since their registered defaults are empty values.
			OnFadeInDurationChanged();
			OnFadeOutDurationChanged();

			ToggleVisibleContentCommand = UnsafeCommandFactory.FromSyncHandler(new ProcessState(), ToggleVisibleContent);
			// Visibility state updates are run through this agent, with its exceptions logged as
			// warnings instead of propagating.
			_visibleUpdater = new SingleTaskAgent<bool>(UpdateVisibleStateAsync, OnUnhandledException);
		}

		/// <summary>
		/// Central entry for every visibility change; useTransitions is forwarded to the visual
		/// state manager.
		/// </summary>
		private void UpdateContentVisibilityState(bool useTransitions)
		{
			// With IsDesignTimeVisible false the designer falls through to the normal run-time
			// logic below.
			if (DesignMode.DesignModeEnabled)
			{
				if (IsDesignTimeVisible)
				{
					VisualStateManager.GoToState(this, "ContentVisible", useTransitions);
					return;
				}
			}

			// Before the template is applied and the first arrange has happened there are no
			// states or size to use; both overrides call back here once ready.
			if (!_isSizeAvailable || !_isTemplateAvailable)
			{
				return;
			}
			// Size is refreshed on every call, even when the visibility check below returns early,
			// so arrange passes keep VisibleWidth/VisibleHeight current.
			UpdateVisibleSize();

			// The cached _isVisibleContent filters out repeat calls, for example from each
			// ArrangeOverride, so the state is pushed only on first readiness or a real change.
			if ((_isInitialized) && (_isVisibleContent == IsVisibleContent))
			{
				return;
			}
			_isVisibleContent = IsVisibleContent;
			_isInitialized = true;

			// Hands the transitions flag to _visibleUpdater, whose callback is
			// UpdateVisibleStateAsync.
			_visibleUpdater.ClearPush(useTransitions);
		}

		/// <summary>
		/// Keeps the derived fade-in values consistent with FadeInDuration and FadeInDelay; called
		/// from the constructor and both change callbacks.
		/// </summary>
		private void OnFadeInDurationChanged()
		{
			var duration = FadeInDuration;
			FadeInDurationWithDelay = new Duration(duration + FadeInDelay);

			FadeInBeginTime = KeyTime.FromTimeSpan(FadeInDelay);
			FadeInEndTime = KeyTime.FromTimeSpan(duration + FadeInDelay);
		}

		private void OnFadeOutDurationChanged()
		{
			var duration = FadeOutDuration;
			FadeOutDurationWithDelay = new Duration(duration + FadeOutDelay);

			FadeOutBeginTime = KeyTime.FromTimeSpan(FadeOutDelay);
			FadeOutEndTime = KeyTime.FromTimeSpan(duration + FadeOutDelay);
		}

		private void OnUnhandledException(Exception ex)
		{
			Log.Warn(ex);
		}

		#region 内部状態

		private bool _isInitialized;
		private bool _isVisibleContent;
		private readonly SingleTaskAgent<bool> _visibleUpdater;

		private bool _isTemplateAvailable;
		private bool _isSizeAvailable;

		/// <summary>
		/// Picks the visual state from IsPlaceReserved and IsVisibleContent read now, not from the
		/// value that queued the call, so a later change is reflected.
		/// </summary>
		private async Task UpdateVisibleStateAsync(Guid session, bool useTransition, CancellationToken cancellationToken)
		{
			if (IsPlaceReserved)
			{
				if (IsVisibleContent)
				{
					VisualStateManager.GoToState(this, "ContentVisible", useTransition);
				}
				else
				{
					// Opacity is set before entering the hide state so it already holds the target
					// when the transition starts.
					CurrentOpacity = TargetOpacity;
					VisualStateManager.GoToState(this, "ContentTransparent", useTransition);
				}
			}
			else if (IsVisibleContent)
			{
				VisualStateManager.GoToState(this, "ContentVisible", useTransition);
			}
			else
			{
				CurrentOpacity = TargetOpacity;
				VisualStateManager.GoToState(this, "ContentCollapsed", useTransition);
			}

			// Captured once so the state chosen above and the value written to InVisible below
			// come from the same reading.
			var isVisibleEnsure = IsVisibleContent;

			// Showing, or hiding without transitions, updates InVisible immediately.
			if (useTransition && isVisibleEnsure == false)
			{
				// Waits for the fade-out delay plus duration; if the token is cancelled the delay
				// throws and InVisible is left unchanged.
				await Task.Delay(FadeOutEndTime.TimeSpan, cancellationToken);
			}
			InVisible = isVisibleEnsure;
		}

		/// <summary>
		/// Records the arranged size; it is applied only once template and size are both available,
		/// otherwise it is kept for UpdateContentVisibilityState.
		/// </summary>
		private void SetVisibleSize(Size size)
		{
			_ensureSize = size;

			if (!_isSizeAvailable || !_isTemplateAvailable)
			{
				return;
			}
			UpdateVisibleSize();
		}

		/// <summary>
		/// Writes happen only when the value actually differs, so repeated arrange passes do not
		/// set the dependency properties again.
		/// </summary>
		private void UpdateVisibleSize()
		{
			if (IsPlaceReserved || IsVisibleContent)
			{
				if (!Math2D.AlmostEquals(VisibleWidth, _ensureSize.Width))
				{
					VisibleWidth = _ensureSize.Width;
				}
				if (!Math2D.AlmostEquals(VisibleHeight, _ensureSize.Height))
				{
					VisibleHeight = _ensureSize.Height;
				}
			}
			else
			{
				// Hidden without a reserved place: both dimensions are driven to zero.
				if (!Math2D.IsAlmostZero(VisibleWidth, Math2D.Epsilon))
				{
					VisibleWidth = 0;
				}
				if (!Math2D.IsAlmostZero(VisibleHeight, Math2D.Epsilon))
				{
					VisibleHeight = 0;
				}
			}
		}

		#endregion

		#region コマンド

		private void ToggleVisibleContent()
		{
			this.IsVisibleContent = !this.IsVisibleContent;
		}

		#endregion

		protected override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_isTemplateAvailable = true;
			// Uses InitialAnimation so the first state push can be animated or not;
			// ArrangeOverride does the same, and whichever runs last triggers the push.
			UpdateContentVisibilityState(InitialAnimation);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			var res = base.ArrangeOverride(finalSize);

			// Called while _isSizeAvailable may still be false on the first arrange; the size is
			// then applied by the UpdateContentVisibilityState call that follows.
			SetVisibleSize(res);
			_isSizeAvailable = true;
			UpdateContentVisibilityState(InitialAnimation);

			return res;
		}
	}
}
