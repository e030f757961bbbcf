// Stands in for AndroidX.Activity (Xamarin.AndroidX.Activity): OnBackPressedCallback and its dispatcher.
namespace AndroidX.Activity;

public abstract class OnBackPressedCallback
{
	protected OnBackPressedCallback(bool enabled)
	{
		Enabled = enabled;
	}

	public bool Enabled { get; set; }

	public abstract void HandleOnBackPressed();
}

public class OnBackPressedDispatcher
{
	private readonly List<OnBackPressedCallback> _callbacks = new();

	public void AddCallback(OnBackPressedCallback onBackPressedCallback) => _callbacks.Add(onBackPressedCallback);

	/// <summary>The system back: the last added enabled callback handles it (with none, Android would close the activity).</summary>
	public void OnBackPressed() => _callbacks.LastOrDefault(x => x.Enabled)?.HandleOnBackPressed();
}
