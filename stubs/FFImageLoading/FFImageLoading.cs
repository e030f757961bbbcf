// Stands in for FFImageLoading.Compat.Maui: configuration, logger interface, a plain CachedImage, XAML Transformations.Add/SvgTransformation.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Hosting;

namespace FFImageLoading
{
	internal static class NamespaceAnchor
	{
	}
}

namespace FFImageLoading.Config
{
	public interface IConfiguration
	{
		bool FadeAnimationEnabled { get; set; }
		int DelayInMs { get; set; }
	}

	public class Configuration : IConfiguration
	{
		public bool FadeAnimationEnabled { get; set; } = true;
		public int DelayInMs { get; set; }
	}
}

namespace FFImageLoading.Helpers
{
	public interface IMiniLogger
	{
		void Debug(string message);
		void Error(string errorMessage);
		void Error(string errorMessage, Exception ex);
	}
}

namespace FFImageLoading.Maui
{
	/// <summary>
	/// Only holds Source as a bindable property, and it loads, caches and draws no image, unlike
	/// the library's view.
	/// </summary>
	public class CachedImage : View
	{
		public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage));

		public ImageSource Source
		{
			get => (ImageSource)GetValue(SourceProperty);
			set => SetValue(SourceProperty, value);
		}
	}

	public static class Transformations
	{
		public static readonly BindableProperty AddProperty = BindableProperty.CreateAttached("Add", typeof(object), typeof(Transformations), null);

		public static object GetAdd(BindableObject view) => view.GetValue(AddProperty);

		public static void SetAdd(BindableObject view, object value) => view.SetValue(AddProperty, value);
	}

	public class SvgTransformation : BindableObject, IMarkupExtension
	{
		public static readonly BindableProperty HexColorProperty = BindableProperty.Create(nameof(HexColor), typeof(string), typeof(SvgTransformation));

		public string HexColor
		{
			get => (string)GetValue(HexColorProperty);
			set => SetValue(HexColorProperty, value);
		}

		/// <summary>
		/// Returns itself with HexColor recorded, and no image is ever recolored by it.
		/// </summary>
		public object ProvideValue(IServiceProvider serviceProvider) => this;
	}

	public static class MauiAppBuilderExtensions
	{
		public static MauiAppBuilder UseFFImageLoading(this MauiAppBuilder builder)
		{
			builder.Services.AddSingleton<FFImageLoading.Config.IConfiguration, FFImageLoading.Config.Configuration>();
			return builder;
		}
	}
}
