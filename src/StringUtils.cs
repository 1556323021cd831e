using System;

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
}
