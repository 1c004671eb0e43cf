/*
 * Logs debug messages to standard error after formatting them with string.Format and the given
 * arguments.
 */
using System;

namespace Veltetor
{
    public static class KernelService
    {
        public static class Logger
        {
            public static void Debug(string format, params object[] args)
            {
                Console.Error.WriteLine(string.Format(format, args));
            }
        }
    }
}
