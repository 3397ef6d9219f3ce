/*
 * Keeps the errors that a set of inverter device types share. The constructor copies both input
 * sequences into arrays once, so later changes to the caller's sequences don't reach the group.
 */
using System.Collections.Generic;
using System.Linq;

namespace Torvavel.Solar.Errors
{
    /// <summary>
    /// The errors that the inverters of the given device types share.
    /// </summary>
    public class ErrorGroup
    {
        public readonly string Name;
        public readonly byte[] DeviceTypes;
        private readonly Error[] _errors;

        public ErrorGroup(string name, IEnumerable<byte> deviceTypes, IEnumerable<Error> errors)
        {
            Name = name;
            DeviceTypes = deviceTypes.ToArray();
            _errors = errors.ToArray();
        }

        /// <summary>
        /// This is a linear search in which the first error listed wins when codes repeat. A code
        /// with no entry gives a fresh unknown Error, never null.
        /// </summary>
        public Error GetError(int code)
        {
            return _errors.FirstOrDefault(e => e.Code == code) ?? Error.GetUnknownError(code);
        }
    }
}
