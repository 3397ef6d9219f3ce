using System;

namespace Torvavel.Solar.Algorithms
{
    /// <summary>
    /// A measured value covering the Duration up to its time stamp; Valid is false for values
    /// that must not be used.
    /// </summary>
    public class DataPoint
    {
        public double Value { get; set; }
        public bool Valid { get; set; }
        public TimeSpan Duration { get; set; }
    }
}
