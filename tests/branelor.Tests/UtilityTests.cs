/*
 * Tests the smaller helpers one assertion group at a time: character folding and bracket pairs,
 * enum flag extensions, date comparers and formatting, drive letters, an event proxy, JSON and CSV
 * extraction, math and regex builders, dynamic access to static members, and the case cycle of
 * StringCapper. Where a result is computed, the expected value can be rebuilt by hand from the
 * input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using branelor.Collections;
using Microsoft.CSharp.RuntimeBinder;
using Xunit;

namespace branelor.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void CharUtilsFoldsAndPairs()
        {
            // Accented and symbol letters fold to a plain letter, and a plain letter is returned
            // as is.
            Assert.Equal("Eeuf", new string("Éé\u00B5\u0192".Select(CharUtils.ToRoman).ToArray()));
            Assert.Equal('a', CharUtils.ToRoman('a'));
            Assert.Equal("IiI", new string("\u012E\u012F\u0130".Select(CharUtils.ToRoman).ToArray()));
            Assert.Equal(')', CharUtils.ComplementaryBracket('('));
            Assert.Equal('<', CharUtils.ComplementaryBracket('>'));
            // ComplementaryBracket gives '\0' for a quote, while ComplementaryChar pairs a quote
            // with itself.
            Assert.Equal('\0', CharUtils.ComplementaryBracket('"'));
            Assert.Equal('"', CharUtils.ComplementaryChar('"'));
            Assert.Equal(']', CharUtils.ComplementaryChar('['));
            Assert.Equal('\0', CharUtils.ComplementaryChar('x'));
        }

        [Fact]
        public void ForEachRunsInOrder()
        {
            var seen = new List<int>();
            new[] { 3, 1, 2 }.ForEach(seen.Add);
            Assert.Equal(new[] { 3, 1, 2 }, seen);
        }

        [Fact]
        public void ColorFromExistingReplacesAlpha()
        {
            var color = ColorUtils.FromExisting(Color.FromArgb(10, 20, 30, 40), 128);
            // Only alpha is replaced; red, green and blue keep their values.
            Assert.Equal(new[] { 128, 20, 30, 40 }, new int[] { color.A, color.R, color.G, color.B });
        }

        [Fact]
        public void DwordUnionSplitsTheWords()
        {
            var dword = new IntegerUtils.DwordUnion { Value = 0x12345678 };
            // The low word is the lower 16 bits and the high word the upper 16: 0x5678 and 0x1234.
            Assert.Equal(0x5678, dword.Low);
            Assert.Equal(0x1234, dword.High);
        }

        [Flags]
        enum Access { None = 0, Read = 1, Write = 2, Run = 4 }
        enum Small : byte { One = 1 }

        [Fact]
        public void EnumFlagHelpers()
        {
            var access = Access.Read | Access.Run;
            Assert.True(access.Has(Access.Read));
            // Has needs every bit of its argument set, while HasAnyFlags needs one; None has no
            // bits, so HasAnyFlags(None) is false.
            Assert.False(access.Has(Access.Read | Access.Write));
            Assert.True(access.HasAnyFlags(Access.Read | Access.Write));
            Assert.False(access.HasAnyFlags(Access.None));
            Assert.True(Access.None.Is(Access.None));
            Assert.False(access.Is(Access.None));
            Assert.Equal(Access.Read | Access.Write | Access.Run, access.Add(Access.Write));
            Assert.Equal(Access.Run, access.Remove(Access.Read));
            // For an enum backed by byte, Has returns false and Add throws ArgumentException.
            Assert.False(Small.One.Has(Small.One));
            Assert.Throws<ArgumentException>(() => Small.One.Add(Small.One));
        }

        [Fact]
        public void DateTimeComparers()
        {
            var early = new DateTime(2020, 1, 1);
            var late = new DateTime(2021, 1, 1);
            var dates = new List<DateTime> { early, late };
            // DateTimeCmpD sorts latest first.
            dates.Sort(new DateTimeCmpD());
            Assert.Equal(new[] { late, early }, dates);

            // SortedList throws when the comparer calls two keys equal, so the second Add of the
            // same date passing shows this comparer never reports equal dates as equal.
            var byDate = new SortedList<DateTime, string>(new DateTimeCmpAllowDupes());
            byDate.Add(late, "b");
            byDate.Add(early, "a");
            byDate.Add(late, "c");
            Assert.Equal(new[] { early, late, late }, byDate.Keys);
        }

        [Fact]
        public void DateTimeUtilsParsesFormatsAndPicks()
        {
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), DateTimeUtils.FromString_Database("2020-01-02 03:04:05"));
            Assert.Equal(DateTime.MinValue, DateTimeUtils.FromString_Database("not a date"));
            // 90061 seconds is one day (86400), one hour (3600), one minute (60) and one second;
            // under an hour it shrinks to minutes and seconds.
            Assert.Equal("1:01:01:01", DateTimeUtils.FormatTime(90061L));
            Assert.Equal("59:59", DateTimeUtils.FormatTime(3599L));
            // A fractional second is cut off, not rounded up.
            Assert.Equal("00:59", DateTimeUtils.FormatTime(59.9));
            // 90061500 ms is the 90061 seconds above plus 500 ms; the true flag switches to short
            // unit names.
            Assert.Equal("1 day 1 hour 1 minute 01 second 500 ms", DateTimeUtils.FormattedTimeFromMs(90061500));
            Assert.Equal("1d 1h 1m 01s 500 ms", DateTimeUtils.FormattedTimeFromMs(90061500, true));
            // Two days plus 2000 ms: hours and minutes are zero and do not appear, and zero ms
            // gives an empty string.
            Assert.Equal("2 days 02 seconds", DateTimeUtils.FormattedTimeFromMs(2 * 86400000 + 2000, false, false));
            Assert.Equal("", DateTimeUtils.FormattedTimeFromMs(0));
            var a = new DateTime(2020, 1, 1);
            Assert.Equal(a.AddDays(1), DateTimeUtils.Max(a, a.AddDays(1)));
            Assert.Equal(a.AddDays(1), DateTimeUtils.Max(a.AddDays(1), a));
        }

        [Fact]
        public void DriveUtilsLetters()
        {
            Assert.Equal(@"c:\", DriveUtils.PathFromLetter('c'));
            // The letter is lowercased, and a character that is not a letter gives a marker string
            // instead of a path.
            Assert.Equal("[INVALID DRIVE LETTER]", DriveUtils.PathFromLetter('1'));
            Assert.Equal('d', DriveUtils.LetterFromPath(@"D:\x"));
            // A share path and an empty string both give '\0'.
            Assert.Equal('\0', DriveUtils.LetterFromPath(@"\\server\share"));
            Assert.Equal('\0', DriveUtils.LetterFromPath(""));
        }

        class Clicker
        {
            public event EventHandler<UnhandledExceptionEventArgs> Clicked;
            public void Click() { Clicked(this, new UnhandledExceptionEventArgs("payload", false)); }
        }

        [Fact]
        public void EventProxyForwardsAnyEventShape()
        {
            var clicker = new Clicker();
            object sender = null; EventArgs args = null;
            var evt = typeof(Clicker).GetEvent("Clicked");
            // AddEventHandler only accepts a delegate of the event's own type, so this shows
            // Create builds one for EventHandler<UnhandledExceptionEventArgs> that forwards sender
            // and args unchanged.
            evt.AddEventHandler(clicker, EventProxy.Create(evt, (s, e) => { sender = s; args = e; }));
            clicker.Click();
            Assert.Same(clicker, sender);
            Assert.Equal("payload", ((UnhandledExceptionEventArgs)args).ExceptionObject);
        }

        [Fact]
        public void JsonExtractFunctionAndCsvs()
        {
            string name, value;
            Assert.True(JsonUtils.ExtractFunction("OnPropertyClick(this.id)", out name, out value));
            Assert.Equal("OnPropertyClick", name);
            Assert.Equal("this.id", value);
            // An unclosed parenthesis or no parenthesis at all gives false.
            Assert.False(JsonUtils.ExtractFunction("f(", out name, out value));
            Assert.False(JsonUtils.ExtractFunction("plain", out name, out value));

            List<string> values;
            // Quotes are stripped, a nested list stays one value with its brackets, and an escaped
            // quote keeps its backslash.
            Assert.True(JsonUtils.ExtractCsvs("['123', \"aBc\", [1, [2]], 'it\\'s']", '[', out values));
            Assert.Equal(new[] { "123", "aBc", "[1, [2]]", "it\\'s" }, values);
            // An unquoted number ends the list: only the value before it comes back, and the call
            // still succeeds.
            Assert.True(JsonUtils.ExtractCsvs("['a', 5, 'b']", '[', out values));
            Assert.Equal(new[] { "a" }, values);
            Assert.False(JsonUtils.ExtractCsvs("[", '[', out values));
        }

        [Fact]
        public void ListUtilsCsvAndContains()
        {
            var list = new List<int> { 1, 22, 3 };
            Assert.Equal("1,22,3", list.ToCSV());
            // The character passed wraps each item; an empty list gives an empty string.
            Assert.Equal("'1','22','3'", list.ToCSV('\''));
            Assert.Equal("", new List<int>().ToCSV());
            Assert.True(new List<string> { "Abc" }.Contains("aBC", true));
            Assert.False(new List<string> { "Abc" }.Contains("aBC", false));
        }

        [Fact]
        public void MathUtilsRules()
        {
            // dx 3 and dy 4 give 9 + 16 = 25.
            Assert.Equal(25, MathUtils.DistanceSquared(new Point(1, 1), new Point(4, 5)));
            Assert.Equal(9, MathUtils.Max(3, 9, -2));
            Assert.Throws<ArgumentException>(() => MathUtils.Max());
            Assert.False(MathUtils.ShouldAttemptMathForInput(" . "));
            Assert.True(MathUtils.ShouldAttemptMathForInput("1"));
            Assert.True(MathUtils.CouldBeMathExpressionForming("(1 + 2.5) * -3"));
            // A leading space or a letter makes the input not count as an expression.
            Assert.False(MathUtils.CouldBeMathExpressionForming(" 1"));
            Assert.False(MathUtils.CouldBeMathExpressionForming("1 + x"));
        }

        [Fact]
        public void RegexUtilsBuildsFilespecPatterns()
        {
            // Each * becomes .*, and the dot in *.* is not escaped, unlike the one in b.txt, while
            // ? becomes a single dot.
            Assert.Equal("^a.*.*$", RegexUtils.CreateFilespecPattern("a*.*"));
            Assert.Equal(@"^a.b\.txt$", RegexUtils.CreateFilespecPattern("a?b.txt"));
            // A double star gives an empty pattern, as does a pipe when the extra arguments are
            // passed.
            Assert.Equal("", RegexUtils.CreateFilespecPattern("a**b"));
            Assert.Equal("", RegexUtils.CreateFilespecPattern("a|b", ".", "|"));
            Assert.Equal(@"a\+b\(c\)\$", RegexUtils.CreateRegexString("a+b(c)$"));
        }

        [Fact]
        public void StaticMembersDynamicWrapperReachesStatics()
        {
            dynamic schemes = new StaticMembersDynamicWrapper(typeof(UriScheme));
            Assert.Equal("http://", schemes.Default);
            Assert.Equal(":///", schemes.GetEndingFor("file"));
            // A member the type does not have throws RuntimeBinderException, as dynamic binding
            // does.
            Assert.Throws<RuntimeBinderException>(() => schemes.NoSuchMember);
            dynamic math = new StaticMembersDynamicWrapper(typeof(Math));
            // Any type works, not just the library's own: the call binds to Math.Max at run time.
            Assert.Equal(5, math.Max(3, 5));
        }

        [Fact]
        public void StringCapperStartsFromTheOriginalCasing()
        {
            var capper = new StringCapper("aPPle");
            Assert.Equal(StringCapper.States.Original, capper.State);
            // From mixed case the first step goes to all caps, and the fourth step returns the
            // original text.
            Assert.Equal("APPLE", capper.GoNext());
            Assert.Equal("apple", capper.GoNext());
            Assert.Equal("Apple", capper.GoNext());
            Assert.Equal("aPPle", capper.GoNext());

            capper = new StringCapper("APPLE");
            // Text already in all caps goes straight to AllSmall, so in each case shown the first
            // step changes the text.
            Assert.Equal("apple", capper.GoNext());
            Assert.Equal(StringCapper.States.AllSmall, capper.State);
        }
    }
}
