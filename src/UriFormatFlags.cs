using System;
using System.Linq;

namespace branelor
{
    /// <summary> Flags for the Uri string we create from System.Uri to represent a URI. </summary>
    [Flags]
    public enum UriFormatFlags
    {
        /// <summary>
        /// No prefix requirement; test SchemeRequired with a bitwise AND since None is zero.
        /// </summary>
        None = 0,
        /// <summary>"http://..."</summary>
        SchemeRequired = 1
    }
}
