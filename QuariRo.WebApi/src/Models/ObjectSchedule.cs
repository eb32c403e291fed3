/*
 * Holds an object's arm and disarm schedule: six control switches, an allowed deviation, and a
 * list of day intervals.
 */
using QuariRo.WebApi.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace QuariRo.WebApi.Models
{
    public class ObjectSchedule
    {
        [JsonIgnore]
        public int ObjectID { get; set; }
        public bool ArmSchedule_EarlyArm { get; set; }
        public bool ArmSchedule_ControlArm { get; set; }
        public bool ArmSchedule_LaterArm { get; set; }
        public bool ArmSchedule_EarlyDisarm { get; set; }
        public bool ArmSchedule_ControlDisarm { get; set; }
        public bool ArmSchedule_LaterDisarm { get; set; }
        public int ArmSchedule_Deviation { get; set; }
        /// <summary>
        /// Intervals starts as an empty list, so it is never null unless null is assigned.
        /// </summary>
        public List<ObjectScheduleInterval> Intervals { get; set; } = new List<ObjectScheduleInterval>();
        /// <summary>
        /// Only the six flags and the deviation are hashed, so two schedules with the same flags
        /// and deviation share a hash whatever their intervals or ObjectID.
        /// </summary>
        public override int GetHashCode() =>
            Tuple.Create(
                ArmSchedule_EarlyArm,
                ArmSchedule_ControlArm,
                ArmSchedule_LaterArm,
                ArmSchedule_EarlyDisarm,
                ArmSchedule_ControlDisarm,
                ArmSchedule_LaterDisarm,
                ArmSchedule_Deviation).GetHashCode();
    }
}
