// Stands in for SkiaSharp.Views.Maui.Controls.SKCanvasView: draws onto a real SkiaSharp raster surface of the view's pixel size.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace SkiaSharp.Views.Maui.Controls;

public interface ISKCanvasViewController
{
	void OnTouch(SKTouchEventArgs e);
}

public class SKCanvasView : View, ISKCanvasViewController
{
	private readonly object _lock = new();
	// Kept between draws, as Android keeps its bitmap: a draw that returns early leaves the last frame.
	private SKSurface _surface;
	private SKImage _image;
	private bool _invalidated = true;

	public bool EnableTouchEvents { get; set; }

	public SKCanvasView()
	{
		// As on Android, the view has a handler with a platform view, which platform behaviors hook into.
		Handler = new SKCanvasViewHandler();
	}

	/// <summary>The Android view behind the canvas (stand-in only), e.g. to dispatch touches.</summary>
	public Android.Views.View PlatformView => (Android.Views.View)Handler.PlatformView;

	/// <summary>
	/// The drawn surface (stand-in only), e.g. for LastImage.Encode(SKEncodedImageFormat.Png, 100). Reading it first draws
	/// when the view has a size and was invalidated since, as Android draws on its next frame; null before any draw.
	/// </summary>
	public SKImage LastImage
	{
		get
		{
			lock (_lock)
			{
				if (_invalidated && Width > 0 && Height > 0)
				{
					_invalidated = false;
					var density = DeviceDisplay.Current.MainDisplayInfo.Density;
					var info = new SKImageInfo((int)Math.Round(Width * density), (int)Math.Round(Height * density));
					if (_surface is null || _surface.Canvas.DeviceClipBounds.Size != info.Rect.Size)
					{
						_surface?.Dispose();
						_surface = SKSurface.Create(info);
					}
					OnPaintSurface(new SKPaintSurfaceEventArgs(_surface, info));
					_image = _surface.Snapshot();
				}
				return _image;
			}
		}
	}

	public void InvalidateSurface() => _invalidated = true;

	protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
	{
	}

	protected virtual void OnTouch(SKTouchEventArgs e)
	{
	}

	protected override void OnSizeAllocated(double width, double height)
	{
		base.OnSizeAllocated(width, height);
		InvalidateSurface();
	}

	/// <summary>A touch from the platform, in pixels, on the view as last drawn; ignored unless EnableTouchEvents.</summary>
	void ISKCanvasViewController.OnTouch(SKTouchEventArgs e)
	{
		if (!EnableTouchEvents)
			return;
		_ = LastImage;
		OnTouch(e);
	}
}

public class SKCanvasViewHandler : Microsoft.Maui.Handlers.ViewHandler<SKCanvasView, Android.Views.View>
{
	public SKCanvasViewHandler() : base(Microsoft.Maui.Handlers.ViewHandler.ViewMapper)
	{
	}

	protected override Android.Views.View CreatePlatformView() => new(Microsoft.Maui.ApplicationModel.Platform.AppContext);
}
