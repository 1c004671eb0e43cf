/*
 * Log levels where Fatal is -1, below Debug at 0, and Trace is 99.
 */
namespace Veltetor
{
    public enum LogPriority
    {
        Fatal = -1,
        Debug = 0,
        Info = 1,
        Trace = 99
    }
}
