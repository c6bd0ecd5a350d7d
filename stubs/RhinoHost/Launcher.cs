// Stand-in for the Rhino program's start: makes the Eto application on the plain platform, loads
// the plug-in, imports ASCII STL models and runs each command name read from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino;
using Rhino.Commands;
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
            string line;
            while ((line = Console.ReadLine()) != null)
                try
                {
                    if (line.Trim().Length > 0) RhinoApp.RunScript(line, true);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Command failed: " + e);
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
