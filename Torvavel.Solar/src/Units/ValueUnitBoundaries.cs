/*
 * Holds four read-only ValueUnit bounds, set by the constructor in argument order. The constructor
 * does no checks, so null or unordered bounds are kept exactly as given.
 */
namespace Torvavel.Solar.Units
{
    public class ValueUnitBoundaries
    {
        public readonly ValueUnit MinLimitBoundaryLo;
        public readonly ValueUnit MinLimitBoundaryHi;
        public readonly ValueUnit MaxLimitBoundaryLo;
        public readonly ValueUnit MaxLimitBoundaryHi;

        public ValueUnitBoundaries(ValueUnit minLimitBoundaryLo, ValueUnit minLimitBoundaryHi, ValueUnit maxLimitBoundaryLo, ValueUnit maxLimitBoundaryHi)
        {
            MinLimitBoundaryLo = minLimitBoundaryLo;
            MinLimitBoundaryHi = minLimitBoundaryHi;
            MaxLimitBoundaryLo = maxLimitBoundaryLo;
            MaxLimitBoundaryHi = maxLimitBoundaryHi;
        }
    }
}
