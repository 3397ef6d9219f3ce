/*
 * Contract for looking up an Error from a device type byte and an error code.
 */
namespace Torvavel.Solar.Errors
{
    public interface IInverterErrors
    {
        Error GetError(byte deviceType, int errorCode);
    }
}
