// Stand-in for RhinoCommon's Rhino.Display: views hold a camera and capture a plain picture;
// a redraw runs the enabled conduits with a pipeline that draws nothing.
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public enum DefinedViewportProjection { None = 0, Top = 1, Bottom = 2, Left = 3, Right = 4, Front = 5, Back = 6, Perspective = 7 }

    public class DisplayModeDescription
    {
        public string EnglishName { get; private set; }
        /// <summary>
        /// Any name gives a description in this stub, even a name no display mode has, unlike
        /// Rhino, which returns null for an unknown name.
        /// </summary>
        public static DisplayModeDescription FindByName(string englishName) => new DisplayModeDescription { EnglishName = englishName };
    }

    public class ViewTable
    {
        readonly List<RhinoView> views = new List<RhinoView> { new RhinoView(null) };

        public RhinoView[] GetViewList(bool includeStandardViews, bool includePageViews) => views.ToArray();

        public RhinoView Add(string title, DefinedViewportProjection projection, Rectangle position, bool floating)
        {
            var view = new RhinoView(this);
            views.Add(view);
            return view;
        }

        internal void Remove(RhinoView view) => views.Remove(view);

        public void Redraw()
        {
            // Only each enabled conduit's CalculateBoundingBox and PreDrawObjects run, against the
            // first view's viewport, whereas Rhino draws every view and also calls its other
            // channels, such as DrawOverlay.
            foreach (var conduit in DisplayConduit.EnabledConduits.ToArray())
            {
                var pipeline = new DisplayPipeline { Viewport = views[0].ActiveViewport };
                conduit.CalculateBoundingBox(new CalculateBoundingBoxEventArgs(pipeline));
                conduit.PreDrawObjects(new DrawEventArgs(pipeline));
            }
        }
    }

    public class RhinoView
    {
        readonly ViewTable table;
        internal RhinoView(ViewTable table) { this.table = table; }
        public RhinoViewport ActiveViewport { get; } = new RhinoViewport();

        public Bitmap CaptureToBitmap(Size size, bool grid, bool worldAxes, bool cplaneAxes)
        {
            var bitmap = new Bitmap(size.Width, size.Height);
            // The picture is always plain light grey whatever the scene or flags, whereas Rhino
            // renders the view.
            using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.LightGray);
            return bitmap;
        }

        public void Close() => table?.Remove(this);
    }

    public class RhinoViewport
    {
        public Vector3d CameraDirection { get; private set; } = new Vector3d(1, 1, -1);
        public Point3d CameraLocation { get; private set; } = new Point3d(-50, -50, 50);
        public DisplayModeDescription DisplayMode { get; set; }
        BoundingBox zoomed = new BoundingBox(new Point3d(-100, -100, -100), new Point3d(100, 100, 100));

        public void SetCameraLocation(Point3d cameraLocation, bool updateTargetLocation) => CameraLocation = cameraLocation;
        public void SetCameraDirection(Vector3d cameraDirection, bool updateTargetLocation) => CameraDirection = cameraDirection;
        public bool ZoomBoundingBox(BoundingBox box) { zoomed = box; return true; }
        public BoundingBox GetFrustumBoundingBox() => zoomed;
    }

    public class DisplayPipeline
    {
        public RhinoViewport Viewport { get; internal set; }
        public void DrawMeshWires(Mesh mesh, Color color) { }
        public void DrawCurve(Curve curve, Color color) { }
    }

    public class DrawEventArgs
    {
        internal DrawEventArgs(DisplayPipeline display) { Display = display; }
        public DisplayPipeline Display { get; }
    }

    public class CalculateBoundingBoxEventArgs : DrawEventArgs
    {
        internal CalculateBoundingBoxEventArgs(DisplayPipeline display) : base(display) { }
        public BoundingBox BoundingBox { get; private set; } = BoundingBox.Empty;
        public void IncludeBoundingBox(BoundingBox box) { var b = BoundingBox; b.Union(box); BoundingBox = b; }
    }

    public abstract class DisplayConduit
    {
        internal static readonly List<DisplayConduit> EnabledConduits = new List<DisplayConduit>();

        public bool Enabled
        {
            get => EnabledConduits.Contains(this);
            set { EnabledConduits.Remove(this); if (value) EnabledConduits.Add(this); }
        }

        protected internal virtual void CalculateBoundingBox(CalculateBoundingBoxEventArgs e) { }
        protected internal virtual void PreDrawObjects(DrawEventArgs e) { }
        protected virtual void DrawOverlay(DrawEventArgs e) { }
    }
}
