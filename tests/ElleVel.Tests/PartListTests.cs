/*
 * Checks the part list's slots. Add Part captures picked meshes and prices them, and alloy and
 * quantity changes reprice a slot. Remove Part and a cancelled pick leave the slot empty, and the
 * quantity box corrects its text when it loses focus. AddPart answers the object prompt through
 * the console, and Figures reads a slot's four displayed amounts from private text box arrays.
 */
using System;
using System.Linq;
using Eto;
using Eto.Forms;
using ElleVel.PlatformViews;
using ElleVel.UIClasses;
using Xunit;

namespace ElleVel.Tests
{
    public class PartListTests
    {
        static string[] Figures(PartListViewGrid list, int slot) =>
            new[] { "AlloyPriceLabels", "WeightLabels", "PrintFeeLabels", "TotalCostLabels" }.Select(f => Host.Field<TextBox[]>(list, f)[slot].Text).ToArray();

        static IndexedCountNumberBox Quantity(PartListViewGrid list, int slot) =>
            Host.Find<IndexedCountNumberBox>(list).First(b => b.GetIndex() == slot);

        /// <summary>Clicks the slot's Add Part with the given object numbers typed at the prompt (none: cancel).</summary>
        internal static void AddPart(PartListViewGrid list, int slot, params int[] picked)
        {
            // Set before the click because the click's prompt reads it. With no numbers, only a
            // newline is sent, which cancels the pick.
            Console.SetIn(new System.IO.StringReader(string.Join(" ", picked) + "\n"));
            Host.Find<IndexedButton>(list).First(b => b.Text == "Add Part" && b.GetIndex() == slot).PerformClick();
        }

        [Fact]
        public void AddPartCapturesTheSelectionAndPricesItOnTheSecondAlloy()
        {
            var list = Host.PartList();

            AddPart(list, 0, Host.AddBox());

            var part = list.PartBoxes[0];
            Assert.Same(part.PartImage, Host.Field<ImageView[]>(list, "PartThumbnails")[0].Image);
            Assert.Equal(new Eto.Drawing.Size(600, 600), part.PartImage.Size);
            Assert.Equal(1, part.QTY);
            Assert.Equal(1, Quantity(list, 0).Value);
            // The second alloy, AU18Y, is the default for a new part.
            Assert.Equal("AU18Y", part.Alloys_Code);
            Assert.Equal(1000, part.Volume);
            Assert.Equal(15.5, part.Weight);
            Assert.Equal(1472.5, part.Price);
            Assert.Equal(141.11, part.PrintFee);
            // Total cost is alloy price plus print fee: 1472.5 + 141.11 = 1613.61.
            Assert.Equal(new[] { "$1472.5", "15.5", "$141.11", "$1613.61" }, Figures(list, 0));
        }

        [Fact]
        public void AlloyAndQuantityChangesRecomputeTheSlot()
        {
            var list = Host.PartList();
            AddPart(list, 0, Host.AddBox());

            list.AlloyDropDowns[0].SelectedIndex = 2;
            Quantity(list, 0).Value = 3;

            var part = list.PartBoxes[0];
            Assert.Equal("PT950", part.Alloys_Code);
            Assert.Equal(20.1, part.Weight);
            Assert.Equal(1206, part.Price);
            Assert.Equal(3, part.QTY);
            // The displayed figures are per-part values times the quantity of 3: 1206 × 3 = 3618,
            // 20.1 × 3 = 60.3 and 141.11 × 3 = 423.33. The total is 3618 + 423.33 = 4041.33.
            Assert.Equal(new[] { "$3618", "60.3", "$423.33", "$4041.33" }, Figures(list, 0));
        }

        [Fact]
        public void PricesReadTheReferenceDataWithADecimalPointUnderACommaCulture()
        {
            var list = Host.PartList();
            AddPart(list, 0, Host.AddBox());

            // Selecting AG925 under a comma-decimal culture must still give 10.4 and 15.6, so
            // reference prices are parsed independently of the current culture.
            Host.InCulture("de-DE", () => list.AlloyDropDowns[0].SelectedIndex = 0);

            Assert.Equal(10.4, list.PartBoxes[0].Weight);
            Assert.Equal(15.6, list.PartBoxes[0].Price);
        }

        [Fact]
        public void TwoSlotsKeepTheirOwnMeshesAndFigures()
        {
            var list = Host.PartList();

            AddPart(list, 0, Host.AddBox());
            AddPart(list, 1, Host.AddBox(20));

            Assert.Equal(1000, list.PartBoxes[0].Volume);
            Assert.Equal(2000, list.PartBoxes[1].Volume);
            Assert.Equal("15.5", Figures(list, 0)[1]);
            // The 20-high box has twice the volume, so it has twice the weight: 2 × 15.5 = 31.
            Assert.Equal("31", Figures(list, 1)[1]);
        }

        [Fact]
        public void CancelledSelectionLeavesTheSlotEmpty()
        {
            var list = Host.PartList();

            AddPart(list, 2);

            Assert.Null(list.PartBoxes[2].PartMesh);
            Assert.Equal(0, list.PartBoxes[2].Price);
            // The thumbnail falls back to an icon when no mesh is picked.
            Assert.IsType<Eto.Drawing.Icon>(Host.Field<ImageView[]>(list, "PartThumbnails")[2].Image);
        }

        [Fact]
        public void RemovePartResetsTheSlot()
        {
            var list = Host.PartList();
            AddPart(list, 0, Host.AddBox());

            Host.Find<IndexedButton>(list).First(b => b.Text == "Remove Part" && b.GetIndex() == 0).PerformClick();
            // Changing the alloy after removal must not reprice the empty slot.
            list.AlloyDropDowns[0].SelectedIndex = 2;

            Assert.Null(list.PartBoxes[0].PartImage);
            Assert.Null(list.PartBoxes[0].Alloys_Code);
            Assert.Equal(0, list.PartBoxes[0].Price);
            Assert.Equal(new[] { "$0", "0", "$0", "$0" }, Figures(list, 0));
            Assert.False(Quantity(list, 0).Enabled);
            Assert.IsType<Eto.Drawing.Icon>(Host.Field<ImageView[]>(list, "PartThumbnails")[0].Image);
        }

        [Fact]
        public void QuantityBoxClampsAndStripsLeadingZerosWhenLeft()
        {
            var list = Host.PartList();
            var box = Quantity(list, 0);
            var focus = (Control.ICallback)((ICallbackSource)box).Callback;

            box.Value = 0;
            focus.OnLostFocus(box, EventArgs.Empty);
            // A quantity of 0 is raised to 1 when the box loses focus.
            Assert.Equal(1, box.Value);

            box.Text = "007";
            focus.OnLostFocus(box, EventArgs.Empty);
            Assert.Equal("7", box.Text);
        }
    }
}
