/*
 * Content control that switches between the PumpEnable and PumpDisable visual states as IsActive
 * changes. The states exist only after the template is applied. OnApplyTemplate therefore sets a
 * flag and applies the current state, and an IsActive change made earlier waits until then. The
 * distance, Top, Bottom and key time properties have no change callbacks and are only stored.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;

namespace DravoNia.UI.Lite
{
	public sealed class Pump : ContentControl
	{
		public Pump()
		{
			this.DefaultStyleKey = typeof(Pump);
		}

		protected override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// The flag is set before UpdateVisualState so its guard lets the current IsActive
			// through. An IsActive of true set before templating still reaches PumpEnable here.
			_isTemplateAvailable = true;
			UpdateVisualState();
		}

		private bool _isTemplateAvailable;

		#region IsActiveプロパティ

		public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
			nameof(IsActive), typeof(bool), typeof(Pump), new PropertyMetadata(false, OnIsActivePropertyChanged));

		static void OnIsActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var self = d as Pump;
			if (self == null) return;

			self.OnIsActiveChanged();
		}

		void OnIsActiveChanged()
		{
			UpdateVisualState();
		}

		/// <summary>
		/// Returns early until the template is applied, and OnApplyTemplate later sets the state
		/// for the latest IsActive. Transitions are off in both calls, so the control switches to
		/// the target state at once without animating.
		/// </summary>
		void UpdateVisualState()
		{
			if (!_isTemplateAvailable) return;
			if (IsActive)
			{
				VisualStateManager.GoToState(this, "PumpEnable", false);
			}
			else 
			{
				VisualStateManager.GoToState(this, "PumpDisable", false);
			}
		}

		public bool IsActive
		{
			get { return (bool)GetValue(IsActiveProperty); }
			set { SetValue(IsActiveProperty, value); }
		}

		#endregion

		#region MoveDistanceプロパティ

		/// <summary>
		/// MoveDistance, Top, Bottom and the three key time properties default to 0.0 or a default
		/// KeyTime. This class never reads them, so they only matter to whatever binds to them.
		/// </summary>
		public static readonly DependencyProperty MoveDistanceProperty = DependencyProperty.Register(
			nameof(MoveDistance), typeof(double), typeof(Pump), new PropertyMetadata(0.0));

		public double MoveDistance
		{
			get { return (double)GetValue(MoveDistanceProperty); }
			set { SetValue(MoveDistanceProperty, value); }
		}

		#endregion

		#region Topプロパティ

		public static readonly DependencyProperty TopProperty = DependencyProperty.Register(
			nameof(Top), typeof(double), typeof(Pump), new PropertyMetadata(0.0));

		public double Top
		{
			get { return (double)GetValue(TopProperty); }
			set { SetValue(TopProperty, value); }
		}

		#endregion

		#region Bottomプロパティ

		public static readonly DependencyProperty BottomProperty = DependencyProperty.Register(
			nameof(Bottom), typeof(double), typeof(Pump), new PropertyMetadata(0.0));

		public double Bottom
		{
			get { return (double)GetValue(BottomProperty); }
			set { SetValue(BottomProperty, value); }
		}

		#endregion

		#region UpKeyTimeプロパティ

		public static readonly DependencyProperty UpKeyTimeProperty = DependencyProperty.Register(
			nameof(UpKeyTime), typeof(KeyTime), typeof(Pump), new PropertyMetadata(new KeyTime()));

		public KeyTime UpKeyTime
		{
			get { return (KeyTime)GetValue(UpKeyTimeProperty); }
			set { SetValue(UpKeyTimeProperty, value); }
		}

		#endregion

		#region DownKeyTimeプロパティ

		public static readonly DependencyProperty DownKeyTimeProperty = DependencyProperty.Register(
			nameof(DownKeyTime), typeof(KeyTime), typeof(Pump), new PropertyMetadata(new KeyTime()));

		public KeyTime DownKeyTime
		{
			get { return (KeyTime)GetValue(DownKeyTimeProperty); }
			set { SetValue(DownKeyTimeProperty, value); }
		}

		#endregion

		#region IdleKeyTimeプロパティ

		public static readonly DependencyProperty IdleKeyTimeProperty = DependencyProperty.Register(
			nameof(IdleKeyTime), typeof(KeyTime), typeof(Pump), new PropertyMetadata(new KeyTime()));

		public KeyTime IdleKeyTime
		{
			get { return (KeyTime)GetValue(IdleKeyTimeProperty); }
			set { SetValue(IdleKeyTimeProperty, value); }
		}

		#endregion
	}
}
