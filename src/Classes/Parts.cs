using Rhino.Geometry;
using System.Collections.Generic;

namespace ElleVel.Classes
{
    /// <summary>
    /// Holds the list of parts of a given order
    /// </summary>
    public static class Parts
    {
        /// <summary>
        /// Instantiates a list of Parts with the <paramref name="numparts"/>
        /// </summary>
        /// <param name="numparts">Number of parts desired</param>
        /// <returns>List of parts</returns>
        public static List<PartManager> GetPartsList(int numparts)
        {
            // Each entry is a fresh PartManager with every property at its default, so PartMesh
            // and RhinoObjects start as null; zero or a negative count gives an empty list.
            List<PartManager> list = new List<PartManager>();
            for (int i = 0; i < numparts; i++)
            {
                list.Add(new PartManager());
            }
            return list;
        }
    }

    /// <summary>
    /// Manages a single part, that can have multiple meshes
    /// </summary>
    public class PartManager
    {
        /// <summary>
        /// Written to XML as MainPartType, falling back to "JR" when null.
        /// </summary>
        public string MainPartType { get; set; }
        /// <summary>
        /// The alloy code
        /// </summary>
        public string Alloys_Code { get; set; }


        /// <summary>
        /// The alloy name
        /// </summary>
        public string Alloys_Name { get; set; }

        /// <summary>
        /// The alloy price
        /// </summary>
        public double Alloys_Price { get; set; }


        /// <summary>
        /// Mesh file of the part
        /// </summary>
        public string MeshFile { get; set; }

        /// <summary>
        /// Image file of the part
        /// </summary>
        public string ImageFile { get; set; }


        /// <summary>
        /// Quantity of the part
        /// </summary>
        public int QTY { get; set; }


        /// <summary>
        /// Comments related to this part
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Volume of all the meshes on the part
        /// </summary>
        public double Volume { get; set; }

        /// <summary>
        /// Weight of the part
        /// </summary>
        public double Weight { get; set; }

        /// <summary>
        /// Estimated price for this part
        /// </summary>
        public double Price { get; set; }

        /// <summary>
        /// Added cost for printing this part
        /// </summary>
        public double PrintFee { get; set; }

        /// <summary>
        /// 3dims of the meshes
        /// </summary>
        public BoundingBox BoundingBox { get; set; }

        /// <summary>
        /// List of meshes the user selected to upload
        /// </summary>
        public List<Mesh> PartMesh { get; set; }

        /// <summary>
        /// Rhino objects of the part
        /// </summary>
        public List<Rhino.DocObjects.RhinoObject> RhinoObjects { get; set; }


        /// <summary>
        /// Image of the part
        /// </summary>
        public Eto.Drawing.Bitmap PartImage { get; set; }
    }
}
