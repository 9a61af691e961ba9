/*
 * Maps request_shipping_day rows, each tied to a request_shipping row through ShippingId; Date is
 * backed by a private field.
 */
using System;
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("request_shipping_day")]
    public class RequestShippingDay : ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        [Alias("request_shipping_id")]
        public int ShippingId { get; set; }
        /// <summary>
        /// The setter stores the full value but the getter returns _date.Date, so a value set to
        /// 14:30 on a day reads back as 00:00 on that day.
        /// </summary>
        [Alias("date")]
        public DateTime Date { get { return _date.Date; } set { _date = value; }
        }
        [Alias("speed_load")]
        public int SpeedLoad { get; set; }
        [Alias("status")]
        public sbyte Status { get; set; }
        [Alias("price")]
        public float Price { get; set; }
        [Alias("under_weight")]
        public int UnderWeight { get; set; }
        [Alias("count_trucks")]
        public sbyte CountTrucks{ get; set; }
        [Alias("isTimeslot")]
        public bool IsTimeSlot { get; set; }
        [Alias("countTimeslots")]
        public int CountTimeslots { get; set; }

        private DateTime _date;
    }
}
