/*
 * Templated slideshow control whose dependency properties carry playback state, commands, item
 * data and visibility flags for its style's template to bind to, with a tap as its only input
 * handling, which runs TouchCommand. Two values are derived rather than set: ClipDurationSeconds
 * follows InSeconds and OutSeconds, and DisplayCurrentSeconds follows CurrentSeconds, shifted back
 * by InSeconds unless IsVisibleVideoControl is true. Change callbacks on CurrentSeconds,
 * InSeconds, OutSeconds and IsVisibleVideoControl recompute those derived values, so callers write
 * the inputs and read the results.
 */
using System;
using System.Windows.Input;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace QuataTix.Views.Controls
{
	/// <summary>
	/// Apart from the four inputs that have change callbacks, setting any property here only stores
	/// the value for bindings; nothing else in the class reacts to it.
	/// </summary>
	public sealed class SlideshowControlView : Control
	{

		/// <summary>
		/// Run by OnTapped with a null parameter; while it is null, a tap does nothing beyond the
		/// base handling.
		/// </summary>
		public static readonly DependencyProperty TouchCommandProperty
		= DependencyProperty.Register(nameof(TouchCommand), typeof(ICommand),
		typeof(SlideshowControlView), new PropertyMetadata(null));

		public ICommand TouchCommand
		{
			get
			{
				return (ICommand)GetValue(TouchCommandProperty);
			}
			set
			{
				SetValue(TouchCommandProperty, value);
			}
		}

		/// <summary>
		/// Stored only for binding; no code in this class reads or sets it.
		/// </summary>
		public static readonly DependencyProperty IsPlayingProperty = DependencyProperty.Register(
		nameof(IsPlaying), typeof(bool), typeof(SlideshowControlView),
		new PropertyMetadata(false));

		public bool IsPlaying
		{
			get { return (bool)GetValue(IsPlayingProperty); }
			set { SetValue(IsPlayingProperty, value); }
		}

		public static readonly DependencyProperty TogglePlayCommandProperty = DependencyProperty.Register(
		nameof(TogglePlayCommand), typeof(ICommand), typeof(SlideshowControlView),
		new PropertyMetadata(null));

		public ICommand TogglePlayCommand
		{
			get { return (ICommand)GetValue(TogglePlayCommandProperty); }
			set { SetValue(TogglePlayCommandProperty, value); }
		}

		/// <summary>
		/// The default is the double 0.0 rather than the int 0, so the boxed default has the
		/// registered type and the (double) unboxing casts in the getters succeed.
		/// </summary>
		public static readonly DependencyProperty DurationSecondsProperty = DependencyProperty.Register(
		nameof(DurationSeconds), typeof(double), typeof(SlideshowControlView),
		new PropertyMetadata(0.0));

		public double DurationSeconds
		{
			get { return (double)GetValue(DurationSecondsProperty); }
			set { SetValue(DurationSecondsProperty, value); }
		}

		/// <summary>
		/// CurrentSeconds is the position input; each change reruns the display calculation through
		/// OnCurrentSecondsPropertyChanged.
		/// </summary>
		public static readonly DependencyProperty CurrentSecondsProperty = DependencyProperty.Register(
		nameof(CurrentSeconds), typeof(double), typeof(SlideshowControlView),
		new PropertyMetadata(0.0, OnCurrentSecondsPropertyChanged));

		/// <summary>
		/// Static callbacks receive the owner as a DependencyObject; the as-cast with the
		/// null-conditional call skips any other owner instead of throwing.
		/// </summary>
		private static void OnCurrentSecondsPropertyChanged(
		DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as SlideshowControlView)?.OnDisplayCurrentSecondsChanged();
		}

		public double CurrentSeconds
		{
			get { return (double)GetValue(CurrentSecondsProperty); }
			set { SetValue(CurrentSecondsProperty, value); }
		}

		/// <summary>
		/// Chooses what position is shown: the absolute CurrentSeconds while the video control is
		/// visible, otherwise time measured from the clip start. Example: CurrentSeconds 12.5 with
		/// InSeconds 10 gives 2.5, and CurrentSeconds 8 gives -2, as the result is not clamped.
		/// </summary>
		private void OnDisplayCurrentSecondsChanged()
		{
			if (IsVisibleVideoControl)
			{
				DisplayCurrentSeconds = CurrentSeconds;
			}
			else
			{
				DisplayCurrentSeconds = CurrentSeconds - InSeconds;
			}
		}

		/// <summary>
		/// Derived output; the private setter keeps the CLR property read-only, and each recompute
		/// overwrites whatever value it holds.
		/// </summary>
		public static readonly DependencyProperty DisplayCurrentSecondsProperty = DependencyProperty.Register(
		nameof(DisplayCurrentSeconds), typeof(double), typeof(SlideshowControlView),
		new PropertyMetadata(0.0));

		public double DisplayCurrentSeconds
		{
			get { return (double)GetValue(DisplayCurrentSecondsProperty); }
			private set { SetValue(DisplayCurrentSecondsProperty, value); }
		}

		/// <summary>
		/// InSeconds and OutSeconds share one callback, so a change to either recomputes
		/// ClipDurationSeconds and, in the relative display mode, DisplayCurrentSeconds.
		/// </summary>
		public static readonly DependencyProperty InSecondsProperty = DependencyProperty.Register(
		nameof(InSeconds), typeof(double), typeof(SlideshowControlView),
		new PropertyMetadata(0.0, OnClipDurationPropertyChanged));

		public double InSeconds
		{
			get { return (double)GetValue(InSecondsProperty); }
			set { SetValue(InSecondsProperty, value); }
		}

		public static readonly DependencyProperty OutSecondsProperty = DependencyProperty.Register(
		nameof(OutSeconds), typeof(double), typeof(SlideshowControlView),
		new PropertyMetadata(0.0, OnClipDurationPropertyChanged));

		public double OutSeconds
		{
			get { return (double)GetValue(OutSecondsProperty); }
			set { SetValue(OutSecondsProperty, value); }
		}

		public static readonly DependencyProperty ClipDurationSecondsProperty = DependencyProperty.Register(
		nameof(ClipDurationSeconds), typeof(double), typeof(SlideshowControlView),
		new PropertyMetadata(0.0));

		public double ClipDurationSeconds
		{
			get { return (double)GetValue(ClipDurationSecondsProperty); }
			private set { SetValue(ClipDurationSecondsProperty, value); }
		}

		private static void OnClipDurationPropertyChanged(
		DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as SlideshowControlView)?.OnClipDurationChanged();
		}

		/// <summary>
		/// Clip length is clamped at zero, so a reversed range reads as empty: InSeconds 10 with
		/// OutSeconds 25 gives 15, while OutSeconds 5 gives 0.
		/// </summary>
		private void OnClipDurationChanged()
		{
			ClipDurationSeconds = System.Math.Max(0, OutSeconds - InSeconds);
			// Only the relative display depends on InSeconds, so it is refreshed here only while
			// the video control is hidden; the absolute display is unaffected by the clip range.
			if (!IsVisibleVideoControl)
			{
				OnDisplayCurrentSecondsChanged();
			}
		}

		/// <summary>
		/// Like TogglePlayCommand, the in/out and seeking commands are never executed by this
		/// class; they are stored for binding and stay null until set.
		/// </summary>
		public static readonly DependencyProperty SetCurrentToInSecondsCommandProperty = DependencyProperty.Register(
		nameof(SetCurrentToInSecondsCommand), typeof(ICommand), typeof(SlideshowControlView),
		new PropertyMetadata(null));

		public ICommand SetCurrentToInSecondsCommand
		{
			get { return (ICommand)GetValue(SetCurrentToInSecondsCommandProperty); }
			set { SetValue(SetCurrentToInSecondsCommandProperty, value); }
		}

		public static readonly DependencyProperty SetCurrentToOutSecondsCommandProperty = DependencyProperty.Register(
		nameof(SetCurrentToOutSecondsCommand), typeof(ICommand), typeof(SlideshowControlView),
		new PropertyMetadata(null));

		public ICommand SetCurrentToOutSecondsCommand
		{
			get { return (ICommand)GetValue(SetCurrentToOutSecondsCommandProperty); }
			set { SetValue(SetCurrentToOutSecondsCommandProperty, value); }
		}

		public static readonly DependencyProperty BeginSeekingCommandProperty = DependencyProperty.Register(
		nameof(BeginSeekingCommand), typeof(ICommand), typeof(SlideshowControlView),
		new PropertyMetadata(null));

		public ICommand BeginSeekingCommand
		{
			get { return (ICommand)GetValue(BeginSeekingCommandProperty); }
			set { SetValue(BeginSeekingCommandProperty, value); }
		}

		public static readonly DependencyProperty EndSeekingCommandProperty = DependencyProperty.Register(
		nameof(EndSeekingCommand), typeof(ICommand), typeof(SlideshowControlView),
		new PropertyMetadata(null));

		public ICommand EndSeekingCommand
		{
			get { return (ICommand)GetValue(EndSeekingCommandProperty); }
			set { SetValue(EndSeekingCommandProperty, value); }
		}

		/// <summary>
		/// Stored only; the derived values are recomputed on every CurrentSeconds change whether
		/// IsSeeking is true or not.
		/// </summary>
		public static readonly DependencyProperty IsSeekingProperty = DependencyProperty.Register(
		nameof(IsSeeking), typeof(bool), typeof(SlideshowControlView),
		new PropertyMetadata(false));

		public bool IsSeeking
		{
			get { return (bool)GetValue(IsSeekingProperty); }
			set { SetValue(IsSeekingProperty, value); }
		}

		public static readonly DependencyProperty IsVisiblePlayButtonProperty = DependencyProperty.Register(
		nameof(IsVisiblePlayButton), typeof(bool), typeof(SlideshowControlView),
		new PropertyMetadata(false));

		public bool IsVisiblePlayButton
		{
			get { return (bool)GetValue(IsVisiblePlayButtonProperty); }
			set { SetValue(IsVisiblePlayButtonProperty, value); }
		}

		public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register(
		nameof(Volume), typeof(double), typeof(SlideshowControlView),
		new PropertyMetadata(0.0));

		public double Volume
		{
			get { return (double)GetValue(VolumeProperty); }
			set { SetValue(VolumeProperty, value); }
		}

		public static readonly DependencyProperty IsMutedProperty = DependencyProperty.Register(
		nameof(IsMuted), typeof(bool), typeof(SlideshowControlView),
		new PropertyMetadata(false));

		public bool IsMuted
		{
			get { return (bool)GetValue(IsMutedProperty); }
			set { SetValue(IsMutedProperty, value); }
		}

		/// <summary>
		/// Typed as object, so any value is accepted without checks; this class stores it and
		/// ItemTemplate without reading either.
		/// </summary>
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
		nameof(ItemsSource), typeof(object),
		typeof(SlideshowControlView), new PropertyMetadata(null));

		public object ItemsSource
		{
			get
			{
				return GetValue(ItemsSourceProperty);
			}
			set
			{
				SetValue(ItemsSourceProperty, value);
			}
		}

		public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(
			nameof(ItemTemplate), typeof(DataTemplate),
			typeof(SlideshowControlView), new PropertyMetadata(null));

		public DataTemplate ItemTemplate
		{
			get
			{
				return (DataTemplate)GetValue(ItemTemplateProperty);
			}
			set
			{
				SetValue(ItemTemplateProperty, value);
			}
		}

		public static readonly DependencyProperty CanDragItemsProperty = DependencyProperty.Register(
			nameof(CanDragItems), typeof(bool), typeof(SlideshowControlView),
			new PropertyMetadata(false));

		public bool CanDragItems
		{
			get
			{
				return (bool)GetValue(CanDragItemsProperty);
			}
			set
			{
				SetValue(CanDragItemsProperty, value);
			}
		}

		public static readonly DependencyProperty IsSwipeEnabledProperty = DependencyProperty.Register(
			nameof(IsSwipeEnabled), typeof(bool), typeof(SlideshowControlView),
			new PropertyMetadata(false));

		public bool IsSwipeEnabled
		{
			get
			{
				return (bool)GetValue(IsSwipeEnabledProperty);
			}
			set
			{
				SetValue(IsSwipeEnabledProperty, value);
			}
		}

		public static readonly DependencyProperty IsEnabledSeekSliderProperty = DependencyProperty.Register(
			nameof(IsEnabledSeekSlider), typeof(bool), typeof(SlideshowControlView),
			new PropertyMetadata(false));

		public bool IsEnabledSeekSlider
		{
			get
			{
				return (bool)GetValue(IsEnabledSeekSliderProperty);
			}
			set
			{
				SetValue(IsEnabledSeekSliderProperty, value);
			}
		}

		public static readonly DependencyProperty CanEditInOutSecondsProperty = DependencyProperty.Register(
		nameof(CanEditInOutSeconds), typeof(bool), typeof(SlideshowControlView),
		new PropertyMetadata(false));

		public bool CanEditInOutSeconds
		{
			get
			{
				return (bool)GetValue(CanEditInOutSecondsProperty);
			}
			set
			{
				SetValue(CanEditInOutSecondsProperty, value);
			}
		}

		public static readonly DependencyProperty IsVisibleVolumeControlProperty = DependencyProperty.Register(
		nameof(IsVisibleVolumeControl), typeof(bool), typeof(SlideshowControlView),
		new PropertyMetadata(false));

		public bool IsVisibleVolumeControl
		{
			get
			{
				return (bool)GetValue(IsVisibleVolumeControlProperty);
			}
			set
			{
				SetValue(IsVisibleVolumeControlProperty, value);
			}
		}

		/// <summary>
		/// Switches DisplayCurrentSeconds between absolute and relative mode, and its callback
		/// recomputes the display at once so the shown value matches the new mode. Example: with
		/// CurrentSeconds 12.5 and InSeconds 10, setting it to true changes the display from 2.5 to
		/// 12.5.
		/// </summary>
		public static readonly DependencyProperty IsVisibleVideoControlProperty = DependencyProperty.Register(
		nameof(IsVisibleVideoControl), typeof(bool), typeof(SlideshowControlView),
		new PropertyMetadata(false, OnIsVisibleVideoControlChanged));

		private static void OnIsVisibleVideoControlChanged(
		DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as SlideshowControlView)?.OnDisplayCurrentSecondsChanged();
		}

		public bool IsVisibleVideoControl
		{
			get
			{
				return (bool)GetValue(IsVisibleVideoControlProperty);
			}
			set
			{
				SetValue(IsVisibleVideoControlProperty, value);
			}
		}

		public static readonly DependencyProperty IsVisibleSeekSliderProperty = DependencyProperty.Register(
			nameof(IsVisibleSeekSlider), typeof(bool), typeof(SlideshowControlView),
			new PropertyMetadata(false));

		public bool IsVisibleSeekSlider
		{
			get
			{
				return (bool)GetValue(IsVisibleSeekSliderProperty);
			}
			set
			{
				SetValue(IsVisibleSeekSliderProperty, value);
			}
		}

		public static readonly DependencyProperty IsVisibleThumbnailsProperty = DependencyProperty.Register(
			nameof(IsVisibleThumbnails), typeof(bool), typeof(SlideshowControlView),
			new PropertyMetadata(false));

		public bool IsVisibleThumbnails
		{
			get
			{
				return (bool)GetValue(IsVisibleThumbnailsProperty);
			}
			set
			{
				SetValue(IsVisibleThumbnailsProperty, value);
			}
		}

		public static readonly DependencyProperty ThumbnailsHeaderProperty
			= DependencyProperty.Register(
				nameof(ThumbnailsHeader), typeof(object), typeof(SlideshowControlView),
				new PropertyMetadata(null));

		public object ThumbnailsHeader
		{
			get { return GetValue(ThumbnailsHeaderProperty); }
			set { SetValue(ThumbnailsHeaderProperty, value); }
		}

		public static readonly DependencyProperty ThumbnailsFooterProperty
			= DependencyProperty.Register(
				nameof(ThumbnailsFooter), typeof(object), typeof(SlideshowControlView),
				new PropertyMetadata(null));

		public object ThumbnailsFooter
		{
			get { return GetValue(ThumbnailsFooterProperty); }
			set { SetValue(ThumbnailsFooterProperty, value); }
		}

		/// <summary>
		/// Ties the control to the implicit style keyed by its own type, which is where its
		/// template comes from; without a template a Control has no visual tree.
		/// </summary>
		public SlideshowControlView()
		{
			this.DefaultStyleKey = typeof(SlideshowControlView);
		}

		/// <summary>
		/// Base handling runs first; the command then runs with a null parameter only when it is
		/// set and CanExecute(null) returns true. This method does not set e.Handled.
		/// </summary>
		protected override void OnTapped(TappedRoutedEventArgs e)
		{
			base.OnTapped(e);

			if (TouchCommand != null && TouchCommand.CanExecute(null))
			{
				TouchCommand.Execute(null);
			}
		}
	}
}
