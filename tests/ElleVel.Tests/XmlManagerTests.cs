/*
 * Checks that XmlManager.GenerateXMLMeta writes one Part element per input part in list order,
 * numbered PART000 upward, with Delete set to 1 for the zero-volume part. It also checks that
 * numbers keep a dot decimal separator whatever the current culture.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ElleVel.Classes;
using Rhino.Geometry;
using Xunit;

namespace ElleVel.Tests
{
    public class XmlManagerTests
    {
        [Fact]
        public void WritesPricedPartsAndMarksDeletedOnes()
        {
            var parts = new List<PartManager>
            {
                new PartManager { Volume = 1000.5, Alloys_Code = "AU18", QTY = 2, PrintFee = 21.5, Price = 10.25,
                    BoundingBox = new BoundingBox(new Point3d(0, 0, 0), new Point3d(2.5, 3, 1)) },
                new PartManager { Volume = 0 },
            };
            var file = Path.GetTempFileName();

            // Under de-DE the comma is the decimal separator, so this is what gives the later
            // "1000.5" and "2.5" string checks their meaning.
            Host.InCulture("de-DE", () => XmlManager.GenerateXMLMeta(parts, "JOB1", "JOB1.3dm", file, null));

            var xml = XElement.Load(file).Element("Parts").Elements("Part").ToList();
            Assert.Equal(new[] { "PART000", "PART001" }, xml.Select(p => (string)p.Element("PartID")));
            Assert.Equal(new[] { "0", "1" }, xml.Select(p => (string)p.Element("Delete")));
            Assert.Equal("AU18", (string)xml[0].Element("ItemNumber"));
            Assert.Equal("2", (string)xml[0].Element("QTY"));
            Assert.Equal(new[] { "1000.5", "10.25", "21.5" }, new[] { "Volume", "Price", "PrintFee" }.Select(e => (string)xml[0].Element(e)));
            var box = xml[0].Element("BoundingBox");
            // The box built from (0,0,0) to (2.5,3,1) is written as its extents 2.5, 3 and 1.
            Assert.Equal(new[] { "2.5", "3", "1" }, new[] { "X", "Y", "Z" }.Select(a => (string)box.Element(a)));
            // The zero-volume part is written without an ItemNumber element.
            Assert.Null(xml[1].Element("ItemNumber"));
        }
    }
}
