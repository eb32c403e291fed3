/*
 * Holds event search filters, each property tagged with the name and SQL type of the
 * stored-procedure parameter it is bound to. The nullable flags let a filter be left unset, and
 * each event-class switch has its own bit parameter.
 */
using QuariRo.WebApi.Attributes;
using QuariRo.WebApi.Interfaces;
using System.Data;

namespace QuariRo.WebApi.Models
{
    public class EventFilterData : IAsStorageProcedureParameters
    {
        /// <summary>
        /// Both date bounds are held as text, while their parameters are declared as
        /// SqlDbType.DateTime.
        /// </summary>
        [SPParam("@StartDT", SqlDbType.DateTime)]
        public string StartDate { get; set; }
        [SPParam("@StopDT", SqlDbType.DateTime)]
        public string StopDate { get; set; }
        [SPParam("@ECTAlarm", SqlDbType.Bit)]
        public bool? EctAlarm { get; set; }
        [SPParam("@ECTReset", SqlDbType.Bit)]
        public bool? EctReset { get; set; }
        [SPParam("@ECTFault", SqlDbType.Bit)]
        public bool? EctFault { get; set; }
        [SPParam("@ECTRestore", SqlDbType.Bit)]
        public bool? EctRestore { get; set; }
        [SPParam("@ECTArm", SqlDbType.Bit)]
        public bool? EctArm { get; set; }
        [SPParam("@ECTDisarm", SqlDbType.Bit)]
        public bool? EctDisarm { get; set; }
        [SPParam("@ECTBypass", SqlDbType.Bit)]
        public bool? EctBypass { get; set; }
        [SPParam("@ECTWarning", SqlDbType.Bit)]
        public bool? EctWarning { get; set; }
        [SPParam("@ECTOther", SqlDbType.Bit)]
        public bool? EctOther { get; set; }
        [SPParam("@ECTTest", SqlDbType.Bit)]
        public bool? EctTest { get; set; }
        [SPParam("@DoubleFiltered", SqlDbType.Bit)]
        public bool? DuplicateEvent { get; set; }

    }
}
