/*
 * Shapes for a part: Part adds an Id, PartPutData adds a siteId, and PartBaseData holds the shared
 * fields.
 */
using QuariRo.WebApi.DataAccess;
using Newtonsoft.Json;
using System;
using System.Data.SqlClient;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace QuariRo.WebApi.Models
{
    public class Part : PartBaseData
    {
        public String Id { get; set; }        
    }

    public class PartPutData : PartBaseData
    {
        public string siteId { get; set; }
    }

    public class PartBaseData
    {
        /// <summary>
        /// Required on a nullable int rejects a missing or null PartNumber, which a plain int would
        /// have silently set to 0.
        /// </summary>
        [Required]
        public int? PartNumber { get; set; }
        public int? ObjectNumber { get; set; }
        [JsonIgnore]
        public string SiteID { get; set; }
        [JsonIgnore]
        public string TransmitterID { get; set; }
        [Required]
        public String PartDesc { get; set; }
        public String PartEquip { get; set; }
        public bool? IsStateArm { get; set; }
        /// <summary>
        /// Unlike the other state fields this flag is not nullable, so it is false when absent from
        /// the input.
        /// </summary>
        public bool IsStateAlarm { get; set; }
        public DateTime? StateArmDisArmDateTime { get; set; }
    }
}
