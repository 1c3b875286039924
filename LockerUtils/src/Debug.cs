/*
 * Writes tagged diagnostic lines to standard output as the header in square brackets, then a level
 * label, then the message.
 */
namespace Locker.Utils
{
    public static class Debug
    {
        public static void Error(string header, string msg)
        {
            System.Console.WriteLine("[" + header + "] " + "Error: " + msg);
        }

        public static void Extra(string header, string msg)
        {
            System.Console.WriteLine("[" + header + "] " + "Extra: " + msg);
        }

        public static void Serial(string header, string msg)
        {
            System.Console.WriteLine("[" + header + "] " + "Serial: " + msg);
        }

        /// <summary>
        /// Adds no level label, so Log("Net", "up") prints "[Net] up".
        /// </summary>
        public static void Log(string header, string msg)
        {
            System.Console.WriteLine("[" + header + "] " + msg);
        }
    }
}
