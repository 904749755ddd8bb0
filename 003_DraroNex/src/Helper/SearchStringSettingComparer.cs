using System.Collections.Generic;

namespace DraroNex.Helper
{
    /// <summary>
    /// Two search strings are equal when their id, category, name, definition and selection agree.
    /// </summary>
    public class SearchStringSettingComparer : IEqualityComparer<SearchStringSetting>
    {
        public bool Equals(SearchStringSetting x, SearchStringSetting y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
                return false;
            return x.Id == y.Id && x.Category == y.Category && x.Name == y.Name && x.Definition == y.Definition && x.IsSelected == y.IsSelected;
        }

        public int GetHashCode(SearchStringSetting obj)
        {
            return obj.Id.GetHashCode() ^ (obj.Definition ?? string.Empty).GetHashCode();
        }
    }
}
