/*
 * Holds an integer Value that tap handlers step up or down by 1, 5 or 10, clamping each result
 * into Min..Max. Value is TwoWay, so each step writes back to a bound source. Min, Max,
 * NumberWidth, IsReadOnly, Command and CommandParameter are bindable settings with the defaults
 * declared here. InitializeComponent builds the XAML part of the control.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace GuitarFretboard.Controls;

public partial class ExtendedIntegerPicker : Grid
{
	public static readonly BindableProperty ValueProperty = 
		BindableProperty.Create(nameof(Value), typeof(int), typeof(ExtendedIntegerPicker), default(int), BindingMode.TwoWay);

	public int Value
	{
		get => (int)GetValue(ValueProperty);
		set => SetValue(ValueProperty, value);
	}

	/// <summary>
	/// Min defaults to 0, so stepping down stops at zero unless Min is lowered.
	/// </summary>
	public static readonly BindableProperty MinProperty = 
		BindableProperty.Create(nameof(Min), typeof(int), typeof(ExtendedIntegerPicker), default(int), BindingMode.OneWay);

	public int Min
	{
		get => (int)GetValue(MinProperty);
		set => SetValue(MinProperty, value);
	}

	/// <summary>
	/// Max defaults to int.MaxValue, which leaves the value effectively unbounded above when no Max
	/// is set.
	/// </summary>
	public static readonly BindableProperty MaxProperty = 
		BindableProperty.Create(nameof(Max), typeof(int), typeof(ExtendedIntegerPicker), int.MaxValue, BindingMode.OneWay);

	public int Max
	{
		get => (int)GetValue(MaxProperty);
		set => SetValue(MaxProperty, value);
	}
	
	public static readonly BindableProperty NumberWidthProperty = 
		BindableProperty.Create(nameof(NumberWidth), typeof(double), typeof(ExtendedIntegerPicker), 40.0, BindingMode.OneWay);

	public double NumberWidth
	{
		get => (double)GetValue(NumberWidthProperty);
		set => SetValue(NumberWidthProperty, value);
	}

	public static readonly BindableProperty IsReadOnlyProperty = BindableProperty
		.Create(nameof(IsReadOnly), typeof(bool), typeof(ExtendedIntegerPicker), default(bool));

	public bool IsReadOnly
	{
		get => (bool)GetValue(IsReadOnlyProperty);
		set => SetValue(IsReadOnlyProperty, value);
	}

	public static readonly BindableProperty CommandProperty = 
		BindableProperty.Create(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(ExtendedIntegerPicker));

	public System.Windows.Input.ICommand Command
	{
		get => (System.Windows.Input.ICommand)GetValue(CommandProperty);
		set => SetValue(CommandProperty, value);
	}

	public static readonly BindableProperty CommandParameterProperty = 
		BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ExtendedIntegerPicker));

	public object CommandParameter
	{
		get => GetValue(CommandParameterProperty);
		set => SetValue(CommandParameterProperty, value);
	}

	public ExtendedIntegerPicker()
	{
		InitializeComponent();
	}

	private void Increment1(object sender, TappedEventArgs e)
	{
		// Only the result is clamped, so a step near a bound lands exactly on it: Value 97 with
		// Max 100 becomes 100 after Increment5 or Increment10. A Value already above Max is pulled
		// down to Max by any increment.
		Value = Math.Min(Value + 1, Max);
	}

	private void Decrement1(object sender, TappedEventArgs e)
	{
		// Decrements clamp the same way against Min, so Value 3 with Min 0 becomes 0 after
		// Decrement5 or Decrement10.
		Value = Math.Max(Value - 1, Min);
	}

	private void Increment5(object sender, TappedEventArgs e)
	{
		Value = Math.Min(Value + 5, Max);
	}

	private void Decrement5(object sender, TappedEventArgs e)
	{
		Value = Math.Max(Value - 5, Min);
	}

	private void Increment10(object sender, TappedEventArgs e)
	{
		Value = Math.Min(Value + 10, Max);
	}

	private void Decrement10(object sender, TappedEventArgs e)
	{
		Value = Math.Max(Value - 10, Min);
	}
}
