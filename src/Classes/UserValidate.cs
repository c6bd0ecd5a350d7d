using Eto.Drawing;
using Eto.Forms;
using Newtonsoft.Json;
using BelvoLin.JewelleryMasterModels;
using ElleVel.Models;
using ElleVel.Resources;
using System;
using System.Net;

namespace ElleVel.Classes
{
    /// <summary>
    /// The fields and labels are static, so every UserValidate instance shares one set and their
    /// entered values; the Submit button is each form's own.
    /// </summary>
    public class UserValidate : Form
    {
        private static Size ConstructionSizeLabels = new Size(60, 25);
        private static Size ConstructionSizeControls = new Size(160, 25);
        public static Label Usernamelabel = new Label { Text = "Username", Size = ConstructionSizeLabels };
        public static TextBox UsernameTextbox = new TextBox();
        public static Label Passwordlabel = new Label { Text = "Password", Size = ConstructionSizeLabels };
        public static PasswordBox PasswordTextbox = new PasswordBox();
        public Button SubmitButton = new Button { Text = "Submit", Size = ConstructionSizeLabels } ;
        public ImageView BrandingView = new ImageView();


        /// <summary>
        /// Holds a ResultCode value cast to int; zero until a submit has happened.
        /// </summary>
        private int _authenticationResult = 0;
        public int AuthenticationResult
        {
            get => _authenticationResult;
        }
        /// <summary>
        /// Static event, so subscribers stay attached across windows until they unsubscribe.
        /// </summary>
        public static event EventHandler OnValidation;


       

        /// <summary>
        /// Simple minimal GUI that allows the user to login into his account
        /// If all goes well it will raise an event OnValidation
        /// </summary>
        public UserValidate()
        {

            AutoSize = true;
            Topmost = true;
            Title = "Privivel Login";
            Icon = Classes.Utils.SpecificEtoUtils.ToEtoIcon(Resources.Resources.PrivivelIcon);
            Resizable = false;
            KeyDown += SubmitOnEnter;

            Usernamelabel.Text = "Username";
            Usernamelabel.Size = ConstructionSizeLabels;
            UsernameTextbox.ShowBorder = true;
            UsernameTextbox.PlaceholderText = "MAP ID here..";
            UsernameTextbox.Size = ConstructionSizeControls;
            Passwordlabel.Text = "Password";
            Passwordlabel.Size = ConstructionSizeLabels;
            PasswordTextbox.Size = ConstructionSizeControls;
            // SubmitButton is this form's own, so one click runs one login.
            SubmitButton.Click += (sender, e) => SubmitClicked(sender);

            DynamicLayout dynamicLayout = new DynamicLayout();
            
            dynamicLayout.BeginVertical();
            dynamicLayout.EndVertical();
            dynamicLayout.BeginVertical();
            dynamicLayout.BeginHorizontal();
            // Padding = 5 assigns the form's own Padding property and passes its value, so every
            // call also resets the form padding.
            dynamicLayout.AddCentered(Usernamelabel, Padding = 5);
            dynamicLayout.AddCentered(UsernameTextbox, Padding = 5);
            dynamicLayout.EndHorizontal();
            dynamicLayout.BeginHorizontal();
            dynamicLayout.AddCentered(Passwordlabel, Padding = 5);
            dynamicLayout.AddCentered(PasswordTextbox, Padding = 5);
            dynamicLayout.EndHorizontal();
            dynamicLayout.AddCentered(SubmitButton, Padding = 5);
            dynamicLayout.EndVertical();
            dynamicLayout.AddSpace();
            Content = dynamicLayout;
        }

        /// <summary>
        /// hooks the method <see cref="SubmitClicked(object)"/> to subscrive to the enter key event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubmitOnEnter(object sender, KeyEventArgs e)
        {
            if(e.Key == Keys.Enter)
            {
                SubmitClicked(sender);
            }
        }

        public void SubmitClicked(object sender)
        {
            string username = string.Empty;
            string password = string.Empty;

            //DEBUG
            if (SettingsManager.DEBUG_MODE)
            {
                // In debug mode an empty field falls back to fixed test credentials.
                if (string.IsNullOrEmpty(UsernameTextbox.Text) || string.IsNullOrEmpty(PasswordTextbox.Text))
                {
                    username = "User_1";
                    password = "Password_1";
                }
                else
                {
                    username = UsernameTextbox.Text;
                    password = PasswordTextbox.Text;
                }
            }
            else
            {
                username = UsernameTextbox.Text;
                password = PasswordTextbox.Text;
            }

            _authenticationResult = Login(username, password);
        }

        /// <summary>
        /// Logs in into the system given a <paramref name="Username"/> and <paramref name="Password"/>
        /// On successfull login loads the jewellery master data and raises <see cref="OnValidation"/>
        /// </summary>
        /// <param name="Username"></param>
        /// <param name="Password"></param>
        /// <returns></returns>
        public int Login(string Username, string Password)
        {
            RestClient client = RestClient.GetInstance();
            
            client.AuthenticateUserAndGetToken(Username, Password,out HttpStatusCode loginCode);
            // Only OK counts as success; any other 2xx status falls through to Unexpected.
            if (loginCode == HttpStatusCode.OK)
            {
                string jewelleryMasterResult = client.GetJewlleryMaster();

                if (string.IsNullOrEmpty(jewelleryMasterResult))
                {
                    return (int)ResultCode.Unexpected;
                }

                // The master data is stored on the command before OnValidation fires, so handlers
                // can read it.
                AldevoUploadCommand.jewellerymaster = JsonConvert.DeserializeObject<JewelleryMaster>(jewelleryMasterResult);
                OnValidation?.Invoke(this, EventArgs.Empty);
                return (int)ResultCode.SuccessLogin;
            }
            else if (loginCode == HttpStatusCode.BadRequest)
            {
                MessageBox.Show("Authentication couldn't be completed", "Login Failed", MessageBoxType.Information);
                // The BadRequest branch also covers unreachable servers, because the client
                // reports network failures as BadRequest.
                this.Close();
                return (int)ResultCode.AuthenticationError;
            }
            else if (loginCode == HttpStatusCode.Unauthorized) 
            {
                MessageBox.Show("Invalid username or password", "Login Failed", MessageBoxType.Information);
                return (int)ResultCode.WrongLogin;
            }
            else
                return (int)ResultCode.Unexpected;

          
        }

        protected override void OnClosed(EventArgs e)
        {
            // Closing the window marks the command as authenticated only after a successful login.
            if (_authenticationResult == (int)ResultCode.SuccessLogin)
                AldevoUploadCommand.Authenticated = (int)ResultCode.SuccessLogin;
            base.OnClosed(e);
        }
    }
}
