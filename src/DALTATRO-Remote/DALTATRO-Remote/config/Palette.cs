using System.Drawing;

namespace App
{
    /// <summary>
    /// Grid headers use MidnightBlue with AccentGold text; selected rows use SlateBlue.
    /// </summary>
    internal static class Palette
    {
        public static readonly Color White = Color.FromArgb(255, 255, 255);
        public static readonly Color Charcoal = Color.FromArgb(54, 54, 54);
        public static readonly Color Sand = Color.FromArgb(226, 216, 196);
        public static readonly Color MidnightBlue = Color.FromArgb(25, 35, 70);
        public static readonly Color AccentGold = Color.FromArgb(212, 175, 55);
        public static readonly Color SlateBlue = Color.FromArgb(72, 88, 140);
        public static readonly Color MistWhite = Color.FromArgb(244, 246, 250);
    }
}
