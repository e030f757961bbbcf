/*
 * Bindable menu entry wrapping a fretboard pattern and its group. It tracks selection and
 * drag-and-drop state and a display name built from the pattern key. It also holds the list of
 * location offsets, its selected index, and the fret range that PatternLocation uses to place it.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.ViewModels;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;
using System;
using System.Collections.Generic;

namespace GuitarFretboard.Models
{
    class PatternItem : PatternMenuItem
    {
        private bool _isSelected;
        private bool _canBeSelected;
        private int _selectedLocationOffsetIndex;
        private List<int> _locationOffsets;
        private string _name;
        private bool _isBeingDragged;
        private bool _isDraggedOver;

        public FretboardPattern Pattern { get; set; }
        public FretboardPatternGroup Group { get; set; }
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public bool CanBeSelected { get => _canBeSelected; set => SetProperty(ref _canBeSelected, value); }
        /// <summary>
        /// Raising CanDrop here keeps the drop target state in step, because CanDrop depends on
        /// IsBeingDragged and would otherwise stay stale while dragging.
        /// </summary>
        public bool IsBeingDragged { get => _isBeingDragged; set { if (SetProperty(ref _isBeingDragged, value)) { RaisePropertyChanged(nameof(CanDrop)); } } }
        public bool IsDraggedOver { get => _isDraggedOver; set => SetProperty(ref _isDraggedOver, value); }
        /// <summary>
        /// System patterns can never be dragged, and CanDrop also refuses them as drop targets.
        /// </summary>
        public bool CanDrag => !Pattern.IsSystem;
        /// <summary>
        /// An item being dragged is never a drop target for itself.
        /// </summary>
        public bool CanDrop => !Pattern.IsSystem && !IsBeingDragged;

        /// <summary>
        /// Call again when the notes type changes so the key name follows the chosen notation;
        /// names without the placeholder are copied unchanged.
        /// </summary>
        public void UpdateName(NotesType notesType)
        {
            // We might have names with {key} that needs to be replaced
            Name = Pattern.Name.Contains("{key}")
                ? Pattern.Name.Replace("{key}", notesType.GetNameForNoteWithEnharmonicEquivalents(Pattern.Key.ToNoteWithEnharmonic(), " / "))
                : Pattern.Name;
        }

#nullable enable
        public int SelectedLocationOffsetIndex
        {
            get => _selectedLocationOffsetIndex;
            set
            {
                // The label is refreshed only when SetProperty reports a real change, so setting
                // the same index raises nothing extra.
                if (SetProperty(ref _selectedLocationOffsetIndex, value))
                {
                    RaisePropertyChanged(nameof(SelectedLocationString));
                }
            }
        }

        /// <summary>
        /// One-based position with surrounding spaces; index 0 of 3 offsets gives " 1/3 ".
        /// LocationOffsets must be set before this is read, because the ! only silences the
        /// nullable warning.
        /// </summary>
        public string SelectedLocationString => $" {SelectedLocationOffsetIndex + 1}/{LocationOffsets!.Count} ";

        public List<int> LocationOffsets
        {
            get => _locationOffsets;
            set
            {
                // A new list changes the count shown in the label, so the label is raised too;
                // adding items to the same list raises nothing.
                if (SetProperty(ref _locationOffsets, value))
                {
                    RaisePropertyChanged(nameof(SelectedLocationString));
                }
            }
        }
#nullable disable
        public int MinFret { get; set; }
        public int MaxFret { get; set; }

        /// <summary>
        /// Copies the range from Pattern without raising change notifications. Call it after
        /// Pattern changes, because PatternLocation.Center reads these values.
        /// </summary>
        public void UpdateFretsRange()
        {
            MinFret = Pattern.MinFret;
            MaxFret = Pattern.MaxFret;
        }
    }
}
