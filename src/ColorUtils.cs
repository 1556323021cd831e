/*
 * Builds a Color that keeps an existing color's red, green and blue but uses a new alpha.
 */
using System.Drawing;

namespace branelor
{
#pragma warning disable IDE1006 // Naming Styles

    public class ColorUtils
    {
        public static Color FromExisting(Color existing, int newAlpha) =>
            Color.FromArgb(newAlpha, existing.R, existing.G, existing.B);
    }
}
