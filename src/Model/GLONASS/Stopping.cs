/*
 * Describes a stop: where it was, its start as text, its duration.
 */
using System;

namespace Manager.Model
{
    public class Stopping
    {
        public Coordinate Position { get; set; }
        public string Begin { get; set; }
        public TimeSpan Time { get; set; }

    }
}
