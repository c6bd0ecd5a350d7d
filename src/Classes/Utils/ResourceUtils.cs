/*
 * Loads a bitmap embedded in this assembly under Resources.Embedded.Images, looked up by its file
 * name.
 */
namespace ElleVel.Classes.Utils
{
    internal static class ResourceUtils
    {
        internal static Eto.Drawing.Image GetEmbeddedImage(string name)
        {
            return Eto.Drawing.Bitmap.FromResource("ElleVel.Resources.Embedded.Images." + name, typeof(ResourceUtils));
        }
    }
}
