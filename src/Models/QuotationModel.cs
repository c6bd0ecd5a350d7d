/*
 * Data classes for a quotation and its parts, serialized by Newtonsoft.Json. A quotation carries
 * its client, reference, cancel flag and list of parts. Each part carries an alloy code, volume,
 * price, quantity, print fee and comment.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using ElleVel;

namespace ElleVel.Models
{
    class QuotationModel
    {
        /// <summary>
        /// Client_ID is written and read under the key "Client".
        /// </summary>
        [JsonProperty("Client")]
        public string Client_ID { get; set; }
        [JsonProperty("QuotationParts")]
        public List<QuotationPartModel> quotationParts { get; set; }
        [JsonProperty("wasCancelled")]
        public bool wasCancelled { get; set; }
        [JsonProperty("Reference")]
        public string Reference { get; set; }
    }

    class QuotationPartModel
    {
        [JsonProperty("AlloysCode")]
        public string AlloysCode { get; set; }
        [JsonProperty("Volume")]
        public double Volume { get; set; }
        [JsonProperty("Price")]
        public double Price { get; set; }
        [JsonProperty("Quantity")]
        public int Quantity { get; set; }
        [JsonProperty("PrintFee")]
        public double PrintFee { get; set; }
        [JsonProperty("Comment")]
        public string Comment { get; set; }
    }
}
