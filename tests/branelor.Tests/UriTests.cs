/*
 * Covers UriBranelor parsing, rebuilding from chosen parts, splitting off file names, resolving
 * relative links and equality, then UriScheme and UriUtils. The expected strings show how lenient
 * each call is: which missing slashes, backslashes and schemes are accepted, repaired or refused.
 */
using branelor.Exceptions;
using Xunit;

namespace branelor.Tests
{
    public class UriTests
    {
        [Fact]
        public void UriBranelorParsesTheParts()
        {
            // Path holds only the folders, without the file name or a trailing slash, and Query
            // comes without its question mark.
            var uri = UriBranelor.Parse("http://www.a.com/dir/file.htm?x=1");
            Assert.Equal("http", uri.Scheme);
            Assert.Equal("www.a.com", uri.Host);
            Assert.Equal("/dir", uri.Path);
            Assert.Equal("file.htm", uri.FileName);
            Assert.Equal("x=1", uri.Query);
            // A URL starting with two slashes parses with the first segment as host, and its
            // trailing slash is dropped from Path.
            Assert.Equal("/a/b", UriBranelor.Parse("//h/a/b/").Path);
            Assert.Throws<System.ArgumentException>(() => UriBranelor.Parse(" "));

            UriBranelor parsed;
            Assert.True(UriBranelor.TryParse("ftp://h.com/", out parsed));
            // On failure TryParse sets its out value to null.
            Assert.False(UriBranelor.TryParse("", out parsed));
            Assert.Null(parsed);
        }

        [Fact]
        public void UriBranelorRebuildsChosenParts()
        {
            var url = "http://h.com/a/b.htm?q";
            Assert.Equal(url, UriBranelor.ParseAndRebuild(url, UriBranelor.Parts.Scheme | UriBranelor.Parts.Host |
                                                                  UriBranelor.Parts.PathAndFileName | UriBranelor.Parts.Query));
            // Host is written with a leading double slash even without a scheme, and Path alone
            // comes out behind an empty host as three slashes.
            Assert.Equal("//h.com/a/b.htm", UriBranelor.ParseAndRebuild(url, UriBranelor.Parts.Host | UriBranelor.Parts.PathAndFileName));
            Assert.Equal("///a", UriBranelor.ParseAndRebuild(url, UriBranelor.Parts.Path));
            Assert.Equal("", UriBranelor.ParseAndRebuild("", UriBranelor.Parts.Path));
        }

        [Fact]
        public void UriBranelorSplitsFileNames()
        {
            string path, fileName;
            // Unlike Parse's Path, the path here keeps its trailing slash.
            Assert.True(UriBranelor.GetPathAndFileName("/src/user.htm", out path, out fileName));
            Assert.Equal("/src/", path);
            Assert.Equal("user.htm", fileName);
            // A last segment without a dot, or one followed by a slash, gives false, and the whole
            // input is returned as the path.
            Assert.False(UriBranelor.GetPathAndFileName("/login", out path, out fileName));
            Assert.Equal("/login", path);
            Assert.False(UriBranelor.GetPathAndFileName("/user.htm/", out path, out fileName));
            Assert.Equal("/user.htm/", path);

            Assert.True(UriBranelor.TryGetFileName("http://h.com/a/b.png", out fileName));
            Assert.Equal("b.png", fileName);
            Assert.False(UriBranelor.TryGetFileName("http://h.com/a/", out fileName));
        }

        [Fact]
        public void EnsureAbsoluteUrlCanonicalizedResolvesAgainstTheReference()
        {
            var page = UriBranelor.Parse("http://h.com/dir/page.htm");
            // A relative link resolves against the reference's folder, so the page's file name is
            // dropped first.
            Assert.Equal("http://h.com/dir/img/x.png", UriBranelor.EnsureAbsoluteUrlCanonicalized("img/x.png", page).Url);
            Assert.Equal("http://h.com/img/x.png", UriBranelor.EnsureAbsoluteUrlCanonicalized("/img/x.png", page).Url);
            // A link that starts with two slashes takes the reference's scheme and keeps its own
            // host.
            Assert.Equal("http://cdn.com/x.js", UriBranelor.EnsureAbsoluteUrlCanonicalized("//cdn.com/x.js", page).Url);
            var folder = UriBranelor.Parse("http://h.com/dir/");
            // A reference that ends in a slash is a folder, so the link is appended to it.
            Assert.Equal("http://h.com/dir/img/x.png", UriBranelor.EnsureAbsoluteUrlCanonicalized("img/x.png", folder).Url);
            // A link that is already absolute is returned with its own scheme.
            Assert.Equal("https://o.com/", UriBranelor.EnsureAbsoluteUrlCanonicalized("https://o.com/", page).Url);
        }

