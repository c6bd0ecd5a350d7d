// Stand-in for the Rhino program's start: makes the Eto application on the plain platform, loads
// the plug-in, imports ASCII STL models and runs each command name read from standard input. The
// prompt is also the windows' screen and mouse: windows are printed, and their items used by number.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Eto;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Command = Rhino.Commands.Command;
using Rhino.Geometry;
using Rhino.PlugIns;

namespace RhinoHost
{
    public static class Launcher
    {
        public static void Main(string[] args)
        {
            Load(args[0]);
            foreach (var stl in args.Skip(1))
                RhinoDoc.ActiveDoc.Objects.AddMesh(ImportStl(stl));
            Console.WriteLine("Command:");
            Prompt(() => true);
        }

        /// <summary>
        /// Reads lines while the condition holds: "n" clicks item n of the topmost window, "n=text" fills
        /// or picks it, "close" closes that window, "show" prints it; any other line runs that command.
        /// </summary>
        public static void Prompt(Func<bool> condition)
        {
            string line;
            while (condition() && (line = Console.ReadLine()) != null)
                try
                {
                    line = line.Trim();
                    var window = Application.Instance.Windows.LastOrDefault();
                    var item = Regex.Match(line, @"^(\d+)(=(.*))?$");
                    if (item.Success || line == "close" || line == "show")
                    {
                        if (window == null) Console.WriteLine("No window is open.");
                        else if (line == "close") window.Close();
                        else if (item.Success) Use(Parts(window).Where(Usable).ElementAtOrDefault(int.Parse(item.Groups[1].Value) - 1), item.Groups[2].Success ? item.Groups[3].Value : null);
                        if (window != null && Application.Instance.Windows.Contains(window)) Print(window, "window");
                    }
                    else if (line.Length > 0) RhinoApp.RunScript(line, true);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Command failed: " + e);
                }
        }

        /// <summary>Prints the window's title, then what it shows in layout order; each item a user can act on carries its number.</summary>
        public static void Print(Window window, string how)
        {
            Console.WriteLine($"[{how}] {window.GetType().Name}: {window.Title}");
            var n = 0;
            foreach (var part in Parts(window))
                Console.WriteLine("  " + (Usable(part) ? $"[{++n}] " : "") + Text(part)
                    + ((part as Control)?.Enabled == false || (part as MenuItem)?.Enabled == false ? " (disabled)" : ""));
        }

        /// <summary>The window's menu items (Quit and About too), then each visible control that shows something.</summary>
        static IEnumerable<object> Parts(Window window)
        {
            var menu = window.Menu == null ? new MenuItem[0] : window.Menu.Items.Concat(new[] { window.Menu.QuitItem, window.Menu.AboutItem });
            return MenuItems(menu.Where(i => i != null).Distinct()).Concat<object>(window.Children.Where(c => c.Visible && Text(c) != null));
        }

        static IEnumerable<MenuItem> MenuItems(IEnumerable<MenuItem> items) =>
            items.SelectMany(i => new[] { i }.Concat(i is SubMenuItem sub ? MenuItems(sub.Items) : new MenuItem[0]));

        static bool Usable(object part) => !(part is Label || part is ImageView || part is SubMenuItem);

        static string Text(object part)
        {
            switch (part)
            {
                case SubMenuItem sub: return sub.Text.Replace("&", "");
                case MenuItem item: return "  " + item.Text.Replace("&", "");
                case Label label: return label.Text.Length > 0 ? label.Text : null;
                case CheckBox check: return (check.Checked == true ? "[x] " : "[ ] ") + check.Text;
                case Button _:
                case LinkButton _: return ((TextControl)part).Text;
                case PasswordBox box: return "\"" + new string('*', box.Text.Length) + "\"";
                case TextControl box: return "\"" + box.Text + "\"";
                case DropDown drop: return drop.SelectedValue + " (" + string.Join(" | ", drop.DataStore.Cast<object>()) + ")";
                case ImageView view: return view.Image == null ? null : $"image {view.Image.Size.Width}x{view.Image.Size.Height}";
                default: return null;
            }
        }

