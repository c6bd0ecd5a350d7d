// Stand-in for RhinoCommon's document, application and command classes: an in-memory object
// table and view table, and Rhino's command line as the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino
{
    public class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; } = new RhinoDoc();
        public ObjectTable Objects { get; } = new ObjectTable();
        public ViewTable Views { get; } = new ViewTable();

        /// <summary>Writes a plain text file listing the document's objects.</summary>
        public bool WriteFile(string path, FileIO.FileWriteOptions options)
        {
            // Objects are listed one per line as id and type whatever the path's extension, and
            // the options are ignored, whereas Rhino writes the file format that the extension
            // names.
            File.WriteAllLines(path, Objects.All.Select(o => $"{o.Id} {o.ObjectType}"));
            return true;
        }
    }

    public static class RhinoApp
    {
        public static void WriteLine(string message) => Console.WriteLine(message);

        /// <summary>Runs a command by its English name; "-_Export "path.stl"" writes the selected meshes as ASCII STL.</summary>
        public static bool RunScript(string script, bool echo)
        {
            script = script.Trim();
            if (script.StartsWith("-_Export "))
            {
                var path = script.Split('"')[1];
                var meshes = RhinoDoc.ActiveDoc.Objects.All.Where(o => o.IsSelected).SelectMany(o => o.GetMeshes(MeshType.Any));
                using (var w = new StreamWriter(path))
                {
                    w.WriteLine("solid export");
                    foreach (var m in meshes)
                        foreach (var f in m.Faces)
                        {
                            // Every facet normal is written as 0 0 0 rather than computed from the
                            // triangle.
                            w.WriteLine(" facet normal 0 0 0\n  outer loop");
                            foreach (var p in new[] { m.Vertices[f.A], m.Vertices[f.B], m.Vertices[f.C] })
                                w.WriteLine(string.Format(CultureInfo.InvariantCulture, "   vertex {0} {1} {2}", p.X, p.Y, p.Z));
                            w.WriteLine("  endloop\n endfacet");
                        }
                    w.WriteLine("endsolid export");
                }
                return true;
            }
            // The whole trimmed script must equal a command's name, so a script with arguments or
            // with several commands finds none, unlike Rhino, which runs it as a macro.
            var command = Command.Registered.FirstOrDefault(c => c.EnglishName == script.TrimStart('-', '_'));
            if (command == null)
            {
                WriteLine("Unknown command: " + script);
                return false;
            }
            if (echo) WriteLine("Command: " + command.EnglishName);
            command.Run(RhinoDoc.ActiveDoc, RunMode.Interactive);
            return true;
        }
    }

    public static class RhinoMath
    {
        public static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
        public static double ToDegrees(double radians) => radians * 180.0 / Math.PI;
    }
}

namespace Rhino.FileIO
{
    public class FileWriteOptions
    {
        public bool SuppressDialogBoxes { get; set; }
    }
}

namespace Rhino.Commands
{
    public enum Result { Success = 0, Cancel = 1, Nothing = 2, Failure = 3 }
    public enum RunMode { Interactive = 0, Scripted = 1 }

    /// <summary>A command; each one made registers itself under its English name.</summary>
    public abstract class Command
    {
        internal static readonly List<Command> Registered = new List<Command>();
        protected Command() { Registered.Add(this); }
        public abstract string EnglishName { get; }
        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);
        internal Result Run(RhinoDoc doc, RunMode mode) => RunCommand(doc, mode);
    }
}

namespace Rhino.PlugIns
{
    public enum LoadReturnCode { Success = 0, ErrorShowDialog = 1, ErrorNoDialog = 2 }

    public abstract class PlugIn
    {
        protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;
    }
}

namespace Rhino.DocObjects
{
    [Flags]
    public enum ObjectType : uint
    {
        None = 0, Point = 1, Curve = 4, Surface = 8, Brep = 0x10, Mesh = 0x20,
        InstanceDefinition = 0x800, InstanceReference = 0x1000, PolysrfFilter = 0x200000,
    }

    public enum MeshType { Default = 0, Render = 1, Analysis = 2, Preview = 3, Any = 4 }

    public class ObjectEnumeratorSettings
    {
        public bool NormalObjects { get; set; } = true;
        public bool LockedObjects { get; set; } = true;
        public bool HiddenObjects { get; set; }
        public bool ActiveObjects { get; set; } = true;
        public bool ReferenceObjects { get; set; } = true;
    }

    public class RhinoObject
    {
        internal bool IsSelected, IsHidden;
        public Guid Id { get; } = Guid.NewGuid();
        public GeometryBase Geometry { get; internal set; }
        /// <summary>
        /// Any geometry that is neither a mesh nor a brep reports Curve here.
        /// </summary>
        public ObjectType ObjectType => Geometry is Mesh ? ObjectType.Mesh : Geometry is Brep ? ObjectType.Brep : ObjectType.Curve;

        public Mesh[] GetMeshes(MeshType meshType) =>
            Geometry is Mesh mesh ? new[] { mesh } : Geometry is Brep brep ? Mesh.CreateFromBrep(brep, MeshingParameters.Default) : new Mesh[0];
    }

    public class ObjRef
    {
        readonly RhinoObject rhinoObject;
        internal ObjRef(RhinoObject rhinoObject) { this.rhinoObject = rhinoObject; }
        public RhinoObject Object() => rhinoObject;
        public Mesh Mesh() => rhinoObject.Geometry as Mesh;
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable
    {
        internal readonly List<RhinoObject> All = new List<RhinoObject>();

        RhinoObject Find(Guid id) => All.FirstOrDefault(o => o.Id == id);

        public Guid AddMesh(Mesh mesh)
        {
            var o = new RhinoObject { Geometry = mesh };
            All.Add(o);
            return o.Id;
        }

        public int UnselectAll()
        {
            var count = All.Count(o => o.IsSelected);
            All.ForEach(o => o.IsSelected = false);
            return count;
        }

        public bool Select(Guid objectId)
        {
            var o = Find(objectId);
            if (o == null) return false;
            o.IsSelected = true;
            return true;
        }

        public bool Hide(Guid objectId, bool ignoreLayerMode) => SetHidden(objectId, true);
        public bool Show(Guid objectId, bool ignoreLayerMode) => SetHidden(objectId, false);

        bool SetHidden(Guid objectId, bool hidden)
        {
            var o = Find(objectId);
            if (o == null) return false;
            o.IsHidden = hidden;
            return true;
        }

        /// <summary>
        /// Only hidden versus normal is checked; the locked, active and reference settings are
        /// ignored.
        /// </summary>
        public RhinoObject[] FindByFilter(ObjectEnumeratorSettings settings) =>
            All.Where(o => o.IsHidden ? settings.HiddenObjects : settings.NormalObjects).ToArray();
    }
}
