/*
 * Loads the plug-in into Rhino. OnLoad first registers Eto styles built from a WPF XAML theme
 * embedded in the assembly. It then attaches an Eto application on the WPF platform if none exists
 * yet. Each registration maps a style name to a callback. When Eto applies that name to a control,
 * the callback copies a WPF Style from the theme onto the native control. Button styles also set
 * the Eto text colour from that style's Foreground setter. Instance is set in the constructor so
 * other code can reach the loaded plug-in.
 */
using Eto;
using Eto.Forms;
using Eto.Wpf.Forms.Controls;
using Eto.Wpf.Forms.Menu;
using ElleVel.ToolForms;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Application = Eto.Forms.Application;
using Color = Eto.Drawing.Color;
using Style = System.Windows.Style;


namespace ElleVel
{
    public class PluginLoader:Rhino.PlugIns.PlugIn
    {
        public PluginLoader()
        {
            Instance = this;

        }

        public static PluginLoader Instance { get; private set; }

        protected override Rhino.PlugIns.LoadReturnCode OnLoad(ref string errorMessage)
        {
            LoadStylesFromResourceFile();

            // Attach binds the new Eto application to the WPF application already running in Rhino
            // rather than starting its own loop. The null check avoids creating a second Eto
            // application.
            if (Application.Instance == null)
                new Application(Eto.Platforms.Wpf).Attach();
            return Rhino.PlugIns.LoadReturnCode.Success;

        }
        private static void LoadStylesFromResourceFile()
        {
            var assembly = Assembly.GetAssembly(typeof(PluginLoader));
            // The string must match the manifest name of the embedded theme. If it does not, the
            // stream is null and XamlReader.Load throws, so OnLoad fails.
            using var stream = assembly.GetManifestResourceStream("ElleVel.Resources.Embedded.Themes.PrivivelTheme.xaml");
            // The XAML root must be a ResourceDictionary or this cast throws. The callbacks below
            // capture this dictionary and look up their key each time a style is applied, not once
            // here.
            var theme = (ResourceDictionary)System.Windows.Markup.XamlReader.Load(stream);

            // The Eto style name and the theme key differ here: AldevoBigButton takes the
            // AldevoButton entry.
            Eto.Style.Add<ButtonHandler>("AldevoBigButton", handler =>
            {
                handler.Control.Style = (Style)theme["AldevoButton"];
                handler.TextColor = GetSolidFontColorFromTheme(theme, "AldevoButton");
            });

            Eto.Style.Add<ButtonHandler>("AldevoButtonNoUploadPart", handler =>
            {
                handler.Control.Style = (Style)theme["AldevoButtonNoUploadPart"];
                handler.TextColor = GetSolidFontColorFromTheme(theme, "AldevoButtonNoUploadPart");
            });

            Eto.Style.Add<ButtonHandler>("AldevoButtonYesUploadPart", handler =>
            {
                handler.Control.Style = (Style)theme["AldevoButtonYesUploadPart"];
                handler.TextColor = GetSolidFontColorFromTheme(theme, "AldevoButtonYesUploadPart");
            });

            Eto.Style.Add<ButtonHandler>("AldevoButtonAddPart", handler =>
            {
                handler.Control.Style = (Style)theme["AldevoButtonAddPart"];
                handler.TextColor = GetSolidFontColorFromTheme(theme, "AldevoButtonAddPart");
            });


            Eto.Style.Add<ButtonHandler>("AldevoButtonRemovePart", handler =>
            {
                handler.Control.Style = (Style)theme["AldevoButtonRemovePart"];
                handler.TextColor = GetSolidFontColorFromTheme(theme, "AldevoButtonRemovePart");
            });


            Eto.Style.Add<TextBoxHandler>("AldevoTextInput", handler =>
            {
                handler.Control.Style = (Style)theme["AldevoTextInput"];
            });

            Eto.Style.Add<TextBoxHandler>("AldevoReferenceInput", handler =>
            {
                handler.Control.Style = (Style)theme["AldevoReferenceInput"];
            });

            Eto.Style.Add<PasswordBoxHandler>("AldevoPasswordInput", handler =>
            {
                handler.Control.Style = (Style)theme["AldevoPasswordInput"];
            });

            Eto.Style.Add<LabelHandler>("AldevoLabelGray", handler =>
            {
                handler.Control.Style = (Style)theme["AldevoLabelGray"];
            });

            Eto.Style.Add<LabelHandler>("AldevoLabelBlack", handler =>
            {
                handler.Control.Style = (Style)theme["AldevoLabelBlack"];
            });

            Eto.Style.Add<LabelHandler>("AldevoPartBoxLabel", handler =>
            {
                handler.Control.Style = (Style)theme["AldevoPartBoxLabel"];
            });

            Eto.Style.Add<LabelHandler>("AldevoLabelBlackBold", handler =>
            {
                handler.Control.Style = (Style)theme["AldevoLabelBlackBold"];
            });

            Eto.Style.Add<CheckBoxHandler>("AldevoCheckbox", handler =>
            {
                handler.Control.Style = (Style)theme["AldevoCheckbox"];
            });


            Eto.Style.Add<DropDownHandler>("AldevoDropDown", handler =>
            {
                handler.Control.Style = (Style)theme["AldevoDropDown"];
            });


            // The WPF style goes on the inner EtoScrollViewer that the control holds as its child.
            // If the child is another type, the as-cast gives null and the assignment throws.
            Eto.Style.Add<ScrollableHandler>("PriviVelcrollViewerStyle", handler =>
            {
                (handler.Control.Child as ScrollableHandler.EtoScrollViewer).Style = (Style)theme["PriviVelcrollViewerStyle"];
            });

            Eto.Style.Add<MenuBarHandler>("AldevoMenuBar", handler =>
            {
                handler.Control.Style = (Style)theme["AldevoMenuBar"];
            });

            // A null style name applies the callback to every widget of this handler type, so all
            // menu items get AldevoMenuItem without naming a style.
            Eto.Style.Add<ButtonMenuItemHandler>(null, handler =>
            {
                handler.Control.Style = (Style)theme["AldevoMenuItem"];
            });

            Eto.Style.Add<SubMenuItemHandler>(null, handler =>
            {
                handler.Control.Style = (Style)theme["AldevoMenuItem"];
            });

            Eto.Style.Add<TextAreaHandler>("AldevoCommentTextArea", handler =>
            {
                handler.Control.Style = (Style)theme["AldevoCommentTextArea"];
            });

        }

