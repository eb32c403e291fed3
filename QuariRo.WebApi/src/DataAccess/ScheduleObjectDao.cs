/*
 * Reads and writes a site's arm schedule through stored procedures, each call on its own
 * connection via SqlCommandHelper. GetSchedule runs the parameters procedure, then the interval
 * list, and joins them into one ObjectSchedule. UpdateObjScheduleParam writes only the flags and
 * deviation, while ModifyScheduleIntervals replaces intervals one procedure call at a time, so an
 * error stops it with the calls already made left done.
 */
using QuariRo.WebApi.Helpers;
using QuariRo.WebApi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace QuariRo.WebApi.DataAccess
{
    /// <summary>
    /// A site's arm schedule: its parameters (one row, ScApiGetObjScheduleParam) and its intervals
    /// (ScApiGetObjScheduleIntervalList). Interval times travel as datetime on 1900-01-01.
    /// </summary>
    public class ScheduleObjectDao : ScApiDaoBase
    {
        /// <summary>
        /// Added to an interval's TimeSpan before sending, so 08:30 goes out as a datetime on this
        /// day at 08:30; on reading, TimeOfDay drops the date again.
        /// </summary>
        private static readonly DateTime TimeBase = new DateTime(1900, 1, 1);

        /// <summary>
        /// Never null for an existing site: a site without a schedule gives the default parameters
        /// and no intervals. An unknown site is a 400.
        /// </summary>
        public async Task<ObjectSchedule> GetSchedule(Guid siteId, string userName)
        {
            ObjectSchedule schedule;
            // emptyIsNotFound makes a missing parameters row throw the 400 before the interval
            // query runs, so schedule is never null below.
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiGetObjScheduleParam", Log, emptyIsNotFound: true))
            {
                helper.Command.AddParameterWithValue("@ObjectGUID", SqlDbType.UniqueIdentifier, siteId);
                helper.Parameters.Add(DbHelper.CreateUserNameParameter(userName));
                // Columns are found by name through cols, so their order in the result does not
                // matter; a NULL in any of them makes the typed getter throw.
                schedule = await helper.GetSingle((cols, r) => new ObjectSchedule
                {
                    ObjectID = r.GetInt32(cols.GetFieldIndex("ObjectID")),
                    ArmSchedule_EarlyArm = r.GetBoolean(cols.GetFieldIndex("ArmSchedule_EarlyArm")),
                    ArmSchedule_ControlArm = r.GetBoolean(cols.GetFieldIndex("ArmSchedule_ControlArm")),
                    ArmSchedule_LaterArm = r.GetBoolean(cols.GetFieldIndex("ArmSchedule_LaterArm")),
                    ArmSchedule_EarlyDisarm = r.GetBoolean(cols.GetFieldIndex("ArmSchedule_EarlyDisarm")),
                    ArmSchedule_ControlDisarm = r.GetBoolean(cols.GetFieldIndex("ArmSchedule_ControlDisarm")),
                    ArmSchedule_LaterDisarm = r.GetBoolean(cols.GetFieldIndex("ArmSchedule_LaterDisarm")),
                    ArmSchedule_Deviation = r.GetInt32(cols.GetFieldIndex("ArmSchedule_Deviation"))
                });
            }

            // No intervals is not an error here, so a site without them gets an empty list.
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiGetObjScheduleIntervalList", Log, false))
            {
                helper.Command.AddParameterWithValue("@ObjectGUID", SqlDbType.UniqueIdentifier, siteId);
                helper.Parameters.Add(DbHelper.CreateUserNameParameter(userName));
                // Only the time of day is kept from StartDT and StopDT; the stored date part is
                // dropped.
                schedule.Intervals = await helper.GetList((cols, r) => new ObjectScheduleInterval
                {
                    Id = r.GetInt32(cols.GetFieldIndex("Id")),
                    ObjectID = r.GetInt32(cols.GetFieldIndex("ObjectID")),
                    DayNumber = r.GetInt32(cols.GetFieldIndex("DayNumber")),
                    IntervalNumber = r.GetInt32(cols.GetFieldIndex("IntervalNumber")),
                    StartDT = r.GetDateTime(cols.GetFieldIndex("StartDT")).TimeOfDay,
                    StopDT = r.GetDateTime(cols.GetFieldIndex("StopDT")).TimeOfDay
                });
            }

            return schedule;
        }

        /// <summary>
        /// Deletes the old intervals and inserts the new ones (Id = -1), numbered within each day by
        /// start time.
        /// </summary>
        public async Task ModifyScheduleIntervals(List<ObjectScheduleInterval> oldIntervals, List<ObjectScheduleInterval> newIntervals, string userName)
        {
            // Every old interval is deleted first, by its own Id and fields, before any new one is
            // created; the lists are not compared, so an unchanged interval is deleted and
            // inserted again.
            foreach (var interval in oldIntervals)
                await ModifyInterval(ModifyType.Delete, interval, userName);

            // Numbering restarts at 1 for each day and follows start time, whatever order the
            // caller gave: a day with starts 18:00 and 07:00 gets 07:00 as 1 and 18:00 as 2. The
            // caller's objects keep the new IntervalNumber.
            foreach (var day in newIntervals.GroupBy(a => a.DayNumber))
            {
                var number = 0;
                foreach (var interval in day.OrderBy(a => a.StartDT))
                {
                    interval.IntervalNumber = ++number;
                    await ModifyInterval(ModifyType.Create, interval, userName);
                }
            }
        }

        private async Task ModifyInterval(ModifyType type, ObjectScheduleInterval interval, string userName)
        {
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiModifyObjScheduleInterval", Log, false))
            {
                helper.Command.AddParameterWithValue("@OpType", SqlDbType.Int, (int)type);
                helper.Command.AddParameterWithValue("@Id", SqlDbType.Int, interval.Id);
                helper.Command.AddParameterWithValue("@ObjectID", SqlDbType.Int, interval.ObjectID);
                helper.Command.AddParameterWithValue("@DayNumber", SqlDbType.Int, interval.DayNumber);
                helper.Command.AddParameterWithValue("@IntervalNumber", SqlDbType.Int, interval.IntervalNumber);
                helper.Command.AddParameterWithValue("@StartDT", SqlDbType.DateTime, TimeBase + interval.StartDT);
                helper.Command.AddParameterWithValue("@StopDT", SqlDbType.DateTime, TimeBase + interval.StopDT);
                helper.Parameters.Add(DbHelper.CreateUserNameParameter(userName));

                await helper.QueryNoResult();
            }
        }

        /// <summary>
        /// Sends the six flags as bits and the deviation as int for the site given by siteId;
        /// data.ObjectID and data.Intervals are not sent.
        /// </summary>
        public async Task UpdateObjScheduleParam(Guid siteId, string userName, ObjectSchedule data)
        {
            using (var helper = new SqlCommandHelper(CommandType.StoredProcedure, "ScApiModifyObjScheduleParam", Log, false))
            {
                helper.Command.AddParameterWithValue("@ObjectGUID", SqlDbType.UniqueIdentifier, siteId);
                helper.Command.AddParameterWithValue("@ArmSchedule_EarlyArm", SqlDbType.Bit, data.ArmSchedule_EarlyArm);
                helper.Command.AddParameterWithValue("@ArmSchedule_ControlArm", SqlDbType.Bit, data.ArmSchedule_ControlArm);
                helper.Command.AddParameterWithValue("@ArmSchedule_LaterArm", SqlDbType.Bit, data.ArmSchedule_LaterArm);
                helper.Command.AddParameterWithValue("@ArmSchedule_EarlyDisarm", SqlDbType.Bit, data.ArmSchedule_EarlyDisarm);
                helper.Command.AddParameterWithValue("@ArmSchedule_ControlDisarm", SqlDbType.Bit, data.ArmSchedule_ControlDisarm);
                helper.Command.AddParameterWithValue("@ArmSchedule_LaterDisarm", SqlDbType.Bit, data.ArmSchedule_LaterDisarm);
                helper.Command.AddParameterWithValue("@ArmSchedule_Deviation", SqlDbType.Int, data.ArmSchedule_Deviation);
                helper.Parameters.Add(DbHelper.CreateUserNameParameter(userName));

                await helper.QueryNoResult();
            }
        }
    }
}
