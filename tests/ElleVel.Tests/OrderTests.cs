/*
 * Places orders from a signed-in part list and checks what reaches the orders service and blob
 * storage. PricedPartList fills two slots, and Answer arranges the confirmation dialog's reply
 * before the dialog opens. After the order is confirmed or abandoned, LastOrder reads the newest
 * record in the orders folder and UploadedZip fetches the zip that record names. A cancelled order
 * is still recorded and uploaded, but without the model and the part meshes.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Azure.Storage.Blobs;
using Eto;
using Eto.Forms;
using ElleVel.PlatformViews;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ElleVel.Tests
{
    public class OrderTests
    {
        static readonly string Orders = Environment.GetEnvironmentVariable("ORDERS_SERVICE_DATA");

        /// <summary>A part list with a 10 mm cube in slot 0 and a 20 mm tall box in slot 3.</summary>
        static PartListViewGrid PricedPartList()
        {
            var list = Host.PartList();
            // Both parts are priced on the default alloy. The cube has volume 1000 and the 20-high
            // box has volume 2000, as the order record checks below confirm.
            PartListTests.AddPart(list, 0, Host.AddBox());
            PartListTests.AddPart(list, 3, Host.AddBox(20));
            return list;
        }

        /// <summary>Answers the order confirmation with the given button when it is shown.</summary>
        static void Answer(string button)
        {
            // Declared as null first so that the lambda can refer to itself and unsubscribe.
            EventHandler<WidgetCreatedEventArgs> answer = null;
            answer = (s, e) =>
            {
                if (!(e.Instance is ConfirmSendOrderModal modal)) return;
                // The handler removes itself on the first confirmation modal, so later modals are
                // left alone. The click is deferred to Shown so that it happens once the modal is
                // displayed.
                Platform.Instance.WidgetCreated -= answer;
                modal.Shown += (_, __) => Host.Click(modal, button);
            };
            // Must be registered before the action that opens the modal.
            Platform.Instance.WidgetCreated += answer;
        }

        static JObject LastOrder(DateTime since)
        {
            // Among the files written at or after since, picks the one written last; null when
            // there are none.
            var file = new DirectoryInfo(Orders).GetFiles().Where(f => f.LastWriteTimeUtc >= since).OrderBy(f => f.LastWriteTimeUtc).LastOrDefault();
            return file == null ? null : JObject.Parse(File.ReadAllText(file.FullName));
        }

        /// <summary>The order's zip as blob storage holds it, once its upload has committed.</summary>
        static ZipArchive UploadedZip(JObject order)
        {
            var blob = new BlobServiceClient(Environment.GetEnvironmentVariable("PRIVIVEL_STORAGE_CONNECTION"))
                .GetBlobContainerClient("rhinofiles").GetBlobClient((string)order["zipName"]);
            // Waits up to about ten seconds for the blob to exist. If it never does, the download
            // below throws.
            Host.WaitFor(() => blob.Exists().Value);
            return new ZipArchive(blob.DownloadContent().Value.Content.ToStream());
        }

        [Fact]
        public void SummaryShowsEachPricedPartWithItsCommentAndTheTotals()
        {
            var list = PricedPartList();

            Host.Menu(list, "Place Order");

            var labels = Host.Find<Label>(list).Select(l => l.Text).ToList();
            // There is one Sub Total per priced part: 1472.5 is the cube's alloy price and 2945 is
            // the 20-high box's, twice as much.
            Assert.Equal(2, labels.Count(t => t == "Sub Total"));
            Assert.Contains("$" + 1472.5, labels);
            Assert.Contains("$" + 2945, labels);
            var alloy = Math.Round(1472.5 + 2945, 2);
            // Each fee is rounded to cents before summing. The expected order total is this sum
            // plus the alloy total of 4417.5.
            var print = list.PartBoxes.Sum(p => Math.Round(p.PrintFee, 2));
            Assert.Equal("$" + alloy, labels[labels.IndexOf("Total Alloy Price") + 1]);
            Assert.Equal("$" + print, labels[labels.IndexOf("Total Print Fee") + 1]);
            Assert.Equal("$" + (print + alloy), labels[labels.IndexOf("Order Total (AUD)") + 1]);
            var comment = Host.Find<UIClasses.TextAreaLimitedChars>(list).First();
            RhinoHost.Launcher.Type(comment, "A comment that runs past twenty characters");
            // The comment box keeps 20 characters, so typing the longer text leaves its first 20,
            // "A comment that runs ".
            Assert.Equal("A comment that runs ", comment.Text);
            comment.Text = "Polish";
            var paste = new TextInputEventArgs(" and engrave the band");
            ((Control.ICallback)((ICallbackSource)comment).Callback).OnTextInput(comment, paste);
            // Inserting 21 characters into the 6 of "Polish" would make 27, past the 20 limit, so
            // the text input is cancelled.
            Assert.True(paste.Cancel);
            Assert.Equal(comment.Text, list.PartBoxes[0].Comment);
            Assert.Single(Host.Find<TextBox>(list), b => b.Style == "AldevoReferenceInput");
        }

        [Fact]
        public void ConfirmedOrderIsUploadedAndRecorded()
        {
            var since = DateTime.UtcNow.AddSeconds(-1);
            var list = PricedPartList();
            Host.Menu(list, "Place Order");
            Host.Find<TextBox>(list).First(b => b.Style == "AldevoReferenceInput").Text = "REF-42";
            RhinoHost.Launcher.Type(Host.Find<UIClasses.TextAreaLimitedChars>(list).First(), "Polish");
            Answer("Yes, Confirm");

            Host.Click(list, "Place Order");

            var upload = Host.Window<UploadViewGrid>();
            var close = Host.Find<Button>(upload).First(b => b.Text == "Close");
            // The enabled Close button is the sign that sending has finished.
            Host.WaitFor(() => close.Enabled);
            Assert.True(close.Enabled);
            Assert.Contains(Host.Find<Label>(upload), l => l.Text == "Your quote request has now been submitted.");
            var order = LastOrder(since);
            Assert.Equal("False", (string)order["wasCancelled"]);
            Assert.Equal("jeweller", (string)order["user"]);
            // The parts travel as a JSON string inside the record, so that string is parsed a
            // second time.
            var parts = JArray.Parse((string)order["entity"]);
            Assert.Equal(new[] { "AU18Y", "AU18Y" }, parts.Select(p => (string)p["AlloysCode"]));
            Assert.Equal(new[] { 1000.0, 2000.0 }, parts.Select(p => (double)p["Volume"]));
            Assert.Equal(new[] { 1, 1 }, parts.Select(p => (int)p["Quantity"]));

            var cad = (string)order["CADNumber"];
            using (var zip = UploadedZip(order))
            {
                var names = zip.Entries.Select(e => e.Name).OrderBy(n => n).ToArray();
                Assert.Contains(cad + ".3dm", names);
                // Names are sorted. Part files carry the slot number, so slots 0 and 3 give _part0
                // and _part3 with no renumbering.
                Assert.Equal(new[] { cad + "_part0.stl", cad + "_part3.stl" }, names.Where(n => n.EndsWith(".stl")));
                Assert.Equal(new[] { cad + "_part0.jpg", cad + "_part3.jpg" }, names.Where(n => n.EndsWith(".jpg")));
                var xml = new StreamReader(zip.GetEntry(cad + ".xml").Open()).ReadToEnd();
                Assert.Contains("<ReferenceNumber>REF-42</ReferenceNumber>", xml);
                Assert.Contains("<Comment>Polish</Comment>", xml);
            }

            Host.Click(upload, "Copy Order Number");
            // The copied order number is the last underscore-separated segment of the CAD number.
            Assert.Equal(cad.Split('_').Last(), Clipboard.Instance.Text);
        }

        [Theory]
        [InlineData("No")]
        [InlineData("Cancel Order")]
        [InlineData("Close")]
        [InlineData("Quit")]
        public void OrderLeftUnconfirmedIsSentAsCancelled(string how)
        {
            var since = DateTime.UtcNow.AddSeconds(-1);
            var list = PricedPartList();
            // Closing the window, Quit, the No reply and the Cancel Order button must all end the
            // same way. The list closes, no upload window opens, and a cancelled order holding
            // only the xml and two thumbnails is uploaded.
            if (how == "Close") list.Close();
            else if (how == "Quit") Host.Menu(list, "Quit");
            else
            {
                Host.Menu(list, "Place Order");
                Answer("No, Cancel");
                // For No, the confirmation is reached through Place Order. Cancel Order is clicked
                // directly on the summary.
                Host.Click(list, how == "No" ? "Place Order" : how);
            }

            Assert.DoesNotContain(list, Application.Instance.Windows);
            Assert.Null(Host.Window<UploadViewGrid>());
            var order = LastOrder(since);
            Assert.Equal("True", (string)order["wasCancelled"]);
            var files = UploadedZip(order).Entries.Select(e => e.Name).ToArray();
            Assert.Contains(files, f => f.EndsWith(".xml"));
            Assert.Equal(2, files.Count(f => f.EndsWith(".jpg")));
            Assert.DoesNotContain(files, f => f.EndsWith(".3dm") || f.EndsWith(".stl"));
        }

        [Fact]
        public void AboutOpensItsDialog()
        {
            var list = Host.PartList();

            Host.Menu(list, "About");

            Assert.Contains("[window shown] Dialog", Host.Output.ToString());
        }
    }
}
