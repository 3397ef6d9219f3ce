using System;
using System.Collections.Generic;
using System.Linq;
using Torvavel.Solar.Models;

namespace Torvavel.Solar.Units
{
    public static class UnitExtensions
    {
        public static ValueUnit Celsius(this decimal value)
        {
            return value.Unit(Torvavel.Solar.Units.Unit.Temperature_C);
        }

        public static ValueUnit Unit(this decimal value, Unit unit)
        {
            return new ValueUnit(value, unit);
        }

        public static ValueUnit Sum<T>(this IEnumerable<T> values, Func<T, ValueUnit> selector)
        {
            return values.Select(selector).Sum();
        }

        public static ValueUnit Max(this IEnumerable<ValueUnit> values)
        {
            return values.Aggregate((max, x) => x > max ? x : max);
        }

        public static ValueUnit Min(this IEnumerable<ValueUnit> values)
        {
            return values.Aggregate((min, x) => x < min ? x : min);
        }

        public static ValueUnit Sum(this IEnumerable<ValueUnit> values)
        {
            return values.Aggregate((sum, x) => sum + x);
        }

        public static ValueUnit Average(this IEnumerable<ValueUnit> values)
        {
            var sum = values.Aggregate(new { sum = ValueUnit.Zero, count = 0 }, (acc, vu) => new { sum = acc.sum + vu, count = acc.count + 1 });
            return new ValueUnit(sum.sum.Value / sum.count, sum.sum.Unit);
        }

        public static ValueUnit Aggregate(this IEnumerable<ValueUnit> values, Func<ValueUnit,ValueUnit,ValueUnit> f)
        {
            var enumerator = values.GetEnumerator();
            if(!enumerator.MoveNext()) throw new ArgumentException("values could not be empty", nameof(values));

            var acc = enumerator.Current;
            while (enumerator.MoveNext())
            {
                acc = f(acc, enumerator.Current);
            }
            return acc;

        }

        public static bool CanConvertTo(this Unit unit, Unit to)
        {
            return UnitConverter.Instance.CanConvert(unit, to);
        }

        /// <summary>
        ///     Converts a value to normalized units.
        ///     E.g. Temperatures will always be converted to °C and Power to W
        /// </summary>
        /// <param name="valueUnit"></param>
        /// <param name="channelType"></param>
        /// <returns>The normalized value</returns>
        public static ValueUnit ConvertToNormalizedUnit(this ValueUnit valueUnit, ChannelType channelType)
        {
            return UnitConverter.Instance.ConvertToNormalizedUnit(channelType, valueUnit);
        }

        /// <summary>
        ///     Converts this value to the default unit for the given channel type.
        ///     If the channel doesn't define a default unit, the input value is returned unchanged.
        ///     If the unit cannot be converted, zero in the default unit is returned.
        /// </summary>
        /// <param name="valueUnit"></param>
        /// <param name="channelType"></param>
        /// <returns>A converted value, the input value if the channel has no default unit, or zero if no conversion was possible.</returns>
        public static ValueUnit TryConvertToNormalizedUnit(this ValueUnit valueUnit, ChannelType channelType)
        {
            return UnitConverter.Instance.TryConvertToNormalizedUnit(channelType, valueUnit);
        }
    }
}
