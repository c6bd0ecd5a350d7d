/*
 * Draws whatever mesh and curve geometry is held in its static properties, before Rhino draws the
 * document objects: meshes as AntiqueWhite wireframes and curves in AntiqueWhite. Because the
 * properties are static, every instance shows the same geometry. Callers change the preview by
 * assigning them and redrawing.
 */
using Rhino.Display;
using Rhino.Geometry;
using System.Collections.Generic;

namespace ElleVel.ToolForms
{
    public class PrivivelConduit : DisplayConduit
    {
        public static Mesh ConduitMesh { get; set; }
        public static List<Mesh> ConduitMeshList { get; set; }

        public static Curve ConduitCurve { get; set; }
        public static List<Curve> ConduitCurveList { get; set; }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            base.CalculateBoundingBox(e);
            // Widening the box to the whole view frustum keeps preview geometry from being clipped
            // by the near and far planes, which Rhino derives from the boxes that conduits report.
            e.IncludeBoundingBox(e.Display.Viewport.GetFrustumBoundingBox());
        }

        protected override void PreDrawObjects(DrawEventArgs e)
        {
            base.DrawOverlay(e);

            if (ConduitMesh != null)
            {
                e.Display.DrawMeshWires(ConduitMesh, System.Drawing.Color.AntiqueWhite);
            }
            if (ConduitMeshList != null)
            {
                foreach (Mesh mesh in ConduitMeshList)
                {
                    e.Display.DrawMeshWires(mesh, System.Drawing.Color.AntiqueWhite);
                }
            }
            if (ConduitCurve != null)
            {
                e.Display.DrawCurve(ConduitCurve, System.Drawing.Color.AntiqueWhite);
            }
            if (ConduitCurveList != null)
            {
                foreach (Curve curve in ConduitCurveList)
                {
                    e.Display.DrawCurve(curve, System.Drawing.Color.AntiqueWhite);
                }
            }
        }
    }
}
