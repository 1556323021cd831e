using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using branelor.Exceptions;

namespace branelor
{
    /*  
        http / url = http, path = /
        http:/// url = http, path = file:///
        http://b:b@www.example.com:80/path?query=string#fragment 
        file:///C:/path/to/file.txt
            This is an MVP simple implementation of a UriScheme class which will be valuable later when more is truely known of how they're used.  It's perhaps uneccessary to make such a robust thing when we just need url/scheme separation.
    */
    public sealed class UriScheme
    {
        public readonly string Scheme;
        public readonly string SchemeEnding;

        /// <summary>
        /// The '|' inside each class is a literal character, not alternation, so a scheme like
        /// "a|b" is accepted. The scheme needs at least two characters.
        /// </summary>
        public const string SchemeRegexStr                      = "[a-z|A-Z][a-z|A-Z|0-9|\\.|\\-]+"; // Scheme value only
        /// <summary>
        /// The lookahead rejects a colon followed by digits, so "host:80" is not taken as a scheme.
        /// At least two slashes are required.
        /// </summary>
        public const string SchemeEndingWellFormedRegexStr      = "\\:(?!\\d+)[\\/]{2,}";            // Like 'http://'   (no slashes)
        /// <summary>
        /// Allows zero slashes, so "mailto:" and "http:" alone match; backslashes and '|' count as
        /// slashes here.
        /// </summary>
        public const string SchemeEndingLooseRegexStr           = "\\:(?!\\d+)[\\/|\\\\]*";          // Like 'http://' or 'http:/' or 'http:\\\\' (slashes)
        /// <summary>
        /// Adding the (.*) group in TryParse brings the group count to 5, the count TryParse and
        /// RemoveEverythingBeforeDomain check for.
        /// </summary>
        public const string SchemeAndEndingWellFormedRegexStr   = "^((" + SchemeRegexStr + ")(" + SchemeEndingWellFormedRegexStr + "))"; // capts ${1}='scheme://', ${2}='scheme'
        public const string SchemeAndEndingLooseRegexStr        = "^((" + SchemeRegexStr + ")(" + SchemeEndingLooseRegexStr + "))";     // capts ${1}='scheme:/', ${2}='scheme'

        // We're brute-forcing these because for instance 'htp://ccc.com' matches the well formed regex above because the '.' has to match the '//' and it only handles 1~3 of them.
        public static readonly DictionarySetCI<string> WellKnownSchemesLooselyFormed;

        /// <summary>
        /// Keys are the lower-case names added in the static constructor, so lookups are
        /// case-sensitive even though lookups elsewhere ignore case.
        /// </summary>
        public static readonly Dictionary<string, UriScheme> WellKnownSchemes = new Dictionary<string, UriScheme>();
    
        /// <summary>
        /// Checks if the uri begins with a scheme, well formed or loosely formed, such as 'http://', 'http:', 'http:/' or 'http:\\'.
        /// </summary>
        public static bool IsPartialScheme( string uri )
        {
            // Strict parsing comes first; the loose regex is the fallback so "http:" or "http:\\"
            // also count.
            if ( string.IsNullOrWhiteSpace( uri ) )
                return false;

            UriScheme s;
            if ( TryParse( uri, false, out s ) )
                return true;

            return Regex.IsMatch( uri, SchemeAndEndingLooseRegexStr, RegexOptions.IgnoreCase );
        }

        private UriScheme( string scheme )
        {
            // The name is lower-cased, but GetEndingFor gets the name as given; it compares
            // case-insensitively, so both agree.
            Scheme = scheme.ToLower();
            SchemeEnding = GetEndingFor( scheme );
        }

