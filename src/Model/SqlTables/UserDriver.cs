/*
 * Maps user_driver rows, each holding its own Id plus one UserId and one DriverId that link a user
 * to a driver.
 */
using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("user_driver")]
    public class UserDriver : ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        [Alias("driver_id")]
        public int DriverId { get; set; }
        [Alias("user_id")]
        public int UserId { get; set; }
    }
}
