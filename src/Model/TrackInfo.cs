/*
 * Bundles a track's timestamped locations, its stops and the total distance covered.
 */
using System.Collections.Generic;

namespace Manager.Model
{
    public class TrackInfo
    {
        public List<ShortLocation> Locations { get; set; }
        public List<Stopping> Stoppings { get; set; }
        public double Distance { get; set; }

    }
}
