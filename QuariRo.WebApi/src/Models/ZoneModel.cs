/*
 * Shapes for a zone: Zone adds an Id, ZonePutData adds a siteId, and ZoneBaseData holds the shared
 * fields.
 */
using QuariRo.WebApi.DataAccess;
using System.Data.SqlClient;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace QuariRo.WebApi.Models
{
    public class Zone : ZoneBaseData
    {
        public string Id { get; set; }
    }

    public class ZonePutData : ZoneBaseData
    {
        public string siteId { get; set; }
    }

    public class ZoneBaseData
    {
        /// <summary>
        /// A missing or null ZoneNumber fails the Required check.
        /// </summary>
        [Required]
        public int? ZoneNumber { get; set; }
        public string ZoneDesc { get; set; }
        public string ZoneEquip { get; set; }
    }
}
