/*
 * Query for TrackRepository.Load; a MinValue EndDate means one day.
 */
using System;

namespace Manager.Model
{
    public class TrackRequest
    {
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Device { get; set; }
    }
}
