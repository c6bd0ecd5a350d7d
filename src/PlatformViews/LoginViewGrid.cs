/*
 * Login window that checks the user's credentials through the shared RestClient. The constructor
 * builds the layout, fills in remembered credentials, and starts loading a marketing image in the
 * background. Pressing Enter or clicking Submit runs SubmitClicked, which calls Login. On success,
 * Login loads the jewellery master into AldevoUploadCommand, saves or deletes the remembered
 * credentials, and raises OnValidation. When the window closes, OnClosed passes a successful
 * result on to AldevoUploadCommand.Authenticated. The remembered password is encrypted with DPAPI
 * for the current Windows user and stored as base64 text.
 */
using Eto.Drawing;
using Eto.Forms;
using ElleVel.Classes;
using ElleVel.Classes.Utils;
using ElleVel.Resources;
using BelvoLin.JewelleryMasterModels;
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace ElleVel.PlatformViews
{
    public class LoginViewGrid : Form
    {
        /// <summary>
        /// Holds the last login result as a ResultCode value cast to int. It stays 0 until a login
        /// attempt is made.
        /// </summary>
        private int _authenticationResult;
        public int AuthenticationResult
        {
            get { return _authenticationResult; }
        }
        /// <summary>
        /// The event is static, so subscribers are shared by every LoginViewGrid instance; Login
        /// raises it only on a successful login.
        /// </summary>
        public static event EventHandler OnValidation;

        /// <summary>
        /// These fields are assigned only inside InitializeComponent, so that call must come before
        /// any code that reads them.
        /// </summary>
        private TextBox UsernameTextbox;
        private PasswordBox PasswordTextbox;
        private CheckBox remeberMeCheckbox;
        private ImageView MarketingView;
        public LoginViewGrid()
        {
            //Doing this because Eto doesn't naturally know how to account for DPI scaling and this is the best solution for now.
            this.ClientSize = UISizingVariables.normalWindowSize;
            this.MinimumSize = this.ClientSize;

            
            InitializeComponent();

            this.KeyDown += this.SubmitOnEnter;

            // The checkbox is created already checked, so this branch runs on every construction
            // and needs InitializeComponent to have run first.
            if (remeberMeCheckbox.Checked == true)
            {
                UsernameTextbox.Text = SettingsManager.INI_FILE.Read("username");
                // If the stored value is empty, not base64, or not decryptable for this user, it
                // is put into the box unchanged.
                PasswordTextbox.Text = UnprotectStoredPassword(SettingsManager.INI_FILE.Read("password"));
            }

            // The continuation may run off the UI thread, so ChangeLoginImage passes the image
            // update through Application.Instance.Invoke.
            RestClient.GetInstance()
                .GetRandomImageForScreen(ApplicableScreen.Login)
                .ContinueWith(previousAction => { ChangeLoginImage(previousAction);});
        }

        private void SubmitOnEnter(object sender, KeyEventArgs e)
        {
            if (e.Key == Keys.Enter)
            {
                SubmitClicked(sender);
            }
        }

        public void SubmitClicked(object sender)
        {
            string txtUsername = string.Empty;
            string txtPassword = string.Empty;
            // In debug mode, if either field is empty, both fall back to fixed test credentials;
            // otherwise the fields are used exactly as typed, without trimming.
            if (SettingsManager.DEBUG_MODE)
            {
                if (string.IsNullOrEmpty(UsernameTextbox.Text)
                    || string.IsNullOrEmpty(PasswordTextbox.Text))
                {
                    txtUsername = "User_1";
                    txtPassword = "Password_1";
                }
                else
                {
                    txtUsername = UsernameTextbox.Text;
                    txtPassword = PasswordTextbox.Text;
                }
            }
            else
            {
                txtUsername = UsernameTextbox.Text;
                txtPassword = PasswordTextbox.Text;
            }

            // Login also sets the field itself on success; this assignment records the failure
            // codes as well.
            _authenticationResult = Login(txtUsername, txtPassword);
        }

        public int Login(string Username, string Password)
        {
            HttpStatusCode loginCode;
            RestClient client = RestClient.GetInstance();

            // Only the status code returned through out decides the branch taken below; the
            // method's return value is not used here.
            client.AuthenticateUserAndGetToken(Username, Password, out loginCode);
            if (loginCode == HttpStatusCode.OK)
            {
                string jewelleryMasterResult = client.GetJewlleryMaster();
                if (string.IsNullOrEmpty(jewelleryMasterResult))
                {
                    return (int)ResultCode.Unexpected;
                }

                // The parsed master is stored in a static field on AldevoUploadCommand, so later
                // upload code reads it from there.
                AldevoUploadCommand.jewellerymaster =
                    Newtonsoft.Json.JsonConvert.DeserializeObject<JewelleryMaster>(
                        jewelleryMasterResult
                    );

                // The saved user name is trimmed; the password is saved as it was typed, so the
                // remembered login is the one that succeeded.
                if (remeberMeCheckbox.Checked == true)
                {
                    SettingsManager.INI_FILE.Write("username", UsernameTextbox.Text.Trim());
                    SettingsManager.INI_FILE.Write("password", ProtectStoredPassword(PasswordTextbox.Text));
                }
                else
                {
                    SettingsManager.INI_FILE.DeleteKey("username");
                    SettingsManager.INI_FILE.DeleteKey("password");
                }

                // Listeners are notified only after the jewellery master is loaded and the
                // credentials are stored or removed, and they read the result as success.
                _authenticationResult = (int)ResultCode.SuccessLogin;
                OnValidation?.Invoke(this, EventArgs.Empty);
                return (int)ResultCode.SuccessLogin;
            }
            else if (loginCode == HttpStatusCode.BadRequest)
            {
                MessageBox.Show("Authentication couldn't be completed",
                    "Login Failed",
                    MessageBoxType.Information);

                // Closing here runs OnClosed before SubmitClicked stores AuthenticationError, so
                // OnClosed still sees the previous result. Unlike Unauthorized, this branch does
                // not leave the window open for another try.
                this.Close();
                return (int)ResultCode.AuthenticationError;
            }
            else if (loginCode == HttpStatusCode.Unauthorized)
            {
                MessageBox.Show("Invalid username or password",
                    "Login Failed",
                    MessageBoxType.Information);

                return (int)ResultCode.WrongLogin;
            }

            // Any other status code, for example a server error, returns Unexpected without
            // showing a message.
            return (int)ResultCode.Unexpected;
        }
        /// <summary>
        /// CurrentUser scope means only the same Windows user can decrypt the value. The bytes are
        /// base64-encoded so they can be stored as INI text.
        /// </summary>
        private static string ProtectStoredPassword(string password)
        {
            byte[] protectedBytes = ProtectedData.Protect(
                Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(protectedBytes);
        }

        private static string UnprotectStoredPassword(string stored)
        {
            // Null or empty values, such as a missing saved password, are returned without any
            // attempt to decrypt them.
            if (string.IsNullOrEmpty(stored))
            {
                return stored;
            }

            try
            {
                byte[] plainBytes = ProtectedData.Unprotect(
                    Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(plainBytes);
            }
            catch (FormatException)
            {
                return stored;
            }
            catch (CryptographicException)
            {
                return stored;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Runs on every close; only a successful login marks the command as signed in.
            if (_authenticationResult == (int)ResultCode.SuccessLogin)
                AldevoUploadCommand.Authenticated = (int)ResultCode.SuccessLogin;
            base.OnClosed(e);
        }
        private void ChangeLoginImage(Task<Image> antecedent)
        {
            // When the request is canceled, the embedded default marketing image stays in place.
            if (antecedent.IsCanceled)
            {
                return;
            }

            Application.Instance.Invoke(() => MarketingView.Image = antecedent.Result);
        }

        private void InitializeComponent()
        {
            this.Title = "Privivel Connect Login";
            this.Padding = Padding.Empty;
            this.BackgroundColor = new Color(1, 1, 1, 1);
            this.Resizable = false;
            this.Maximizable = false;
            this.WindowStyle = WindowStyle.Default;

            ImageView CyleriaWhiteView = new ImageView
            {
                Image = ResourceUtils.GetEmbeddedImage("Cyleria_White_400x163.png")
            };

            MarketingView = new ImageView
            {
                Image = ResourceUtils.GetEmbeddedImage("Marketing_Col_1.png"),
                Size = new Size(500, 654)
            };


            //Basic visual container for login options
            TableLayout LoginContentContainer = new TableLayout()
            {
                Padding = Padding.Empty
            };

            TableLayout LeftHandSideLoginContainer = new TableLayout()
            {
                Padding = new Padding(20, 0, 20, 0)
            };

            TableLayout RightHandSideLoginContainer = new TableLayout();
            
            //Stack Layout pieces
            Label UsernameLabel = new Label()
            {
                Text = StringResources.UsernameLabel,
                Style = "AldevoLabelGray"
            };

            TextBox UsernameTextbox = new TextBox()
            {
                Size = UISizingVariables.textInputSize,
                Style = "AldevoTextInput"
            };
            this.UsernameTextbox = UsernameTextbox;

            Label PasswordLabel = new Label()
            {
                Text = StringResources.PasswordLabel,
                Style = "AldevoLabelGray",
            };

            PasswordBox PasswordTextbox = new PasswordBox()
            { 
                Size = UISizingVariables.textInputSize,
                Style = "AldevoPasswordInput"
            };
            this.PasswordTextbox = PasswordTextbox;

            CheckBox remeberMeCheckbox = new CheckBox()
            {
                Style = "AldevoCheckbox",
                Checked = true,
            };
            this.remeberMeCheckbox = remeberMeCheckbox;

            Label rememberMeLabel = new Label()
            {
                Text = StringResources.RememberPasswordLabel,
            };
            LinkButton forgotPasswordLink = new LinkButton()
            {
                Text = StringResources.ForgotPasswordLink
            };

            Button SubmitButton = new Button()
            {
                Text = StringResources.SubmitText,
                Size = UISizingVariables.buttonSize,
                Style = "AldevoBigButton"
            };
            SubmitButton.Click += (sender, e) => SubmitClicked(sender);

            Label noAccountLabel = new Label()
            {
                Text = StringResources.noAccountLabel,
            };
            LinkButton signUpLink = new LinkButton()
            {
                Text = StringResources.SignUpLink
            };


            //Setting up the content for the TableLayouts
            LoginContentContainer.Rows.Add(new TableRow(LeftHandSideLoginContainer, MarketingView));


            LeftHandSideLoginContainer.Rows.Add(CyleriaWhiteView);

            RightHandSideLoginContainer.Rows.Add(TableLayout.AutoSized(UsernameLabel, new Padding(0, 20, 0, 0)));
            RightHandSideLoginContainer.Rows.Add(TableLayout.AutoSized(UsernameTextbox));

            RightHandSideLoginContainer.Rows.Add(TableLayout.AutoSized(PasswordLabel, new Padding(0, 20, 0, 0)));
            RightHandSideLoginContainer.Rows.Add(TableLayout.AutoSized(PasswordTextbox));

            TableLayout rememberMeLayout = new TableLayout()
            {
                Padding = new Padding(0, 20, 0, 0),
                Spacing = new Size(5, 0)
            };
            
            rememberMeLayout.Rows.Add(new TableRow(remeberMeCheckbox, rememberMeLabel, null, forgotPasswordLink));

            RightHandSideLoginContainer.Rows.Add(rememberMeLayout);

            LeftHandSideLoginContainer.Rows.Add(TableLayout.AutoSized(RightHandSideLoginContainer, null, true));

            LeftHandSideLoginContainer.Rows.Add(TableLayout.AutoSized(SubmitButton, new Padding(0,20,0,20), true));

            TableLayout signUpLayout = new TableLayout();
            signUpLayout.Rows.Add(new TableRow(null, noAccountLabel, signUpLink, null));
            LeftHandSideLoginContainer.Rows.Add(signUpLayout);

            //See the DefaultEto.css file for an explanation on why we need this
            LeftHandSideLoginContainer.Rows.Add(null);

            LoginContentContainer.Rows.Add(null);

            //Set the windows content to the TableLayout
            Content = LoginContentContainer;
        }
    }
}
