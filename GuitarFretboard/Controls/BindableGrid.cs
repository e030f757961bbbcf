using System.Collections;

namespace GuitarFretboard.Controls;

/// <summary>
/// A Grid filled from ItemsSource with one ItemTemplate view per item, row by row: with four
/// ColumnDefinitions item 5 goes to row 1, column 1. The caller gives the Row- and
/// ColumnDefinitions (set them before ItemsSource); the items are laid out again whenever
/// ItemsSource or ItemTemplate is set.
/// </summary>
public class BindableGrid : Grid
{
	public static readonly BindableProperty ItemsSourceProperty =
		BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(BindableGrid),
			propertyChanged: (bindable, oldValue, newValue) => ((BindableGrid)bindable).CreateItems());

	public static readonly BindableProperty ItemTemplateProperty =
		BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(BindableGrid),
			propertyChanged: (bindable, oldValue, newValue) => ((BindableGrid)bindable).CreateItems());

	public IEnumerable ItemsSource
	{
		get => (IEnumerable)GetValue(ItemsSourceProperty);
		set => SetValue(ItemsSourceProperty, value);
	}

	public DataTemplate ItemTemplate
	{
		get => (DataTemplate)GetValue(ItemTemplateProperty);
		set => SetValue(ItemTemplateProperty, value);
	}

	void CreateItems()
	{
		Children.Clear();

		if (ItemsSource is null || ItemTemplate is null)
		{
			return;
		}

		var columns = Math.Max(ColumnDefinitions.Count, 1);
		var index = 0;
		foreach (var item in ItemsSource)
		{
			// An empty <DataTemplate/> creates nothing.
			if (ItemTemplate.CreateContent() is View view)
			{
				view.BindingContext = item;
				SetRow((IView)view, index / columns);
				SetColumn((IView)view, index % columns);
				Children.Add(view);
			}

			index++;
		}
	}
}