        /// <summary>
        /// Runs once before first use; Add throws on a duplicate key, so each scheme and loose
        /// variant must appear only once in the tables.
        /// </summary>
        static UriScheme()
        {
            // Lets use all lower-case for all built-in urls
            {
                string scheme = "http";
                WellKnownSchemes.Add( scheme, new UriScheme( scheme ) );
            }
            {
                string scheme = "https";
                WellKnownSchemes.Add( scheme, new UriScheme( scheme ) );
            }
            {
                string scheme = "ftp";
                WellKnownSchemes.Add( scheme, new UriScheme( scheme ) );
            }
            {
                string scheme = "sftp";
                WellKnownSchemes.Add( scheme, new UriScheme( scheme ) );
            }
            {
                string scheme = "file";
                WellKnownSchemes.Add( scheme, new UriScheme( scheme ) );
            }
            {
                string scheme = "mailto";
                WellKnownSchemes.Add( scheme, new UriScheme( scheme ) );
            }
            {
                string scheme = "ssh";
                WellKnownSchemes.Add( scheme, new UriScheme( scheme ) );
            }
            {
                string scheme = "svn";
                WellKnownSchemes.Add( scheme, new UriScheme( scheme ) );
            }
            {
                string scheme = "git";
                WellKnownSchemes.Add( scheme, new UriScheme( scheme ) );
            }

            WellKnownSchemesLooselyFormed = new DictionarySetCI<string>();
            // http
            {
                WellKnownSchemesLooselyFormed.Add( "htp", "http://" );
                WellKnownSchemesLooselyFormed.Add( "htp/", "http://" );
                WellKnownSchemesLooselyFormed.Add( "htp//", "http://" );
                WellKnownSchemesLooselyFormed.Add( "htp:", "http://" );
                WellKnownSchemesLooselyFormed.Add( "htp:/", "http://" );
                WellKnownSchemesLooselyFormed.Add( "htp://", "http://" );
                WellKnownSchemesLooselyFormed.Add( "htp\\", "http://" );
                WellKnownSchemesLooselyFormed.Add( "htp\\\\", "http://" );
                WellKnownSchemesLooselyFormed.Add( "htp:\\", "http://" );
                WellKnownSchemesLooselyFormed.Add( "htp:\\\\", "http://" );
                WellKnownSchemesLooselyFormed.Add( "http", "http://" );
                WellKnownSchemesLooselyFormed.Add( "http/", "http://" );
                WellKnownSchemesLooselyFormed.Add( "http//", "http://" );
                WellKnownSchemesLooselyFormed.Add( "http:", "http://" );
                WellKnownSchemesLooselyFormed.Add( "http:/", "http://" );
                WellKnownSchemesLooselyFormed.Add( "http://", "http://" );
                WellKnownSchemesLooselyFormed.Add( "http\\", "http://" );
                WellKnownSchemesLooselyFormed.Add( "http\\\\", "http://" );
                WellKnownSchemesLooselyFormed.Add( "http:\\", "http://" );
                WellKnownSchemesLooselyFormed.Add( "http:\\\\", "http://" );
            }
            // https
            {
                WellKnownSchemesLooselyFormed.Add( "htps", "https://" );
                WellKnownSchemesLooselyFormed.Add( "htps/", "https://" );
                WellKnownSchemesLooselyFormed.Add( "htps//", "https://" );
                WellKnownSchemesLooselyFormed.Add( "htps:", "https://" );
                WellKnownSchemesLooselyFormed.Add( "htps:/", "https://" );
                WellKnownSchemesLooselyFormed.Add( "htps://", "https://" );
                WellKnownSchemesLooselyFormed.Add( "htps\\", "https://" );
                WellKnownSchemesLooselyFormed.Add( "htps\\\\", "https://" );
                WellKnownSchemesLooselyFormed.Add( "htps:\\", "https://" );
                WellKnownSchemesLooselyFormed.Add( "htps:\\\\", "https://" );
                WellKnownSchemesLooselyFormed.Add( "https", "https://" );
                WellKnownSchemesLooselyFormed.Add( "https/", "https://" );
                WellKnownSchemesLooselyFormed.Add( "https//", "https://" );
                WellKnownSchemesLooselyFormed.Add( "https:", "https://" );
                WellKnownSchemesLooselyFormed.Add( "https:/", "https://" );
                WellKnownSchemesLooselyFormed.Add( "https://", "https://" );
                WellKnownSchemesLooselyFormed.Add( "https\\", "https://" );
                WellKnownSchemesLooselyFormed.Add( "https\\\\", "https://" );
                WellKnownSchemesLooselyFormed.Add( "https:\\", "https://" );
                WellKnownSchemesLooselyFormed.Add( "https:\\\\", "https://" );
            }
        }

