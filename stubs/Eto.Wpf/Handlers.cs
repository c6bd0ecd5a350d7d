// Stand-in for Eto.Wpf.dll (shipped with Rhino, not served): each handler that PluginLoader styles,
// with Control of the WPF type its style targets, and WpfConversions.ToEto for System.Drawing icons.
using System;
using System.IO;
using swc = System.Windows.Controls;

namespace Eto.Wpf
{
    public static class WpfConversions
    {
        public static Eto.Drawing.Icon ToEto(this System.Drawing.Icon icon)
        {
            using (var stream = new MemoryStream())
            {
                icon.Save(stream);
                stream.Position = 0;
                return new Eto.Drawing.Icon(stream);
            }
        }
    }

    public class WpfHandler<TControl> : Widget.IHandler where TControl : new()
    {
        public TControl Control { get; set; } = new TControl();
        public string ID { get; set; }
        public Widget Widget { get; set; }
        public IntPtr NativeHandle => IntPtr.Zero;
        public void Initialize() { }
        /// <summary>
        /// Event ids are ignored here, so no native control event ever reaches the widget, unlike
        /// Eto's handlers, which attach the native event for each id.
        /// </summary>
        public void HandleEvent(string id, bool defaultEvent = false) { }
        public void UnhandleEvent(string id) { }
    }
}

namespace Eto.Wpf.Forms.Controls
{
    public class ButtonHandler : WpfHandler<swc.Button>
    {
        public Eto.Drawing.Color TextColor { get; set; }
    }

    public class TextBoxHandler : WpfHandler<swc.TextBox> { }
    public class PasswordBoxHandler : WpfHandler<swc.PasswordBox> { }
    public class LabelHandler : WpfHandler<swc.Label> { }
    public class CheckBoxHandler : WpfHandler<swc.CheckBox> { }
    public class DropDownHandler : WpfHandler<swc.ComboBox> { }
    public class TextAreaHandler : WpfHandler<swc.TextBox> { }

    public class ScrollableHandler : WpfHandler<swc.Border>
    {
        public class EtoScrollViewer : swc.ScrollViewer { }
    }
}

namespace Eto.Wpf.Forms.Menu
{
    public class MenuBarHandler : WpfHandler<swc.Menu> { }
    public class ButtonMenuItemHandler : WpfHandler<swc.MenuItem> { }
    public class SubMenuItemHandler : WpfHandler<swc.MenuItem> { }
}
