using System;

namespace branelor
{
    public static class UriUtils
    {
        /// <summary>
        /// True when the url starts with a scheme and UriBranelor can parse it.
        /// </summary>
        public static bool IsAbsUrl(string url, bool requireStrictFormat)
        {
            UriBranelor uri;
            return UriScheme.HasScheme(url, requireStrictFormat) && UriBranelor.TryParse(url, out uri);
        }

        /// <summary>
        /// True when the text makes a System.Uri; with SchemeRequired it must also start with a
        /// well-formed scheme such as "http://".
        /// </summary>
        public static bool IsWellFormed(string uri, UriFormatFlags flags)
        {
            Uri result;
            return Uri.TryCreate(uri, UriKind.Absolute, out result) &&
                   ((flags & UriFormatFlags.SchemeRequired) == 0 || UriScheme.HasScheme(uri, true));
        }
    }
}
