/*
 * Maps user_truck rows, each holding its own Id plus one UserId and one TruckId that link a user
 * to a truck.
 */
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("user_truck")]
    public class UserTruck : ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        [Alias("truck_id")]
        public int TruckId { get; set; }
        [Alias("user_id")]
        public int UserId { get; set; }
    }
}
