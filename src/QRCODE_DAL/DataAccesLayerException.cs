/*
 * An exception type for the data layer; when given a message, its constructor also writes that
 * message to the trace listeners as an error.
 */
using System;
using System.Diagnostics;
namespace QRCODE_DAL
{
    [Serializable]
    public class DataAccesLayerException : Exception
    {
        public DataAccesLayerException() : base()
        {
        }

        public DataAccesLayerException(string message) : base(message)
        {
            Trace.TraceError(message ?? "");
        }
        
        public DataAccesLayerException(string message, Exception innerException) : base(message, innerException)
        {
            // innerException must not be null here, because its Message is read and appended after
            // " : ".
            Trace.TraceError(message + " : " + innerException.Message);
        }

    }
}
