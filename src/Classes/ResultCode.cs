namespace ElleVel.Classes
{
    /// <summary>
    /// Outcome of a login attempt, as returned by the login windows.
    /// </summary>
    public enum ResultCode
    {
        Unexpected = 0,
        SuccessLogin = 1,
        WrongLogin = 2,
        AuthenticationError = 3
    }
}
