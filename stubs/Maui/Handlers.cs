// Stands in for MAUI's Android view handlers (Microsoft.Maui.Core, android): IPlatformViewHandler, the page handler and its
// ContentViewGroup, the window handler, ToHandler for a page, and the RemoveFromParent/HideKeyboard extensions.
using Android.App;
using Android.Content;
using Android.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using AView = Android.Views.View;

namespace Microsoft.Maui
{
	/// <summary>A handler whose platform view is an Android view.</summary>
	public interface IPlatformViewHandler : IViewHandler
	{
		new AView PlatformView => (AView)((IElementHandler)this).PlatformView;
	}

	/// <summary>The window's handler: its platform element is the activity. A page it shows gets its handlers, as on a device.</summary>
	internal class StandInWindowHandler : ElementHandler<IWindow, Activity>
	{
		private static readonly PropertyMapper<IWindow, StandInWindowHandler> WindowMapper = new()
		{
			[nameof(IWindow.Content)] = (handler, window) => handler.Show(window.Content as Page),
		};

		private readonly Activity _activity;
		private NavigationPage _navigationPage;

		public StandInWindowHandler(Activity activity, IMauiContext mauiContext) : base(WindowMapper)
		{
			_activity = activity;
			SetMauiContext(mauiContext);
		}

		protected override Activity CreatePlatformElement() => _activity;

		private void Show(Page page)
		{
			if (_navigationPage != null)
				_navigationPage.PropertyChanged -= NavigationPage_PropertyChanged;
			_navigationPage = page as NavigationPage;
			if (_navigationPage != null)
				_navigationPage.PropertyChanged += NavigationPage_PropertyChanged;
			ShowPage(_navigationPage?.CurrentPage ?? page);
		}

		private void NavigationPage_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == NavigationPage.CurrentPageProperty.PropertyName)
				ShowPage(_navigationPage.CurrentPage);
		}

		private void ShowPage(Page page)
		{
			if (page is { Handler: null })
				page.ToHandler(MauiContext);
		}
	}
}

namespace Microsoft.Maui.Platform
{
	/// <summary>
	/// A page's platform view: a view group holding its content's view as child 0; its layout measures and arranges the page
	/// at the group's size, and places that child at the content's frame.
	/// </summary>
	public class ContentViewGroup : ViewGroup
	{
		public ContentViewGroup(Context context) : base(context)
		{
		}

		public ICrossPlatformLayout CrossPlatformLayout { get; set; }

		protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
			var density = Devices.DeviceDisplay.Current.MainDisplayInfo.Density;
			var bounds = new Graphics.Rect(0, 0, (right - left) / density, (bottom - top) / density);
			CrossPlatformLayout.CrossPlatformMeasure(bounds.Width, bounds.Height);
			CrossPlatformLayout.CrossPlatformArrange(bounds);
			if (ChildCount > 0 && CrossPlatformLayout is IContentView { PresentedContent: IView content })
			{
				var frame = content.Frame;
				GetChildAt(0).Layout((int)(frame.Left * density), (int)(frame.Top * density), (int)(frame.Right * density), (int)(frame.Bottom * density));
			}
		}
	}

	internal class StandInPageHandler : ViewHandler<IContentView, ContentViewGroup>, IPlatformViewHandler
	{
		public StandInPageHandler() : base(ViewMapper)
		{
		}

		protected override ContentViewGroup CreatePlatformView()
		{
			var group = new ContentViewGroup(ApplicationModel.Platform.AppContext) { CrossPlatformLayout = VirtualView };
			group.AddView(new AView(group.Context));
			return group;
		}
	}

	public static class AndroidViewExtensions
	{
		/// <summary>
		/// Gives the page its handler, then each view in it whose registered handler has an Android view here (not MAUI's
		/// own, which have none off a device) gets its handler too.
		/// </summary>
		public static IPlatformViewHandler ToHandler(this Page page, IMauiContext context)
		{
			var handler = new StandInPageHandler();
			handler.SetMauiContext(context);
			page.Handler = handler;
			foreach (var view in ((IVisualTreeElement)page).GetVisualTreeDescendants().OfType<Controls.View>().Where(x => x.Handler == null))
			{
				if (typeof(IPlatformViewHandler).IsAssignableFrom(context.Handlers.GetHandlerType(view.GetType())))
					view.ToHandler(context);
			}
			return handler;
		}

		public static void RemoveFromParent(this AView view) => view.Parent?.RemoveView(view);

		// No soft keyboard shows here.
		public static void HideKeyboard(this Context context, AView view)
		{
		}
	}
}
