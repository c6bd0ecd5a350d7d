/*
 * Shared pixel sizes: the login window's client and minimum size, plus text input and large button
 * dimensions.
 */
using Eto.Drawing;
using Eto.Forms;

namespace ElleVel.Resources
{
    internal static class UISizingVariables
    {
        public static Size buttonSize = new Size(300, 60);
        public static Size textInputSize = new Size(300, 40);
        public static Size normalWindowSize = new Size(935, 650);
    }
}