        public static string GetEndingFor( string scheme )
        {
            if ( string.IsNullOrWhiteSpace( scheme ) )
            {
                throw new InvalidArgumentException( "Invalid URL scheme given when determining its ending.  Supply a value like 'http'." );
            }

            // In effect: the listed schemes and "mailto" get "://", "file" gets ":///", any other
            // scheme also gets "://". So every scheme but "file" ends in "://".
            if ( !( string.Compare( scheme, "http", true ) != 0 &&
                    string.Compare( scheme, "https", true ) != 0 &&
                    string.Compare( scheme, "ftp", true ) != 0 &&
                    string.Compare( scheme, "sftp", true ) != 0 &&
                    string.Compare( scheme, "ftps", true ) != 0 &&
                    string.Compare( scheme, "ftpes", true ) != 0 &&
                    string.Compare( scheme, "ssh", true ) != 0 &&
                    string.Compare( scheme, "svn", true ) != 0 &&
                    string.Compare( scheme, "git", true ) != 0 ) ||
                 string.Compare( scheme, "mailto", true ) == 0 )
            {
                return "://";
            }
            else if ( string.Compare( scheme, "file", true ) == 0 )
            {
                return ":///";
            }
            else
            {
                return "://";
            }
        }

        /// <summary>
        /// Parses and returns an instance of UriScheme if possible.  It must match 'scheme://' (well formed).
        /// </summary>
        public static UriScheme Parse( string uri )
        {
            UriScheme scheme = null;

            if ( !string.IsNullOrWhiteSpace( uri ) )
            {
                // Just getting the scheme only, not the scheme and ending
                Match match = Regex.Match( uri, SchemeAndEndingWellFormedRegexStr, RegexOptions.IgnoreCase );
                // Same caveat as elsewhere: the group count is fixed by the pattern, so a failed
                // match still reaches the constructor with an empty scheme, which then throws from
                // GetEndingFor.
                if ( match != null &&
                     match.Groups.Count == 4 )
                {
                    string schemeVal    = match.Groups[2].ToString();

                    scheme              = new UriScheme( schemeVal );
                }
            }

            if ( scheme == null )
                throw new InvalidArgumentException( uri );

            return scheme;
        }
        /// <summary>
        /// Parses and returns an instance of UriScheme if possible.
        /// </summary>
        public static bool TryParse( string uri, bool requireStrictFormat, out UriScheme result )
        {
            string postSchemeText;
            return TryParse( uri, requireStrictFormat, out result, out postSchemeText );
        }

        /// <summary>
        /// Parses and returns an instance of UriScheme if possible.  This method will look though loose urls as well.
        /// </summary>
        public static bool TryParse( string s, bool requireStrictFormat, out UriScheme result, out string postSchemeText )
        {
            postSchemeText = "";
            result = null;

            if ( string.IsNullOrWhiteSpace( s ) )
            {
                return false;
            }
            else if ( string.Compare( s, "http://", false ) == 0 )
            {
                result = new UriScheme( "http" );
                return true;
            }
            else if ( string.Compare( s, "https://", false ) == 0 )
            {
                result = new UriScheme( "https" );
                return true;
            }
            else if ( requireStrictFormat &&
                 WellKnownSchemes.TryGetValue( s, out result ) &&
                 string.Compare( result.SchemeAndSuffix, s, true ) == 0 )
            {
                // Exact matches so we go quick...
                return true;
            }
            else
            {
                string replacement;
                if ( !requireStrictFormat &&
                     WellKnownSchemesLooselyFormed.TryGetValue( s, out replacement ) )
                {
                    result = Parse( replacement );
                    return true;
                }
                else
                {
                    // Just getting the scheme only, not the scheme and ending
                    Match match = Regex.Match( s, (requireStrictFormat ? SchemeAndEndingWellFormedRegexStr : SchemeAndEndingLooseRegexStr) + "(.*)", RegexOptions.IgnoreCase );
                    if ( match != null &&
                         match.Groups.Count == 5 )
                    {
                        string schemeVal    = match.Groups[2].ToString();
                        postSchemeText      = match.Groups[4].ToString();

                        result = new UriScheme( schemeVal );
                        return true;
                    }
                    else return false;
                }
            }
        }

