/*
 * Rhino helpers for the parts of an order. They let the user pick geometry, turn the picked
 * objects into meshes and sum their volume, export the objects to an STL file, and render them
 * alone into a 600 by 600 bitmap that can carry a text note. GetGeometry supplies the object lists
 * that the other methods take. GetMeshesFromGeometry produces meshes that GetVolume can measure,
 * and GetImageFromViewPort uses BoundingBoxFromObjects to frame its capture. Several methods
 * change the active document's selection or visibility as a side effect.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using System.Linq;
using ElleVel;
using ElleVel.Classes.Utils;
using Rhino.Display;
using Rhino.DocObjects;
using System.Drawing;
using Rhino.Input.Custom;
using Rhino.Input;

namespace ElleVel.Classes
{
    public static class GeometryHandler
    {
        /// <summary>
        /// Meshes for which VolumeMassProperties.Compute returns null add nothing, so an empty list
        /// gives 0.0.
        /// </summary>
        public static double GetVolume(List<Mesh> Part)
        {
            var volume = 0.0;
            foreach (Mesh item in Part)
            {
                var MassProperties = VolumeMassProperties.Compute(item);
                if (MassProperties != null)
                {
                    volume += MassProperties.Volume;
                }
            }
            return volume;
        }

        public static Eto.Drawing.Bitmap GetImageFromViewPort(List<RhinoObject> ObjectSelection)
        {
            // The new view copies the camera position and direction of the first standard view, so
            // the capture is taken from that view's angle.
            var views = Rhino.RhinoDoc.ActiveDoc.Views.GetViewList(true, false);
            var normal = views[0].ActiveViewport.CameraDirection;
            var cam_loc = views[0].ActiveViewport.CameraLocation;

            var CaptureSize = new System.Drawing.Size(600, 600);
            Rectangle rectangle = new Rectangle(0, 0, 600, 600);

            // A temporary 600 by 600 view in Rendered mode, closed again before the method
            // returns.
            var view = Rhino.RhinoDoc.ActiveDoc.Views.Add("PartCaptureWindow", DefinedViewportProjection.Perspective, rectangle, true);
            var vieport = view.ActiveViewport;
            vieport.SetCameraLocation(cam_loc, false);
            vieport.SetCameraDirection(normal, false);
            vieport.DisplayMode = DisplayModeDescription.FindByName("Rendered");

            BoundingBox box = BoundingBoxFromObjects(ObjectSelection);

            // Each side of the box is pushed out by 1% of that axis's extent, so a box 20 wide
            // becomes 20.4 wide, which leaves a small margin around the parts in the zoom.
            var inflate_ratio = 0.01;
            var x_inflate = (box.Max.X - box.Min.X) * inflate_ratio;
            var y_inflate = (box.Max.Y - box.Min.Y) * inflate_ratio;
            var z_inflate = (box.Max.Z - box.Min.Z) * inflate_ratio;
            box.Inflate(x_inflate, y_inflate, z_inflate);

            vieport.ZoomBoundingBox(box);
            Rhino.RhinoDoc.ActiveDoc.Objects.UnselectAll();

            ObjectEnumeratorSettings setting = new ObjectEnumeratorSettings()
            {
                NormalObjects = true,
                LockedObjects = true,
                HiddenObjects = false,
                ActiveObjects = true,
                ReferenceObjects = true
            };
            // Only objects that are visible now are collected, so objects hidden beforehand stay
            // hidden after the capture.
            RhinoObject[] objects = Rhino.RhinoDoc.ActiveDoc.Objects.FindByFilter(setting);
            foreach (var item in objects)
            {
                Rhino.RhinoDoc.ActiveDoc.Objects.Hide(item.Id, true);
            }
            // These are shown after the hide pass, so the selected objects are the only ones
            // drawn.
            foreach (var item in ObjectSelection)
            {
                Rhino.RhinoDoc.ActiveDoc.Objects.Show(item.Id, true);
            }
            Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
            var bitmap = view.CaptureToBitmap(CaptureSize, false, false, false).ToEtoBitmap(System.Drawing.Imaging.ImageFormat.Bmp);
            // Once the bitmap is taken, this brings back the objects hidden above.
            foreach (var item in objects)
            {
                Rhino.RhinoDoc.ActiveDoc.Objects.Show(item.Id, true);
            }
            view.Close();
            Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
            return bitmap;
        }

        public static BoundingBox BoundingBoxFromObjects(List<RhinoObject> ObjectSelection)
        {
            // The box starts empty and grows only by valid boxes.
            BoundingBox box = BoundingBox.Empty;
            foreach (var item in ObjectSelection)
            {
                var bbox = item.Geometry.GetBoundingBox(Plane.WorldXY);
                if (bbox.IsValid)
                {
                    box.Union(bbox);
                }
            }
            return box;
        }

        public static List<RhinoObject> GetGeometry()
        {
            List<RhinoObject> selection = new List<RhinoObject>();
            GetObject PartSelection = new GetObject();
            PartSelection.SetCommandPrompt("Select Geometry for this container.");
            PartSelection.GeometryFilter = ObjectType.Surface | ObjectType.Mesh | ObjectType.PolysrfFilter;
            PartSelection.GroupSelect = true;
            // The prompt repeats until objects are picked. Cancel returns null, and any other
            // result shows the prompt again.
            while (true)
            {
                GetResult res = PartSelection.GetMultiple(0, 0);
                if (res == GetResult.Object)
                    break;
                else if (res == GetResult.Cancel)
                    return null;
            }
            foreach (var item in PartSelection.Objects())
            {
                // Block definitions and block instances are left out of the selection.
                if (!(item.Object().ObjectType == ObjectType.InstanceDefinition || item.Object().ObjectType == ObjectType.InstanceReference))
                {
                    selection.Add(item.Object());
                }
            }
            return selection;
        }

        public static bool ExportSelectionToSTL(List<RhinoObject> ObjectSelection, string directory, string filename)
        {
            if (ObjectSelection != null)
            {
                Rhino.RhinoDoc.ActiveDoc.Objects.UnselectAll();
                foreach (RhinoObject item in ObjectSelection)
                {
                    Rhino.RhinoDoc.ActiveDoc.Objects.Select(item.Id);
                }
                // The path is quoted so that spaces survive the script parser, ".stl" is appended
                // to filename, and the two Enter presses accept the export options. The method
                // returns true whenever the list is non-null, whatever the script did.
                Rhino.RhinoApp.RunScript("-_Export \"" + System.IO.Path.Combine(directory, filename) + ".stl\" _Enter _Enter", true);
                Rhino.RhinoDoc.ActiveDoc.Objects.UnselectAll();
                return true;
            }
            return false;
        }

        public static List<Mesh> GetMeshesFromGeometry(List<RhinoObject> ObjectSelection)
        {
            List<Mesh> ListOfMeshes = new List<Mesh>();
            foreach (var item in ObjectSelection)
            {
                // Each object yields one combined mesh, so the output has one entry for each
                // object that is not a block.
                Mesh subMesh = new Mesh();
                if (!(item.ObjectType == ObjectType.InstanceDefinition || item.ObjectType == ObjectType.InstanceReference))
                {
                    if (item.ObjectType != ObjectType.Mesh)
                    {
                        // Surfaces and polysurfaces are converted to a Brep and meshed with
                        // default parameters, and the pieces are appended into subMesh.
                        var list_of_meshes = Mesh.CreateFromBrep(Brep.TryConvertBrep(item.Geometry), MeshingParameters.Default);
                        foreach (var mbit in list_of_meshes)
                        {
                            subMesh.Append(mbit);
                        }
                        ListOfMeshes.Add(subMesh);
                    }
                    else
                    {
                        var MeshObject = item.GetMeshes(MeshType.Any);
                        foreach (var m in MeshObject)
                        {
                            subMesh.Append(m);
                        }
                        ListOfMeshes.Add(subMesh);
                    }
                }
            }
            return ListOfMeshes;
        }

        public static Eto.Drawing.Bitmap AddNote(Eto.Drawing.Bitmap source, string Text, bool OnTop, int fontsize)
        {
            Eto.Drawing.PointF point = new();
            if (OnTop)
            {
                point = new Eto.Drawing.PointF(15, 15);
            }
            else
            {
                // With the 30-high strip drawn from point.Y - 5, the OnTop case covers y 10 to 40,
                // and this case covers y 260 to 290.
                point = new Eto.Drawing.PointF(5, 265);
            }
            // The source is scaled to 600 by 600 so that the fixed positions fit the capture size.
            Eto.Drawing.Bitmap bitmap = new Eto.Drawing.Bitmap(source, 600, 600);
            using (var g = new Eto.Drawing.Graphics(bitmap))
            {
                // The strip behind the note is filled with the colour of pixel (1,1), which is
                // taken as the background, at the note's height.
                Eto.Drawing.SolidBrush b = new(bitmap.GetPixel(1, 1));

                Eto.Drawing.Rectangle rectf = new(10, (int)point.Y - 5, 600, 30);

                g.FillRectangle(b, rectf);
                g.DrawText(new Eto.Drawing.Font("Arial", fontsize), Eto.Drawing.Brushes.Red, point, Text);
            }

            return bitmap;
        }
    }
}
