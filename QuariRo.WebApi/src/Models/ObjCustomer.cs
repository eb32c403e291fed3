using System.ComponentModel.DataAnnotations;
namespace QuariRo.WebApi.Models
{
    /// <summary>Клиент объекта</summary>
    public class ObjCustomer : ObjCustomerBaseData
    {
        /// <summary>ID абонента объекта</summary>
        public string Id { get; set; }
    }
}
