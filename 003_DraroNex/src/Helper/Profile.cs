using System;
using System.Collections.Generic;

namespace DraroNex.Helper
{
    /// <summary>
    /// A named set of search strings, saved as one XML file in the profiles folder.
    /// </summary>
    [Serializable]
    public class Profile
    {
        public Profile()
        {
            SearchStringSettings = new List<SearchStringSetting>();
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }

        public List<SearchStringSetting> SearchStringSettings { get; set; }
    }
}
