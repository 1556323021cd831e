namespace branelor
{
    /// <summary>For specifying the data tyoe of the database field we're performing the matching operations on.
    /// Currently only using this capability to address the idiosyncracies of <see cref="Types.ColorRGB"/>
    /// as a primary key.
    /// </summary>
    public enum TokenizeOnSubstringTokenTypes
    {
        /// <summary>Means the tokens essentially represent a subset of the whole string</summary>
        EquivalentToSubstring = 0,
        /// <summary>
        /// Any data type whose tokens do not stand for a substring of the whole value.
        /// </summary>
        Other
    }
}
