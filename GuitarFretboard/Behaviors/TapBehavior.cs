/*
 * Turns raw Android touch events on a MAUI view's native view into Tapped and LongPressed events,
 * with coordinates converted from pixels to device-independent units. Down records the start point
 * and starts a one-shot 500 ms timer, Move updates the current point, and Up raises Tapped only if
 * the timer has not fired and the finger ended less than 8 units from the start. If the timer
 * fires while the finger is still down, LongPressed is raised when the current point is within the
 * same distance. The timer is created in OnAttachedTo and released in OnDetachedFrom.
 */
using Android.Views;
using Microsoft.Maui.Platform;
using View = Microsoft.Maui.Controls.View;

namespace GuitarFretboard.Behaviors;

internal class TapBehavior : PlatformBehavior<View, Android.Views.View>
{
	private const int LongPressTimeout = 500; //ms
	private const int TapDistance = 8; //dp

	private Android.Views.View _view;
	private float _tapX;
	private float _tapY;
	private float _currentX;
	private float _currentY;
	private bool _isPressed;
	/// <summary>
	/// This is set once the timer fires during a press. After that, Up never raises Tapped, even
	/// when LongPressed was not raised because the finger had moved too far.
	/// </summary>
	private bool _tapInterruptedByLongPress;
	private IDispatcherTimer _longPressTimer;

	public event Action<double, double> Tapped;
	public event Action<double, double> LongPressed;

	protected override void OnAttachedTo(View bindable, Android.Views.View platformView)
	{
		base.OnAttachedTo(bindable, platformView);

		_view = platformView;

		_longPressTimer = bindable.Dispatcher.CreateTimer();
		_longPressTimer.Interval = TimeSpan.FromMilliseconds(LongPressTimeout);
		_longPressTimer.IsRepeating = false;
		_longPressTimer.Tick += LongPressTimer_Tick;
		platformView.Touch += View_Touch;
	}

	protected override void OnDetachedFrom(View bindable, Android.Views.View platformView)
	{
		base.OnDetachedFrom(bindable, platformView);

		_longPressTimer.Stop();
		_longPressTimer.Tick -= LongPressTimer_Tick;
		_longPressTimer = null;

		platformView.Touch -= View_Touch;
	}

	private void View_Touch(object sender, Android.Views.View.TouchEventArgs e)
	{
		var action = e.Event;
		
		switch (action.ActionMasked)
		{
			case MotionEventActions.Down:
				_isPressed = true;
				_tapInterruptedByLongPress = false;
				_tapX = action.GetX();
				_tapY = action.GetY();
				_currentX = _tapX;
				_currentY = _tapY;
				_longPressTimer.Start();
				break;
			case MotionEventActions.Move:
				_currentX = action.GetX();
				_currentY = action.GetY();
				break;
			case MotionEventActions.Up:
				_isPressed = false;
				if (!_tapInterruptedByLongPress)
				{
					_longPressTimer.Stop();
					var x = action.GetX();
					var y = action.GetY();
					var x2 = _view.Context.FromPixels(x);
					var y2 = _view.Context.FromPixels(y);
					var tapX = _view.Context.FromPixels(_tapX);
					var tapY = _view.Context.FromPixels(_tapY);

					// The distance is measured in dp. For example, a start at (10,10) and an end
					// at (15,14) give sqrt(25+16), about 6.4, which is under 8, so Tapped fires
					// with (15,14).
					var distance = Math.Sqrt(Math.Pow(x2 - tapX, 2) + Math.Pow(y2 - tapY, 2));
					distance = Math.Abs(distance);
					if (distance < TapDistance)
					{
						Tapped?.Invoke(x2, y2);
					}
				}
				break;
			// A cancelled gesture stops the timer and clears the pressed state without raising
			// either event.
			case MotionEventActions.Cancel:
				_longPressTimer.Stop();
				_isPressed = false;
				break;
		}
	}

	private void LongPressTimer_Tick(object sender, EventArgs e)
	{
		if (_isPressed)
		{
			_tapInterruptedByLongPress = true;
			var x = _view.Context.FromPixels(_tapX);
			var y = _view.Context.FromPixels(_tapY);
			var currentX = _view.Context.FromPixels(_currentX);
			var currentY = _view.Context.FromPixels(_currentY);

			var distance = Math.Sqrt(Math.Pow(x - currentX, 2) + Math.Pow(y - currentY, 2));
			distance = Math.Abs(distance);
			if (distance < TapDistance)
			{
				// This reports the start point of the press, not the current finger position.
				LongPressed?.Invoke(x, y);
			}
		}
	}
}
