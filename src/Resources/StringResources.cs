/*
 * Holds the login window's captions, labels and link texts as internal compile-time constants, one
 * English string per control, used only inside this assembly.
 */
namespace ElleVel.Resources
{
    /// <summary>
    /// Texts of the login window.
    /// </summary>
    internal static class StringResources
    {
        internal const string UsernameLabel = "Username";
        internal const string PasswordLabel = "Password";
        internal const string RememberPasswordLabel = "Remember me";
        internal const string ForgotPasswordLink = "Forgot password?";
        internal const string SubmitText = "Sign in";
        internal const string noAccountLabel = "No account?";
        internal const string SignUpLink = "Sign up";
    }
}
