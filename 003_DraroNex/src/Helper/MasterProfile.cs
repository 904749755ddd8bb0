using System;
using System.Collections.Generic;

namespace DraroNex.Helper
{
    /// <summary>
    /// Every profile known to the program; index 0 is the master profile holding all search strings.
    /// </summary>
    [Serializable]
    public class MasterProfile<T> : List<T>
    {
    }
}
