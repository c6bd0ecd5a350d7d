/*
 * Flattens a JewelleryMaster into static lists of alloy descriptions, codes, SG values and prices
 * and of main part type descriptions and IDs, and finds the folder of the executing assembly. Each
 * alloy list is projected from AlloysList in the same order, so index i in every list refers to
 * the same alloy. GetJewelleryMaster must run before anything reads these lists, and each call
 * replaces all of them.
 */
using Newtonsoft.Json;
using BelvoLin.JewelleryMasterModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;

namespace ElleVel.Classes
{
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
            // When AlloysList is null, the null-conditional leaves every alloy list null rather
            // than empty, and the same holds for the part type lists when MainPartTypeList is
            // null.
            AlloyDescription = jewellerymaster.AlloysList?.Select(x => x.Description).ToList();
            AlloyCode = jewellerymaster.AlloysList?.Select(x => x.AlloyNumber).ToList();
            SG = jewellerymaster.AlloysList?.Select(x => x.SG).ToList();
            AlloysList = jewellerymaster.AlloysList;
            // Prices are read with a decimal point whatever the culture; a missing or empty price
            // reads as 0.
            AlloyPrice = jewellerymaster.AlloysList?.Select(x => string.IsNullOrEmpty(x.Price) ? 0 : Convert.ToDouble(x.Price, CultureInfo.InvariantCulture)).ToList();
            PartType = jewellerymaster.MainPartTypeList?.Select(x => x.Description).ToList();
            PartTypeCode = jewellerymaster.MainPartTypeList?.Select(x => x.ProductTypeID).ToList();
            return jewellerymaster;
        }

        public static string GetPluginRootPath()
        {
            string rootpath = string.Empty;
            try
            {
                rootpath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            }
            catch (Exception ex)
            {
                // After the message box the method still returns, giving the empty string it
                // started with.
                Eto.Forms.MessageBox.Show("exception occured in GetPluginRootPath() unable to get the application root details ,  exception = " + ex.Message);
            }
            return rootpath;
        }
    }
}
