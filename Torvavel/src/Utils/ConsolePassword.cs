/*
 * Reads a password from the console without echoing it, printing one asterisk per accepted key and
 * supporting Backspace, and returns the text once Enter is pressed or throws if Escape is pressed.
 */
using System;

namespace Torvavel.Utils
{
    public static class ConsolePassword
    {
        public static string InputPassword(string prompt)
        {
            var str = String.Empty;
            Console.Write(prompt);

            // Start the password acquisition, terminated by the return key
            ConsoleKeyInfo key;
            do
            {
                // Passing true keeps the pressed key from being shown on screen.
                key = Console.ReadKey(true);
                if (key.Key == ConsoleKey.Escape)
                {
                    // Escape abandons the input and throws rather than returning what was typed so
                    // far.
                    throw new OperationCanceledException("User canceled.");
                }
                else if (key.Key != ConsoleKey.Backspace && key.Key != ConsoleKey.Enter)
                {
                    // Any key other than Escape, Backspace and Enter is appended as its KeyChar.
                    str += key.KeyChar;
                    Console.Write("*");
                }
                else if (key.Key == ConsoleKey.Backspace && str.Length > 0)
                {
                    str = str.Substring(0, (str.Length - 1));
                    // Backspace, space, backspace erases the last asterisk; Backspace on empty
                    // input does nothing.
                    Console.Write("\b \b");
                }
            } while (key.Key != ConsoleKey.Enter);

            Console.WriteLine();
            return str;
        }
    }
}
