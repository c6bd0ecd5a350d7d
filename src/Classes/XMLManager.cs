using Eto.Forms;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace ElleVel.Classes
{
    class XmlManager
    {

        /// <summary>
        /// Based on the <paramref name="InputsFromRhino"/> generate a XML file
        /// that will be uploaded to azure for the later download at a local store
        /// </summary>
        /// <param name="InputsFromRhino"></param>
        /// <param name="JobNumber"></param>
        public static void GenerateXMLMeta(IEnumerable<PartManager> InputsFromRhino, string JobNumber, string MasterFile, string xmlFile, string referenceNumber)
        {
            // Without a master file nothing is written and no XML file is created.
            if (string.IsNullOrEmpty(MasterFile))
            {
                MessageBox.Show("No primary ticket image selected or Master not saved");
                return;
            }

            // An existing file at xmlFile is overwritten.
            using (XmlWriter writer = XmlWriter.Create(xmlFile))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Job");

                writer.WriteElementString("JobNumber", JobNumber);
                writer.WriteElementString("AzureContainer", AzureUploadObject.ContainerName);
                writer.WriteElementString("MasterFile", MasterFile);
                writer.WriteElementString("ReferenceNumber", referenceNumber ?? string.Empty);
                // The local time is written with "/" as the date separator whatever the culture.
                writer.WriteElementString("TimeStamp", DateTime.Now.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture));
                writer.WriteStartElement("Parts");


                //add variations
                int i = 0;
                foreach (PartManager part in InputsFromRhino)
                {
                    // A volume of 0.001 or less marks a deleted part, written below with Delete
                    // set to 1.
                    if (part.Volume > 0.001)//added this here because if we delete the mesh we dont want uploading
                    {
                        writer.WriteStartElement("Part");
                        // IDs follow the position in the list, deleted parts included, so PART0010
                        // follows PART009.
                        writer.WriteElementString("PartID", "PART00" + i.ToString());
                        writer.WriteElementString("Delete", "0");
                        writer.WriteElementString("MainPartType", part.MainPartType ?? "JR");
                        writer.WriteElementString("Comment", part.Comment ?? string.Empty);
                        writer.WriteElementString("ItemNumber", part.Alloys_Code ?? string.Empty);
                        writer.WriteElementString("MeshFile", part.MeshFile ?? string.Empty);
                        writer.WriteElementString("ImageFile", part.ImageFile ?? string.Empty);
                        // Numbers are written with a decimal point whatever the culture. The null
                        // fallbacks never apply, since ToString on a number does not return null.
                        writer.WriteElementString("QTY", part.QTY.ToString() ?? "0");
                        writer.WriteElementString("Volume", part.Volume.ToString(CultureInfo.InvariantCulture) ?? string.Empty);
                        writer.WriteElementString("Price", part.Price.ToString(CultureInfo.InvariantCulture)   ?? string.Empty);
                        writer.WriteElementString("PrintFee", part.PrintFee.ToString(CultureInfo.InvariantCulture));

                        writer.WriteStartElement("BoundingBox");

                        // Gives the box size per axis; for example Min (0,0,0) and Max (2,3,1)
                        // writes X=2, Y=3, Z=1.
                        Rhino.Geometry.Vector3d dims = part.BoundingBox.Max - part.BoundingBox.Min;

                        
                        writer.WriteElementString("X", dims.X.ToString(CultureInfo.InvariantCulture));
                        writer.WriteElementString("Y", dims.Y.ToString(CultureInfo.InvariantCulture));
                        writer.WriteElementString("Z", dims.Z.ToString(CultureInfo.InvariantCulture));
                        writer.WriteEndElement();


                        writer.WriteEndElement();
                        i++;

                    }
                    else
                    {
                        writer.WriteStartElement("Part");
                        writer.WriteElementString("PartID", "PART00" + i.ToString());
                        writer.WriteElementString("Delete", "1");
                        writer.WriteEndElement();
                        i++;

                    }
                }

                // The using block also disposes the writer; closing it here first flushes before
                // that.
                writer.Close();

            }
        }
    }
}
