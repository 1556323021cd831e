using ralvidor;
using branelor.Collections;
using System;
using System.ComponentModel;

namespace branelor
{
    /// <summary>String matching option.
    /// For selecting a database record, this is how the string type macthing is acheived.
    /// </summary>
    [Flags]
    [DefaultValue(StringMatchTypes.NA)]
    public enum StringMatchTypes
    {
        /// <summary>Can be set this way for the benefit of the editor, but is not a real match type</summary>
        ToBeSetToHighestMatchType = 1,

        /// <summary>Not applicable</summary>
        NA = 2,

        /// <summary>Or contains</summary>
        Contains = 1 << 21,

        /// <summary>Must contain</summary>
        AndContains = 1 << 22,

        /// <summary>Ends with</summary>
        EndsWith = 1 << 23,

        /// <summary>Starts with</summary>
        StartsWith = 1 << 24,

        /// <summary>Must start with</summary>
        AndStartsWith = 1 << 25,

        /// <summary>Exact</summary>
        Exact = 1 << 26,

        /// <summary>Matches exactly</summary>
        AndExact = 1 << 27,

        /// <summary>Any of the composite must contain</summary>
        AndValues = AndContains | AndStartsWith | AndExact,

        /// <summary>Any of the composite values must match</summary>
        ExactValues = AndExact | Exact,         // Listed in order of desirability

        /// <summary>
        /// Composite values below overlap each other, so testing one with HasFlag is also true for
        /// any value sharing a bit.
        /// </summary>
        StartsWithValues = StartsWith | AndStartsWith,

        /// <summary>
        /// Both Exact and StartsWith variants; Contains variants are not included.
        /// </summary>
        AllPrimaryRankable = Exact | AndExact | StartsWith | AndStartsWith,       // Same thing as "not primary target"

        ContainsValues = AndContains | Contains,

        /// <summary>Anything will match</summary>
        Any = 1 << 29
    }
}
