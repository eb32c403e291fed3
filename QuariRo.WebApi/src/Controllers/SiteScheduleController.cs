/*
 * Reads, replaces and resets a site's schedule through ScheduleObjectDao. Post and Delete both go
 * through ModifySchedule, which validates the incoming schedule, truncates interval times to whole
 * seconds, compares the result with the stored schedule, and writes intervals and parameters only
 * when they differ. Equality of schedules and of interval lists rests on GetHashCode. Interval
 * times are TimeSpan values within one day: start before stop, on half-hour marks, with no
 * overlaps on the same DayNumber.
 */
using QuariRo.WebApi.Controllers.Filters;
using QuariRo.WebApi.DataAccess;
using QuariRo.WebApi.Exceptions;
using QuariRo.WebApi.Models;
using NLog;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace QuariRo.WebApi.Controllers
{
    [ApiKeyFilter]
    [ProcessExceptionFilter]
    public class SiteScheduleController : ApiController
    {
        private static Logger _log = LogManager.GetLogger("http-api-fenrelor");
        private ScheduleObjectDao _dao { get; set; } = new ScheduleObjectDao();

        [HttpGet]
        [SwaggerResponse(HttpStatusCode.Forbidden, Description = "Access is denied (invalid apiKey)")]
        public async Task<ObjectSchedule> Get(Guid siteId, string userName = null)
        {
            return await _dao.GetSchedule(siteId, userName);
        }

        [SwaggerResponse(HttpStatusCode.Created, Description = "Data successfully added", Type = typeof(SiteCreatedInfo))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "Invalid params", Type = typeof(ErrorMessage))]
        [SwaggerResponse(HttpStatusCode.Forbidden, Description = "Access is denied (invalid apiKey)")]
        [SwaggerResponseRemoveDefaults]
        public async Task<IHttpActionResult> Post([FromUri] Guid siteId, [FromBody] ObjectSchedule data, [FromUri] string userName = null)
        {
            ObjectSchedule schedule = await ModifySchedule(siteId, data, userName);
            // Created with an empty location returns 201 carrying the schedule as stored after the
            // change, or the unchanged stored schedule.
            return Created("", schedule);
        }

        [SwaggerResponse(HttpStatusCode.BadRequest, Description = "Invalid params", Type = typeof(ErrorMessage))]
        [SwaggerResponse(HttpStatusCode.Forbidden, Description = "Access is denied (invalid apiKey)")]
        public async Task<IHttpActionResult> Delete([FromUri] Guid siteId, string userName = null)
        {
            // Reset means replacing the stored schedule with a default ObjectSchedule; nothing is
            // written when the stored one already equals it.
            var newSchedule = new ObjectSchedule();

            var oldSchedule = await _dao.GetSchedule(siteId, userName);

            if (!IsEqualSchedule(oldSchedule, newSchedule) || !IsEqualIntervals(oldSchedule.Intervals, newSchedule.Intervals))
            {
                await ModifySchedule(siteId, newSchedule, userName);
            }

            return Ok();
        }

        private async Task<ObjectSchedule> ModifySchedule(Guid siteId, ObjectSchedule data, string userName = null)
        {
            bool isModifyIntervals = false;
            // The order matters: null checks run first, then truncation, so later comparisons see
            // whole seconds, then start-before-stop, day range, overlaps and half-hour alignment.
            IsNull(data);
            CheckDeviation(data.ArmSchedule_Deviation);
            TruncateStartAndStopTimeToSecondsOfIntervals(data.Intervals);
            CompareStartAndStopTimeOfIntervals(data.Intervals);
            CheckIntervalsDay(data.Intervals);
            IntersectionCheck(data.Intervals);
            CheckHalfHourIntervals(data.Intervals);

            var oldSchedule = await _dao.GetSchedule(siteId, userName);
            // The stored intervals are truncated too, so a stored 08:00:00.5 and an incoming
            // 08:00:00 compare equal and cause no write.
            TruncateStartAndStopTimeToSecondsOfIntervals(oldSchedule.Intervals);
            // The assignment inside the condition records whether intervals changed, which forces
            // the parameter update below even when the other fields match.
            if (isModifyIntervals = !IsEqualIntervals(oldSchedule.Intervals, data.Intervals))
            {
                UpdateIntervalsObjectId(oldSchedule.ObjectID, data.Intervals);
                await _dao.ModifyScheduleIntervals(oldSchedule.Intervals, data.Intervals, userName);
            }
            if (isModifyIntervals || !IsEqualSchedule(oldSchedule, data))
            {
                await _dao.UpdateObjScheduleParam(siteId, userName, data);
                return await _dao.GetSchedule(siteId, userName);
            }

            return oldSchedule;
        }

        private void UpdateIntervalsObjectId(int objectID, List<ObjectScheduleInterval> data)
        {
            foreach (var interval in data)
            {
                // Every incoming interval gets Id -1 and the stored schedule's ObjectID,
                // overwriting whatever the request sent.
                interval.Id = -1;
                interval.ObjectID = objectID;
            }
        }

        private void CheckDeviation(int deviation)
        {
            // Allowed values are 0, 5, 10, 15, 20, 25 and 30; 12 fails the multiple-of-5 check and
            // 35 fails the range check.
            if (deviation < 0 || deviation > 30)
                throw new BadRequestException($"Deviation must be between 0 and 30.");

            if (deviation % 5 != 0)
                throw new BadRequestException($"Deviation must be a multiple of 5.");
        }

        private void TruncateStartAndStopTimeToSecondsOfIntervals(List<ObjectScheduleInterval> data)
        {
            foreach (var interval in data)
            {
                interval.StartDT = TruncateTimeToSeconds(interval.StartDT);
                interval.StopDT = TruncateTimeToSeconds(interval.StopDT);
            }
        }

        private DateTime TruncateTimeToSeconds(DateTime date) => new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);

        /// <summary>
        /// Keeps only hours, minutes and seconds: 08:30:15.750 becomes 08:30:15, and any whole days
        /// in the value are dropped.
        /// </summary>
        private TimeSpan TruncateTimeToSeconds(TimeSpan date) => new TimeSpan(date.Hours, date.Minutes, date.Seconds);

        private void CheckHalfHourIntervals(List<ObjectScheduleInterval> data)
        {
            foreach (var interval in data)
            {
                // Start must fall on :00 or :30 with zero seconds; 08:30:00 passes, while 08:15:00
                // and 08:30:10 fail.
                if (interval.StartDT.Minutes % 30 != 0)
                    throw new BadRequestException($"DateTime must be a multiple of 30 minutes.");

                if (interval.StartDT.Seconds != 0)
                    throw new BadRequestException($"DateTime must be a multiple of 30 minutes.");

                if (interval.StopDT.Minutes % 30 != 0 || interval.StopDT.Seconds != 0)
                {
                    // 23:59:59 is the only stop time allowed off the half-hour grid, so an
                    // interval can run to the end of the day.
                    if (interval.StopDT.Hours == 23 && interval.StopDT.Minutes == 59 && interval.StopDT.Seconds == 59)
                        continue;
                    else
                        throw new BadRequestException($"DateTime must be a multiple of 30 minutes. Except last second of day (23:59:59).");
                }

            }
        }

        private void IsNull(ObjectSchedule data)
        {
            if (data == null)
                throw new NoDataException();

            foreach (var interval in data.Intervals)
            {
                if (interval == null)
                    throw new BadRequestException($"Interval is null, perhaps an excess comma.");

                // Each start and stop value is read and discarded, so any exception from their
                // getters surfaces here before the other checks run.
                _ = interval.StartDT;
                _ = interval.StopDT;
            }
        }


        private void IntersectionCheck(List<ObjectScheduleInterval> data)
        {
            // Checks every ordered pair on the same day and throws if either end of one lies
            // inside the other's closed range; 08:00-10:00 and 10:00-12:00 collide because
            // touching ends count, and containment is caught when the outer interval is j.
            for (int i = 0; i < data.Count; i++)
            {
                for (int j = 0; j < data.Count; j++)
                {
                    if (i == j) continue;

                    if (data[i].DayNumber == data[j].DayNumber)
                    {
                        if ((data[j].StartDT <= data[i].StartDT && data[i].StartDT <= data[j].StopDT) ||
                            (data[j].StartDT <= data[i].StopDT && data[i].StopDT <= data[j].StopDT))
                        {
                            throw new BadRequestException($"Intersection of intervals.");
                        }
                    }
                }
            }
        }

        private void CompareStartAndStopTimeOfIntervals(List<ObjectScheduleInterval> data)
        {
            foreach (var interval in data)
            {
                // Equal start and stop are rejected as well, so an interval can't be empty or span
                // midnight.
                if (interval.StartDT >= interval.StopDT)
                    throw new BadRequestException($"StartDT couldn't be less or equal of StopDT.");
            }
        }

        private void CheckIntervalsDay(List<ObjectScheduleInterval> data)
        {
            // DayNumber must be 1 to 7; 0 or 8 fails.
            if (data.Any(a => a.DayNumber < 1 || a.DayNumber > 7))
                throw new BadRequestException($"DayNumber have to be between 1 and 7.");
        }

        private bool IsEqualIntervals(List<ObjectScheduleInterval> oldList, List<ObjectScheduleInterval> newList)
        {
            // Order doesn't matter: the lists match when their sizes agree and each stored
            // interval has a hash-equal counterpart in the new list.
            if (oldList.Count != newList.Count)
                return false;

            foreach (var item in oldList)
            {
                if (!newList.Any(a => a.GetHashCode() == item.GetHashCode()))
                    return false;
            }

            return true;
        }

        private bool IsEqualSchedule(ObjectSchedule oldParams, ObjectSchedule newParams)
        {
            // Only GetHashCode is compared, so which fields count as a change depends on
            // ObjectSchedule's hash.
            return oldParams.GetHashCode() == newParams.GetHashCode();
        }
    }
}
