/*
 * Request and response shapes for a customer: CustomerBaseData carries the editable fields,
 * Customer adds an Id, and CustomerPutData adds a siteId.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace QuariRo.WebApi.Models
{
    public class Customer : CustomerBaseData
    {
        public String Id { get; set; }
    }

    public class CustomerPutData : CustomerBaseData
    {
        public string siteId { get; set; }
    }

    /// <summary>
    /// Every value field is nullable, so a body may leave any of them out and that property stays
    /// null. No field carries a validation attribute.
    /// </summary>
    public class CustomerBaseData
    {
        #region CO_OBJECTCUSTOMERES

        public int? OrderNumber { get; set; }

        public int? UserNumber { get; set; }

        public String ObjCustName { get; set; }

        public String ObjCustTitle { get; set; }

        public String ObjCustPhone1 { get; set; }

        public String ObjCustPhone2 { get; set; }

        public String ObjCustPhone3 { get; set; }

        public String ObjCustPhone4 { get; set; }

        public String ObjCustPhone5 { get; set; }

        public String ObjCustAddress { get; set; }

        public bool? IsVisibleInCabinet { get; set; }

        public bool? ReclosingRequest { get; set; }

        public bool? ReclosingFailure { get; set; }

        public String PINCode { get; set; }

        #endregion CO_OBJECTCUSTOMERES
    }
}
