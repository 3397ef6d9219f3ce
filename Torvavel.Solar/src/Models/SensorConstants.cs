/*
 * Maps each of six sensor channel types to its own index, numbered from 0 to 5.
 */
using System.Collections.Generic;

namespace Torvavel.Solar.Models
{
    public class SensorConstants
    {
        /// <summary>
        /// The indices run from 0 to 5 with no gaps or repeats, one for each channel type; looking
        /// up any other ChannelType with the indexer throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<ChannelType, int> SensorChannelTypes = new Dictionary<ChannelType, int>()
                                                                                {
                                                                                    { ChannelType.Temperature1, 0}, 
                                                                                    { ChannelType.Temperature2, 1} ,
                                                                                    { ChannelType.Insolation, 2} ,
                                                                                    { ChannelType.Digital1, 3} ,
                                                                                    { ChannelType.Digital2, 4} ,
                                                                                    { ChannelType.Digital3, 5} 
                                                                                };
    }
}
