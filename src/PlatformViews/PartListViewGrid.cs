/*
 * Shows a window of part slots in which the user picks geometry from the active Rhino document,
 * chooses an alloy and a quantity, and sees the weight, alloy price, manufacturing fee and total
 * for each slot. Add Part stores the captured geometry, thumbnail, meshes and bounding box in the
 * slot's PartManager. Every alloy or quantity change goes through SelectionChanged, which
 * recomputes volume, print fee and alloy price and rewrites that slot's labels. PartBoxes and
 * every per-slot control array share one index, which the indexed buttons, dropdowns and number
 * boxes carry. Place Order swaps the scroll content for a quotation summary. Confirming,
 * cancelling or closing the window zips the document, STL exports, images and XML metadata and
 * hands them to an upload view, and wasUploaded stops closing from sending a second time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Eto.Wpf;
using Newtonsoft.Json;
using BelvoLin.JewelleryMasterModels;
using ElleVel.Classes;
using ElleVel.Classes.Utils;
using ElleVel.Resources;
using ElleVel.UIClasses;
using Rhino;
using Command = Eto.Forms.Command;

namespace ElleVel.PlatformViews {
    public class PartListViewGrid : Form {

        /// <summary>
        /// Number of part slots; it sizes PartBoxes and every control array below, so all of them
        /// are indexed 0 to 5.
        /// </summary>
        static readonly int PartCount = 6;
        public Command PlaceOrderCommand { get; protected set; }
        /// <summary>
        /// One PartManager per slot, holding the geometry, prices and quantity that the labels, the
        /// quotation and the upload read.
        /// </summary>
        public List<PartManager> PartBoxes = Parts.GetPartsList(PartCount);
        /// <summary>
        /// Set by the constructor and replaced through GetInstance, so at most one window is kept
        /// here at a time.
        /// </summary>
        private static PartListViewGrid _Instance = null;

        internal IndexedDropdown[] AlloyDropDowns;
        private Control orginalPartLayout;
        private ImageView[] PartThumbnails;
        private NumericMaskedTextBox<int>[] quantityBoxes;
        private TextBox[] AlloyPriceLabels;
        private TextBox[] WeightLabels;
        private TextBox[] PrintFeeLabels;
        private TextBox[] TotalCostLabels;
        private TextBox referenceField;
        private Scrollable rootScrollPanel;
        /// <summary>
        /// Set once order data has been packed and handed off, so that OnClosed does not send a
        /// second, cancelled upload.
        /// </summary>
        private bool wasUploaded = false;
        /// <summary>
        /// Flat amount added by CalculatePrintFee to each slot's print fee.
        /// </summary>
        private int CastFee = 6;

        public Command AboutCommand { get; protected set; } = new Command(
                (sender, e) => {
                var aboutDialog = new Dialog();
                aboutDialog.Content = new Label {
                    Text = "ElleVel V0.0001",
                };
                aboutDialog.ClientSize = new Size(200, 100);
                aboutDialog.ShowModal();
                });

        /// <summary>
        /// The control arrays must exist before InitializeComponent, because building each card
        /// stores its controls into them by slot index.
        /// </summary>
        private PartListViewGrid(BelvoLin.JewelleryMasterModels.JewelleryMaster jewellerymaster) {
            _Instance = this;
            // The menu's Place Order item only builds the summary view; nothing is sent until a
            // button there is pressed.
            PlaceOrderCommand = new Command((sender, e) => BuildSummaryForm()) {
                MenuText = "Make Order",
                ToolTip = "Makes a quotation of chosen elements",
            };
            ClientSize = UISizingVariables.normalWindowSize;
            MinimumSize = ClientSize;

            PartThumbnails = new ImageView[PartCount];
            AlloyDropDowns = new IndexedDropdown[PartCount];
            quantityBoxes = new NumericMaskedTextBox<int>[PartCount];
            PrintFeeLabels = new TextBox[PartCount];
            AlloyPriceLabels = new TextBox[PartCount];
            WeightLabels = new TextBox[PartCount];
            TotalCostLabels = new TextBox[PartCount];

            InitializeComponent();
        }

        /// <summary>
        /// Reads the current geometry from GeometryHandler into the slot named by the sender's
        /// index and then runs the same recalculation as an alloy or quantity change.
        /// </summary>
        public void AddPart(object sender) {
            // if this was called from an event other then the
            // add part button it will not have the correct index
            var index = (sender as IIndexedControl)?.GetIndex() ?? 0;

            var partGeo = GeometryHandler.GetGeometry();
            // An empty or missing selection leaves the slot unchanged.
            if (partGeo == null || partGeo.Count <= 0)
                return;

            PartThumbnails[index].Image = GeometryHandler.GetImageFromViewPort(partGeo);
            PartBoxes[index].RhinoObjects = partGeo;
            PartBoxes[index].PartImage = (Bitmap)PartThumbnails[index].Image;
            PartBoxes[index].PartMesh = GeometryHandler.GetMeshesFromGeometry(partGeo);
            PartBoxes[index].BoundingBox = GeometryHandler.BoundingBoxFromObjects(partGeo);
            // A slot that had no positive quantity starts at 1, so the totals are not zero after
            // adding a part.
            PartBoxes[index].QTY = PartBoxes[index].QTY <= 0 ? 1 : PartBoxes[index].QTY;
            quantityBoxes[index].Value = PartBoxes[index].QTY;
            quantityBoxes[index].Enabled = true;

            // Passes the index explicitly, so the recalculation works on the same slot that was
            // just filled.
            SelectionChanged(sender, index);
        }

        /// <summary>
        /// Handler for the dropdown and quantity box events; a sender without an index falls back
        /// to slot 0.
        /// </summary>
        public void SelectionChanged(object sender) {
            var index = (sender as IIndexedControl)?.GetIndex() ?? 0;

            SelectionChanged(sender, index);
        }

        /// <summary>
        /// Recomputes one slot's alloy, volume, print fee, price and weight, then refreshes its
        /// labels.
        /// </summary>
        public void SelectionChanged(object sender, int index) {
            if (index >= PartBoxes.Count)
                return;

            // Empty slots have no mesh, so alloy or quantity changes on them, including those
            // fired while the window is built, end here.
            if (PartBoxes[index].PartMesh == null)
                return;

            // The dropdown's items come from AlloyDescription, so the selected position is used as
            // an index into the parallel AlloyCode list.
            PartBoxes[index].Alloys_Code = ConfigReader.AlloyCode[AlloyDropDowns[index].SelectedIndex];
            PartBoxes[index].Alloys_Name = AlloyDropDowns[index].SelectedValue.ToString();

            // Volume must be stored before the print fee is computed, because CalculatePrintFee
            // reads it back from PartBoxes.
            PartBoxes[index].Volume = Math.Round(GeometryHandler.GetVolume(PartBoxes[index].PartMesh), 2);

            PartBoxes[index].PrintFee = Math.Round(CalculatePrintFee(PartBoxes[index].Volume, index), 2);

            // When alloy codes are distinct, this gives back the dropdown position, so AlloyPrice
            // is read from the same row of the config lists.
            var alloyIndex = ConfigReader.AlloyCode.IndexOf(PartBoxes[index].Alloys_Code);

            PartBoxes[index].Alloys_Price = ConfigReader.AlloyPrice[alloyIndex];

            // Price is for one item; RepopulateLabels and the summary multiply it by QTY.
            PartBoxes[index].Price = Math.Round(GetPrice(
                index,
                PartBoxes[index].Alloys_Code,
                PartBoxes[index].Volume, PartBoxes[index].Alloys_Price,
                out var weight), 2);
            PartBoxes[index].Weight = weight;

            RepopulateLabels(index);
        }

        /// <summary>
        /// Finds the alloy's specific gravity and computes mass as volume times SG times 0.001,
        /// rounded to 3 places, and price as mass times the per-unit alloy price. For example,
        /// volume 100 with SG 10.4 gives mass 1.04, and the price is 1.04 times the alloy price.
        /// </summary>
        public static double GetPrice(int index, string Alloys_Code, double Volume, double price, out double weight) {
            // FirstOrDefault returns null when no alloy has this code, and the .SG access then
            // throws; SG must be a string that Double.Parse accepts, with a decimal point.
            var SG = Double.Parse(ConfigReader.AlloysList.Where(x => x.AlloyNumber == Alloys_Code).FirstOrDefault().SG, System.Globalization.CultureInfo.InvariantCulture);
            var Mass = Math.Round((Volume * SG) * 0.001, 3);
            var _price = Mass * price;
            // weight per part.
            weight = Mass;
            return _price;
        }

        /// <summary>
        /// Scales the volume by 1.4, because the slot's stored volume plus Volume over 2.5 is added
        /// and SelectionChanged passes that same volume. It then charges per hundred units of that
        /// amount at a rate that falls linearly from 10 at 1 to 0.01 at 40000, with a floor of 15,
        /// and adds CastFee.
        /// </summary>
        public double CalculatePrintFee(double Volume, int BoxNumber) {

            var _HighPrice = 0.01;
            var _LowPrice = 10.00;
            var _LowVolume = 1;
            var _HighVolume = 40000.00;
            var _VolumeRate = 2.5;

            // Example: volume 100 gives 100 + 40 = 140.
            var Volumes = PartBoxes[BoxNumber].Volume + (Volume / _VolumeRate);
            var printFee = 0.0;
            // Above 40000 a flat rate of 0.01 applies with no floor. For example, 50000 gives 500
            // times 0.01 = 5, and 11 once CastFee is added.
            if (Volumes > _HighVolume) {
                printFee = Volumes / 100.00 * _HighPrice;
                RhinoApp.WriteLine("Calculated Printfee: $" + printFee);

            } else {
                // Example: 140 maps to about 9.965, so 1.4 times 9.965 is about 13.95, which is
                // below 15. The fee becomes 15, and the method returns 21.
                printFee = Volumes / 100.00 * Map(Volumes, _LowVolume, _HighVolume, _LowPrice, _HighPrice);
                if (printFee < 15.00) {
                    printFee = 15.00;
                } else {
                    // Example: volume 1000 gives 1400, a rate of about 9.651, and a fee of about
                    // 135.11, so the method returns 141.11.
                    printFee = (Volumes / 100.00) * Map(Volumes, _LowVolume, _HighVolume, _LowPrice, _HighPrice);
                }
            }

            return CastFee + printFee;
        }

        /// <summary>
        /// Linear interpolation: the first argument's position between LowVolume and HighVolume is
        /// mapped onto the span from the fourth argument to the fifth. Values outside the range are
        /// extrapolated, not clamped.
        /// </summary>
        public static double Map(double PricePerML, double LowVolume, double HighVolume, double HighPrice, double LowPrice) {
            return (((PricePerML - LowVolume) / (HighVolume - LowVolume)) * (LowPrice - HighPrice) + HighPrice);
        }

        /// <summary>
        /// Any existing window is closed and disposed first, so each call returns a fresh window
        /// with empty slots.
        /// </summary>
        public static PartListViewGrid GetInstance(BelvoLin.JewelleryMasterModels.JewelleryMaster jewellerymaster) {
            if (_Instance != null) {
                // Closing runs OnClosed, so an old window that never uploaded sends its data as
                // cancelled here.
                _Instance.Close();
                _Instance.Dispose();
                _Instance = null;
            }

            return _Instance ?? new PartListViewGrid(jewellerymaster);
        }

        private void onRemovePart(object sender, EventArgs e) {
            // The Remove Part button is an IndexedButton built with its slot number, so the cast
            // holds for this handler.
            var index = ((IndexedButton)sender).GetIndex();

            PartRemoval(index);
        }

        /// <summary>
        /// Resets the slot's prices and quantity, and the Alloys_Code set to null hides the slot in
        /// the quotation. RhinoObjects, PartMesh and PartImage are cleared, so the slot is empty
        /// again and nothing of it is written on upload.
        /// </summary>
        private void PartRemoval(int i) {
            PartBoxes[i].RhinoObjects = null;
            PartBoxes[i].PartMesh = null;
            PartBoxes[i].PartImage = null;
            PartBoxes[i].QTY = 1;
            quantityBoxes[i].Value = 1;
            PartBoxes[i].Alloys_Code = null;
            PartBoxes[i].Volume = 0.0;
            PartBoxes[i].Alloys_Price = 0.0;
            PartBoxes[i].Price = 0.0;
            PartBoxes[i].PrintFee = 0.0;
            PartBoxes[i].Weight = 0.0;
            quantityBoxes[i].Enabled = false;

            PartThumbnails[i].Image = Resources.Resources.PrivivelIcon.ToEto();

            WeightLabels[i].Text = "0";
            PrintFeeLabels[i].Text = "$0";
            TotalCostLabels[i].Text = "$0";
            AlloyPriceLabels[i].Text = "$0";
        }

        protected void HandleQuit(object sender, EventArgs e) {
            Close();
        }

        protected override void OnClosed(EventArgs e) {
            if (!wasUploaded) {
                // SendOrderDataToSever sets wasUploaded and calls Close itself, so the nested
                // close skips this branch.
                SendOrderDataToSever(cancelled: true);
                wasUploaded = true;
            }
            base.OnClosed(e);
        }

        protected void About(object sender, EventArgs e) {
            AboutCommand.Execute();
        }

        /// <summary>
        /// Shows each figure multiplied by QTY. For example, QTY 2, Price 10.4 and PrintFee 21 give
        /// a total of $62.8. The text is the default double formatting, not fixed to two decimals.
        /// </summary>
        private void RepopulateLabels(int index) {
            AlloyPriceLabels[index].Text = $"${PartBoxes[index].QTY * PartBoxes[index].Price}";
            WeightLabels[index].Text = $"{PartBoxes[index].QTY * PartBoxes[index].Weight}";
            PrintFeeLabels[index].Text = $"${PartBoxes[index].QTY * PartBoxes[index].PrintFee}";
            TotalCostLabels[index].Text = $"${PartBoxes[index].QTY * (PartBoxes[index].PrintFee + PartBoxes[index].Price)}";
        }

        /// <summary>
        /// Builds the order package in a temporary folder, zips it and passes it to an
        /// UploadViewGrid. A cancelled order skips the .3dm and STL exports but still sends the
        /// thumbnails and the metadata.
        /// </summary>
        private void SendOrderDataToSever(bool cancelled = false) {

            var i = 0;
            var restClient = RestClient.GetInstance();

            var palDocDir = Path.GetTempPath() + "CyleriaConnectTemp";
            var zipDir = Path.GetTempPath() + "CyleriaZipDir";
            var datetime = DateTime.Now;
            // The UTC timestamp in the name keeps separate orders by the same user apart in the
            // package and the zip.
            var filename = restClient.user_login + "_R" + datetime.ToUniversalTime().ToString("ddMMyyyyHHmmss");

            if (!Directory.Exists(palDocDir)) { Directory.CreateDirectory(palDocDir); }
            if (!Directory.Exists(zipDir)) { Directory.CreateDirectory(zipDir); }

            // Leftovers from an earlier order would otherwise be zipped again with this one.
            ClearDirectories(palDocDir, zipDir);

            if (!cancelled) {
                RhinoDoc.ActiveDoc.WriteFile(Path.Combine(palDocDir, filename + ".3dm"), new Rhino.FileIO.FileWriteOptions {
                    SuppressDialogBoxes = true,
                });
            }

            // Files are numbered by slot position, empty slots included, so part numbers in file
            // names match the slot order.
            foreach (var box in PartBoxes) {
                if (!cancelled) {
                    GeometryHandler.ExportSelectionToSTL(box.RhinoObjects, palDocDir, filename + "_part" + i);
                    box.MeshFile = filename + "_part" + i + ".stl";
                }
                box.PartImage?.Save(Path.Combine(palDocDir, filename + "_part" + i + ".jpg"), ImageFormat.Jpeg);
                // An empty ImageFile marks a slot that had no thumbnail.
                box.ImageFile = box.PartImage != null ? filename + "_part" + i + ".jpg" : string.Empty;
                ++i;
            }

            // referenceField exists only after the summary form has been built; before that no
            // reference is passed, and the XML gets an empty one.
            XmlManager.GenerateXMLMeta(PartBoxes, filename, filename + ".3dm", Path.Combine(palDocDir, filename + ".xml"), referenceField?.Text);
            // The whole temp folder is zipped, including the XML just written, which is why the
            // folder is cleared first.
            ZipFile.CreateFromDirectory(palDocDir, Path.Combine(zipDir, filename + ".zip"));


            var uploadView = new UploadViewGrid(
                new AzureUploadObject {
                    PartCollection = PartBoxes,
                    zipPath = Path.Combine(zipDir, filename + ".zip"),
                    date_name = filename,
                    cancelled = cancelled,
                }
            );


            // Set before Close so that OnClosed does not start a second upload.
            wasUploaded = true;
            Close();

            if (cancelled) {
                // A cancelled order is uploaded straight away without showing the upload window.
                uploadView.StartUpload(null, null);
            } else {
                uploadView.Show();
            }

        }

        /// <summary>
        /// Deletes only files whose extension is exactly ".zip" from the zip folder, but every file
        /// and subfolder in the temp folder.
        /// </summary>
        private static void ClearDirectories(string tempDir, string cyleriaZipDir) {
            // clear zip dir
            foreach (FileInfo file in new DirectoryInfo(cyleriaZipDir).EnumerateFiles().Where(f => f.Extension.Equals(".zip"))) {
                File.Delete(file.FullName);
            }

            // clear temp dir
            var d = new DirectoryInfo(tempDir);

            foreach (var file in d.GetFiles()) {
                File.Delete(file.FullName);
            }

            foreach (var dir in d.GetDirectories()) {
                Directory.Delete(dir.FullName, true);
            }
        }

        /// <summary>
        /// Confirmation comes from a modal dialog; any answer other than Yes still sends the data,
        /// marked as cancelled.
        /// </summary>
        protected void OnPlaceOrder(object sender, EventArgs e) {
            var confirmModal = new ConfirmSendOrderModal();
            confirmModal.ShowModal();

            if (confirmModal.dialogResult == DialogResult.Yes) {
                SendOrderDataToSever(false);
                wasUploaded = true;
            } else {
                SendOrderDataToSever(cancelled: true);
                wasUploaded = true;
                MessageBox.Show("Cancelled", MessageBoxType.Information);
            }
        }

        /// <summary>
        /// Builds the menu and one card per slot, each with a thumbnail, Add and Remove buttons
        /// that carry the slot index, and the alloy, quantity and price cells. The finished layout
        /// is kept in orginalPartLayout so that Cancel Order in the summary can put it back.
        /// </summary>
        private void InitializeComponent() {
            Title = "Privivel Connect";
            BackgroundColor = UIColors.EtoBackground;
            Resizable = false;
            Maximizable = false;
            WindowStyle = WindowStyle.Default;
            Icon = SpecificEtoUtils.ToEtoIcon(ElleVel.Resources.Resources.PrivivelIcon);
            Menu = new MenuBar {
                Style = "AldevoMenuBar",
                Items = {
                    new SubMenuItem {
                        Text = "&File",
                        Items = {
                            new ButtonMenuItem { Text = "Place Order", Command = PlaceOrderCommand, Style = "AldevoMenuButton" },
                        },
                    },

                    new SubMenuItem {
                        Text = "&Support Tools",
                        Items = {
                          new ButtonMenuItem {
                            Text = "Support Normal",
                            ToolTip = "Create Supports perpindicular to the Mesh.",
                            Command = new Command((sender, e) => ToolForms.SupportNormal.Support_Normal()),
                          },
                          new ButtonMenuItem {
                            Text = "Straight Normal",
                            ToolTip = "Create Supports perpindicular to the GroundPlane."
                          },
                          new ButtonMenuItem {
                            Text = "Support base",
                            ToolTip = "Create Base for supports."
                          },
                        },
                        Style = "AldevoMenuButton",
                    },

                    new SubMenuItem {
                        Text = "&Other Tools",
                    },

                },
                QuitItem = new ButtonMenuItem {
                    Text = "Quit",
                    Shortcut = Application.Instance.CommonModifier | Keys.Q,
                },
                AboutItem = new ButtonMenuItem {
                    Text = "About",
                },
            };
            Menu.QuitItem.Command = new Command(HandleQuit);
            Menu.AboutItem.Command = AboutCommand;

            rootScrollPanel = new Scrollable {
                BackgroundColor = UIColors.EtoBackground,
                Style = "PriviVelcrollViewerStyle",
            };

            var partListLayout = new StackLayout {
                Orientation = Orientation.Vertical,
                Spacing = 20,
                BackgroundColor = UIColors.EtoBackground,
                Padding = new Padding(0, 15),
                HorizontalContentAlignment = HorizontalAlignment.Center,
            };

            for (var i = 0; i < PartCount; ++i) {
                var cardGrid = new TableLayout {
                    BackgroundColor = UIColors.CyleriaWhite,
                    Spacing = new Size(10, 10),
                    Padding = new Padding(20),
                };

                var tableImage = new ImageView {
                    Size = new Size(140, 140),
                    Image = SpecificEtoUtils.ToEtoIcon(ElleVel.Resources.Resources.PrivivelIcon),
                };

                PartThumbnails[i] = tableImage;

                var stackLayout = new StackLayout {
                    BackgroundColor = UIColors.CyleriaWhite,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    Spacing = 10,
                };

                var partAdd = new IndexedButton(i) {
                    Text = "Add Part",
                    Style = "AldevoButtonAddPart",
                };
                partAdd.Click += (sender, e) => AddPart(sender);

                var partRemove = new IndexedButton(i) {
                    Text = "Remove Part",
                    Style = "AldevoButtonRemovePart",
                };
                partRemove.Click += onRemovePart;

                var formLayout = TableLayout.HorizontalScaled(10, null, null, partAdd, partRemove);
                formLayout.Padding = new Padding(29, 0, 0, 0);

                stackLayout.Items.Add(formLayout);

                var partDescLayout = new StackLayout {
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    Orientation = Orientation.Horizontal,
                    Spacing = 10,
                    Items =
                    {
                        new Label {
                            Text = $"Part number {i+1}",
                            Style = "AldevoPartBoxLabel",
                        },
                    },
                };

                stackLayout.Items.Add(partDescLayout);

                AddAlloyInfoCells(stackLayout, i);

                cardGrid.Rows.Add(new TableRow {
                    Cells =  {
                        tableImage,
                        stackLayout,
                    }
                });

                partListLayout.Items.Add(cardGrid);
            }

            rootScrollPanel.Content = partListLayout;
            Content = rootScrollPanel;
            orginalPartLayout = rootScrollPanel.Content;
        }

        /// <summary>
        /// Adds two rows to a card: the metal, quantity and manufacturing inputs, then the
        /// read-only weight, alloy price and total boxes. Each box is stored in its array under the
        /// slot index so RepopulateLabels can reach it.
        /// </summary>
        private void AddAlloyInfoCells(StackLayout formLayout, int loopIndex) {

            var alloyCell = GetMetalDropDownCell(loopIndex);
            var quantityCell = GetQuantityCell(loopIndex);
            var printFeeCell = GetPrintFeeCell(loopIndex);

            var inputsLayout = new StackLayout {
                Orientation = Orientation.Horizontal,
                Spacing = 10,
            };
            inputsLayout.Items.Add(alloyCell);
            inputsLayout.Items.Add(quantityCell);
            inputsLayout.Items.Add(printFeeCell);
            // A null item is added after the three input cells in this horizontal row.
            inputsLayout.Items.Add(null);
            formLayout.Items.Add(inputsLayout);

            var weight = new TextBox {
                Text = "0.00",
                Style = "AldevoTextInput",
                Enabled = false,
            };

            WeightLabels[loopIndex] = weight;

            var weightCell = new StackLayout {
                Items = {
                            new Label {
                                Text = "Total Weight",
                                Style = "AldevoLabelGray",
                            },
                            weight,
                        }
            };

            var pricePerUnit = new TextBox {
                Text = "$0.00",
                Style = "AldevoTextInput",
                Enabled = false,
            };

            AlloyPriceLabels[loopIndex] = pricePerUnit;

            var pricePerUnitCell = new StackLayout {
                Items = {
                            new Label {
                                Text = "Alloy Price",
                                Style = "AldevoLabelGray",
                            },
                            pricePerUnit,
                        }
            };

            var totalCost = new TextBox {
                Text = "$0.00",
                Style = "AldevoTextInput",
                Enabled = false,
                Width = 169,
            };

            TotalCostLabels[loopIndex] = totalCost;

            var totalCostCell = new StackLayout {
                Items = {
                            new Label {
                                Text = "Total Cost",
                                Style = "AldevoLabelGray",
                            },
                            totalCost,
                        }
            };

            var innerLayout = new StackLayout {

                Orientation = Orientation.Horizontal,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Spacing = 10,
            };

            innerLayout.Items.Add(weightCell);
            innerLayout.Items.Add(pricePerUnitCell);
            innerLayout.Items.Add(totalCostCell);

            formLayout.Items.Add(innerLayout);

        }

        private StackLayout GetPrintFeeCell(
           int index
            ) {
            // Read-only; it is written only by RepopulateLabels and PartRemoval.
            var printFee = new TextBox {
                Text = "$0.00",
                Style = "AldevoTextInput",
                Enabled = false,
            };

            PrintFeeLabels[index] = printFee;

            return new StackLayout {
                Items = {
                new Label {
                    Text = "Manufacturing",
                    Style = "AldevoLabelGray",
                },
                printFee,
            }
            };

        }

        private StackLayout GetQuantityCell(
            int index
            ) {

            // The box carries the slot index, which SelectionChanged reads back from the sender.
            var indexBox = new IndexedCountNumberBox(index, 1, int.MaxValue) {
                Style = "AldevoTextInput",
                Value = 1,
            };

            // The value is bound to the slot's QTY, so the label products and the summary see the
            // entered quantity.
            indexBox.ValueBinding.Bind(PartBoxes[index], pb => pb.QTY);
            indexBox.ValueChanged += (sender, e) => SelectionChanged(sender);

            quantityBoxes[index] = indexBox;

            return new StackLayout {
                Items = {
                    new Label {
                        Text = "Quantity",
                        Style = "AldevoLabelGray",
                    },
                    indexBox,
                }
            };
        }

        private StackLayout GetMetalDropDownCell(
            int controlIndex
            ) {
            var dropdown = new IndexedDropdown(controlIndex) {
                Style = "AldevoDropDown",
                Width = 189,
            };

            // The handler is attached before the items and the default selection are set, so
            // setting SelectedIndex fires it. It stops at the empty-mesh check, which matters
            // because AlloyDropDowns is only filled further down.
            dropdown.SelectedIndexChanged += (sender, e) => SelectionChanged(sender);

            dropdown.DataStore = ConfigReader.AlloyDescription;
            // Selects the second alloy by default, so the description list needs at least two
            // entries.
            dropdown.SelectedIndex = 1;
            dropdown.Tag = controlIndex;

            AlloyDropDowns[controlIndex] = dropdown;

            return new StackLayout {
                Items = {
                            new Label {
                                Text = "Metal",
                                Style = "AldevoLabelGray",
                            },
                            TableLayout.AutoSized(dropdown),
                        }
            };

        }

        /// <summary>
        /// Replaces the part cards inside the same scroll panel with a quotation table and order
        /// buttons; the window stays open until an order is placed or cancelled.
        /// </summary>
        private void BuildSummaryForm() {
            var partListLayout = new TableLayout {
                Spacing = new Size(30, 10),
                BackgroundColor = UIColors.CyleriaWhite,
                Padding = new Padding(25, 35),
            };
            var formLayout = new TableLayout {
                Spacing = new Size(10, 5),
            };

            var innerLayout = new StackLayout {
                Spacing = 5,
            };

            // The header row creates the reference box that SendOrderDataToSever reads.
            formLayout.Rows.Add(generateHeaderRow());
            generateQuotation(formLayout);
            formLayout.Rows.Add(null);

            innerLayout.Items.Add(new Label {
                Text = "Order Summary",
                Style = "AldevoPartBoxLabel"
            });


            var lastInnerLayout = new TableLayout {
                Padding = new Padding(0, 15),
                Spacing = new Size(5, 5),
            };

            // Each slot's product is rounded to cents before summing. For example, QTY 3 and Price
            // 4.33 add 12.99.
            double alloycost = 0.00;
            double printcost = 0.00;
            foreach (var partBox in PartBoxes) {
                alloycost += Math.Round(partBox.QTY * (partBox.Price), 2);
                printcost += Math.Round(partBox.QTY * partBox.PrintFee, 2);
            }

            lastInnerLayout.Rows.Add(new TableRow {
                Cells = {
                            new Label {
                                Text = "Total Alloy Price",
                                Style = "AldevoLabelBlack",
                            },
                            new Label {
                                Text = $"${alloycost}",
                                Style = "AldevoLabelBlack",
                            },
                        }
            });

            lastInnerLayout.Rows.Add(new TableRow {
                Cells = {
                            new Label {
                                Text = "Total Print Fee",
                                Style = "AldevoLabelBlack",
                            },
                            new Label {
                                Text = $"${printcost}",
                                Style = "AldevoLabelBlack",
                            },
                        }
            });

            lastInnerLayout.Rows.Add(new TableRow {
                Cells = {
                            new Label {
                                Text = "Order Total (AUD)",
                                Style = "AldevoLabelBlackBold",
                            },
                            new Label {
                                Text = $"${printcost + alloycost}",
                                Style = "AldevoLabelBlackBold",
                            },
                        }
            });

            innerLayout.Items.Add(lastInnerLayout);

            var placeOrderButton = new Button {
                Text = "Place Order",
                Size = UISizingVariables.buttonSize,
                Style = "AldevoBigButton",
            };

            placeOrderButton.Click += OnPlaceOrder;

            innerLayout.Items.Add(placeOrderButton);

            var cancelOrderButton = new Button {
                Text = "Cancel Order",
                Size = UISizingVariables.buttonSize,
                Style = "AldevoBigButton",
            };

            // Puts the part cards back and sends the order as cancelled, which also closes the
            // window.
            cancelOrderButton.Click += (sender, args) => {
                rootScrollPanel.Content = orginalPartLayout;
                SendOrderDataToSever(cancelled: true);
            };

            innerLayout.Items.Add(cancelOrderButton);

            partListLayout.Rows.Add(new TableRow {
                Cells = {
                            formLayout,
                            innerLayout,
                        }
            });

            rootScrollPanel.Padding = new Padding(35, 25);
            rootScrollPanel.Content = partListLayout;
        }

        /// <summary>
        /// Adds one row per slot with an alloy code. Slots never filled, or cleared by PartRemoval,
        /// have no code and are left out.
        /// </summary>
        private void generateQuotation(TableLayout partListLayout) {
            foreach (var partBox in PartBoxes) {

                if (string.IsNullOrEmpty(partBox.Alloys_Code)) continue;

                var tableImage = new ImageView {
                    Size = new Size(140, 140),
                    Image = partBox.PartImage,
                };

                var cellLabels = new TableLayout {
                    Spacing = new Size(5, 5),
                    Rows = {
                {
                  new Label {
                    Text = "Alloy Name",
                    Style="AldevoLabelBlack",
                  }
                },

                {
                  new Label {
                    Text = "Quantity",
                    Style="AldevoLabelBlack",
                  }
                },

                {
                  new Label {
                    Text = "Price Per Item",
                    Style="AldevoLabelBlack",
                  }
                },

                {
                  new Label {
                    Text = "Single Print Fee",
                    Style="AldevoLabelBlack",
                  }
                },

                {
                  new Label {
                    Text = "Sub Total",
                    Style="AldevoLabelBlack",
                  }
                },
                {
                  new Label {
                    Text =  "Comment",
                    Style="AldevoLabelBlack",
                  }

                },
                    },
                };

                var commentBox = new UIClasses.TextAreaLimitedChars {
                    Text = "",
                    Style = "AldevoCommentTextArea"
                };

                // The comment typed in the summary is stored on the slot's PartManager, which is
                // passed whole to the XML and upload steps.
                commentBox.TextBinding.Bind(partBox, pb => pb.Comment);

                var cellData = new TableLayout {
                    Spacing = new Size(5, 5),
                    Rows = {
                {
                  new Label {
                    Text = partBox.Alloys_Name,
                    Style="AldevoLabelGray",
                  }
                },
                {
                  new Label {
                    Text = partBox.QTY.ToString(),
                    Style="AldevoLabelGray",
                  }
                },
                {
                  new Label {
                    Text = "$" + partBox.Price.ToString(),
                    Style="AldevoLabelGray",
                  }
                },
                {
                  new Label {
                    Text = "$" + partBox.PrintFee.ToString(),
                    Style="AldevoLabelGray",
                  }
                },
                {
                  new Label {
                    // Same total as the card's Total Cost: QTY times unit price plus print fee.
                    Text = "$" + (partBox.QTY * (partBox.Price + partBox.PrintFee)).ToString(),
                    Style="AldevoLabelGray",
                  }
                },
                { commentBox },
                null
                    },
                };

                partListLayout.Rows.Add(new TableRow {
                    Cells = {
                            tableImage,
                            cellLabels,
                            cellData,
                        }
                });

            }
        }

        /// <summary>
        /// Each summary build creates a new reference box and points referenceField at it, so only
        /// the latest one is uploaded.
        /// </summary>
        private TableRow generateHeaderRow() {
            var quotHeader = new Label {
                Text = "Quotation",
                Style = "AldevoPartBoxLabel",
            };
            var refLabel = new Label {
                Text = "Your Reference",
                Style = "AldevoPartBoxLabel",
            };

            var refInput = new TextBox {
                Text = "",
                Style = "AldevoReferenceInput",
                Width = 180,
                MaxLength = 25,
            };

            referenceField = refInput;

            return new TableRow {
                Cells = {
                            quotHeader,
                            refLabel,
                            refInput,
                        }
            };

        }
    }
}
