using System;
using System.Collections.Generic;

namespace branelor
{
    public class TokenizeOnSubstringToken
    {
        public string Value;
        public int Position;
        public TokenizeOnSubstringTokenTypes Type;

        public TokenizeOnSubstringToken(string value, int position, TokenizeOnSubstringTokenTypes type)
        {
            Value = value;
            Position = position;
            Type = type;
        }
    }

    public class IndexAndLengthPair
    {
        public int Index, Length;
        public IndexAndLengthPair(int index, int length)
        {
            Index = index;
            Length = length;
        }
    }

    /// <summary>
    /// Though first string token is ignored in Windows cmd, it is used in other contexts,
    /// where the value is not enclosed by doublequote.
    /// </summary>
    public class StringTokenizationPolicy
    {
        private bool firstTokenIsEverything;

        /// <summary>
        /// The flag is stored inverted, so the two properties are always opposites in the base
        /// policy.
        /// </summary>
        public StringTokenizationPolicy(bool useCmdValueAsAllTokensValue)
        {
            firstTokenIsEverything = !useCmdValueAsAllTokensValue;
        }
        public virtual bool FirstTokenIsEverything     { get { return firstTokenIsEverything; } }
        public virtual bool UseCmdValueAsAllTokensValue { get { return !firstTokenIsEverything; } }
    }
    /// <summary>
    /// Cmd argument parsing is based on the content rather than the number of quotes which the strtok technique used
    /// which documentation also suggests is obviously an oversimplification.  See:
    /// https://stackoverflow.com/questions/27351574/c-commandline-arguments-how-are-they-parsed.
    /// </summary>
    public class StringTokenizationPolicyRaw : StringTokenizationPolicy
    {
        public StringTokenizationPolicyRaw() : base(false) { }
        /// <summary>
        /// The raw policy turns off both behaviours, breaking the opposite pairing kept by the base
        /// class.
        /// </summary>
        public override bool FirstTokenIsEverything { get { return false; } }
        public override bool UseCmdValueAsAllTokensValue { get { return false; } }
    }





    public class NewContiguousTokensInfo
    {
        public int Index = -1;
        public int NumTokens = 0;
        public bool IsInRange(int index)
        {
            // Index -1 means nothing was found there. The range is half-open, [Index, Index +
            // NumTokens).
            return Index != -1 && (index >= Index && index < Index + NumTokens);
        }
    }

    public class NewContiguousTokensResult
    {
        public bool FoundSome
        {
            get
            {
                return (Beginning != null && Beginning.NumTokens > 0) ||
                       (Middle != null && Middle.NumTokens > 0) ||
                       (End != null && End.NumTokens > 0);
            }
        }
        /// <summary>
        /// Unlike FoundSome, these properties assume that Beginning, Middle and End are not null.
        /// </summary>
        public bool FoundBeginning            { get { return Beginning.NumTokens > 0; } }
        public bool FoundMiddle               { get { return Middle.NumTokens > 0; } }
        public bool FoundEnd                  { get { return End.NumTokens > 0; } }
        public bool FoundBeginningOnly        { get { return   FoundBeginning &&   !FoundMiddle &&   !FoundEnd; } }
        public bool FoundMiddleOnly           { get { return !FoundBeginning &&    FoundMiddle && !FoundEnd; } }
        public bool FoundEndOnly              { get { return !FoundBeginning && !FoundMiddle &&    FoundEnd; } }


        public NewContiguousTokensInfo Beginning = new NewContiguousTokensInfo();

        public NewContiguousTokensInfo Middle = new NewContiguousTokensInfo();
        public NewContiguousTokensInfo End = new NewContiguousTokensInfo();

        public bool IsInRange(int index)
        {
            return Beginning.IsInRange(index) ||
                   Middle.IsInRange(index)    ||
                   End.IsInRange(index);
        }
    }

    public static class StringUtils
    {
        public static string ListOfCharToStr(List<char> chars)
        {
            return new string(chars.ToArray());
        }

        public static bool ContainsAny(this string s, ICollection<char> chars)
        {
            foreach (var ch in s)
                if (chars.Contains(ch)) return true;
            return false;
        }

        public static string RemoveChar(string s, char ch)
        {
            return s.Replace(ch.ToString(), "");
        }

        /// <summary>
        /// Removes one pair of double quotes only when they enclose the whole string.
        /// </summary>
        public static string RemoveEnclosingDoubleQuotes(string s)
        {
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }

        public static string EnsureTrailingSlash(string s)
        {
            return s.EndsWith("/") ? s : s + "/";
        }

