/*
 * Data class for a customer record; Newtonsoft.Json reads the jewellery master data from the key
 * "jewelleryMaster".
 */
using Newtonsoft.Json;

namespace ElleVel.Models
{
    public  class CustomerView
    {
        [JsonProperty("jewelleryMaster")]
        public BelvoLin.JewelleryMasterModels.JewelleryMaster JewelleryMaster { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string AccountNumber { get; set; }
        public string MetalCode { get; set; }
        public string SearchName { get; set; }
        public string Group { get; set; }
    }
}
