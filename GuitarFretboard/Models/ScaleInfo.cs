/*
 * Holds scale data for listing and selection: ScaleInfo adds identity, order, category and pro,
 * custom and favorite flags to an inherited scale, and ScalePaletteInterval pairs one interval
 * offset with colors and a selection flag set through SetProperty.
 */
using GuitarFretboard.ViewModels;
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.Models;

public class ScaleInfo : Scale
{
    public int Id { get; set; }

    public int Order { get; set; }

    public int CategoryId { get; set; }

    public string SystemName { get; set; }

    public bool IsPro { get; set; }

    public bool IsCustom { get; set; }

    public bool IsFavorite { get; set; }

    public int FavoriteScaleId { get; set; }

    public bool IsCustomOrFavorite => IsCustom || IsFavorite;

    /// <summary>
    /// For example, a pro scale that is also a favorite gives false here, while IsCustomOrFavorite
    /// gives true.
    /// </summary>
    public bool IsProAndNotFavorite => IsPro && !IsFavorite;

    public string IntervalsString { get; set; }

    /// <summary>
    /// Copy sets the inherited Name, Intervals and IntervalOffsets plus each settable property
    /// declared here; the two computed flags need no copying because they follow from IsPro,
    /// IsCustom and IsFavorite.
    /// </summary>
    public ScaleInfo Copy()
    {
        return new ScaleInfo
        {
            Name = Name,
            Intervals = Intervals,
            IntervalOffsets = IntervalOffsets,
            Id = Id,
            Order = Order,
            CategoryId = CategoryId,
            SystemName = SystemName,
            IsPro = IsPro,
            IsCustom = IsCustom,
            IsFavorite = IsFavorite,
            FavoriteScaleId = FavoriteScaleId,
            IntervalsString = IntervalsString
        };
    }
}

public class ScalePaletteInterval : BindableBase
{
    private Color _color;
    private Color _textColor;
    private bool _isSelected;

    /// <summary>
    /// Interval and Name are auto-properties, so setting them does not go through SetProperty.
    /// </summary>
    public IntervalOffset Interval { get; set; }

    public Color Color
    {
        get => _color;
        set => SetProperty(ref _color, value);
    }

    public Color TextColor
    {
        get => _textColor;
        set => SetProperty(ref _textColor, value);
    }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }

    public string Name { get; set; }
}
