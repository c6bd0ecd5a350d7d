/*
 * Shows a small yes/no dialog asking to confirm sending an order. Each button stores its answer in
 * dialogResult and closes the dialog. The answer starts as No, so closing the window any other way
 * counts as a refusal.
 */
using Eto.Drawing;
using Eto.Forms;
using ElleVel.Resources;
using System;

namespace ElleVel.PlatformViews
{
    public class ConfirmSendOrderModal : Dialog
    {
        public DialogResult dialogResult { get; private set; } = DialogResult.No;
        public ConfirmSendOrderModal()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            WindowStyle = WindowStyle.Utility;
            StackLayout mainContainer =
                new StackLayout()
                {
                    BackgroundColor = UIColors.CyleriaWhite,
                    Padding = new Padding(20, 20),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    Spacing = 15,
                    Orientation = Orientation.Vertical
                };
            Eto.Drawing.Size arbitraryButtonSize = new Size(120, 40);

            Label titleLabel = new Label()
            {
                Text = "Send Order",
                Style = "AldevoPartBoxLabel"
            };
            Label contentLabel = new Label()
            {
                Text = "Are you sure you want to send this order to Privivel?",
                Style = "AldevoLabelBlack"
            };
            Button confirmButton = new Button
            {
                Text = "Yes, Confirm",
                Style = "AldevoButtonYesUploadPart",
                Size = arbitraryButtonSize
            };
            Button refusalButton = new Button
            {
                Text = "No, Cancel",
                Style = "AldevoButtonNoUploadPart",
                Size = arbitraryButtonSize
            };
            confirmButton.Click += clickConfirm;
            refusalButton.Click += clickRefuse;

            mainContainer.Items.Add(titleLabel);
            mainContainer.Items.Add(contentLabel);
            StackLayout buttonsLayout = new StackLayout
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Orientation = Orientation.Horizontal,
                Spacing = 10

            };
            buttonsLayout.Items.Add(refusalButton);
            buttonsLayout.Items.Add(confirmButton);
            mainContainer.Items.Add(buttonsLayout);
            this.Content = mainContainer;
        }
        private void clickRefuse(object sender, EventArgs e)
        {
            dialogResult = DialogResult.No;
            this.Close();
        }
        private void clickConfirm(object sender, EventArgs e)
        {
            dialogResult = DialogResult.Yes;
            this.Close();
        }
    }
}
