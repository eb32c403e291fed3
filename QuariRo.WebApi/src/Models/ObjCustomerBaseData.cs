using System.ComponentModel.DataAnnotations;
namespace QuariRo.WebApi.Models
{
    /// <summary>
    /// Shared field set for creating and updating a customer of an object. All members are
    /// nullable, so a field left out of the request arrives as null and is passed to the stored
    /// procedure as a database null. The MaxLength limits are checked by model validation, not by
    /// the DAO.
    /// </summary>
    public class ObjCustomerBaseData
    {
        /// <summary>Номер очередности дома</summary>
        public int? OrderNumber { get; set; }
        /// <summary>Абонентский номер</summary>
        public int? UserNumber { get; set; }
        /// <summary>Наименование организации(если хозяйствующий объект)</summary>
        [MaxLength(128)]
        public string ObjCustName { get; set; }
        /// <summary>Фамилия, Имя, Отчество (если физическое лицо)</summary>
        [MaxLength(128)]
        public string ObjCustTitle { get; set; }
        /// <summary>Телефон 1</summary>
        [MaxLength(25)]
        public string ObjCustPhone1 { get; set; }
        /// <summary>Телефон 2</summary>
        [MaxLength(25)]
        public string ObjCustPhone2 { get; set; }
        /// <summary>Телефон 3</summary>
        [MaxLength(25)]
        public string ObjCustPhone3 { get; set; }
        /// <summary>Телефон 4</summary>
        [MaxLength(25)]
        public string ObjCustPhone4 { get; set; }
        /// <summary>Телефон 5</summary>
        [MaxLength(25)]
        public string ObjCustPhone5 { get; set; }
        /// <summary>Адрес</summary>
        [MaxLength(255)]
        public string ObjCustAddress { get; set; }
        /// <summary>Видимость в ЛК</summary>
        public bool? IsVisibleInCabinet { get; set; }
        /// <summary>Заявка на возобновление</summary>
        public bool? ReclosingRequest { get; set; }
        /// <summary>Неудача возобновления</summary>
        public bool? ReclosingFailure { get; set; }
        /// <summary>PIN-код</summary>
        [MaxLength(25)]
        public string PINCode { get; set; }
    }
}
