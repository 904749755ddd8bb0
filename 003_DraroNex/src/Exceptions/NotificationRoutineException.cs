using System;
using DraroNex.Helper;

namespace DraroNex.Exceptions
{
    /// <summary>
    /// A failed check of a notification page; constructing it logs the failure.
    /// </summary>
    public class NotificationRoutineException : Exception
    {
        public NotificationRoutineException(string message, Exception innerException) : base(message, innerException)
        {
            (MelretroAppContainer.ResolveInstance(typeof(TracerX.Logger)) as TracerX.Logger)?.Error(message, innerException);
        }
    }
}
