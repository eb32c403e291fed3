using System.ComponentModel.DataAnnotations;
namespace QuariRo.WebApi.Models
{
    /// <summary>Данные для обновления Клиента объекта</summary>
    public class ObjCustomerPutData : ObjCustomerBaseData
    {
        /// <summary>ID объекта</summary>
        [Required]
        public string ObjectId { get; set; }
    }
}
