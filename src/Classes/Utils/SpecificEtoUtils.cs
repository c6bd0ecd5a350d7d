/*
 * Converts System.Drawing icons and bitmaps to their Eto counterparts by saving each one into a
 * memory stream and building the Eto object from that stream. A null input gives null back.
 */
using Eto.Drawing;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ElleVel.Classes.Utils
{
    public static class SpecificEtoUtils
    {
        /// <summary>
        /// Converts a <see cref="System.Drawing.Icon"/> to a <see cref="Eto.Drawing.Icon"/>.
        /// </summary>
        public static Eto.Drawing.Icon ToEtoIcon(this System.Drawing.Icon value)
        {
            if (value == null)
            {
                return null;
            }

            Eto.Drawing.Icon icon = null;

            using (MemoryStream ms = new MemoryStream())
            {
                value.Save(ms);
                // Saving leaves the stream at its end, so it is rewound for the Eto constructor to
                // read from the start.
                ms.Position = 0;

                icon = new Eto.Drawing.Icon(ms);
            }

            return icon;
        }

        /// <summary>
        /// Converts a <see cref="System.Drawing.Bitmap"/> to a <see cref="Eto.Drawing.Bitmap"/>.
        /// </summary>

        public static Eto.Drawing.Bitmap ToEtoBitmap(this System.Drawing.Bitmap value, System.Drawing.Imaging.ImageFormat format)
        {
            if (value == null)
            {
                return null;
            }

            Eto.Drawing.Bitmap bitmap = null;

            using (MemoryStream ms = new MemoryStream())
            {
                // The chosen format decides how the image is encoded in the stream that Eto then
                // decodes.
                value.Save(ms, format);
                ms.Position = 0;

                bitmap = new Eto.Drawing.Bitmap(ms);
            }

            return bitmap;
        }
    }
}
