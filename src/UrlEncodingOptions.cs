using System;

namespace branelor
{
    /// <summary>Some options to do with encoding the string for inclusion in a URL</summary>
    [Flags]
    public enum UrlEncodingOptions
    {
        /// <summary>
        /// Zero, so it is the value when no option bit is set.
        /// </summary>
        Encode = 0,
        OnlyAlphaNumeric = 1        /// <summary>if true, any non alphanumeric character will be escaped, and
        /// spaces will be substituted with "%20" rather than "+"
        /// </summary>
    }
}
