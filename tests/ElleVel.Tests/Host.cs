/*
 * Loads the plug-in once with its settings under a fresh temporary folder and console output
 * captured, and gives the tests helpers to drive it. A test usually calls Reset (directly or
 * through PartList) to close windows and sign out, then Run to invoke a command with scripted
 * command-line answers, then Window, Find and Click or Menu to act on the Eto controls. Output
 * holds everything written to the console since the last Reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eto.Forms;
using Rhino;

namespace ElleVel.Tests
{
    /// <summary>
    /// The plug-in loaded once, as the host's launcher loads it, with the settings file in a test folder.
    /// </summary>
    static class Host
    {
        public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "ellevel-tests-" + Guid.NewGuid().ToString("N"));
        public static string SettingsFile => Path.Combine(DataHome, "PrivivelPlugin", "Data.dat");
        public static readonly StringWriter Output = new StringWriter();

        static Host()
        {
            // Set before Load so that the plug-in resolves its data folder, and so SettingsFile,
            // under DataHome. The static constructor runs once, on first use of Host.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            // TextWriter.Synchronized serializes writes from any thread. Tests read Output, and
            // Reset clears its builder.
            Console.SetOut(TextWriter.Synchronized(Output));
            RhinoHost.Launcher.Load(typeof(PluginLoader).Assembly.Location);
        }

        /// <summary>Closes every window and signs out, so each test starts as a new Rhino session.</summary>
        public static void Reset()
        {
            // ToList takes a snapshot first, because closing a window removes it from the
            // collection being enumerated.
            foreach (var window in Application.Instance.Windows.ToList()) window.Close();
            AldevoUploadCommand.Authenticated = 0;
            AldevoUploadCommand.jewellerymaster = null;
            Output.GetStringBuilder().Clear();
        }

        /// <summary>Runs a command with the given lines typed at Rhino's command line.</summary>
        public static void Run(string command, params string[] input)
        {
            // Each input string becomes one line, and the trailing newline ends the last one. Once
            // all lines are read, further reads return null.
            Console.SetIn(new StringReader(string.Join("\n", input) + "\n"));
            RhinoApp.RunScript(command, true);
        }

        public static T Window<T>() where T : Window => Application.Instance.Windows.OfType<T>().LastOrDefault();

        public static IEnumerable<T> Find<T>(Container root) => root.Children.OfType<T>();

        public static void Click(Container root, string text) => Find<Button>(root).First(b => b.Text == text).PerformClick();

        /// <summary>
        /// Returns the login window even when sign-in closes it, so callers can check whether it is
        /// still among the open windows.
        /// </summary>
        public static PlatformViews.LoginViewGrid SignIn(string user = "jeweller", string password = "gold-ring-42", bool remember = true)
        {
            Run("PrivivelConnect");
            var login = Window<PlatformViews.LoginViewGrid>();
            Find<TextBox>(login).First().Text = user;
            Find<PasswordBox>(login).First().Text = password;
            Find<CheckBox>(login).First().Checked = remember;
            Click(login, "Sign in");
            return login;
        }

        /// <summary>Signs in and returns the part list window that opens.</summary>
        public static PlatformViews.PartListViewGrid PartList()
        {
            Reset();
            SignIn();
            return Window<PlatformViews.PartListViewGrid>();
        }

        /// <summary>Adds a closed 10 x 10 x height box to the document and returns its number in the object table.</summary>
        public static int AddBox(double height = 10, double z = 0)
        {
            var cube = RhinoHost.Launcher.ImportStl(Path.Combine(Root, "stubs", "RhinoHost", "cube.stl"));
            var mesh = new Rhino.Geometry.Mesh();
            // Only Z changes, to z + Z * height / 10. With height 20 and z 0, a vertex at Z 10
            // goes to 20. With height 10 and z 5, Z 0 goes to 5 and Z 10 goes to 15.
            foreach (var v in cube.Vertices) mesh.Vertices.Add(v.X, v.Y, z + v.Z * height / 10);
            mesh.Faces.AddRange(cube.Faces);
            RhinoDoc.ActiveDoc.Objects.AddMesh(mesh);
            // Counts all objects and subtracts one, which is the newest object's number when it
            // enumerates last. With two objects before the call, the new mesh is number 2.
            return RhinoDoc.ActiveDoc.Objects.FindByFilter(new Rhino.DocObjects.ObjectEnumeratorSettings()).Length - 1;
        }

        /// <summary>
        /// The first ".." drops the assembly's file name, so this is the folder five levels above
        /// the one that holds the test assembly.
        /// </summary>
        public static string Root => Path.GetFullPath(Path.Combine(typeof(Host).Assembly.Location, "../../../../../.."));

        /// <summary>
        /// Quit and About are searched along with Items, and submenus are flattened one level only.
        /// First throws if no item has the text.
        /// </summary>
        public static void Menu(Window window, string text) =>
            window.Menu.Items.Concat(new[] { window.Menu.QuitItem, window.Menu.AboutItem }).SelectMany(i => i is SubMenuItem s ? s.Items.AsEnumerable() : new[] { i })
                .First(i => i.Text == text).PerformClick();

        public static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);

        public static void InCulture(string name, Action action)
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(name);
            try { action(); } finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Polls up to 200 times, 50 ms apart, about ten seconds in all. It returns quietly on
            // timeout, so callers assert the condition afterwards.
            for (var i = 0; i < 200 && !condition(); i++) System.Threading.Thread.Sleep(50);
        }
    }
}
