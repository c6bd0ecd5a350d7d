/*
 * Holds a login name and a password as plain strings.
 */
namespace ElleVel.Models
{
    public class LoginModel
    {
        public string Login { get; set; }
        public string Password { get; set; }
    }
}
