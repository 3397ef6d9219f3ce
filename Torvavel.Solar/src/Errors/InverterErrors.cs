/*
 * Resolves an error code to an Error by picking the first error group that lists the device type,
 * and falls back to an unknown-error placeholder when no group matches.
 */
using System.Collections.Generic;
using System.Linq;

namespace Torvavel.Solar.Errors
{
    public class InverterErrors : IInverterErrors
    {
        private readonly List<ErrorGroup> _errorGroups;

        public InverterErrors(List<ErrorGroup> errorGroups)
        {
            // The list is stored by reference, not copied.
            _errorGroups = errorGroups;
        }

        public Error GetError(byte deviceType, int errorCode)
        {
            // Find returns the first match in list order, so a device type listed in two groups
            // resolves to the earlier group.
            var match = _errorGroups.Find(eg => eg.DeviceTypes.Contains(deviceType));
            return match == null ? Error.GetUnknownError(errorCode) : match.GetError(errorCode);
        }
    }
}