        public static string EnsureTrailingBackslash(string s)
        {
            return s.EndsWith("\\") ? s : s + "\\";
        }

        public static string RemoveTrailingBackSlash(string s, bool removeAll)
        {
            if (removeAll) return s.TrimEnd('\\');
            return s.EndsWith("\\") ? s.Substring(0, s.Length - 1) : s;
        }

        /// <summary>
        /// The first letter is upper-cased and everything else lower-cased, so "hELLO wORLD" gives
        /// "Hello world".
        /// </summary>
        public static string SentenceCapitalize(string s)
        {
            var lower = s.ToLower();
            var i = 0;
            while (i < lower.Length && !char.IsLetter(lower[i])) i++;
            return i < lower.Length ? lower.Substring(0, i) + char.ToUpper(lower[i]) + lower.Substring(i + 1) : lower;
        }

        public static void Tokenize(string input, out List<string> tokens, string delimiters, bool removeEmptyTokens, bool trimTokens = false,
                                    bool keepQuotedTextTogether = false, bool keepBracketedTextTogether = false, bool includeDelimiters = false)
        {
            List<int> tokenOffsets;
            Tokenize(input, out tokens, out tokenOffsets, delimiters, removeEmptyTokens, trimTokens, keepQuotedTextTogether, keepBracketedTextTogether, includeDelimiters);
        }

        /// <summary>
        /// Every character of delimiters splits. Text inside '...' or "..." (with keepQuotedTextTogether)
        /// and inside (...), [...] or {...} (with keepBracketedTextTogether) is never split, and keeps its
        /// quote or bracket characters. tokenOffsets holds the index in input where each token starts.
        /// </summary>
        public static void Tokenize(string input, out List<string> tokens, out List<int> tokenOffsets, string delimiters, bool removeEmptyTokens,
                                    bool trimTokens = false, bool keepQuotedTextTogether = false, bool keepBracketedTextTogether = false,
                                    bool includeDelimiters = false)
        {
            var foundTokens = new List<string>();
            var foundOffsets = new List<int>();
            Action<int, int> addToken = (start, end) =>
            {
                if (trimTokens)
                {
                    while (start < end && char.IsWhiteSpace(input[start])) start++;
                    while (end > start && char.IsWhiteSpace(input[end - 1])) end--;
                }
                if (end > start || !removeEmptyTokens)
                {
                    foundTokens.Add(input.Substring(start, end - start));
                    foundOffsets.Add(start);
                }
            };

            int tokenStart = 0, bracketDepth = 0;
            char quote = '\0';
            for (int i = 0; i < input.Length; i++)
            {
                var ch = input[i];
                if (quote != '\0')
                {
                    if (ch == quote) quote = '\0';
                }
                else if (keepQuotedTextTogether && (ch == '\'' || ch == '"'))
                    quote = ch;
                else if (keepBracketedTextTogether && "([{".IndexOf(ch) != -1)
                    bracketDepth++;
                else if (keepBracketedTextTogether && ")]}".IndexOf(ch) != -1 && bracketDepth > 0)
                    bracketDepth--;
                else if (bracketDepth == 0 && delimiters.IndexOf(ch) != -1)
                {
                    addToken(tokenStart, i);
                    if (includeDelimiters)
                    {
                        foundTokens.Add(ch.ToString());
                        foundOffsets.Add(i);
                    }
                    tokenStart = i + 1;
                }
            }
            addToken(tokenStart, input.Length);

            tokens = foundTokens;
            tokenOffsets = foundOffsets;
        }

        /// <summary>
        /// What Ctrl+Backspace does at the caret index: the word before the caret is removed back to
        /// (not including) the previous word delimiter, after the word delimiters right before the
        /// caret when includeTrailingWordDelimiters. A section delimiter stops it, and is itself
        /// removed only with removeSectionDelimiters. index moves to the start of the removed span.
        /// </summary>
        public static void BackSpaceOverWord(ref string text, ref int index, bool includeTrailingWordDelimiters, string wordDelimiters,
                                             string sectionDelimiters, bool removeSectionDelimiters)
        {
            var start = index;
            if (start > 0 && sectionDelimiters.IndexOf(text[start - 1]) != -1)
            {
                if (removeSectionDelimiters) start--;
            }
            else
            {
                if (includeTrailingWordDelimiters)
                    while (start > 0 && wordDelimiters.IndexOf(text[start - 1]) != -1) start--;
                while (start > 0 && wordDelimiters.IndexOf(text[start - 1]) == -1 && sectionDelimiters.IndexOf(text[start - 1]) == -1) start--;
            }
            text = text.Remove(start, index - start);
            index = start;
        }
    }
}
