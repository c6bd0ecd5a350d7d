/*
 * Checks that the embedded theme defines every style key listed. It also checks that each button
 * style's Foreground is a six-digit uppercase hex colour with no alpha.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ElleVel.Tests
{
    public class ThemeTests
    {
        [Fact]
        public void ThemeHoldsEveryStylePluginLoaderReadsWithSolidButtonForegrounds()
        {
            var stream = typeof(PluginLoader).Assembly.GetManifestResourceStream("ElleVel.Resources.Embedded.Themes.PrivivelTheme.xaml");
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            // Styles are keyed by their x:Key. ToDictionary throws on a repeated or missing key.
            var styles = XDocument.Load(stream).Root.Elements().ToDictionary(s => (string)s.Attribute(x + "Key"));

            var buttons = new[] { "AldevoButton", "AldevoButtonNoUploadPart", "AldevoButtonYesUploadPart", "AldevoButtonAddPart", "AldevoButtonRemovePart" };
            var others = new[] { "AldevoTextInput", "AldevoReferenceInput", "AldevoPasswordInput", "AldevoLabelGray", "AldevoLabelBlack", "AldevoPartBoxLabel",
                "AldevoLabelBlackBold", "AldevoCheckbox", "AldevoDropDown", "PriviVelcrollViewerStyle", "AldevoMenuBar", "AldevoMenuItem", "AldevoCommentTextArea" };
            Assert.All(others, key => Assert.True(styles.ContainsKey(key), key));
            // Single throws unless the style has exactly one Foreground setter.
            Assert.All(buttons, key => Assert.Matches("^#[0-9A-F]{6}$",
                (string)styles[key].Elements().Single(s => (string)s.Attribute("Property") == "Foreground").Attribute("Value")));
        }
    }
}
