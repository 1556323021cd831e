/*
 * Pins down PathUtils rules with example inputs. It covers absolute, UNC and drive-path detection,
 * base path and filespec splitting, repeated-segment detection, extension handling, user filespec
 * patterns and safe names. On TempFolder paths it checks existence, unique names and directory
 * creation, and it checks drive detection through DriveVolumeValidator. Most cases work on
 * Windows-style strings alone; only the file-system and drive tests touch the disk.
 */
using System;
using System.IO;
using Xunit;

namespace branelor.Tests
{
    public class PathTests
    {
        [Fact]
        public void WellFormedAbsoluteUncAndDrivePaths()
        {
            Assert.True(PathUtils.IsWellFormedAbsolutePath(@"C:\a\b"));
            // Surrounding quotes are stripped, and a bare drive such as C: counts as absolute,
            // while drive-relative C:foo and a second colon do not.
            Assert.True(PathUtils.IsWellFormedAbsolutePath("\"C:\\a\""));
            Assert.True(PathUtils.IsWellFormedAbsolutePath("C:"));
            Assert.False(PathUtils.IsWellFormedAbsolutePath("C:foo"));
            Assert.False(PathUtils.IsWellFormedAbsolutePath(@"C:\a:b"));
            // UNC paths are not absolute here; IsWellFormedUnc accepts them and needs two leading
            // backslashes.
            Assert.False(PathUtils.IsWellFormedAbsolutePath(@"\\server\share"));
            Assert.False(PathUtils.IsWellFormedAbsolutePath(" "));
            Assert.True(PathUtils.IsWellFormedUnc(@"\\server\share"));
            Assert.True(PathUtils.IsWellFormedUnc("\"\\\\server"));
            Assert.False(PathUtils.IsWellFormedUnc(@"\server"));
            Assert.True(PathUtils.IsWellFormedDrive(@"c:\"));
            // Only a drive root passes IsWellFormedDrive, not a path below it.
            Assert.False(PathUtils.IsWellFormedDrive(@"C:\a"));
        }

        [Fact]
        public void GetBasePathAndFilespecSplitsAtTheLastBackslash()
        {
            string basePath, filespec; int index;
            // The quotes and trailing space are trimmed, and the split falls after the last
            // backslash, index 4 in C:\a\b.txt, so the base keeps that backslash.
            Assert.True(PathUtils.GetBasePathAndFilespec("\"C:\\a\\b.txt \"", out basePath, out filespec, out index));
            Assert.Equal(@"C:\a\", basePath);
            Assert.Equal("b.txt", filespec);
            Assert.Equal(4, index);
            Assert.True(PathUtils.GetBasePathAndFilespec(@"\\server\share\", out basePath, out filespec));
            // For a UNC path ending in a backslash, the base drops it and the filespec is empty.
            Assert.Equal(@"\\server\share", basePath);
            Assert.Equal("", filespec);
            // A relative path fails and leaves the base path empty.
            Assert.False(PathUtils.GetBasePathAndFilespec(@"relative\b.txt", out basePath, out filespec));
            Assert.Equal("", basePath);
        }

        [Fact]
        public void IsPartialPathRepeatedFindsARepeatedRun()
        {
            // A doubled run of two or three segments counts, but a doubled single segment such as
            // Update\Update does not, nor does a\b\a\b with nothing around it.
            Assert.True(PathUtils.IsPartialPathRepeated(@"x\a\b\a\b\y"));
            Assert.True(PathUtils.IsPartialPathRepeated(@"x\a\b\a\b\a\b\y"));
            Assert.True(PathUtils.IsPartialPathRepeated(@"\\srv\a\b\c\a\b\c\f.txt"));
            Assert.False(PathUtils.IsPartialPathRepeated(@"x\a\b\c\d\y"));
            Assert.False(PathUtils.IsPartialPathRepeated(@"C:\Update\Update\a\b\c"));
            Assert.False(PathUtils.IsPartialPathRepeated(@"a\b\a\b"));
        }

        [Fact]
        public void FileNameRules()
        {
            Assert.True(PathUtils.IsValidFileSpec("report (1).txt"));
            Assert.False(PathUtils.IsValidFileSpec(@"a\b.txt"));
            Assert.False(PathUtils.IsValidFileSpec(""));
            // 261 characters is over the length allowed for a filespec.
            Assert.False(PathUtils.IsValidFileSpec(new string('a', 261)));
            Assert.Equal("TXT", PathUtils.GetFilenameExtension(@"C:\a\b.TXT"));
            // With true the dot is included, so a name without an extension gives just the dot.
            Assert.Equal(".TXT", PathUtils.GetFilenameExtension(@"C:\a\b.TXT", true));
            Assert.Equal(".", PathUtils.GetFilenameExtension("noext", true));
            Assert.Equal("", PathUtils.GetFilenameExtension("noext"));
            // Only the last extension is removed, so b.tar.gz gives b.tar.
            Assert.Equal("b.tar", PathUtils.GetFilenameSansExtension(@"C:\a\b.tar.gz", false, false));
            Assert.Equal("my.dir", PathUtils.GetFilenameSansExtension("my.dir", true, true));
            Assert.True(PathUtils.IsExecutableExtension(".CMD"));
            Assert.False(PathUtils.IsExecutableExtension(".txt"));
        }

        [Fact]
        public void AppendExtensionAndIsBasePath()
        {
            // The extension goes on the last name segment, and the dot in a.dev does not count.
            Assert.Equal(@"C:\a.dev\abc.ext", PathUtils.AppendExtension(@"C:\a.dev\abc", "ext"));
            // A trailing backslash is kept after the new extension by default, and false drops it.
            Assert.Equal(@"C:\abc.ext\", PathUtils.AppendExtension(@"C:\abc\", "ext"));
            Assert.Equal(@"C:\abc.ext", PathUtils.AppendExtension(@"C:\abc\", "ext", false));
            // Matching ignores case and is a plain prefix test, so C:\ab is a base of C:\abc,
            // while the relative pair a and a\b is rejected.
            Assert.True(PathUtils.IsBasePath(@"C:\a\", @"c:\A\b"));
            Assert.True(PathUtils.IsBasePath(@"C:\ab", @"C:\abc"));
            Assert.False(PathUtils.IsBasePath(@"C:\b", @"C:\a\b"));
            Assert.False(PathUtils.IsBasePath(@"a", @"a\b"));
        }

        [Fact]
        public void UserInputFilespecsBecomeSearchPatterns()
        {
            StringMatchTypes matchType;
            // Plain text becomes a contains pattern, empty input matches everything, a lone dot
            // becomes a starts-with pattern, and text with wildcards is left as typed.
            Assert.Equal("*doc*", PathUtils.CreateFilespecFromUserInputFilespec("doc", out matchType));
            Assert.Equal(StringMatchTypes.Contains, matchType);
            Assert.Equal("*.*", PathUtils.CreateFilespecFromUserInputFilespec("", out matchType));
            Assert.Equal(StringMatchTypes.NA, matchType);
            Assert.Equal(".*", PathUtils.CreateFilespecFromUserInputFilespec(".", out matchType));
            Assert.Equal(StringMatchTypes.StartsWith, matchType);
            Assert.Equal("a?c", PathUtils.CreateFilespecFromUserInputFilespec("a?c", out matchType));

            // Matching ignores case, since *doc* finds MyDocument.txt, and ? stands for exactly
            // one character, so a?c misses abbc.
            var regex = PathUtils.CreateFilespecRegex("*doc*", ".");
            Assert.Matches(regex, "MyDocument.txt");
            Assert.DoesNotMatch(regex, "notes.txt");
            Assert.DoesNotMatch(PathUtils.CreateFilespecRegex("a?c", "."), "abbc");
        }

        [Fact]
        public void SafeNamesAndSimplePaths()
        {
            // With true, spaces become underscores too; without it they survive, and input that is
            // only a space comes back empty.
            Assert.Equal("a_b_c_d.txt", PathUtils.MakeSafeFileNameFrom("a:b?c d.txt", true));
            Assert.Equal("a_b c", PathUtils.MakeSafeFileNameFrom("a*b c"));
            Assert.Equal("", PathUtils.MakeSafeFileNameFrom(" "));
            // Without a replacement character, invalid characters such as / and NUL are dropped;
            // with one, they are replaced.
            Assert.Equal("abc", PathUtils.ReplaceInvalidChars("a/b\0c"));
            Assert.Equal("a-b-c", PathUtils.ReplaceInvalidChars("a/b\0c", '-'));
            // The \\?\ prefix is stripped, other paths pass through, and null gives an empty
            // string.
            Assert.Equal(@"C:\a", PathUtils.SimpleFullPathFromNormalizedFullPath(@"\\?\C:\a"));
            Assert.Equal(@"C:\a", PathUtils.SimpleFullPathFromNormalizedFullPath(@"C:\a"));
            Assert.Equal("", PathUtils.SimpleFullPathFromNormalizedFullPath(null));
            // DateTime.MinValue prints as never, and other dates use the default ToString.
            Assert.Equal("never", DateTime.MinValue.ToStringWithNever());
            var date = new DateTime(2020, 5, 6);
            Assert.Equal(date.ToString(), date.ToStringWithNever());
        }

        [Fact]
        public void FileSystemChecksOnWindowsFormPaths()
        {
            using (var folder = new TempFolder())
            {
                File.WriteAllText(folder.File("a.txt"), "abc");
                Assert.True(PathUtils.DirectoryExists(folder.Unc));
                Assert.True(PathUtils.DirectoryExists(folder.Unc, 5000));
                Assert.False(PathUtils.DirectoryExists(folder.UncFile("none")));
                // These checks work on the Windows-form paths from Unc and UncFile, and the plain
                // Path form is reported as missing.
                Assert.False(PathUtils.DirectoryExists(folder.Path));
                Assert.True(PathUtils.FileExists(folder.UncFile("a.txt")));
                Assert.True(PathUtils.FileExists(folder.UncFile("a.txt"), 5000));
                Assert.False(PathUtils.FileExists(folder.UncFile("b.txt")));
                Assert.Equal(3, PathUtils.GetFileInfo(folder.UncFile("a.txt")).Length);
                Assert.Equal(3, PathUtils.GetFileInfo(folder.UncFile("a.txt"), 5000).Length);

                // A free name comes back unchanged, and a taken one gets the first free counter in
                // parentheses, a (1) and then a (2); an empty folder gives an empty string.
                Assert.Equal("b.txt", PathUtils.CreateUniqueFileName(folder.Unc, "b.txt"));
                Assert.Equal("a (1).txt", PathUtils.CreateUniqueFileName(folder.Unc, "a.txt"));
                File.WriteAllText(folder.File("a (1).txt"), "");
                Assert.Equal("a (2).txt", PathUtils.CreateUniqueFileName(folder.Unc, "a.txt"));
                Assert.Equal("", PathUtils.CreateUniqueFileName("", "a.txt"));

                // Every missing level of the nested path is created.
                PathUtils.EnsureDirectoryExists(folder.UncFile(@"new\deeper"));
                Assert.True(Directory.Exists(folder.File("new/deeper")));
                // IsEquivalent resolves .., so new\.. matches the folder itself.
                Assert.True(PathUtils.IsEquivalent(folder.UncFile(@"new\.."), folder.Unc));
                Assert.False(PathUtils.IsEquivalent(folder.UncFile("new"), folder.Unc));
            }
        }

        [Fact]
        public void IsInSameFolderComparesTheContainingFolders()
        {
            Assert.True(PathUtils.IsInSameFolder(@"C:\a\x.txt", @"C:\A\y.txt"));
            Assert.False(PathUtils.IsInSameFolder(@"C:\a\x.txt", @"C:\b\y.txt"));
        }

        [Fact]
        public void DriveExistsForEveryDriveAfterRefresh()
        {
            // Refreshing first makes the cached drive list match DriveInfo.GetDrives.
            DriveVolumeValidator.Instance.Refresh();
            foreach (var drive in DriveInfo.GetDrives())
            {
                var letter = DriveUtils.LetterFromPath(drive.Name);
                Assert.True(DriveVolumeValidator.Instance.Exists(letter));
                Assert.True(PathUtils.DriveExists(letter, true));
                // DriveInfoCache is keyed by the lowercase drive letter.
                Assert.Equal(drive.Name, DriveVolumeValidator.Instance.DriveInfoCache[char.ToLower(letter)].Name);
            }
            // No Q: drive is expected, so neither the drive nor a path on it counts as existing.
            Assert.False(PathUtils.DriveExists(@"Q:\"));
            Assert.False(PathUtils.ContainsExistentDriveVolume(@"Q:\a"));
        }
    }
}
