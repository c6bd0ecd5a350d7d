/*
 * Exercises sign-in end to end. It covers good and bad credentials, the remember-me settings file,
 * an unreachable login service, closing the login window, the older UserValidate form,
 * reference-data parsing in ConfigReader, and the login window's image. Each UI test starts from
 * Host.Reset and reads the plug-in's console messages from Host.Output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Eto.Forms;
using BelvoLin.JewelleryMasterModels;
using ElleVel.Classes;
using ElleVel.PlatformViews;
using Xunit;

namespace ElleVel.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// The folder the orders service writes its records to. A changed file count means an order
        /// was sent.
        /// </summary>
        static readonly string Orders = Environment.GetEnvironmentVariable("ORDERS_SERVICE_DATA");

        [Fact]
        public void RightCredentialsLoadTheAlloysOpenThePartListAndAreRemembered()
        {
            Host.Reset();
            var login = Host.SignIn();

            Assert.Equal(new[] { "AG925", "AU18Y", "PT950" }, AldevoUploadCommand.jewellerymaster.AlloysList.Select(a => a.AlloyNumber));
            Assert.NotNull(Host.Window<PartListViewGrid>());
            Assert.DoesNotContain(login, Application.Instance.Windows);
            var settings = File.ReadAllText(Host.SettingsFile);
            Assert.Contains("username=jeweller", settings);
            // The password must not appear in the file as typed, yet the next login window below
            // still fills it in.
            Assert.DoesNotContain("gold-ring-42", settings);

            // Reset signs out but leaves the settings file in place, so the new login window reads
            // the remembered values.
            Host.Reset();
            Host.Run("PrivivelConnect");
            var next = Host.Window<LoginViewGrid>();
            Assert.Equal("jeweller", Host.Find<TextBox>(next).First().Text);
            Assert.Equal("gold-ring-42", Host.Find<PasswordBox>(next).First().Text);
        }

        [Fact]
        public void UntickedRememberMeDeletesTheStoredCredentials()
        {
            Host.Reset();
            Host.SignIn(remember: false);

            Assert.DoesNotContain("username", File.ReadAllText(Host.SettingsFile));
        }

        [Fact]
        public void WrongPasswordIsRefusedAndTheWindowStays()
        {
            Host.Reset();
            var login = Host.SignIn(password: "wrong");

            Assert.Contains("Invalid username or password", Host.Output.ToString());
            Assert.Contains(login, Application.Instance.Windows);
            Assert.Null(Host.Window<PartListViewGrid>());
        }

        [Fact]
        public void UnreachableServiceOrClosingTheWindowAsksForLoginAgain()
        {
            Host.Reset();
            var field = typeof(PluginLoader).Assembly.GetType("ElleVel.SettingsManager").GetField("REST_SERVICE_LOGIN_URL", BindingFlags.Static | BindingFlags.NonPublic);
            var url = field.GetValue(null);
            // Overrides the plug-in's private static login address. The old value is restored in
            // finally so that later sign-ins reach the configured service.
            field.SetValue(null, "http://127.0.0.1:9/api/Authentication");
            try
            {
                var login = Host.SignIn();
                Assert.Contains("Authentication couldn't be completed", Host.Output.ToString());
                // A failed connection still closes the login window.
                Assert.DoesNotContain(login, Application.Instance.Windows);
            }
            finally
            {
                field.SetValue(null, url);
            }
            // Counted only after the address is restored, so the check covers the sign-ins below,
            // which must send no order.
            var ordersBefore = Directory.GetFiles(Orders).Length;

            Host.Run("PrivivelConnect");
            Host.Window<LoginViewGrid>().Close();
            Assert.Equal(0, AldevoUploadCommand.Authenticated);

            Host.SignIn();
            // After the failed attempt and the closed window, this sign-in must log no error and
            // open exactly one part list, shown once.
            Assert.DoesNotContain("Unknown User or Network Error", Host.Output.ToString());
            Assert.Equal(1, Application.Instance.Windows.OfType<PartListViewGrid>().Count());
            Assert.Single(Host.Output.ToString().Split('\n'), l => l.Contains("[window shown] PartListViewGrid"));
            Assert.Equal(ordersBefore, Directory.GetFiles(Orders).Length);
        }

        [Fact]
        public void OlderLoginWindowRunsOneLoginPerClickAndClosingItSignsNoOneIn()
        {
            Host.Reset();
            // A first form is built and dropped before the one used. The static text boxes are
            // then filled, and one Submit click must log exactly one refusal; closing afterwards
            // must sign nobody in.
            new UserValidate();
            var form = new UserValidate();
            UserValidate.UsernameTextbox.Text = "jeweller";
            UserValidate.PasswordTextbox.Text = "wrong";

            Host.Click(form, "Submit");
            form.Close();

            Assert.Single(Host.Output.ToString().Split('\n'), l => l.Contains("Invalid username or password"));
            Assert.Equal(0, AldevoUploadCommand.Authenticated);
        }

        [Fact]
        public void ReferenceDataTakesPartTypesFromTheMainPartTypesAndAnEmptyPriceAsZero()
        {
            // ConfigReader keeps static lists. "95" becomes 95.0 and an empty price becomes 0.
            // Part type names and codes come from MainPartTypeList's Description and
            // ProductTypeID.
            ConfigReader.GetJewelleryMaster(new JewelleryMaster
            {
                AlloysList = new List<Alloy> { new Alloy { Price = "95" }, new Alloy { Price = "" } },
                MainPartTypeList = new List<MainPartTypeList> { new MainPartTypeList { Description = "Ring", ProductTypeID = "JR" } },
                PositionList = new List<PositionList> { new PositionList { Description = "Shank" } },
            });

            Assert.Equal(new[] { 95.0, 0 }, ConfigReader.AlloyPrice);
            Assert.Equal(new[] { "Ring" }, ConfigReader.PartType);
            Assert.Equal(new[] { "JR" }, ConfigReader.PartTypeCode);
        }

        [Fact]
        public void LoginWindowShowsTheServicesImage()
        {
            Host.Reset();
            Host.Run("PrivivelConnect");
            var marketing = Host.Find<ImageView>(Host.Window<LoginViewGrid>()).Last();

            // The image arrives after the window opens, so the test waits for its width before
            // checking the full size.
            Host.WaitFor(() => marketing.Image.Width == 320);

            Assert.Equal(new Eto.Drawing.Size(320, 240), marketing.Image.Size);
        }
    }
}
