/*
 * Pairs a Coordinate with its timestamp, which is kept as text.
 */
namespace Manager.Model
{
    public class ShortLocation
    {
        public Coordinate Point { get; set; }
        public string DateTime { get; set; }
    }
}