        [Fact]
        public void UriBranelorEqualityIsByUrl()
        {
            var a = UriBranelor.Parse("http://h.com/x");
            var b = UriBranelor.Parse("http://h.com/x");
            // Both equality operators, Equals and the hash code follow the URL text, and ToString
            // returns the same text.
            Assert.True(a == b);
            Assert.True(a.Equals(b));
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.True(a != UriBranelor.Parse("http://h.com/y"));
            Assert.False(a == null);
            Assert.Equal("http://h.com/x", a.ToString());
        }

        [Fact]
        public void UriSchemeParsesWellFormedSchemesOnly()
        {
            var scheme = UriScheme.Parse("HTTPS://x.com");
            // The scheme is lowercased, and SchemeAndSuffix adds the separator, which for file has
            // three slashes.
            Assert.Equal("https", scheme.Scheme);
            Assert.Equal("https://", scheme.SchemeAndSuffix);
            Assert.Equal("file:///", UriScheme.Parse("file:///C:/a").SchemeAndSuffix);
            // Input without a scheme, and a blank scheme name, throw InvalidArgumentException.
            Assert.Throws<InvalidArgumentException>(() => UriScheme.Parse("x.com"));
            Assert.Throws<InvalidArgumentException>(() => UriScheme.GetEndingFor(" "));
        }

        [Fact]
        public void UriSchemeTryParseStrictAndLoose()
        {
            UriScheme scheme; string rest;
            // Strict parsing refuses a bare scheme with nothing after the colon; loose parsing
            // accepts it.
            Assert.False(UriScheme.TryParse("http:", true, out scheme));
            Assert.True(UriScheme.TryParse("http:", false, out scheme));
            Assert.Equal("http", scheme.Scheme);
            // The C# literal holds two backslashes; loose parsing accepts them as the separator,
            // and rest is what follows them.
            Assert.True(UriScheme.TryParse("svn:\\\\repo/trunk", false, out scheme, out rest));
            Assert.Equal("svn", scheme.Scheme);
            Assert.Equal("repo/trunk", rest);
            // A colon followed by a port number is not read as a scheme, even when parsing
            // loosely.
            Assert.False(UriScheme.TryParse("host:80/x", false, out scheme));
        }

        [Fact]
        public void UriSchemeQueries()
        {
            // The flags change the answer: mailto passes with the second argument false and fails
            // with it true, and a custom scheme passes until the third argument is set.
            Assert.True(UriScheme.HasScheme("mailto:me@x.com", false));
            Assert.False(UriScheme.HasScheme("mailto:me@x.com", true));
            Assert.True(UriScheme.HasScheme("custom://x", true));
            Assert.False(UriScheme.HasScheme("custom://x", true, true));
            Assert.Equal("ftp", UriScheme.GetScheme("FTP://x"));
            Assert.Equal("", UriScheme.GetScheme("www.x.com"));
            Assert.Equal("", UriScheme.GetScheme("custom://x", true));
            // For mailto the ending is still the double slash form, with its colon.
            Assert.Equal("://", UriScheme.GetEndingFor("mailto"));
            Assert.True(UriScheme.IsPartialScheme("http:\\"));
            Assert.False(UriScheme.IsPartialScheme("www.x.com"));
        }

        [Fact]
        public void UriSchemeRemovesAndCanonicalizesTheScheme()
        {
            string removed;
            // The removed text is returned as typed, backslashes included; without a scheme it is
            // empty.
            Assert.Equal("a.com/x", UriScheme.RemoveEverythingBeforeDomain("http:\\\\a.com/x", out removed));
            Assert.Equal("http:\\\\", removed);
            Assert.Equal("www.a.com", UriScheme.RemoveEverythingBeforeDomain("www.a.com", out removed));
            Assert.Equal("", removed);
            // Canonicalize completes a scheme missing a slash and gives file paths three slashes;
            // text without a scheme is unchanged.
            Assert.Equal("https://a.com", UriScheme.Canonicalize("https:/a.com"));
            Assert.Equal("file:///C:/x", UriScheme.Canonicalize("file:C:/x"));
            Assert.Equal("a.com", UriScheme.Canonicalize("a.com"));
        }

        [Fact]
        public void UriUtilsRecognizesAbsoluteAndWellFormedUrls()
        {
            Assert.True(UriUtils.IsAbsUrl("http://h.com/a", true));
            Assert.False(UriUtils.IsAbsUrl("h.com/a", false));
            // A scheme without slashes does not count as absolute.
            Assert.False(UriUtils.IsAbsUrl("http:h.com", true));
            Assert.True(UriUtils.IsWellFormed("http://h.com/a", UriFormatFlags.SchemeRequired));
            Assert.True(UriUtils.IsWellFormed("mailto:me@h.com", UriFormatFlags.None));
            Assert.False(UriUtils.IsWellFormed("mailto:me@h.com", UriFormatFlags.SchemeRequired));
            Assert.False(UriUtils.IsWellFormed("just words", UriFormatFlags.None));
        }
    }
}
