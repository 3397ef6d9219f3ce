/*
 * Signals that Convert found no registered conversion between two units.
 */
using System;

namespace Torvavel.Solar.Units
{
    public class UnitConverterException : ArgumentException
    {
        public UnitConverterException(string message) : base(message)
        {
        }

        public UnitConverterException()
        {
        }
    }
}
