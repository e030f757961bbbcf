/*
 * Lets the user pick a color, stored as separate hue, saturation, value and alpha components from
 * which SelectedColor is rebuilt. The color starts as white. Navigation can supply a starting
 * color and an opaque returnBackData value. On accept it navigates back with the current color
 * under "color", plus returnBackData if one was given.
 */
using System;
using System.Threading.Tasks;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.ViewModels.Popups;

internal class ColorPickerPopupViewModel : BaseViewModel
{
	private float _hue;
	private float _saturation;
	private float _value;
	private float _alpha;
	/// <summary>
	/// Not read here; only carried from OnNavigatedTo into the parameters sent back on accept, so
	/// the caller can match the result to its request.
	/// </summary>
	private object _returnBackData;

	public ColorPickerPopupViewModel(INavigationService navigationService, ITelemetryService telemetryService) : base(navigationService, telemetryService)
	{
		SetColor(Colors.White);

		SelectColorCommand = new LockCommand<Color>(ExecuteSelectColorCommand, 0);
		AcceptColorCommand = new LockDelayAsyncCommand(ExecuteAcceptColorCommand, 250);
	}

	/// <summary>
	/// Occurs when a color is selected.
	/// </summary>
	public LockCommand<Color> SelectColorCommand { get; }

	/// <summary>
	/// Occurs when the color is to be accepted and the popup closed.
	/// </summary>
	public LockDelayAsyncCommand AcceptColorCommand { get; }

	/// <summary>
	/// Gets the selected color.
	/// </summary>
	public Color SelectedColor
	{
		// Built anew from the four components on each get, so there is no stored color to keep in
		// sync.
		get { return Color.FromHsv(Hue, Saturation, Value).WithAlpha(Alpha); }
	}

	public override string ScreenName => "Color picker popup";

	public float Hue
	{
		get { return _hue; }
		set
		{
			// SetProperty returns true only when the value changed, so SelectedColor is announced
			// only then.
			if (SetProperty(ref _hue, value))
				RaisePropertyChanged(nameof(SelectedColor));
		}
	}

	public float Saturation
	{
		get { return _saturation; }
		set
		{
			if (SetProperty(ref _saturation, value))
				RaisePropertyChanged(nameof(SelectedColor));
		}
	}
	
	public float Value
	{
		get { return _value; }
		set
		{
			if (SetProperty(ref _value, value))
				RaisePropertyChanged(nameof(SelectedColor));
		}
	}
	
	public float Alpha
	{
		get { return _alpha; }
		set
		{
			if (SetProperty(ref _alpha, value))
				RaisePropertyChanged(nameof(SelectedColor));
		}
	}

	public override void OnNavigatedTo(NavigationParameters parameters)
	{
		base.OnNavigatedTo(parameters);

		if (parameters.TryGetValue("color", out Color color))
			SetColor(color);

		if (parameters.TryGetValue("returnBackData", out object returnBackData))
			_returnBackData = returnBackData;
	}

	private void ExecuteSelectColorCommand(Color color)
	{
		SetColor(color);
	}
	
	private async Task ExecuteAcceptColorCommand()
	{
		NavigationParameters parameters = new NavigationParameters
		{
			{ "color", SelectedColor }
		};

		// Added only when present, so callers that never passed one get back just the color.
		if (_returnBackData != null)
			parameters.Add("returnBackData", _returnBackData);

		await _navigationService.GoBackAsync(parameters);
	}

	/// <summary>
	/// Goes through the public setters, so one call may raise a SelectedColor change up to four
	/// times, once per changed component.
	/// </summary>
	private void SetColor(Color color)
	{
		Hue = color.GetHue();
		Saturation = color.GetSaturationOfHSV();
		Value = color.GetValueOfHSV();
		Alpha = color.Alpha;
	}
}
