/*
 * Holds one error code's texts. ErrorGroup looks codes up and falls back to GetUnknownError when a
 * code has no entry.
 */
namespace Torvavel.Solar.Errors
{
    /// <summary>
    /// An inverter error code with its texts, as read from InverterErrors.xml.
    /// </summary>
    public class Error
    {
        public readonly int Code;
        public readonly string Name;
        public readonly string Description;
        public readonly string[] Causes;
        public readonly string[] Solutions;

        public Error(int code, string name, string description, string[] causes, string[] solutions)
        {
            Code = code;
            Name = name;
            Description = description;
            Causes = causes;
            Solutions = solutions;
        }

        /// <summary>
        /// Builds the entry for a code with no entry: a fixed name, a description naming the code
        /// (code 42 gives "Error 42 is not known for this device.") and empty cause and solution
        /// arrays.
        /// </summary>
        public static Error GetUnknownError(int code)
        {
            return new Error(code, "Unknown error", string.Format("Error {0} is not known for this device.", code), new string[0], new string[0]);
        }
    }
}
