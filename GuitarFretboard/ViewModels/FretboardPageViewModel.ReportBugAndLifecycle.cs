/*
 * Adds bug reporting and app lifecycle handling to the fretboard page view model. ReportBug asks
 * for confirmation, logs a telemetry action, then passes a prefilled email to the email service
 * and shows a fallback message when email is unsupported. The sleep and resume hooks resync the
 * metronome flag from the metronome service.
 */
using Android.Graphics;
using Android.OS;
using Application = Microsoft.Maui.Controls.Application;
using Color = Microsoft.Maui.Graphics.Color;
using DateTime = System.DateTime;
using Enum = System.Enum;
using Exception = System.Exception;
using System.Runtime.Intrinsics.Arm;
using Microsoft.Maui.Graphics;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services;
using GuitarFretboard.Models;
using GuitarFretboard.Helpers;
using GuitarFretboard.Extensions;
using System.Runtime;
using Microsoft.Maui.Controls.Xaml;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GuitarFretboard.Miscellaneous;
using Microsoft.Maui.Controls;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Extensions.DependencyInjection;
using IDispatcher = Microsoft.Maui.Dispatching.IDispatcher;
using Microsoft.Maui.Dispatching;
using GuitarFretboard.Controls.Fretboard;
using static System.Net.Mime.MediaTypeNames;

namespace GuitarFretboard.ViewModels;

partial class FretboardPageViewModel : BaseViewModel, IAppLifecycleAware
{
	/// <summary>
	/// Groups a chord's system name, its interval offsets, an override flag and a display color.
	/// </summary>
	class SupportedChord
	{
		public string SystemName { get; set; }
		public IEnumerable<IntervalOffset> Intervals { get; set; }
		public bool ShouldOverride { get; set; }
		public Microsoft.Maui.Graphics.Color Color { get; set; }
	}



	async Task ReportBug()
    {
		// When the fullscreen confirmation returns true, the method returns at once, so neither
		// the telemetry action nor the email call happens.
		if(await _dialogsService.ShowFullscreenConfirmation("Report a bug",
            $"App will open your default Email app with the email prefilled so that you could send the details of the bug." +
            $"\n\nPlease provide as much details as possible in the email, it will help to fix the bug much faster." +
			$"\n\nI will respond as soon as possible.", "Cancel", "Continue"))
        {
			return;
        }

		_telemetryService.TrackAction(nameof(ReportBug));

        try
        {
			// The body puts the device platform and AppVersion on its own first line, so each
			// report carries that context.
			await _emailService.SendEmail($"BUG title here",
				$"{Microsoft.Maui.Devices.DeviceInfo.Platform} {AppVersion}\n" +
				$"Bug description here",
				new string[] { "bugs@fretboard-dev.example" });
		}
        catch(Microsoft.Maui.ApplicationModel.FeatureNotSupportedException f)
        {
			// The only exception handled is FeatureNotSupportedException; it is logged to
			// telemetry and the user is asked to write to the address themselves.
			_telemetryService.TrackError(f);
            await _dialogsService.ShowMessage("Not supported",
                $"Unfortunately app can't open email app. But you can send your request directly to bugs@fretboard-dev.example", "OK");
		}
    }



    public void OnAppSleep()
    {
		// Both hooks copy the service's IsPlaying into IsMetronomeEnabled, so the bound flag
		// matches real playback after the app is backgrounded or restored.
		IsMetronomeEnabled = _metronomeService.IsPlaying;
	}
	public void OnAppResume()
	{
		IsMetronomeEnabled = _metronomeService.IsPlaying;
	}
}
