/*
 * Places supports on a mesh interactively. Once a mesh is chosen, a GetPoint confined to it runs
 * in a loop. On each cursor move the handler takes the mesh normal at the cursor and builds a
 * preview with SupportTypes.NormalSupport. It also builds a waterline at the cursor height and
 * passes both to PrivivelConduit's static properties. Each accepted pick adds the current preview
 * mesh to the document; cancelling ends the loop and disables the conduit. SupportTypes reads Base
 * from this class.
 */
using ElleVel.Classes;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Linq;

namespace ElleVel.ToolForms
{
    public static class SupportNormal
    {

        public static double topDiameter = 0.3;
        public static double strutLength = 3.0;
        public static double bottomDiameter = 0.45;
        public static string RB = "N";
        
        public static Point3d point = Point3d.Origin;
        public static Vector3d Dir = Vector3d.Zero;
        public static Mesh Support = new Mesh();

        public static MeshPoint meshPoint;
        
        public static Curve[] Waterline = null;
        public static bool Base = true;

        public static void Support_Normal()
        {

            ObjRef objrefmesh;
            if (Rhino.Commands.Result.Success != RhinoGet.GetOneObject("Select mesh", false, ObjectType.Mesh, out objrefmesh))
                return;
            Mesh Meshpart = objrefmesh.Mesh();
            if (null == Meshpart)
                return;

            BoundingBox b = Meshpart.GetBoundingBox(true);
            // Only X and Y of these corners are used, to span the box diagonal at the cursor
            // height. For example, a box from (0,0,0) to (10,4,6) with the cursor at z 2 gives a
            // line from (0,0,2) to (10,4,2).
            Point3d minp = b.Corner(true, true, false);
            Point3d maxp = b.Corner(false, false, false);



            PrivivelConduit Conduitpart = new PrivivelConduit();
            RhinoDoc.ActiveDoc.Objects.UnselectAll();
            RhinoDoc.ActiveDoc.Views.Redraw();

            GetPoint gp = new GetPoint();
            gp.SetCommandPrompt("Pick point on mesh");
            gp.Constrain(Meshpart, false);
            gp.FullFrameRedrawDuringGet = true;
            RhinoDoc.ActiveDoc.Views.Redraw();
            Conduitpart.Enabled = true;
            while (true)
            {
                point = gp.Point();

                gp.DynamicDraw += delegate (object sender, GetPointDrawEventArgs e)
                {
                    point = e.CurrentPoint;
                    // The closest-point search tolerance is 0.01; a miss gives null meshPoint and
                    // NormalAt fails.
                    meshPoint = Meshpart.ClosestMeshPoint(point, 0.01);
                    Dir = Meshpart.NormalAt(meshPoint);
                    // The diagonal is projected onto the mesh along +Y with tolerance 0.1. The
                    // result can be empty, which leaves an empty curve list to draw.
                    Waterline = Curve.ProjectToMesh(new Line(new Point3d(minp.X, minp.Y, point.Z), new Point3d(maxp.X, maxp.Y, point.Z)).ToNurbsCurve(), Meshpart, Vector3d.YAxis, 0.1);

                    PrivivelConduit.ConduitMesh = SupportTypes.NormalSupport(point, Dir, topDiameter, bottomDiameter, strutLength);
                    PrivivelConduit.ConduitCurveList = Waterline.ToList();
                };



                gp.Get();
                if (gp.CommandResult() != Rhino.Commands.Result.Success)
                {
                    Conduitpart.Enabled = false;
                    return;
                }

                // The mesh added is the preview from the last cursor move, not one rebuilt at the
                // picked point.
                if (PrivivelConduit.ConduitMesh != null)
                {
                    RhinoDoc.ActiveDoc.Objects.AddMesh(PrivivelConduit.ConduitMesh);
                }
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
        }

    }
}
