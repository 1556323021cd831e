using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace branelor
{
    /// <summary>
    /// Urls and Uri's are not universal and one class can't handle all variations like 'http://http//temurl'
    /// Uri's only operate on certain schemes and Urls have loose parsing rules that need strictly stricter handling
    /// This is just a simple extention for url-only handling.
    /// </summary>
    public class UriBranelor
    {
        public string Url;
        public string Scheme;
        public string Host;
        public string Path;
        public string Query;
        public string FileName;

        /// <summary>
        /// Returns the path of the url followed by the file-name at its end.
        /// If the url path doesn't end in a file-name, only the path with a trailing slash is returned.
        /// </summary>
        public string PathAndFileName
        {
            get
            {
                return branelor.StringUtils.EnsureTrailingSlash(Path) + FileName;
            }
        }

        private UriBranelor() { }

        public static UriBranelor Parse( string absoluteUrl )
        {
            if ( string.IsNullOrWhiteSpace( absoluteUrl ) )
                throw new ArgumentException( absoluteUrl );

            // Stays null only if the input never reaches the regex; that can't happen after the
            // whitespace check above, so the throw below is a fallback.
            UriBranelor uri = null;

            // Non Empty strings only
            if ( absoluteUrl != "" )
            {
                // Groups: 1 is the scheme plus its "//" ending, 2 the scheme, 3 the host, 4 the
                // path, 6 the query text after "?". The scheme may be empty, so "//host/path"
                // parses with Scheme "". A "#fragment" is not split off and stays in the last path
                // segment or the query.
                Match match = Regex.Match( absoluteUrl, "^(([^\\:\\.]*?)\\:?\\/\\/)([^\\/\\?]+)((?:\\/[^\\/\\?]*)*)(\\?(.*))?$" );

                // A regex match always carries every group of the pattern, so the real success
                // test is the null check on uri further down; a failed match gives empty groups
                // but still builds a UriBranelor.
                if ( match != null && match.Groups.Count >= 7 )
                {
                    string path, fileName;
                    GetPathAndFileName( match.Groups[4].ToString(), out path, out fileName );

                    uri = new UriBranelor()
                    {
                        Url = absoluteUrl,
                        Scheme = match.Groups[2].ToString(),
                        Host = match.Groups[3].ToString(),
                        Path = path,
                        FileName = fileName,
                        Query = match.Groups[6].ToString(),
                    };
                    // Removes one trailing slash so Path never ends in "/", e.g. "//h/a/b/" gives
                    // Path "/a/b". Rebuilding depends on this, since ParseAndRebuild adds its own
                    // "/" before the file name.
                    if ( uri.Path.Length > 0 && uri.Path.EndsWith( "/" ) )
                    {
                        uri.Path = uri.Path.Substring( 0, uri.Path.Length - 1 );
                    }
                }
            }

            if ( uri == null )
                throw new ArgumentException( absoluteUrl );

            return uri;
        }

        /// <summary>
        /// Returns true if the given string can be parsed into a Url.
        /// </summary>
        public static bool TryParse( string input, out UriBranelor uriBranelor )
        {
            bool success = false;
            uriBranelor = null;

            // Every exception from Parse, including the ArgumentException for blank input, becomes
            // a false result with uriBranelor left null.
            try
            {
                uriBranelor = Parse( input );
                success = true;
            }
            catch
            {
            }

            return success;
        }

        /// <summary>
        /// Parses the url and rebuilds it with parts selected using the bit-flag enum
        /// </summary>
        public static string ParseAndRebuild( string originalUrl, Parts partsToInclude )
        {
            UriBranelor uri;
            if ( !TryParse( originalUrl, out uri ) )
                return "";

            // "//" is always written, so leaving out Parts.Scheme gives a scheme-relative form
            // like "//host/path", and leaving out Host as well gives "///path".
            StringBuilder sb = new StringBuilder();
            if ( partsToInclude.HasFlag( Parts.Scheme ) )
                sb.Append( uri.Scheme ).Append( ":" );
            sb.Append( "//" );
            if ( partsToInclude.HasFlag( Parts.Host ) )
                sb.Append( uri.Host );

            if ( partsToInclude.HasFlag( Parts.Path ) )
                sb.Append( uri.Path );

            // was file name included?
            if ( partsToInclude.HasFlag( Parts.FileName ) && uri.FileName.Length > 0 )
            {
                sb.Append( "/" ).Append( uri.FileName );
            }

            if ( partsToInclude.HasFlag( Parts.Query ) &&
                ( uri.Query.Length > 0 || originalUrl.Contains( '?' ) ) )
            {
                sb.Append( "?" ).Append( uri.Query );
            }

            return sb.ToString();
        }

        /// <summary>
        /// Given a url path, split it into a file-component and a path-component.
        /// If the given path does not appear to contain a filename, the path returned will be the complete path (as supplied) and the file-name returned will be an empty string.
        /// A 'file-name' is the name of the file at the end of the url which never contains front or back slashes and always has an extension.  A path may contain a file at the end, but if it doesn't, it's just a path.
        /// </summary>
        /// <returns>True if the path included a filename and was split, false if no filename was found.</returns>
        public static bool GetPathAndFileName( string urlPath, out string path, out string fileName )
        {
            bool found = false;

            path = urlPath;
            fileName = "";

            // '/' = folder
            // '/xyz/' = folder
            // '/123456' = folder probably
            // '/login' = folder probably, possibly a nonextended file name
            // '/user.htm' = file
            // '/src/user.htm' = file
            // '/user.htm/' = folder
            // '/src/user.htm/' = folder
            // '' = folder

            if ( urlPath.Length > 0 )
            {
                // Only the last segment is looked at: for "/src/user.htm" the slash index is 4,
                // giving path "/src/" and file "user.htm".
                int startMovePastSlash = urlPath.LastIndexOf( '/' );

                // URL contains a file?
                if ( startMovePastSlash != -1 && urlPath.Length > startMovePastSlash + 1 )
                {
                    path = urlPath.Substring( 0, startMovePastSlash + 1 );
                    fileName = urlPath.Substring( startMovePastSlash + 1 );

                    // Is only a path right now?
                    if ( fileName.IndexOf( '.' ) == -1 )
                    {
                        path = urlPath;
                        fileName = "";
                    }
                    else
                    {
                        found = true;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Returns the file-name at the end of an absolute url.
        /// </summary>
        public static bool TryGetFileName( string absoluteUrl, out string fileName )
        {
            fileName = "";

            UriBranelor uri;
            if ( TryParse( absoluteUrl, out uri ) )
            {
                if ( uri.FileName.Length > 0 )
                {
                    fileName = uri.FileName;
                }
            }

            return fileName != "";
        }

        /// <summary>
        /// Will given a url that may be relative or not canonicalize the url by reducing it to absolute and then to a known scheme format.
        /// If given a non-absolute url, provide a relative url item to base off of.
        /// </summary>
        public static UriBranelor EnsureAbsoluteUrlCanonicalized( string url, UriBranelor referenceAbsUrl )
        {
            UriBranelor uri;
            TryParse( url, out uri );

            // Relative handling runs only with a reference url. Without one, a relative input
            // gives null, or a parsed uri with empty Scheme for "//host" input.
            if ( ( uri == null || 
                   uri.Scheme == "" ) &&
                   referenceAbsUrl != null )
            {
                // A scheme-less url has a '//host/path...', the reference must have properly checked for '//' otherwise it's going to get confused.
                if ( IsSchemelessUrl( url ) )
                {
                    TryParse( referenceAbsUrl.Scheme + ":" + url, out uri );
                }
                else if ( IsRelativeUrlWithFullPath( url ) )
                {
                    string reducedAbsUrl = UriScheme.Canonicalize( referenceAbsUrl.Scheme + "://" + referenceAbsUrl.Host + url );
                    TryParse( reducedAbsUrl, out uri );
                }
                else if ( IsRelativeUrl( url ) )
                {
                    string combined = UriScheme.Canonicalize( referenceAbsUrl.Scheme + "://" + StringUtils.EnsureTrailingSlash( referenceAbsUrl.Host + referenceAbsUrl.Path ) + url );
                    TryParse( combined, out uri );
                }
            }

            return uri;
        }

        /// <summary>
        /// Given a full scheme-less url, like '/folder/folder2/file.jpg' this a url relative to the root.
        /// </summary>
        static bool IsRelativeUrlWithFullPath( string url )
        {
            // Matches any input beginning with "/", including "//host", which is why the
            // scheme-less test is run before this one.
            return Regex.IsMatch( url, "^/[^/]*" );
        }

        /// <summary>
        /// Given a scheme-less url like '//domain.com/file.jpg'
        /// </summary>
        static bool IsSchemelessUrl( string url )
        {
            return Regex.IsMatch( url, "^/{2}[^/]+" );
        }

        /// <summary>
        /// A Url that doesn't have a scheme is relative to the page with or without a full path (i.e. '/folder/file.jpg' or 'folder/file.jpg')
        /// </summary>
        public static bool IsRelativeUrl( string url )
        {
            return url.Length > 0 &&
                   !Regex.IsMatch( url, "([^:/\\.]*?://)" );
        }

        /// <summary>
        /// Equality compares only the Url text, which matches GetHashCode using the same field.
        /// </summary>
        public static bool operator ==( UriBranelor a, UriBranelor b )
        {
            if ( Object.ReferenceEquals( a, b ) )
                return true;

            // Casting to object stops these null checks from calling this operator again.
            if ( ( ( Object )a == null ) || ( ( Object )b == null ) )
                return false;

            return a.Url == b.Url;
        }

        public static bool operator !=( UriBranelor a, UriBranelor b )
        {
            return !( a == b );
        }

        public override int GetHashCode()
        {
            return Url.GetHashCode();
        }

        public override bool Equals( object obj )
        {
            return obj is UriBranelor &&
                   ( UriBranelor )obj == this;
        }

        public override string ToString()
        {
            return Url;
        }

        [Flags]
        public enum Parts
        {
            /// <summary>
            /// Values are distinct bits so parts can be OR-ed together, as PathAndFileName does.
            /// </summary>
            Scheme = 1,
            Host = 2,
            Path = 4,
            FileName = 8,
            Query = 16,

            PathAndFileName = Path | FileName,
        };
    }
}
