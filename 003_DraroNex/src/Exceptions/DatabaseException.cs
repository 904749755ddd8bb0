using System;
using DraroNex.Helper;

namespace DraroNex.Exceptions
{
    /// <summary>
    /// A failed database query; constructing it logs the failure.
    /// </summary>
    public class DatabaseException : Exception
    {
        public DatabaseException(string message) : base(message)
        {
            (MelretroAppContainer.ResolveInstance(typeof(TracerX.Logger)) as TracerX.Logger)?.Error(message);
        }
    }
}
