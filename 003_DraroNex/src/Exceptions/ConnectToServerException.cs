using System;
using DraroNex.Helper;

namespace DraroNex.Exceptions
{
    /// <summary>
    /// A failed connection or server lookup; constructing it logs the failure.
    /// </summary>
    public class ConnectToServerException : Exception
    {
        public ConnectToServerException(string message, Exception innerException) : base(message, innerException)
        {
            (MelretroAppContainer.ResolveInstance(typeof(TracerX.Logger)) as TracerX.Logger)?.Error(message, innerException);
        }
    }
}
