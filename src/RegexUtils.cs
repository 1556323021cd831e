/*
 * Converts wildcard filespecs into anchored regular-expression patterns and escapes literal text
 * for use inside patterns. Both methods put a backslash before each character listed in
 * CharsToEscape. CreateFilespecPattern also turns '*', '?' and '.' into pattern pieces built from
 * the caller's valid-character pattern.
 */
using System.Text;
using System.Linq;

namespace branelor
{
    public static class RegexUtils
    {
        public const string CharsToEscape = @"^[]${}()+#-=!&\";

        public static string CreateFilespecPattern(string filespec, string validFilespecCharForRegExPattern = ".", string invalidChars = "")
        {
            // An empty result means rejection, both here for any of invalidChars and below for a
            // doubled asterisk.
            if (filespec.IndexOfAny(invalidChars.ToArray()) != -1)
                return "";

            // A trailing "*.*" matches any name with or without an extension,
            // i.e., computer*.* should return computer(1) and computer and computer2.txt, etc.
            var sb            = new StringBuilder();
            var lastWasAsterisk        = false;
            var lastStarts = filespec.EndsWith("*.*");
            var done = false;
            
            sb.Append("^");
            for (int i = 0, len = filespec.Length; i < len && !done; i++)
            {
                char ch = filespec[i];
                switch (ch)
                {
                    case '*':
                        if (lastWasAsterisk) return ""; // nonsense like a**bc
                        sb.Append(validFilespecCharForRegExPattern);
                        sb.Append("*");
                        break;
                    case '?':
                        sb.Append(validFilespecCharForRegExPattern);
                        break;
                    case '.':
                        // Only the dot of a trailing "*.*" takes this branch. It emits the
                        // valid-character pattern with a star and ends the loop, so the final '*'
                        // is never read. With the default ".", "computer*.*" becomes
                        // "^computer.*.*$", while "a?.txt" becomes "^a.\.txt$".
                        if (i == filespec.Length - 2 && lastStarts)
                        {
                            sb.Append(validFilespecCharForRegExPattern);
                            sb.Append("*");
                            done = true;
                        }
                        else
                            sb.Append("\\.");
                        break;
                    default:
                        if (CharsToEscape.Contains(ch)) sb.Append('\\');
                        sb.Append(ch);
                        break;
                }
                lastWasAsterisk = ch == '*';
            }
            sb.Append("$");
            return sb.ToString();
        }


        public static string CreateRegexString(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char ch in s)
            {
                if (CharsToEscape.Contains(ch))
                {
                    sb.Append('\\');
                }
                sb.Append(ch);
            }
            return sb.ToString();
        }
    }
}
