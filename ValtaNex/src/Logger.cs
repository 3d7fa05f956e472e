using System;
using System.Diagnostics;

namespace ValtaNex
{
    /// <summary>
    /// Plain log lines: each goes to the console and to the debug output.
    /// </summary>
    public static class Logger
    {
        public static void Info(string message)
        {
            Console.WriteLine(message);
            Debug.WriteLine(message);
        }

        public static void Error(string message)
        {
            Console.Error.WriteLine("ERROR: " + message);
            Debug.WriteLine("ERROR: " + message);
        }
    }
}