        /// <summary>Clicks a button, link or menu item, toggles a check box; with text, types it into a box or picks that choice.</summary>
        static void Use(object part, string text)
        {
            if (part is Control control && !control.Enabled || part is MenuItem item && !item.Enabled)
                Console.WriteLine("That item is disabled.");
            else if (text == null && part is Button button) button.PerformClick();
            else if (text == null && part is MenuItem menuItem) menuItem.PerformClick();
            else if (text == null && part is LinkButton link) ((LinkButton.ICallback)((ICallbackSource)link).Callback).OnClick(link, EventArgs.Empty);
            else if (text == null && part is CheckBox check) check.Checked = check.Checked != true;
            else if (text != null && part is DropDown drop) drop.SelectedIndex = drop.DataStore.Cast<object>().Select(o => o.ToString()).ToList().IndexOf(text);
            else if (text != null && part is TextControl box && !(part is Button || part is LinkButton || part is CheckBox))
            {
                box.Text = "";
                Type(box, text);
                ((Control.ICallback)((ICallbackSource)box).Callback).OnLostFocus(box, EventArgs.Empty);
            }
            else Console.WriteLine("Type n to click item n, n=text to fill or pick it, close or show.");
        }

        /// <summary>Types the text as a user would: each character raises TextInput, and is kept unless refused.</summary>
        public static void Type(TextControl box, string text)
        {
            var callback = (Control.ICallback)((ICallbackSource)box).Callback;
            foreach (var c in text)
            {
                var e = new TextInputEventArgs(c.ToString());
                callback.OnTextInput(box, e);
                if (!e.Cancel) box.Text += c;
            }
        }

        /// <summary>Makes the Eto application, loads the plug-in assembly, calls its PlugIn's OnLoad and creates its commands.</summary>
        public static void Load(string pluginPath)
        {
            new Eto.Forms.Application(new HostPlatform()).Attach();
            var assembly = Assembly.LoadFrom(pluginPath);
            var plugIn = Activator.CreateInstance(Types(assembly).First(t => t.IsPublic && typeof(PlugIn).IsAssignableFrom(t)));
            Console.WriteLine("Loading " + plugIn.GetType().FullName);
            try
            {
                var onLoad = typeof(PlugIn).GetMethod("OnLoad", BindingFlags.Instance | BindingFlags.NonPublic);
                Console.WriteLine("OnLoad: " + onLoad.Invoke(plugIn, new object[] { "" }));
            }
            catch (Exception e)
            {
                Console.WriteLine("OnLoad failed: " + (e.InnerException ?? e).Message);
            }
            foreach (var type in Types(assembly).Where(t => t.IsPublic && typeof(Command).IsAssignableFrom(t) && !t.IsAbstract))
                Console.WriteLine("Command " + ((Command)Activator.CreateInstance(type)).EnglishName);
        }

        /// <summary>The assembly's types that load: without WPF, those that hold WPF types do not.</summary>
        static IEnumerable<Type> Types(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        /// <summary>Reads an ASCII STL file into a mesh, sharing vertices with equal coordinates.</summary>
        public static Mesh ImportStl(string path)
        {
            var mesh = new Mesh();
            var index = new Dictionary<string, int>();
            var corners = new List<int>();
            foreach (var line in File.ReadLines(path).Select(l => l.Trim()).Where(l => l.StartsWith("vertex ")))
            {
                var xyz = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Skip(1)
                    .Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                var key = string.Join(",", xyz);
                if (!index.TryGetValue(key, out var i)) index[key] = i = mesh.Vertices.Add(xyz[0], xyz[1], xyz[2]);
                corners.Add(i);
                if (corners.Count == 3)
                {
                    mesh.Faces.AddFace(corners[0], corners[1], corners[2]);
                    corners.Clear();
                }
            }
            return mesh;
        }
    }
}
