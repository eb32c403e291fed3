/*
 * Describes one window of a schedule for a given day number, with its start and stop held as
 * TimeSpan values.
 */
using System;

namespace QuariRo.WebApi.Models
{
    public class ObjectScheduleInterval
    {
        [Newtonsoft.Json.JsonIgnore]
        public int Id { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public int ObjectID { get; set; }
        public int DayNumber { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public int IntervalNumber { get; set; }
        public TimeSpan StartDT { get; set; }
        public TimeSpan StopDT { get; set; }
        /// <summary>
        /// The hash covers the day plus the start and stop in seconds, so 08:00 counts as 28800.
        /// Id, ObjectID and IntervalNumber are left out.
        /// </summary>
        public override int GetHashCode() => Tuple.Create(DayNumber,
                                                          this.StartDT.TotalSeconds,
                                                          this.StopDT.TotalSeconds).GetHashCode();
    }
}
