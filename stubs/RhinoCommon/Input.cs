// Stand-in for RhinoCommon's Rhino.Input: Rhino's command line is the console. Objects are picked
// by their number in the object table (from 0), points typed as x,y,z; an empty line or the end
// of input cancels.
using System;
using System.Globalization;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input
{
    public enum GetResult { NoResult = 0, Cancel = 1, Nothing = 2, Point = 7, Object = 12 }

    public static class RhinoGet
    {
        internal static string Prompt(string prompt)
        {
            Console.WriteLine(prompt);
            var line = Console.In.ReadLine();
            return string.IsNullOrWhiteSpace(line) ? null : line;
        }

        internal static ObjRef[] ReadObjects(string prompt)
        {
            var line = Prompt(prompt);
            var table = RhinoDoc.ActiveDoc.Objects.All;
            return line?.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.TryParse(s, out var i) ? i : -1).Where(i => i >= 0 && i < table.Count).Select(i => new ObjRef(table[i])).ToArray();
        }

        public static Result GetOneObject(string prompt, bool acceptNothing, ObjectType filter, out ObjRef rhObject)
        {
            // acceptNothing is ignored; the first listed object that matches the filter is taken.
            rhObject = ReadObjects(prompt)?.FirstOrDefault(o => (o.Object().ObjectType & filter) != 0);
            return rhObject == null ? Result.Cancel : Result.Success;
        }
    }
}

namespace Rhino.Input.Custom
{
    public class GetObject
    {
        string prompt = "Select objects";
        ObjRef[] objects = new ObjRef[0];
        public ObjectType GeometryFilter { get; set; }
        public bool GroupSelect { get; set; }
        public void SetCommandPrompt(string prompt) => this.prompt = prompt;

        /// <summary>
        /// Minimum and maximum counts and GroupSelect are ignored; every listed number that matches
        /// the filter is taken.
        /// </summary>
        public GetResult GetMultiple(int minimumNumber, int maximumNumber)
        {
            var picked = RhinoGet.ReadObjects(prompt);
            if (picked == null) return GetResult.Cancel;
            objects = picked.Where(o => GeometryFilter == ObjectType.None || (o.Object().ObjectType & GeometryFilter) != 0).ToArray();
            return objects.Length > 0 ? GetResult.Object : GetResult.Nothing;
        }

        public ObjRef[] Objects() => objects;
    }

    public class GetPointDrawEventArgs : EventArgs
    {
        internal GetPointDrawEventArgs(Point3d point) { CurrentPoint = point; }
        public Point3d CurrentPoint { get; }
    }

    public class GetPoint
    {
        string prompt = "Pick a point";
        Mesh constraint;
        Point3d point;
        Result result = Result.Nothing;
        public bool FullFrameRedrawDuringGet { get; set; }
        public event EventHandler<GetPointDrawEventArgs> DynamicDraw;
        public void SetCommandPrompt(string prompt) => this.prompt = prompt;
        /// <summary>
        /// Off-object picking is not honoured: Get moves each typed point to the mesh's nearest
        /// vertex.
        /// </summary>
        public bool Constrain(Mesh mesh, bool allowPickingPointOffObject) { constraint = mesh; return true; }
        public Point3d Point() => point;
        public Result CommandResult() => result;

        public GetResult Get()
        {
            var line = RhinoGet.Prompt(prompt);
            if (line == null)
            {
                result = Result.Cancel;
                return GetResult.Cancel;
            }
            var xyz = line.Split(',').Select(s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : double.NaN).ToArray();
            if (xyz.Length != 3 || xyz.Any(double.IsNaN))
            {
                result = Result.Cancel;
                return GetResult.Cancel;
            }
            point = new Point3d(xyz[0], xyz[1], xyz[2]);
            if (constraint != null) point = constraint.ClosestMeshPoint(point, 0).Point;
            // DynamicDraw runs once for the final point, not repeatedly as the cursor moves as in
            // Rhino.
            DynamicDraw?.Invoke(this, new GetPointDrawEventArgs(point));
            result = Result.Success;
            return GetResult.Point;
        }
    }
}
