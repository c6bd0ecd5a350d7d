/*
 * Opens the part list view only after a login succeeds. While Authenticated is below 1, the
 * command shows a login view and returns Failure. The static validation handler then stores the
 * login result, closes that view and calls RunCommand again with the document kept in _document.
 * If there is a login but jewellerymaster is null, Authenticated is reset to 0, so the next run
 * asks for a login again. Otherwise the master data goes to ConfigReader.GetJewelleryMaster and
 * then to PartListViewGrid.GetInstance, whose view is shown.
 */
using System;
using Rhino;
using Rhino.Commands;
using ElleVel.PlatformViews;
using BelvoLin.JewelleryMasterModels;
using ElleVel.Classes;
using Eto.Forms;

namespace ElleVel
{
    public class AldevoUploadCommand : Rhino.Commands.Command
    {    public static int Authenticated;
        public static JewelleryMaster jewellerymaster;
        /// <summary>
        /// Kept between calls because the validation handler gets no document of its own and must
        /// rerun the command against this one.
        /// </summary>
        private RhinoDoc _document = null;

        public AldevoUploadCommand()
        {
        }

        public override string EnglishName
        {
            get { return "PrivivelConnect"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {

            _document = doc;
            
            if (Authenticated<1)
            {
                LoginViewGrid loginView = new PlatformViews.LoginViewGrid();
                
                // The event is static: the handler is removed before it is added, so only one
                // subscription stands however often the user is asked to log in.
                PlatformViews.LoginViewGrid.OnValidation -= LoginViewGrid_OnValidation;
                PlatformViews.LoginViewGrid.OnValidation += LoginViewGrid_OnValidation;
                loginView.Show();

                return Result.Failure;
            }

            if (jewellerymaster == null)
            {
                Authenticated = 0;
                MessageBox.Show("Unknown User or Network Error, try running command again to relogin", "Plugin Error", MessageBoxType.Error);
                return Result.Failure;
            }

            ConfigReader.GetJewelleryMaster(jewellerymaster);


            PlatformViews.PartListViewGrid partListView = PartListViewGrid.GetInstance(jewellerymaster);
            partListView.Show();

            return Result.Success;
        }

        void LoginViewGrid_OnValidation(object sender, EventArgs e)
        {
            PlatformViews.LoginViewGrid loginView = sender as PlatformViews.LoginViewGrid;
            
            Authenticated = loginView.AuthenticationResult;
            loginView.Close();
            RunCommand(_document, RunMode.Interactive);
        }


    }
}
