/*
 * Declares one exception type whose constructors all pass their arguments straight to
 * ApplicationException, adding no fields or logic of their own.
 */
namespace Torvavel.Solar.Firmware
{
    public class FirmwareParseException : System.ApplicationException
    {
        public FirmwareParseException()
        {
        }

        public FirmwareParseException(string message)
            : base(message)
        {
        }

        public FirmwareParseException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The runtime's deserialization calls this to rebuild the exception from stored data, and
        /// it is protected so subclasses can chain to it.
        /// </summary>
        protected FirmwareParseException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
