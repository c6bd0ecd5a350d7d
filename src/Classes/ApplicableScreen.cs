namespace ElleVel.Classes
{
    /// <summary>
    /// Definition of screenID in Privivel API
    /// </summary>
    public enum ApplicableScreen
    {
        /// <summary>
        /// Values are powers of two, so they can be combined as bit flags.
        /// </summary>
        All = 1,
        Login = 2,
        Upload = 4,
        UploadEnd = 8
    }
}
