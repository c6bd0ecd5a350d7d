/*
 * A window that sends an order, then uploads the order's zip file while it shows progress labels
 * and rotating marketing images. Showing the window starts StartUpload, which posts the order
 * through RestClient. On an OK status, StartUpload uploads blocks through AzureUploadObject on
 * worker threads until none remain, commits them, and swaps in the finished labels. The uploaded
 * flag is set by UploadFinishied or by the failure path, and it decides whether DataWindow_Closing
 * lets the window close. The Close button stays disabled until the upload ends.
 */
using Eto.Drawing;
using Eto.Forms;
using ElleVel.Classes;
using ElleVel.Classes.Utils;
using ElleVel.Resources;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ElleVel.PlatformViews
{
    public class UploadViewGrid : Form
    {
        StackLayout contentLayout;
        internal bool Downloaded = false;
        AzureUploadObject azureUploadObject;
        Boolean uploaded = false;
        string OrderNumber;
        ImageView marketingView;
        Button closeButtonRef;
        public long totalAmount = 100;

        public UploadViewGrid(AzureUploadObject uploadData)
        {
            ClientSize = UISizingVariables.normalWindowSize;
            MinimumSize = ClientSize;
            azureUploadObject = uploadData;
            // The order number is the text after the last underscore, so "abc_20_1234" gives
            // "1234".
            OrderNumber = uploadData.date_name.Split('_').Last();
            InitializeComponent();
            Shown += StartUpload;
            Closing += DataWindow_Closing;
        }

        public async void StartUpload(object sender, EventArgs args)
        {
            RestClient client = RestClient.GetInstance();
            if(client.SendOrder(azureUploadObject.PartCollection, azureUploadObject.zipPath, azureUploadObject.date_name, azureUploadObject.cancelled) == System.Net.HttpStatusCode.OK)
            {
                totalAmount = azureUploadObject.PrepareForUpload();
                Task<Image> downloadImageTask = null;
                if (!azureUploadObject.cancelled)
                {
                    downloadImageTask = Task.Run(() => { return client.GetRandomImageForScreen(ApplicableScreen.Upload); });
                }
                while (!azureUploadObject.uploadFinished)
                {
                    // Each block runs on the thread pool so the window stays responsive, and the
                    // loop looks for a new image only between blocks.
                    long progressSoFar = await Task.Run(() => azureUploadObject.UploadNextBlock());
                    if(!azureUploadObject.cancelled)
                    {
                        // When a fetch has finished, its image is shown if it is non-null, and the
                        // next fetch starts after a 3-second delay, so the images change at most
                        // about every 3 seconds.
                        if (downloadImageTask?.IsCompleted ?? false)
                        {
                            if (downloadImageTask?.Result != null)
                            {
                                marketingView.Image = downloadImageTask.Result;
                            }
                            downloadImageTask = Task.Run(async () =>
                            {
                                await Task.Delay(3000);
                                return await client.GetRandomImageForScreen(ApplicableScreen.Upload);
                            });
                        }
                    }
                }
                // The staged blocks are committed, for a cancelled order too.
                azureUploadObject.FinishUpload();
                if (!azureUploadObject.cancelled)
                {
                    UploadFinishied();
                }
                downloadImageTask = null; //dereference this so we can stop updating
            }
            else
            {
                MessageBox.Show("Order upload failed!", "Error", MessageBoxType.Error);
                // This is set before Close so that DataWindow_Closing lets the window close.
                uploaded = true;
                this.Close();
                azureUploadObject.Dispose();
            }
            if(azureUploadObject != null)
            {
                azureUploadObject = null;
            }
        }

        private int getIntPercent(long progressSoFar)
        {
            // Rounds to a whole percent: 524288 of 1048576 bytes gives 50.
            return (int)Math.Round(100.0 * ((double)progressSoFar / totalAmount));
        }
        
        private void DataWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(uploaded)
            {
                e.Cancel = false;
            }
            else
            {
                // Closing is blocked, for the user too, until uploaded is set.
                e.Cancel = true;
            }
        }

        private void InitializeComponent()
        {
            Title = "Privivel Connect";
            Padding = 0;
            BackgroundColor = new Color(1, 1, 1, 1);
            Resizable = false;
            Maximizable = false;

            var logoView = new ImageView {
                Image = ResourceUtils.GetEmbeddedImage("Cyleria_White_400x163.png")
            };

            var marketingView = new ImageView
            {
                Image = ResourceUtils.GetEmbeddedImage("Marketing_Col_1.png"),
                Size = new Eto.Drawing.Size(500, 654)
            };

            this.marketingView = marketingView;

            StackLayout StartPageLayout = new()
            {
                Orientation = Eto.Forms.Orientation.Horizontal,
                HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Right,
                Padding = Eto.Drawing.Padding.Empty
            };

            StackLayout Page1 = new StackLayout()
            {
                Padding = new Padding(20, 0),
                HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Center,
                Spacing = 25
            };



            var spinner = new Spinner
            {
                Size = new Size(50, 40),
                Enabled = true
            };

            var labelLayout = new StackLayout
            {
                HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Center,
                Spacing = 5
            };


            var thanksLabel = new Label
            {
                Text = "Thank you for submitting your quote request.",
                Style = "AldevoLabelBlack",
            };

            var uploadingLabel = new Label
            {
                Text = "We are now uploading your quotation.",
                Style = "AldevoLabelBlack"
            };
            labelLayout.Items.Add(thanksLabel);
            labelLayout.Items.Add(uploadingLabel);

            Page1.Items.Add(logoView);
            Page1.Items.Add(spinner);
            Page1.Items.Add(labelLayout);

            var buttonsLayout = new StackLayout
            {
                HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Center,
                Spacing = 10,
            };

            var closeButton = new Button
            {
                Text = "Close",
                Size = UISizingVariables.buttonSize,
                Style = "AldevoBigButton"
            };
            closeButton.Click += (object sender, EventArgs args) =>
            {
                this.Close();
            };
            closeButton.Enabled = false;
            closeButtonRef = closeButton;

            var copyOrderButton = new Button
            {
                Text = "Copy Order Number",
                Size = UISizingVariables.textInputSize,
                Style = "AldevoBigButton"
            };

            copyOrderButton.Click += (object sender, EventArgs args) =>
            {
                Clipboard.Instance.Text = OrderNumber;
                MessageBox.Show("Copied!", "Order Summary", MessageBoxType.Information);
            };

            buttonsLayout.Items.Add(closeButton);
            buttonsLayout.Items.Add(copyOrderButton);

            StackLayout orderNumberLayout = new StackLayout
            {
                Orientation = Eto.Forms.Orientation.Horizontal,
                HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Center,
                Spacing = 3,
            };

            var haveOrderLabel = new Label
            {
                Text = "Your order number is:",
                Style = "AldevoLabelBlack"
            };

            var orderNumberLabel = new Label
            {
                Text = OrderNumber,
                Style = "AldevoLabelBlackBold"
            };

            orderNumberLayout.Items.Add(haveOrderLabel);
            orderNumberLayout.Items.Add(orderNumberLabel);

            buttonsLayout.Items.Add(orderNumberLayout);

            Page1.Items.Add(buttonsLayout);



            StartPageLayout.Items.Add(Page1);
            StartPageLayout.Items.Add(null);
            StartPageLayout.Items.Add(marketingView);
            Content = StartPageLayout;
        }

        private void UploadFinishied()
        {
            // Items[0] of the window content is the Page1 layout built in InitializeComponent.
            StackLayout page1 = (this.Content as StackLayout).Items[0].Control as StackLayout;
            //changes labels
            StackLayout labelLayout = new ()
            {
                HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Center,
                Spacing = 5
            };


            var thanksLabel = new Label
            {
                Text = "Your quote request has now been submitted.",
                Style = "AldevoLabelBlackBold",
            };

            var uploadingLabel = new Label
            {
                Text = "You may now close this window.",
                Style = "AldevoLabelBlack"
            };
            labelLayout.Items.Add(thanksLabel);
            labelLayout.Items.Add(uploadingLabel);
            closeButtonRef.Enabled = true;
            // Index 1 held the spinner and index 2 held the first labels, so the new labels
            // replace the spinner and the old labels' slot is emptied.
            page1.Items[1] = labelLayout;
            page1.Items[2] = null;
            // From here on, DataWindow_Closing lets the window close.
            uploaded = true;
        }
    }
}
