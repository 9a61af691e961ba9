/*
 * Holds a latitude and longitude pair as single-precision floats.
 */
namespace Manager.Model
{
    public class Coordinate
    {
        public float Latitude { get; set; }
        public float Longitude { get; set; }
    }
}
