/*
 * Name and address search filters, bound to the NVarChar stored-procedure parameters @Name and
 * @Address.
 */
using QuariRo.WebApi.Attributes;
using QuariRo.WebApi.Interfaces;
using System.Data;

namespace QuariRo.WebApi.Models
{
    public class SecurityObjectFilter:IAsStorageProcedureParameters
    {
        [SPParam("@Name", SqlDbType.NVarChar)]
        public string Name { get; set; }
        [SPParam("@Address", SqlDbType.NVarChar)]
        public string Address { get; set; }
    }
}
