// Stand-in for the Eto platform that Rhino provides (no Eto platform that runs here is served):
// every handler is a proxy that keeps its property values and raises the widget callbacks a real
// platform raises; images are System.Drawing images. A shown window is printed at the launcher's
// prompt, and a modal dialog takes the prompt's lines until it closes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Eto;
using Eto.Drawing;
using Eto.Forms;
using sd = System.Drawing;

namespace RhinoHost
{
    public class HostPlatform : Platform
    {
        public override string ID => "RhinoHost";

        public HostPlatform()
        {
            var create = typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create));
            foreach (var type in typeof(Widget).Assembly.GetTypes().Where(t => t.IsInterface && t.IsVisible && t.Name.EndsWith("Handler")))
            {
                var factory = create.MakeGenericMethod(type, typeof(HandlerProxy));
                Add(type, () => factory.Invoke(null, null));
            }
        }
    }

    public class HandlerProxy : DispatchProxy
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        sd.Bitmap image;

        Widget Widget => values.TryGetValue("Widget", out var w) ? (Widget)w : null;

        protected override object Invoke(MethodInfo method, object[] args)
        {
            var type = method.DeclaringType;
            switch (method.Name)
            {
                case "Create" when type == typeof(Bitmap.IHandler):
                    image = args[0] is Stream stream ? Load(stream)
                        : args[0] is string path ? Load(File.OpenRead(path))
                        : args[0] is Image source ? new sd.Bitmap(((HandlerProxy)source.Handler).image, (int)args[1], (int)args[2])
                        : new sd.Bitmap((int)args[0], (int)args[1]);
                    return null;
                // Only an icon made from a stream gets an image; an icon made any other way reads
                // as size zero and its Save does nothing.
                case "Create" when type == typeof(Icon.IHandler) && args[0] is Stream iconStream:
                    using (var icon = new sd.Icon(iconStream)) image = icon.ToBitmap();
                    return null;
                case "get_Size" when image != null:
                    return new Size(image.Width, image.Height);
                case "GetPixel":
                    return Color.FromArgb(image.GetPixel((int)args[0], (int)args[1]).ToArgb());
                case "Save" when image != null:
                    var format = (sd.Imaging.ImageFormat)typeof(sd.Imaging.ImageFormat)
                        .GetProperty((ImageFormat)args[1] == ImageFormat.Bitmap ? "Bmp" : args[1].ToString()).GetValue(null);
                    if (args[0] is string file) image.Save(file, format); else image.Save((Stream)args[0], format);
                    return null;
                // Nothing is displayed: Show returns after printing and raising Shown, and
                // ShowModal returns only once its window has left the application's window list.
                case "Show":
                case "ShowModal":
                    Launcher.Print((Window)Widget, "window shown");
                    Raise("OnShown", EventArgs.Empty);
                    if (method.Name == "ShowModal") Launcher.Prompt(() => Application.Instance.Windows.Contains(Widget));
                    return null;
                case "Close":
                    var closing = new System.ComponentModel.CancelEventArgs();
                    Raise("OnClosing", closing);
                    if (!closing.Cancel) Raise("OnClosed", EventArgs.Empty);
                    return null;
                // Whatever buttons or type the message box has, the dialog returns Ok without
                // waiting for an answer.
                case "ShowDialog" when type == typeof(MessageBox.IHandler):
                    Console.WriteLine($"[{Get("Caption")}] {Get("Text")}");
                    return DialogResult.Ok;
                // Both run the action at once on the calling thread, so AsyncInvoke does not queue
                // it to run later as Eto's platforms do.
                case "Invoke":
                case "AsyncInvoke":
                    ((Action)args[0])();
                    return null;
                case "get_VisualControls":
                    return (Widget as Container)?.Controls ?? Enumerable.Empty<Control>();
            }
            if (method.Name.StartsWith("set_") && args.Length == 1)
            {
                var name = method.Name.Substring(4);
                var valueType = method.GetParameters()[0].ParameterType;
                var value = args[0] ?? (valueType == typeof(string) ? "" : null);
                var changed = !Equals(Get(name, valueType), value);
                values[name] = value;
                if (changed) Raise("On" + name + "Changed", EventArgs.Empty);
                return null;
            }
            return Get(method.Name.StartsWith("get_") ? method.Name.Substring(4) : null, method.ReturnType);
        }

        object Get(string name, Type type = null)
        {
            if (name != null && values.TryGetValue(name, out var value)) return value;
            if (name == "Enabled" || name == "Visible" || name == "RecurseToChildren") return true;
            if (name == "SelectedIndex") return -1;
            if (type == null || type == typeof(void)) return null;
            if (type == typeof(string)) return "";
            if (type.IsValueType) return Activator.CreateInstance(type);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                return Array.CreateInstance(type.GetGenericArguments()[0], 0);
            if (type == typeof(IEnumerable)) return new object[0];
            return null;
        }

        /// <summary>Calls the widget's callback method of that name, as a platform does when the native control changes.</summary>
        void Raise(string name, EventArgs e)
        {
            var widget = Widget;
            var callback = (widget as ICallbackSource)?.Callback;
            var method = callback?.GetType().GetInterfaces().SelectMany(i => i.GetMethods())
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 2 && m.GetParameters()[1].ParameterType.IsInstanceOfType(e));
            method?.Invoke(callback, new object[] { widget, e });
        }

        static sd.Bitmap Load(Stream stream)
        {
            // Read from the stream's position, as the decoders read it.
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                using (var loaded = sd.Image.FromStream(copy)) return new sd.Bitmap(loaded);
            }
        }
    }
}
