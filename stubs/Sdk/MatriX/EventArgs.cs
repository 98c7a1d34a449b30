// Stand-in for Matrix.EventArgs and Matrix.ExceptionEventArgs (MatriX XMPP client): the arguments of the client's events.
using System;

namespace Matrix
{
    public class EventArgs : System.EventArgs
    {
    }

    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