        private static bool isWellKnown( UriScheme uriScheme )
        {
            if ( uriScheme != null )
            {
                UriScheme utilizedScheme;
                // The dictionary key is the lower-case scheme, so this comparison passes whenever
                // the lookup succeeds.
                return WellKnownSchemes.TryGetValue( uriScheme.Scheme, out utilizedScheme ) &&
                       string.Compare( uriScheme.Scheme, utilizedScheme.Scheme, true ) == 0;
            }
            else return false;
        }

        /// <summary>
        /// Returns the default scheme, http://.
        /// </summary>
        public static string Default
        {
            get { return "http://"; }
        }

        /// <summary>
        /// Example 'http://' is returned from a Scheme property of 'http'.
        /// </summary>
        public string SchemeAndSuffix
        {
            get
            {
                return Scheme + SchemeEnding;
            }
        }
        public override string ToString()
        {
            return Scheme;
        }

        /// <summary>
        /// Gets whether the given URI has a scheme, given the rules.  
        /// If the strict format is false, schemes like 'mailto:' MAY appear as 'mailto:/' or 'mailto://' and match.
        /// </summary>
        public static bool HasScheme( string uri, bool requireStrictFormat, bool mustBeWellKnown = false )
        {
            UriScheme scheme;
            return ( TryParse( uri, requireStrictFormat, out scheme ) &&
                     ( !mustBeWellKnown || isWellKnown( scheme ) ) );
        }

        /// <summary>
        /// Attempts to get the scheme portion of the url, returns empty string if a scheme is not included.
        /// </summary>
        public static string GetScheme( string uri, bool mustBeWellKnown = false )
        {
            UriScheme scheme;
            return ( TryParse( uri, false, out scheme ) &&
                     ( !mustBeWellKnown || isWellKnown( scheme ) ) ) ? scheme.Scheme : "";
        }

        /// <summary>
        /// Given a URI like 'test://www.abc.com', this method removes 'test://' and returns 'www.abc.com'.  If there is no scheme like 'www.abc.com' the same string is returned as-is.
        /// </summary>
        public static string RemoveEverythingBeforeDomain( string uri )
        {
            string dummy;
            return RemoveEverythingBeforeDomain( uri, out dummy );
        }
        /// <summary>
        /// Given a URI like 'test://www.abc.com', this method removes 'test://' and returns 'www.abc.com'.  If there is no scheme like 'www.abc.com' the same string is returned as-is.  
        /// The 'test://' part of the url is always returned in 'removedPortion'.
        /// </summary>
        public static string RemoveEverythingBeforeDomain( string uri, out string removedPortion )
        {
            if ( string.IsNullOrWhiteSpace( uri ) )
            {
                removedPortion = "";
                return uri;
            }

            // Same as the loose pattern plus a trailing group, so "http:\\a.com" gives "a.com" and
            // "http:\\" as the removed part.
            Regex r = new Regex( "^((" + SchemeRegexStr + ")(" + SchemeEndingLooseRegexStr + "))(.*)", RegexOptions.IgnoreCase );
            Match match = r.Match( uri );
            if ( match != null &&
                 match.Groups.Count == 5 )
            {
                removedPortion = match.Groups[1].ToString();
                return match.Groups[4].ToString();
            }
            else
            {
                removedPortion = "";
                return uri;
            }
        }

        /// <summary>
        /// Will look for variants on 'scheme://' and try to replace them with a known well-formed scheme.
        /// </summary>
        public static string Canonicalize( string uri )
        {
            if ( string.IsNullOrWhiteSpace( uri ) )
            {
                // Nothing to do.
                return uri;
            }
            else
            {
                string postSchemeText;
                UriScheme scheme;
                if ( TryParse( uri, false, out scheme, out postSchemeText ) )
                {
                    return scheme.SchemeAndSuffix + postSchemeText;
                }
                else
                {
                    return uri;
                }
            }
        }

    }
}
