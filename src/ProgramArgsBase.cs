/*
 * Shared support for parsing command-line switches written as /name:value or -name:value. A
 * subclass's Parse calls preParseCommon to build a lower-cased copy of the arguments and
 * postParseCommon to mark parsing done. getArgValue and hasArg read only that copy, so
 * preParseCommon must run before them. Once IsParsed is true, preParseCommon returns without
 * rebuilding the copy.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace branelor
{
    public abstract class ProgramArgsBase
    {
        public bool IsParsed => isParsed;

        public abstract object Parse(string[] args);

        protected const string argSwitchPrefixes = "/-";
        protected string[] args;
        protected List<string> argsLower;
        /// <summary>
        /// Group 1 is the name and group 2 the value, split at the first colon: "/out:c:\x" gives
        /// name "out" and value "c:\x".
        /// </summary>
        protected Regex regexArgSwitch = new Regex(@"^[/-](.+?)\:(.+)$", RegexOptions.IgnoreCase);
        protected bool isParsed;

        protected void preParseCommon(string[] args)
        {
            if (IsParsed) return;

            argsLower = new List<string>();
            foreach (var arg in args) argsLower.Add(arg.ToLower());
        }

        protected void postParseCommon()
        {
            isParsed = true;
        }

        /// <summary>
        /// Matches any argument that merely starts with "/" or "-" and the name, so "/a" also finds
        /// "/abc:1". Returns "" when none matches; the value is lower-cased.
        /// </summary>
        protected string getArgValue(string argName)
        {
            var argMatch = argsLower.Where(arg => arg.StartsWith($"/{argName}") || arg.StartsWith($"-{argName}"));
            if (argMatch.Count() > 0) {
                var match = regexArgSwitch.Match(argMatch.First());
                if (match != null && match.Groups.Count == 3)
                    return match.Groups[2].ToString();
            }
            return "";
        }

        protected bool hasArg(string argName)
        {
            // argName is inserted into the pattern as is, so like getArgValue it matches by
            // prefix.
            return argsLower.Where(arg => Regex.IsMatch(arg, @"^[/-]" + argName, RegexOptions.IgnoreCase)).Count() > 0;
        }
    }

}
