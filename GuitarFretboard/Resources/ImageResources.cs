/*
 * Builds resource address strings for the app's images, with one read-only static property per
 * image. Each property getter passes a fixed base name to one of two private helpers. The helper
 * joins the constant prefix, a dot, the name and a file extension into a new string on every read.
 * Nothing is cached and the constant prefix is the only shared state, so the properties can be
 * read in any order and any number of times. Only AppIcon goes through the PNG helper; every other
 * property yields an .svg address.
 */
namespace GuitarFretboard.Resources
{
    /// <summary>
    /// Being static, the class has no instances, and callers read the properties directly, as in
    /// ImageResources.Menu. With no access modifier, the top-level class is internal, so only code
    /// in the same assembly can use it.
    /// </summary>
    static class ImageResources
    {
        /// <summary>
        /// Both helpers use this prefix. They insert the separating dot themselves, so the prefix
        /// must not end with a dot; if it did, every address would contain a doubled dot.
        /// </summary>
        const string ImagesUrl = "resource://GuitarFretboard.Resources.SvgImages";
        public static string ArrowChervonBack { get { return GetSvgImageUrl("arrow_chevron_back"); } }
        public static string ArrowChevronForward { get { return GetSvgImageUrl("arrow_chevron_forward"); } }
        public static string ArrowDown { get { return GetSvgImageUrl("arrow_down"); } }
        public static string Menu { get { return GetSvgImageUrl("menu"); } }
        public static string Close { get { return GetSvgImageUrl("close"); } }
        public static string Note { get { return GetSvgImageUrl("note"); } }
        public static string Interval { get { return GetSvgImageUrl("interval"); } }
        public static string Lock { get { return GetSvgImageUrl("lock"); } }
        public static string LockOpen { get { return GetSvgImageUrl("lock_open"); } }
        public static string Focus { get { return GetSvgImageUrl("focus"); } }
        public static string Cancel { get { return GetSvgImageUrl("cancel"); } }
        public static string Ok { get { return GetSvgImageUrl("ok"); } }
        public static string Info { get { return GetSvgImageUrl("info"); } }
        public static string Question { get { return GetSvgImageUrl("question"); } }
        public static string CircleDashed { get { return GetSvgImageUrl("circle_dashed"); } }
        public static string Circle { get { return GetSvgImageUrl("circle"); } }
        public static string Bug { get { return GetSvgImageUrl("bug"); } }
        public static string Settings { get { return GetSvgImageUrl("settings"); } }
        public static string LightBulb { get { return GetSvgImageUrl("light_bulb"); } }
        public static string Tuning { get { return GetSvgImageUrl("tuning"); } }
        public static string Palette { get { return GetSvgImageUrl("palette"); } }
        public static string More { get { return GetSvgImageUrl("more"); } }
        public static string CircleFilled { get { return GetSvgImageUrl("circle_filled"); } }
        public static string Square { get { return GetSvgImageUrl("square"); } }
        public static string Empty { get { return GetSvgImageUrl("empty"); } }
        public static string Link { get { return GetSvgImageUrl("link"); } }
        public static string Eraser { get { return GetSvgImageUrl("eraser"); } }
        public static string ThemeLight { get { return GetSvgImageUrl("theme_light"); } }
        public static string ThemeDark { get { return GetSvgImageUrl("theme_dark"); } }
        public static string SelectOneCell { get { return GetSvgImageUrl("select_one_cell"); } }
        public static string SelectColumn { get { return GetSvgImageUrl("select_column"); } }
        public static string SelectRow { get { return GetSvgImageUrl("select_row"); } }
        public static string FitScreen { get { return GetSvgImageUrl("fit_screen"); } }
        public static string Download { get { return GetSvgImageUrl("download"); } }
        public static string Upload { get { return GetSvgImageUrl("upload"); } }
        public static string Star { get { return GetSvgImageUrl("star"); } }
        public static string Image { get { return GetSvgImageUrl("image"); } }
        public static string Dot { get { return GetSvgImageUrl("dot"); } }
        public static string DoubleDotHorizontal { get { return GetSvgImageUrl("double_dot_horizontal"); } }
        public static string Speaker { get { return GetSvgImageUrl("speaker"); } }
        public static string IdentifyNote { get { return GetSvgImageUrl("IdentifyNote"); } }
        public static string FindNote { get { return GetSvgImageUrl("FindNote"); } }
        public static string FindAllNoteLocations { get { return GetSvgImageUrl("FindAllNoteLocations"); } }
        public static string FindAllNoteLocationsStringGuided { get { return GetSvgImageUrl("FindAllNoteLocationsStringGuided"); } }
        public static string FindAllNoteLocationsFretGuided { get { return GetSvgImageUrl("FindAllNoteLocationsFretGuided"); } }
        public static string FindAllNoteLocationsStringGuidedStart { get { return GetSvgImageUrl("FindAllNoteLocationsStringGuidedStart"); } }
        public static string FindAllNoteLocationsFretGuidedStart { get { return GetSvgImageUrl("FindAllNoteLocationsFretGuidedStart"); } }
        public static string FindNoteOnFret { get { return GetSvgImageUrl("FindNoteOnFret"); } }
        public static string FindNoteOnString { get { return GetSvgImageUrl("FindNoteOnString"); } }
        public static string IdentifyInterval { get { return GetSvgImageUrl("IdentifyInterval"); } }
        public static string FindInterval { get { return GetSvgImageUrl("FindInterval"); } }
        public static string FindIntervalOnFret { get { return GetSvgImageUrl("FindIntervalOnFret"); } }
        public static string FindIntervalOnString { get { return GetSvgImageUrl("FindIntervalOnString"); } }
        public static string EarTrainingIdentifyNote { get { return GetSvgImageUrl("EarTrainingIdentifyNote"); } }
        public static string EarTrainingIdentifyInterval { get { return GetSvgImageUrl("EarTrainingIdentifyInterval"); } }
        public static string EarTrainingIdentifyIntervalFixedRoot { get { return GetSvgImageUrl("EarTrainingIdentifyIntervalFixedRoot"); } }
        /// <summary>
        /// The base names return to lowercase snake_case from this property on.
        /// </summary>
        public static string Dumbell { get { return GetSvgImageUrl("dumbell"); } }
        public static string PlayCircle { get { return GetSvgImageUrl("play_circle"); } }
        public static string Replay { get { return GetSvgImageUrl("replay"); } }
        public static string CircleRoot { get { return GetSvgImageUrl("circle_root"); } }
        public static string DoubleDotHorizontalSmall { get { return GetSvgImageUrl("double_dot_horizontal_small"); } }
        public static string DoubleDotVertical { get { return GetSvgImageUrl("double_dot_vertical"); } }
        public static string DoubleDotVerticalSmall { get { return GetSvgImageUrl("double_dot_vertical_small"); } }
        public static string RectangleRoundedVertical { get { return GetSvgImageUrl("rectangle_rounded_vertical"); } }
        public static string RectangleVertical { get { return GetSvgImageUrl("rectangle_vertical"); } }
        /// <summary>
        /// The base name "sharktooth" has no underscore, unlike two-word names such as
        /// "circle_root". The string is used exactly as written, so the address ends in
        /// ".sharktooth.svg".
        /// </summary>
        public static string SharkTooth { get { return GetSvgImageUrl("sharktooth"); } }
        public static string Tooth { get { return GetSvgImageUrl("tooth"); } }
        public static string Thombus { get { return GetSvgImageUrl("thombus"); } }
        public static string ThombusSmall { get { return GetSvgImageUrl("thombus_small"); } }
        public static string ThombusVertical { get { return GetSvgImageUrl("thombus_vertical"); } }
        public static string Trapezium { get { return GetSvgImageUrl("trapezium"); } }
        public static string None { get { return GetSvgImageUrl("none"); } }
        public static string Pattern { get { return GetSvgImageUrl("pattern"); } }
        public static string PatternList { get { return GetSvgImageUrl("pattern_list"); } }
        public static string AppIcon { get { return GetPngImageUrl("app_icon"); } }
        public static string Barre { get { return GetSvgImageUrl("barre"); } }
        public static string MutedStringIndicator { get { return GetSvgImageUrl("muted_string_indicator"); } }
        public static string School { get { return GetSvgImageUrl("school"); } }
        public static string Metronome { get { return GetSvgImageUrl("metronome"); } }
        public static string StopCircle { get { return GetSvgImageUrl("stop_circle"); } }
        public static string Search { get { return GetSvgImageUrl("search"); } }
        public static string ArrowRightUp { get { return GetSvgImageUrl("arrow_right_up"); } }
        public static string ArrowRightDown { get { return GetSvgImageUrl("arrow_right_down"); } }
        public static string ArrowLeftUp { get { return GetSvgImageUrl("arrow_left_up"); } }
        public static string ArrowLeftDown { get { return GetSvgImageUrl("arrow_left_down"); } }
        public static string ArrowForward { get { return GetSvgImageUrl("arrow_forward"); } }
        public static string ArrowBackward { get { return GetSvgImageUrl("arrow_backward"); } }
        /// <summary>
        /// These three long snake_case names are passed through unchanged. For example, the first
        /// one yields an address ending in ".melody_direction_relative_to_previous_note.svg".
        /// </summary>
        public static string MelodyDirectionRelativeToPreviousNote { get { return GetSvgImageUrl("melody_direction_relative_to_previous_note"); } }
        public static string MelodyIntervalRelativeToPreviousNote { get { return GetSvgImageUrl("melody_interval_relative_to_previous_note"); } }
        public static string MelodyIntervalRelativeToRoot { get { return GetSvgImageUrl("melody_interval_relative_to_root"); } }
        /// <summary>
        /// The base name here is "melody_notes", which does not follow the property name the way
        /// its neighbours do. The address therefore ends in ".melody_notes.svg".
        /// </summary>
        public static string MelodyNoteRelativeToPreviousNote { get { return GetSvgImageUrl("melody_notes"); } }
        /// <summary>
        /// The base names switch back to PascalCase copies of the property names for the last two
        /// entries.
        /// </summary>
        public static string FindScaleNotes { get { return GetSvgImageUrl("FindScaleNotes"); } }
        public static string FindScaleIntervals { get { return GetSvgImageUrl("FindScaleIntervals"); } }

        private static string GetSvgImageUrl(string name)
        {
            return ImagesUrl + "." + name + ".svg";
        }

        private static string GetPngImageUrl(string name)
        {
            return ImagesUrl + "." + name + ".png";
        }
    }
}
