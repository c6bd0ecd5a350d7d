// Stand-in for RhinoCommon's Rhino.Geometry: real vector, box and mesh arithmetic; breps are plain
// records of what they were made from, meshed as coarse closed solids.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public struct Point3d
    {
        public double X, Y, Z;
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public double DistanceTo(Point3d p) => (this - p).Length;
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator +(Point3d a, Vector3d v) => new Point3d(a.X + v.X, a.Y + v.Y, a.Z + v.Z);
        public override string ToString() => $"{X},{Y},{Z}";
    }

    public struct Vector3d
    {
        public double X, Y, Z;
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Vector3d Zero => new Vector3d(0, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public static Vector3d operator *(Vector3d v, double t) => new Vector3d(v.X * t, v.Y * t, v.Z * t);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d Cross(Vector3d a, Vector3d b) => new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        public static double Dot(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public Vector3d Unit() => Length > 0 ? this * (1 / Length) : this;
        public static double VectorAngle(Vector3d a, Vector3d b)
        {
            if (a.Length == 0 || b.Length == 0) return double.NaN;
            return Math.Acos(Math.Max(-1, Math.Min(1, Dot(a.Unit(), b.Unit()))));
        }
    }

    public struct Plane
    {
        /// <summary>
        /// WorldXY is an empty struct here with no origin or axes, unlike Rhino's plane at the
        /// origin with x, y and z axes.
        /// </summary>
        public static Plane WorldXY => new Plane();
    }

    public struct BoundingBox
    {
        public Point3d Min, Max;
        public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }
        public static BoundingBox Empty => new BoundingBox(new Point3d(1, 1, 1), new Point3d(-1, -1, -1));
        public bool IsValid => Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;

        public void Union(BoundingBox other)
        {
            if (!other.IsValid) return;
            if (!IsValid) { this = other; return; }
            Min = new Point3d(Math.Min(Min.X, other.Min.X), Math.Min(Min.Y, other.Min.Y), Math.Min(Min.Z, other.Min.Z));
            Max = new Point3d(Math.Max(Max.X, other.Max.X), Math.Max(Max.Y, other.Max.Y), Math.Max(Max.Z, other.Max.Z));
        }

        public void Inflate(double x, double y, double z)
        {
            Min = new Point3d(Min.X - x, Min.Y - y, Min.Z - z);
            Max = new Point3d(Max.X + x, Max.Y + y, Max.Z + z);
        }

        public Point3d Corner(bool minX, bool minY, bool minZ) =>
            new Point3d(minX ? Min.X : Max.X, minY ? Min.Y : Max.Y, minZ ? Min.Z : Max.Z);

        internal static BoundingBox FromPoints(IEnumerable<Point3d> points)
        {
            var box = Empty;
            foreach (var p in points) box.Union(new BoundingBox(p, p));
            return box;
        }
    }

    public struct Line
    {
        public Point3d From, To;
        public Line(Point3d from, Point3d to) { From = from; To = to; }
        public Line(Point3d start, Vector3d direction, double length) { From = start; To = start + direction.Unit() * length; }
        public double FromX => From.X;
        public double FromY => From.Y;
        public double ToZ => To.Z;
        public Vector3d Direction => To - From;
        public NurbsCurve ToNurbsCurve() => new NurbsCurve { Start = From, End = To };
    }

    public struct Circle
    {
        Point3d center; double radius;
        public Circle(Point3d center, double radius) { this.center = center; this.radius = radius; }
        /// <summary>
        /// A circle keeps its centre as both ends plus its radius, so PointAtEnd gives the centre,
        /// not a point on the circle as in Rhino.
        /// </summary>
        public NurbsCurve ToNurbsCurve() => new NurbsCurve { Start = center, End = center, Radius = radius };
    }

    public struct Sphere
    {
        Point3d center; double radius;
        public Sphere(Point3d center, double radius) { this.center = center; this.radius = radius; }
        /// <summary>
        /// Becomes a square prism, not a sphere: radius 1 at the origin gives a 2 by 2 by 2 box
        /// from z -1 to 1 with volume 8, where a true sphere has about 4.19.
        /// </summary>
        public Brep ToBrep() => new Brep(Mesh.Solid(center + new Vector3d(0, 0, -radius), center + new Vector3d(0, 0, radius), radius, radius));
    }

    /// <summary>A curve kept as its ends (a line) or its centre and radius (a circle).</summary>
    public class Curve : GeometryBase
    {
        internal Point3d Start, End;
        internal double Radius;
        public Point3d PointAtEnd => End;
        /// <summary>
        /// Always returns no curves, whereas Rhino returns the projection onto the mesh.
        /// </summary>
        public static Curve[] ProjectToMesh(Curve curve, Mesh mesh, Vector3d direction, double tolerance) => new Curve[0];
        public override BoundingBox GetBoundingBox(Plane plane)
        {
            var box = BoundingBox.FromPoints(new[] { Start, End });
            // A circle's box grows by the radius in x and y only, whatever plane the circle lies
            // in.
            box.Inflate(Radius, Radius, 0);
            return box;
        }
    }

    public class NurbsCurve : Curve { }

    public abstract class GeometryBase
    {
        public abstract BoundingBox GetBoundingBox(Plane plane);
    }

    public enum PipeCapMode { None, Flat, Round }
    public enum ExtrudeCornerType { None, Sharp, Round, Smooth, Chamfer }

    /// <summary>A brep that keeps the coarse closed mesh of the solid it was made from.</summary>
    public class Brep : GeometryBase
    {
        internal Mesh Shape;
        internal Brep(Mesh shape) { Shape = shape; }
        public override BoundingBox GetBoundingBox(Plane plane) => Shape.GetBoundingBox(true);
        public Brep CapPlanarHoles(double tolerance) => this;

        /// <summary>
        /// Only a brep passes; Rhino also converts extrusions and surfaces, which give null here.
        /// </summary>
        public static Brep TryConvertBrep(GeometryBase geometry) => geometry as Brep;

        public static Brep[] CreatePipe(Curve rail, IEnumerable<double> railRadiiParameters, IEnumerable<double> radii, bool localBlending, PipeCapMode cap, bool fitRail, double absoluteTolerance, double angleToleranceRadians)
        {
            var r = radii.ToList();
            // Only the rail's ends and the first and last radius are used, giving a straight
            // square prism even for a curved rail; the parameters, caps and tolerances are
            // ignored.
            return new[] { new Brep(Mesh.Solid(rail.Start, rail.End, r.First(), r.Last())) };
        }

        public static Brep[] CreateFromTaperedExtrude(Curve curveToExtrude, double distance, Vector3d direction, Point3d basePoint, double draftAngleRadians, ExtrudeCornerType cornerType)
        {
            var top = curveToExtrude.Start + direction.Unit() * distance;
            // Example: radius 2, distance 1 and a 45 degree draft give a top half-width of 2 - 1 *
            // tan 45 = 1; a negative result is clamped to 0.
            var topRadius = Math.Max(0, curveToExtrude.Radius - distance * Math.Tan(draftAngleRadians));
            return new[] { new Brep(Mesh.Solid(curveToExtrude.Start, top, curveToExtrude.Radius, topRadius)) };
        }
    }

    public class MeshingParameters
    {
        public static MeshingParameters Default => new MeshingParameters();
        public static MeshingParameters Minimal => new MeshingParameters();
    }

    public struct MeshFace
    {
        public int A, B, C;
        public MeshFace(int a, int b, int c) { A = a; B = b; C = c; }
    }

    public class MeshVertexList : List<Point3d>
    {
        public int Add(double x, double y, double z) { Add(new Point3d(x, y, z)); return Count - 1; }
    }

    public class MeshFaceList : List<MeshFace>
    {
        public int AddFace(int a, int b, int c) { Add(new MeshFace(a, b, c)); return Count - 1; }
    }

    public class MeshPoint
    {
        public Point3d Point { get; internal set; }
        internal int VertexIndex;
    }

    /// <summary>A triangle mesh.</summary>
    public class Mesh : GeometryBase
    {
        public MeshVertexList Vertices { get; } = new MeshVertexList();
        public MeshFaceList Faces { get; } = new MeshFaceList();

        public void Append(Mesh other)
        {
            var offset = Vertices.Count;
            Vertices.AddRange(other.Vertices);
            foreach (var f in other.Faces) Faces.AddFace(f.A + offset, f.B + offset, f.C + offset);
        }

        public BoundingBox GetBoundingBox(bool accurate) => BoundingBox.FromPoints(Vertices);
        public override BoundingBox GetBoundingBox(Plane plane) => GetBoundingBox(true);

        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
        {
            var mesh = new Mesh();
            mesh.Append(brep.Shape);
            return new[] { mesh };
        }

        /// <summary>The vertex nearest to the point, or null when it is farther than maximumDistance (0: no limit).</summary>
        public MeshPoint ClosestMeshPoint(Point3d testPoint, double maximumDistance)
        {
            if (Vertices.Count == 0) return null;
            var index = Enumerable.Range(0, Vertices.Count).OrderBy(i => Vertices[i].DistanceTo(testPoint)).First();
            if (maximumDistance > 0 && Vertices[index].DistanceTo(testPoint) > maximumDistance) return null;
            return new MeshPoint { Point = Vertices[index], VertexIndex = index };
        }

        /// <summary>The mean of the normals of the faces around the point's vertex.</summary>
        public Vector3d NormalAt(MeshPoint meshPoint)
        {
            var sum = Vector3d.Zero;
            foreach (var f in Faces.Where(f => f.A == meshPoint.VertexIndex || f.B == meshPoint.VertexIndex || f.C == meshPoint.VertexIndex))
                sum = sum + Vector3d.Cross(Vertices[f.B] - Vertices[f.A], Vertices[f.C] - Vertices[f.A]).Unit();
            return sum.Unit();
        }

        /// <summary>A closed square prism from a to b, with half-widths ra at a and rb at b.</summary>
        internal static Mesh Solid(Point3d a, Point3d b, double ra, double rb)
        {
            var axis = (b - a).Unit();
            if (axis.Length == 0) axis = Vector3d.ZAxis;
            var u = Vector3d.Cross(axis, Math.Abs(axis.Z) < 0.9 ? Vector3d.ZAxis : new Vector3d(1, 0, 0)).Unit();
            var v = Vector3d.Cross(axis, u);
            var mesh = new Mesh();
            foreach (var (p, r) in new[] { (a, ra), (b, rb) })
                foreach (var (s, t) in new[] { (-1, -1), (1, -1), (1, 1), (-1, 1) })
                    mesh.Vertices.Add(p + u * (s * r) + v * (t * r));
            int[][] quads = { new[] { 3, 2, 1, 0 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 } };
            foreach (var q in quads)
            {
                mesh.Faces.AddFace(q[0], q[1], q[2]);
                mesh.Faces.AddFace(q[0], q[2], q[3]);
            }
            return mesh;
        }
    }

    public class VolumeMassProperties
    {
        public double Volume { get; private set; }

        /// <summary>The signed sum of the tetrahedra from the origin to each triangle of a closed mesh.</summary>
        public static VolumeMassProperties Compute(Mesh mesh)
        {
            if (mesh == null || mesh.Faces.Count == 0) return null;
            double volume = 0;
            foreach (var f in mesh.Faces)
            {
                Vector3d a = mesh.Vertices[f.A] - Point3d.Origin, b = mesh.Vertices[f.B] - Point3d.Origin, c = mesh.Vertices[f.C] - Point3d.Origin;
                volume += Vector3d.Dot(a, Vector3d.Cross(b, c)) / 6.0;
            }
            return new VolumeMassProperties { Volume = volume };
        }
    }
}
