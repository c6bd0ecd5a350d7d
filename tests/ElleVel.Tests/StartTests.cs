/*
 * Checks that PrivivelConnect opens the login window with the username read from a settings file
 * written beforehand.
 */
using System.IO;
using System.Linq;
using Eto.Forms;
using Xunit;

namespace ElleVel.Tests
{
    public class StartTests
    {
        [Fact]
        public void PrivivelConnectOpensTheLoginWindowWithTheRememberedUser()
        {
            Host.Reset();
            // Creates the settings folder first, because DataHome may not exist before the plug-in
            // writes to it.
            Directory.CreateDirectory(Path.GetDirectoryName(Host.SettingsFile));
            File.WriteAllText(Host.SettingsFile, "[ElleVel]\nusername=remembered.user\n");

            Host.Run("PrivivelConnect");

            var login = Host.Window<PlatformViews.LoginViewGrid>();
            Assert.NotNull(login);
            Assert.Equal("remembered.user", Host.Find<TextBox>(login).First().Text);
        }
    }
}
