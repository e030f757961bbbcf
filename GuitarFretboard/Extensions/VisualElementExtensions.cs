/*
 * Tree walks over MAUI visual elements: one descends from an element through layout children and
 * border content, the other climbs the parent chain to the nearest ancestor matching a predicate.
 */
namespace GuitarFretboard.Extensions
{
    internal static class VisualElementExtensions
    {
        public static void IterateThroughtVisualElements(
            this VisualElement element,
            Func<VisualElement, bool> func)
        {
            // Returning true from func stops descent below that element only, and siblings are
            // still visited; layout children are cast to VisualElement, so a child of another type
            // throws InvalidCastException, and containers other than layouts and Border are not
            // entered.
            if (func(element))
                return;

            if (element is Microsoft.Maui.Controls.Compatibility.Layout legacyLayout)
            {
                foreach (Element child in legacyLayout.Children)
                    IterateThroughtVisualElements((VisualElement)child, func);
            }   
            else if (element is Microsoft.Maui.Controls.Layout layout)
            {
                foreach (var child in layout.Children)
                    IterateThroughtVisualElements((VisualElement)child, func);
            }   
            else if (element is Microsoft.Maui.Controls.Border border)
            {
                if (border.Content != null)
                    IterateThroughtVisualElements(border.Content, func);
            }
        }

        /// <summary>
        /// The element itself is not tested; the climb returns null once a parent is missing or is
        /// not a VisualElement.
        /// </summary>
        public static VisualElement GetParent(this VisualElement element, Func<VisualElement, bool> predicate)
		{
            if (element.Parent is VisualElement ve)
			{
                if (predicate(ve))
                    return ve;
                else
                    return GetParent(ve, predicate);
			}

            return null;
        }
    }
}
