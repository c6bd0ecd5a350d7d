/*
 * Shared colours: opaque white used as the confirm dialog's background, and an opaque light grey
 * named EtoBackground.
 */
using Eto.Drawing;
using Eto.Forms;
using ElleVel.Classes;
using Color = Eto.Drawing.Color;
using Monitor = Eto.Forms.Screen;

namespace ElleVel.Resources
{
    internal static class UIColors
    {
        internal static Color CyleriaWhite = Color.FromArgb(255, 255, 255, 255);
        internal static Color EtoBackground = Color.FromArgb(239, 240,242, 255);
    }
}
