namespace ElleVel.Resources
{
    /// <summary>
    /// Images embedded in the plugin assembly.
    /// </summary>
    internal static class Resources
    {
        internal static System.Drawing.Icon PrivivelIcon =>
            new System.Drawing.Icon(typeof(Resources).Assembly.GetManifestResourceStream("ElleVel.Resources.Embedded.PrivivelIcon.ico"));
    }
}