        /// <summary>
        /// Takes the first Setter whose property is Foreground. First throws if there is none, and
        /// Cast throws on reaching an entry that is not a Setter. Only a SolidColorBrush gives its
        /// colour; any other brush yields opaque black. The brush alpha is replaced by 255, so a
        /// brush of #80FF0000 returns red 255, green 0, blue 0, alpha 255.
        /// </summary>
        private static Color GetSolidFontColorFromTheme(ResourceDictionary theme, string style)
        {
            var solidColorBrush = ((Style)theme[style]).Setters.Cast<Setter>().First(s => s.Property.Name.Equals("Foreground")).Value as SolidColorBrush;
            if (solidColorBrush == null)
            {
                return Color.FromArgb(0, 0, 0, 255);
            }
            return Color.FromArgb(solidColorBrush.Color.R, solidColorBrush.Color.G, solidColorBrush.Color.B, 255);
        }
        private static void CurrentDomainOnUnhandledException(object sender, System.UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            var exception = unhandledExceptionEventArgs.ExceptionObject as Exception;
            // Objects in the event that are not Exception instances are ignored.
            if (exception == null)
            {
                return;
            }

            bool isSourceGenrePro = exception.TargetSite.DeclaringType.Assembly == typeof(PluginLoader).Assembly;
        }
    }

}
