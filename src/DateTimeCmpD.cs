using System;
using System.Collections.Generic;

namespace branelor
{
    /// <remarks>
    /// Compares 2 DateTime objects in descending order.
    /// </remarks>
    public class DateTimeCmpD : IComparer<DateTime>
    {
        #region IComparer<DateTime> Members

        /// <summary>
        /// Compares 2 DateTime objects in descending order.
        /// </summary>
        /// <returns>
        /// The range of return values is (-1,0,1), analogous to range specified in <see cref="string.CompareTo(string)"/>.
        /// </returns>
        public int Compare(DateTime t1, DateTime t2)
        {
            // The arguments are swapped relative to DateTime.CompareTo, so sorting with this
            // comparer puts later dates first.
            return t2.CompareTo(t1);
        }
        #endregion
    }

    /// <remarks>
    /// Compares 2 DateTime objects in ascending order, never reporting them as equal, so that duplicates are allowed.
    /// </remarks>
    public class DateTimeCmpAllowDupes : IComparer<DateTime>
    {
        #region IComparer<DateTime> Members

        /// <summary>
        /// Compares 2 DateTime objects in ascending order, never reporting them as equal.
        /// </summary>
        /// <returns>
        /// -1 if <paramref name="t1"/> is earlier than <paramref name="t2"/>; otherwise, 1.
        /// </returns>
        public int Compare(DateTime t1, DateTime t2)
        {
            // Equal values return 1 instead of 0. A sorted collection using this comparer
            // therefore accepts repeated keys, and it places each new key after the equal ones it
            // already holds.
            return t1 < t2 ? -1 : 1;
        }
        #endregion
    }
}
