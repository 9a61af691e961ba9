/*
 * Maps user_current_work rows, which link a user, a request and a request day to driver, truck and
 * trailer ids, with status, step, weight and waybill fields. It also declares two public DateTime
 * fields and two private helpers that convert between Unix-epoch seconds and DateTime.
 */
using System;
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [ServiceStack.DataAnnotations.Alias("user_current_work")]
    public class UserCurrentWork : ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        [Alias("user_id")]
        public int UserId { get; set; }
        [Alias("request_day_id")]
        public int RequestDayId { get; set; }
        [Alias("request_id")]
        public int RequestId { get; set; }
        [Alias("date_create")]
        public DateTime DateCreate { get; set; }
        [Alias("status")]
        public sbyte Status { get; set; }
        [Alias("status_time")]
        public DateTime StatusTime { get; set; }
        [Alias("step_time")]
        public DateTime StepTime { get; set; }
        [Alias("step_id")]
        public int StepId { get; set; }
        [Alias("driver_id")]
        public int DriverId { get; set; }
        [Alias("truck_id")]
        public int TruckId { get; set; }
        [Alias("trailer_id")]
        public int TrailerId { get; set; }
        [Alias("weight_load")]
        public int WeightLoad { get; set; }
        [Alias("weight_unload")]
        public int WeightUnload { get; set; }
        [Alias("ttn")]
        public string Ttn { get; set; }
        [Alias("ttn_date")]
        public DateTime TtnDate { get; set; }
        [Alias("ttn_is_return")]
        public int TtnIsReturn { get; set; }
        [Alias("culture_id")]
        public int CultureId { get; set; }

        /// <summary>
        /// These are public fields rather than properties and carry no Alias attribute.
        /// </summary>
        public DateTime StatusTimeDateTime;

        public DateTime StepTimeDateTime;

        /// <summary>
        /// ToLocalTime treats the epoch value, whose kind is unspecified, as UTC, so offset is the
        /// Unix epoch expressed in local time; a value of 86400 gives one day after that local
        /// instant.
        /// </summary>
        private DateTime TimeStampToDateTime(int value)
        {
            var offset = new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();

            return offset.AddSeconds(value);
        }

        /// <summary>
        /// Reverses TimeStampToDateTime by subtracting the same local epoch; the int cast drops
        /// fractional seconds and limits the range to about 68 years on either side of the epoch.
        /// </summary>
        private int DateTimeToTimeStamp(DateTime value)
        {
            var offset = new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();

            var timeSpan = (value - offset);

            return (int)timeSpan.TotalSeconds;
        }
    }
}
