/*
 * Shapes for an extra named field: ExtField adds an Id, and ExtFieldPutData adds an ObjectId.
 */
using QuariRo.WebApi.DataAccess;
using System;
using System.Data.SqlClient;
using System.ComponentModel.DataAnnotations;

namespace QuariRo.WebApi.Models
{
    public class ExtField: ExtFieldBaseData
    {
        public String Id { get; set; }
    }

    public class ExtFieldPutData : ExtFieldBaseData
    {
        public String ObjectId { get; set; }
    }

    public class ExtFieldBaseData
    {
        /// <summary>
        /// Required rejects null and, by default, empty strings, for both the name and the value.
        /// </summary>
        [Required]
        public String ExtFieldName { get; set; }
        [Required]
        public String ExtFieldValue { get; set; }
        public int? OrderNumber { get; set; }
    }
}
