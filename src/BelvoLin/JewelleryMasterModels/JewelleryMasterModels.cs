/*
 * Master data tables read with Newtonsoft.Json. JewelleryMaster is the root object. Its properties
 * hold the alloy, main part type, setting position, stone point and stone shape lists, plus one
 * stone nature entry. Each JsonProperty attribute binds a property to a camelCase JSON key, so a
 * C# property can be renamed without changing the JSON that is read. Every leaf value, including
 * price and point values, is kept as a string, so callers parse any numbers themselves.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BelvoLin.JewelleryMasterModels
{
    public class Alloy
    {
        [JsonProperty("alloyNumber")]
        public string AlloyNumber { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("sg")]
        public string SG { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("price")]
        public string Price { get; set; }
    }

    public class JewelleryMaster
    {
        [JsonProperty("alloys")]
        public List<Alloy> AlloysList { get; set; }

        [JsonProperty("mainPartTypeList")]
        public List<MainPartTypeList> MainPartTypeList { get; set; }

        [JsonProperty("positionList")]
        public List<PositionList> PositionList { get; set; }

        /// <summary>
        /// Unlike its siblings this is a single object, not a list. The JSON under stoneNatureList
        /// must be an object holding one stoneNature entry; a JSON array here makes deserialization
        /// throw.
        /// </summary>
        [JsonProperty("stoneNatureList")]
        public StoneNatureList StoneNatureList { get; set; }

        [JsonProperty("stonePointList")]
        public List<StonePointList> StonePointList { get; set; }

        [JsonProperty("stoneShapeList")]
        public List<StoneShapeList> StoneShapeList { get; set; }
    }

    public class MainPartTypeList
    {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("productTypeID")]
        public string ProductTypeID { get; set; }

        [JsonProperty("mainCategoryID")]
        public string MainCategoryID { get; set; }
    }

    public class PositionList
    {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("settingPositionID")]
        public string SettingPositionID { get; set; }
    }

    public class StoneNature
    {
        [JsonProperty("stoneNatureDescription")]
        public string StoneNatureDescription { get; set; }

        /// <summary>
        /// Named StoneNatureValue, but the attribute binds it to the JSON key stonePointsValue.
        /// </summary>
        [JsonProperty("stonePointsValue")]
        public string StoneNatureValue { get; set; }
    }

    public class StoneNatureList
    {
        [JsonProperty("stoneNature")]
        public StoneNature StoneNature { get; set; }
    }

    public class StonePointList
    {
        [JsonProperty("stonePointsDescription")]
        public string StonePointsDescription { get; set; }

        [JsonProperty("stonePointsValue")]
        public string StonePointsValue { get; set; }
    }

    public class StoneShapeList
    {
        [JsonProperty("stoneShapeDescription")]
        public string StoneShapeDescription { get; set; }

        [JsonProperty("stoneShapeValue")]
        public string StoneShapeValue { get; set; }
    }
}
