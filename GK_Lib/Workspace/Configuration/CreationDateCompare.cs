using System.Collections.Generic;
using Caltetix_Lib.Workspace.Configuration;

namespace GK_Lib.Workspace.Configuration
{
    /// <summary>
    /// Orders configuration elements by creation date: a positive sort order puts the newest
    /// first, a negative one the oldest first. Null elements go last.
    /// </summary>
    public class CreationDateCompare : IComparer<BaseConfigObject>
    {
        private readonly int _sortOrder;

        public CreationDateCompare(int sortOrder)
        {
            _sortOrder = sortOrder;
        }

        public int Compare(BaseConfigObject x, BaseConfigObject y)
        {
            if (x == null || y == null)
                return (x == null ? 1 : 0) - (y == null ? 1 : 0);
            int oldestFirst = x.DateCreated.CompareTo(y.DateCreated);
            return _sortOrder > 0 ? -oldestFirst : oldestFirst;
        }
    }
}
