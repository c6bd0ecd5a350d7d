/*
 * Builds support geometry from Rhino primitives. BaseSupport returns a pipe whose radius goes from
 * TopDiameter at rail parameter 0 to BottomDiameter at parameter 1. NormalSupport meshes a ball at
 * the point, a tapered strut along Dir, a vertical post up to the strut end and, when
 * SupportNormal.Base is set, a draft-sided foot. All parts use minimal meshing parameters and are
 * appended into one mesh.
 */
using Rhino;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace ElleVel.ToolForms
{
    public class SupportTypes
    {
        public static double topDiameter { get; set; }
        public static double bottomDiameter { get; set; }
        public static Vector3d olddir { get; set; }

        public static Brep BaseSupport(Curve curve,double TopDiameter,double BottomDiameter)
        {
            List<double> d = new List<double>() { TopDiameter, BottomDiameter };
            List<double> t = new List<double>() { 0.0, 1.0 };
            // Only the first brep is returned; if no pipe can be built, the index throws.
            return Brep.CreatePipe(curve, t, d, false, PipeCapMode.Round, false, 0.1, RhinoMath.ToRadians(1))[0];
        }
        public static Mesh NormalSupport(Point3d point, Vector3d Dir, double topDiameter, double bottomDiameter, double strutLength)
        {
            // The strut runs from the picked point along the normal for strutLength units, e.g.
            // point (0,0,5), Dir (0,0,-1), strutLength 3 ends at (0,0,2).
            var newLine = new Line(point, Dir, strutLength);
            var baseMvec = new Line(newLine.To, new Point3d(newLine.FromX, newLine.FromY, newLine.ToZ));
            Vector3d VecA = newLine.Direction;
            double result = RhinoMath.ToDegrees( Vector3d.VectorAngle(baseMvec.Direction, VecA));
            Sphere ball = new Sphere(point, topDiameter);

            Mesh[] ballMeshes = Mesh.CreateFromBrep(ball.ToBrep(), MeshingParameters.Minimal);
            Line strutLine = new Line(point, Dir, strutLength);
            var strutCurve = strutLine.ToNurbsCurve();

            // With the defaults 0.3 and 0.45, the strut radius goes from 0.24 at the picked point
            // to 0.4275 at its far end.
            Mesh[] strutMeshes = Mesh.CreateFromBrep(
                Brep.CreatePipe(
                    strutCurve,
                    new List<double>() { 0, 1 },
                    new List<double>() { topDiameter * 0.8, bottomDiameter * 0.95 },
                    false,
                    PipeCapMode.Round,
                    false,
                    0.1,
                    RhinoMath.ToRadians(1)
                    )[0], MeshingParameters.Minimal);

            // With Base set, the post starts at height bottomDiameter instead of 0. With the
            // default 0.45, that is inside the 0.55-high foot.
            double postStartHeight = 0;
            if (SupportNormal.Base)
            {
                postStartHeight = bottomDiameter;
            }
            // The foot is a circle on z 0 under the strut end, with radius three times
            // bottomDiameter (1.35 for 0.45). It is extruded 0.55 up Z with a 30 degree draft and
            // capped. It is built in every case but appended only when Base is set.
            var baseOutline = new Circle(new Point3d(strutCurve.PointAtEnd.X, strutCurve.PointAtEnd.Y, 0), bottomDiameter * 3).ToNurbsCurve();
            var baseMeshes = Mesh.CreateFromBrep(
                Brep.CreateFromTaperedExtrude(
                    baseOutline,
                    0.55,
                    Vector3d.ZAxis,
                    new Point3d(strutCurve.PointAtEnd.X, strutCurve.PointAtEnd.Y, 0),
                    RhinoMath.ToRadians(30),
                    ExtrudeCornerType.Round
                    )[0].CapPlanarHoles(0.1), MeshingParameters.Minimal);
            // The post runs straight from below the strut end up to it, with constant radius and
            // flat caps. A strut end at exactly postStartHeight gives a zero-length rail, and the
            // pipe below cannot be built.
            var postLine = new Line(new Point3d(strutCurve.PointAtEnd.X, strutCurve.PointAtEnd.Y, 0 + postStartHeight), strutCurve.PointAtEnd);


            var postMeshes = Mesh.CreateFromBrep(
                Brep.CreatePipe(
                    postLine.ToNurbsCurve(),
                    new List<double>() { 0, 1 },
                    new List<double>() { bottomDiameter, bottomDiameter },
                    false,
                    PipeCapMode.Flat,
                    false,
                    0.1,
                    RhinoMath.ToRadians(1)
                    )[0], MeshingParameters.Minimal);
            Mesh newmesh = new Mesh();
            foreach (var part in ballMeshes)
            {
                newmesh.Append(part);
            }
            foreach (var part in strutMeshes)
            {
                newmesh.Append(part);
            }
            foreach (var part in postMeshes)
            {
                newmesh.Append(part);
            }
            if (SupportNormal.Base)
            {
                foreach (var part in baseMeshes)
                {
                    newmesh.Append(part);
                }
            }
            return newmesh;
       
        }

    }
}
