namespace Torvavel.Solar.Units
{
    /// <summary>
    /// A value with its unit. Operators convert the right operand into the left one's unit
    /// through UnitConverter.Instance; Zero takes the unit of the other operand.
    /// </summary>
    public struct ValueUnit
    {
        public static readonly ValueUnit Zero = new ValueUnit(0m, Unit.Unknown);

        public readonly decimal Value;
        public readonly Unit Unit;

        public ValueUnit(decimal value, Unit unit)
        {
            Value = value;
            Unit = unit;
        }

        public static ValueUnit operator +(ValueUnit left, ValueUnit right)
        {
            var unit = CommonUnit(left, right);
            return new ValueUnit(left.In(unit) + right.In(unit), unit);
        }

        public static bool operator <(ValueUnit left, ValueUnit right)
        {
            var unit = CommonUnit(left, right);
            return left.In(unit) < right.In(unit);
        }

        public static bool operator >(ValueUnit left, ValueUnit right)
        {
            return right < left;
        }

        private bool IsZero { get { return Value == 0m && Unit == Unit.Unknown; } }

        private static Unit CommonUnit(ValueUnit left, ValueUnit right)
        {
            return left.IsZero ? right.Unit : left.Unit;
        }

        /// <summary>Throws UnitConverterException when the units don't convert.</summary>
        private decimal In(Unit unit)
        {
            return IsZero ? 0m : UnitConverter.Instance.Convert(Value, Unit, unit);
        }
    }
}
