/*
 * Tests the path, JSON, URI and string helpers, with Tokenize and BackSpaceOverWord checked flag
 * by flag. Most assertions pin down exact indexes and offsets, so each expected number can be
 * counted off the input string.
 */
using System.Collections.Generic;
using Xunit;

namespace branelor.Tests
{
    /// <summary>StringUtils through the jobs that call it, then its own rules.</summary>
    public class StringUtilsTests
    {
        [Fact]
        public void RemovePathItemBackspacesOverOneFolderAtATime()
        {
            // With index -1 the last folder goes. Index then holds the new length, 7 for C:\foo\,
            // and passing both back removes one more folder, leaving 3.
            var index = -1;
            var path = PathUtils.RemovePathItem(@"C:\foo\bar", ref index);
            Assert.Equal(@"C:\foo\", path);
            Assert.Equal(7, index);
            path = PathUtils.RemovePathItem(path, ref index);
            Assert.Equal(@"C:\", path);
            Assert.Equal(3, index);
        }

        [Fact]
        public void ContainsDirectoryMatchesWholeSegments()
        {
            // Only whole segments match, so Bobby does not. Passing false makes lowercase bob miss
            // Bob, so the default comparison ignores case.
            Assert.True(PathUtils.ContainsDirectory(@"C:\Users\Bob\file.txt", "bob"));
            Assert.False(PathUtils.ContainsDirectory(@"C:\Users\Bobby\file.txt", "bob"));
            Assert.False(PathUtils.ContainsDirectory(@"C:\Users\Bob\file.txt", "bob", false));
        }

        [Fact]
        public void CanonicalizeKeepsADriveRootsBackslashAndDropsOthers()
        {
            // A bare drive gains its backslash and a drive root keeps it; any other trailing
            // backslash is dropped, and a doubled one loses just one.
            Assert.Equal(@"C:\", PathUtils.Canonicalize("C:"));
            Assert.Equal(@"C:\", PathUtils.Canonicalize(@"C:\"));
            Assert.Equal(@"C:\a", PathUtils.Canonicalize(@"C:\a\"));
            Assert.Equal(@"C:\a\", PathUtils.Canonicalize(@"C:\a\\"));
        }

        [Fact]
        public void ContainsInvalidCharsUsesEachList()
        {
            Assert.True(PathUtils.ContainsInvalidFileNameChars("a?b"));
            Assert.False(PathUtils.ContainsInvalidFileNameChars("ab.txt"));
            Assert.False(PathUtils.ContainsInvalidPathChars(@"C:\a"));
            // A colon is accepted in the drive part of a path but rejected after it.
            Assert.True(PathUtils.ContainsInvalidPathCharsPostDrive(@"a:b"));
            Assert.Equal(PathUtils.InvalidFileNameChars.Count, PathUtils.InvalidFileNameCharsStr.Length);
        }

        [Fact]
        public void JsonExtractOneKeepsQuotedCommasTogether()
        {
            string value;
            // Indexes start at zero. The quoted element comes back with its quotes, and the comma
            // inside it does not split it.
            Assert.True(JsonUtils.ExtractOne("[1, 'a,b', 3]", 1, out value));
            Assert.Equal("'a,b'", value);
            Assert.True(JsonUtils.ExtractOne("[1, 'a,b', 3]", 2, out value));
            Assert.Equal("3", value);
        }

        [Fact]
        public void StringCapperCyclesThroughSentenceCase()
        {
            var capper = new StringCapper("apple");
            Assert.Equal("apple", capper.ToString());
            Assert.Equal("Apple", capper.GoNext());
            Assert.Equal("APPLE", capper.GoNext());
            Assert.Equal("apple", capper.GoNext());
            // Every letter after the first is lowercased, including those starting later words.
            Assert.Equal("Hello world", StringUtils.SentenceCapitalize("hELLO wORLD"));
        }

        [Fact]
        public void UriPathAndFileNameEnsuresTheSlash()
        {
            Assert.Equal("/a/b/c.htm", UriBranelor.Parse("http://h.com/a/b/c.htm").PathAndFileName);
            // A URL without a path still gives a single slash.
            Assert.Equal("/", UriBranelor.Parse("http://h.com").PathAndFileName);
        }

        [Fact]
        public void TokenizeEmptyTokensAndTrimming()
        {
            List<string> tokens; List<int> offsets;
            // Offsets are where each token starts: the empty token between the two semicolons is
            // at 2, and " c" begins at 6, after the semicolon at 5.
            StringUtils.Tokenize("a;;b ; c", out tokens, out offsets, ";", false);
            Assert.Equal(new[] { "a", "", "b ", " c" }, tokens);
            Assert.Equal(new[] { 0, 2, 3, 6 }, offsets);

            // Trimming and dropping empties shift the offsets to the trimmed text, so "b" stays at
            // 3 and "c" moves to 7.
            StringUtils.Tokenize("a;;b ; c", out tokens, out offsets, ";", true, true);
            Assert.Equal(new[] { "a", "b", "c" }, tokens);
            Assert.Equal(new[] { 0, 3, 7 }, offsets);
        }

        [Fact]
        public void TokenizeKeepsQuotesAndBracketsTogether()
        {
            List<string> tokens;
            StringUtils.Tokenize("x,'y,z',\"p,q\"", out tokens, ",", false);
            Assert.Equal(new[] { "x", "'y", "z'", "\"p", "q\"" }, tokens);
            // Only with the quote flag do quoted sections stay whole, and they keep their quotes.
            StringUtils.Tokenize("x,'y,z',\"p,q\"", out tokens, ",", false, false, true);
            Assert.Equal(new[] { "x", "'y,z'", "\"p,q\"" }, tokens);

            // The bracket flag keeps nested (), [] and {} groups together, so commas inside them
            // do not split.
            StringUtils.Tokenize("f(a,b),[c,(d,e)],{g,h}", out tokens, ",", false, false, false, true);
            Assert.Equal(new[] { "f(a,b)", "[c,(d,e)]", "{g,h}" }, tokens);
        }

        [Fact]
        public void TokenizeCanIncludeTheDelimiters()
        {
            List<string> tokens; List<int> offsets;
            // With the last flag each delimiter becomes its own token, with its own offset.
            StringUtils.Tokenize("a+b-c", out tokens, out offsets, "+-", false, false, false, false, true);
            Assert.Equal(new[] { "a", "+", "b", "-", "c" }, tokens);
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, offsets);
        }

        [Fact]
        public void BackSpaceOverWordStopsAtSectionDelimiters()
        {
            var text = "one two|three";
            var index = text.Length;
            // From the end the word back to the section delimiter goes, and the index lands just
            // after the bar, at 8.
            StringUtils.BackSpaceOverWord(ref text, ref index, true, " ", "|", false);
            Assert.Equal("one two|", text);
            Assert.Equal(8, index);
            // At a section delimiter nothing changes unless it may be removed.
            StringUtils.BackSpaceOverWord(ref text, ref index, true, " ", "|", false);
            Assert.Equal("one two|", text);
            // The last flag lets the bar itself be removed, but only the bar: "two" stays.
            StringUtils.BackSpaceOverWord(ref text, ref index, true, " ", "|", true);
            Assert.Equal("one two", text);
            Assert.Equal(7, index);
        }

        [Fact]
        public void BackSpaceOverWordInTheMiddleAndAtTheStart()
        {
            var text = "alpha beta gamma";
            var index = 10; // after "beta"
            // Only "beta" goes and both spaces around it remain. Index 6 is where the removed word
            // started.
            StringUtils.BackSpaceOverWord(ref text, ref index, false, " ", "", false);
            Assert.Equal("alpha  gamma", text);
            Assert.Equal(6, index);

            index = 0;
            // At index 0 there is nothing before the caret, so text and index are unchanged.
            StringUtils.BackSpaceOverWord(ref text, ref index, true, " ", "", false);
            Assert.Equal("alpha  gamma", text);
            Assert.Equal(0, index);
        }
    }
}
