/*
 * Drives the Support Normal menu command with scripted command-line answers. It checks the support
 * mesh the command adds, and that its preview display conduit is on only while the later prompts
 * wait.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Xunit;

namespace ElleVel.Tests
{
    public class SupportNormalTests
    {
        /// <summary>Rhino's command line: answers each prompt in turn and notes whether a preview conduit was on.</summary>
        class CommandLine : TextReader
        {
            readonly Queue<string> lines;
            public readonly List<bool> Previewing = new List<bool>();
            public CommandLine(params string[] lines) { this.lines = new Queue<string>(lines); }

            public override string ReadLine()
            {
                // Records, before each answer, whether any display conduit is enabled, so the test
                // sees which prompts had a preview.
                Previewing.Add(PreviewOn());
                // Returns null once all answers are used.
                return lines.Count > 0 ? lines.Dequeue() : null;
            }
        }

        static bool PreviewOn() =>
            ((IList)typeof(DisplayConduit).GetField("EnabledConduits", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Count > 0;

        static int ObjectCount => RhinoDoc.ActiveDoc.Objects.FindByFilter(new Rhino.DocObjects.ObjectEnumeratorSettings()).Length;

        [Fact]
        public void EachPickedPointAddsASupportDownToTheGround()
        {
            var list = Host.PartList();
            var mesh = Host.AddBox(10, z: 5);
            // The answers are the box's object number, a point at Z 5 (the box's base height), and
            // then an empty line to finish.
            var input = new CommandLine(mesh.ToString(), "0,0,5", "");
            System.Console.SetIn(input);
            var before = ObjectCount;

            Host.Menu(list, "Support Normal");

            Assert.Equal(before + 1, ObjectCount);
            var support = RhinoDoc.ActiveDoc.Objects.FindByFilter(new Rhino.DocObjects.ObjectEnumeratorSettings()).Last();
            var box = ((Mesh)support.Geometry).GetBoundingBox(true);
            Assert.Equal(0, box.Min.Z, 6);
            // The support reaches the ground at Z 0 and rises to the picked Z of 5 plus
            // topDiameter.
            Assert.Equal(5 + ToolForms.SupportNormal.topDiameter, box.Max.Z, 6);
            // There is no preview at the mesh prompt, and a preview at both the point prompt and
            // the finishing prompt.
            Assert.Equal(new[] { false, true, true }, input.Previewing);
            Assert.False(PreviewOn());
        }

        [Fact]
        public void CancelledMeshPickAddsNothing()
        {
            var list = Host.PartList();
            Host.AddBox(10, z: 5);
            System.Console.SetIn(new CommandLine(""));
            var before = ObjectCount;

            Host.Menu(list, "Support Normal");

            Assert.Equal(before, ObjectCount);
        }
    }
}
