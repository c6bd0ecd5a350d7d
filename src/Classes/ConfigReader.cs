using Newtonsoft.Json;
using BelvoLin.JewelleryMasterModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;

namespace ElleVel.Classes
{
    /// <summary>
    /// Static cache of the jewellery master lists, filled by GetJewelleryMaster and shared by every
    /// caller in the process.
    /// </summary>
    public class ConfigReader
    {

        public static List<string> AlloyDescription;
        public static List<string> AlloyCode;
        public static List<double> AlloyPrice;
        public static List<string> PartType;
        public static List<string> PartTypeCode;
        public static List<string> SG;
        public static List<Alloy> AlloysList;

        public static JewelleryMaster GetJewelleryMaster(JewelleryMaster jewellerymaster)
        {
            // When AlloysList is null every alloy list here becomes null rather than empty, so
            // readers must check for null.
            AlloyDescription = jewellerymaster.AlloysList?.Select(x => x.Description).ToList();
            AlloyCode = jewellerymaster.AlloysList?.Select(x => x.AlloyNumber).ToList();
            SG = jewellerymaster.AlloysList?.Select(x => x.SG).ToList();
            AlloysList = jewellerymaster.AlloysList;
            AlloyPrice = jewellerymaster.AlloysList?.Select(x => Convert.ToDouble(x.Price)).ToList();
            // PartTypeCode is never assigned here and keeps whatever value it held before.
            PartType = jewellerymaster.PositionList?.Select(x => x.Description).ToList();
            return jewellerymaster;
        }

        public static string GetPluginRootPath()
        {
            string rootpath = string.Empty;
            try
            {
                // Returns the folder holding the plug-in assembly; an empty string is returned if
                // this fails.
                rootpath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            }
            catch (Exception ex)
            {
                Eto.Forms.MessageBox.Show("exception occured in GetPluginRootPath() unable to get the application root details ,  exception = " + ex.Message);
            }
            return rootpath;
        }
    }
}
