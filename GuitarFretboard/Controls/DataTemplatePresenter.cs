/*
 * Shows one view built from ItemTemplate for the current Item and rebuilds it whenever Item or
 * ItemTemplate changes. A DataTemplateSelector is resolved against Item first. When
 * SetItemAsBindingContext is true, the new view gets Item as its BindingContext.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;

namespace GuitarFretboard.Controls
{
	internal class DataTemplatePresenter : ContentView
	{
		public static readonly BindableProperty ItemProperty =
			BindableProperty.Create("Item", typeof(object), typeof(DataTemplatePresenter), default(object), propertyChanged: ItemChanged);

		public object Item
		{
			get => GetValue(ItemProperty);
			set => SetValue(ItemProperty, value);
		}

		public static readonly BindableProperty ItemTemplateProperty =
			BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(DataTemplatePresenter), default(DataTemplate), propertyChanged: ItemTemplateChanged);

		public DataTemplate ItemTemplate
		{
			get => (DataTemplate)GetValue(ItemTemplateProperty);
			set => SetValue(ItemTemplateProperty, value);
		}

		public static readonly BindableProperty SetItemAsBindingContextProperty =
			BindableProperty.Create("SetItemAsBindingContext", typeof(bool), typeof(DataTemplatePresenter), default(bool), propertyChanged: SetItemAsBindingContextChanged);

		public bool SetItemAsBindingContext
		{
			get => (bool)GetValue(SetItemAsBindingContextProperty);
			set => SetValue(SetItemAsBindingContextProperty, value);
		}

		static void ItemChanged(BindableObject bindable, object oldValue, object newValue) =>
			((DataTemplatePresenter)bindable).UpdateView();

		static void ItemTemplateChanged(BindableObject bindable, object oldValue, object newValue) =>
			((DataTemplatePresenter)bindable).UpdateView();

		static void SetItemAsBindingContextChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var presenter = (DataTemplatePresenter)bindable;
			// Toggling the flag after a view exists updates that view in place instead of
			// rebuilding it, and false clears its BindingContext to null.
			if (presenter.Content != null)
			{
				presenter.Content.BindingContext = presenter.SetItemAsBindingContext ? presenter.Item : null;
			}
		}

		void UpdateView()
		{
			// If either is missing the presenter is left empty, so it never keeps a view built for
			// an earlier item or template.
			if (Item is null || ItemTemplate is null)
			{
				Content = null;
				return;
			}
			var selector = ItemTemplate as DataTemplateSelector;
			// The selector is called with no container, and a plain template is used as is.
			var template = selector != null ? selector.SelectTemplate(Item, null) : ItemTemplate;
			// Every change creates a fresh view, and the previous one is dropped when Content is
			// replaced.
			var view = (View)template.CreateContent();
			if (SetItemAsBindingContext)
			{
				view.BindingContext = Item;
			}

			Content = view;
		}
	}
}
