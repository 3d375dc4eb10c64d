/*
 * Carries a log message and its LogEventType as event data, both set by the constructor.
 */
using System;

namespace City
{
    public class AppendLogEventArgs : EventArgs
    {
        public string Message;
        public LogEventType Type;
        public AppendLogEventArgs(LogEventType type, string msg)
        {
            Type = type;
            Message = msg;
        }
    }
}
