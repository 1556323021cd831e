/*
 * Helpers for Windows-style paths. The static constructor builds the character lists once, and the
 * validation checks use them. Shape checks for drive, absolute and UNC paths gate the methods that
 * split, canonicalize or compare path prefixes, so ill-formed input gives false or empty strings
 * without touching the disk. The existence checks can run inline or on a worker thread that is
 * waited on for a limited time. Two methods choose a drag-and-drop effect from the modifier keys
 * and the drive letters of the dropped items.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Input;

namespace branelor
{
    public static class PathUtils
    {
        // From: https://docs.microsoft.com/en-gb/windows/desktop/FileIO/naming-a-file:
        // Characters in the ASCII range (0-31) are invalid.
        // Windows NT: The following reserved characters are also invalid: < > : " / \ | ? *
        // The remaining characters constitute the core set of characters that you can use
        // in any file or directory name for all versions of Windows. These characters are:
        // A to Z and a to z
        // 0 to 9
        // Windows XP and later: Unicode characters above U+007F are valid.
        // - space !#$%&'()+,-;=@[]^_`{}~.
        public static readonly List<char> InvalidFileNameChars = new List<char>();

        /// <summary>
        /// Holds the same characters as InvalidFileNameChars as one string, assigned at the end of
        /// the static constructor.
        /// </summary>
        public static readonly string InvalidFileNameCharsStr;

        /// <summary>
        /// Holds control characters 0 to 31 plus " &lt; &gt; |. A colon is allowed here because a
        /// drive prefix such as C: needs one.
        /// </summary>
        public static List<char> InvalidPathChars            = new List<char>();
        /// <summary>
        /// Holds InvalidPathChars plus ':', for checking the text that follows a drive prefix.
        /// </summary>
        public static List<char> InvalidPathCharsPostDrive   = new List<char>();

        /// <summary>
        /// Sets the buffer size in PathShortener and the length limit in IsValidFileSpec.
        /// </summary>
        public const int MAX_PATH = 260;

        static PathUtils()
        {
            // One builder feeds both lists. The path characters go in first, then the reserved
            // file-name characters are appended to the same builder. So the file-name list (41
            // characters) contains all 36 path characters.
            var sb = new StringBuilder();
            sb.Append("\"<>|");
            for (int i = 0; i < 32; i++) sb.Append((char)i);
            var invalidPathCharsStr = sb.ToString();
            for (int i = 0; i < invalidPathCharsStr.Length; i++)
            {
                var ch = invalidPathCharsStr[i];
                InvalidPathChars.Add(ch);
            }

            // Copied only after the path list is complete, so the post-drive list differs from it
            // by the colon alone.
            InvalidPathCharsPostDrive.AddRange(InvalidPathChars);
            InvalidPathCharsPostDrive.Add(':');

            // Reserved filename characters.
            sb.Append(":*?\\/");
            var invalidFileNameCharsStr = sb.ToString();
            for (int i = 0; i < invalidFileNameCharsStr.Length; i++)
            {
                var ch = invalidFileNameCharsStr[i];
                InvalidFileNameChars.Add(ch);
            }
            InvalidFileNameCharsStr = StringUtils.ListOfCharToStr(InvalidFileNameChars);
        }

        /// <summary>
        /// Reports whether a run of at least two directory names appears twice in the path. Names
        /// are compared case-sensitively, and the first and last segments are ignored. Leading
        /// backslashes are stripped first so a UNC prefix does not produce empty segments. Paths
        /// with fewer than six segments return false without scanning.
        /// </summary>
        public static bool IsPartialPathRepeated(string path)
        {
            var trimmedPath = System.Text.RegularExpressions.Regex.Replace(path, @"^\\+", "");
            var items = trimmedPath.Split('\\');
            if (items.Length >= 6) // Possible perf optimization, tune as needed, or remove.
            {
                // Only indexes 1 through Length-2 are scanned. The run extension below stops at
                // the same bound, so the last segment never takes part in a match.
                var fenceIndex = items.Length - 2; // fence skips the first item and the last item
                // A later repeat of a name is always measured against this first position, never
                // against an intermediate copy.
                var qualifyingDuplicateFabricatedDirs = new Dictionary<string, int>(); // first index of each directory name
                var prev = "";
                for (int bottom = 1; bottom <= fenceIndex; bottom++)
                {
                    if (!qualifyingDuplicateFabricatedDirs.ContainsKey(items[bottom]))
                    {
                        qualifyingDuplicateFabricatedDirs.Add(items[bottom], bottom); // 1st instance
                    }
                    else
                    {
                        // 2nd instance, look for repeats
                        if (items[bottom] != prev) // skip directly adjacent duplicates such as \Update\Update
                        {
                            var originalDup   = qualifyingDuplicateFabricatedDirs[items[bottom]] + 1;
                            var currentLocale = bottom + 1;
                            // The span is the distance between the two occurrences. For
                            // "x\a\b\c\a\d\y", the second a is at index 4 and the first at index
                            // 1, giving a span of 3.
                            var spanLength    = currentLocale - originalDup;

                            if (spanLength >= 2)
                            {
                                // Walks both copies forward in step while the names agree. In the
                                // example above, items[2] is b and items[5] is d, so the loop
                                // stops at once. Length is then 1, and the scan continues and ends
                                // with false.
                                while (bottom <= fenceIndex && originalDup <= fenceIndex && currentLocale <= fenceIndex && items[originalDup] == items[currentLocale])
                                {
                                    originalDup++;
                                    currentLocale++;
                                }
                                var length = currentLocale - bottom;

                                // The run counts only if it covers the whole span. For
                                // "x\a\b\a\b\y" the span is 2 and two segments match, so the
                                // result is true; a third copy only lengthens the run.
                                if (length >= 2 && length >= spanLength) // match to end
                                {
                                    return true;
                                }
                            }
                        }
                    }

                    prev = items[bottom];
                } // for bottom
            } // items.Length

            return false;
        }

        /// <summary>
        /// Uses the Windows PathCompactPathEx function, which shortens the path to fit within the
        /// given number of characters by inserting an ellipsis. The result is read back from a
        /// 260-character buffer.
        /// </summary>
        public static string PathShortener(string path, int length)
        {
            var sb = new StringBuilder(MAX_PATH);
            WinApi.PathCompactPathEx(sb, path, length, 0);
            return sb.ToString();
        }

        /// <summary>
        /// The comparison ignores case, but the leading dot is required, so "exe" returns false
        /// while ".EXE" returns true.
        /// </summary>
        public static bool IsExecutableExtension(string extension)
        {
            string s = extension.ToLower();
            return s == ".exe" || s == ".com" || s == ".bat" || s == ".cmd" || s == ".vbs" || s == ".msc" || s == ".cpl";
        }

        /// <summary>
        /// Accepts 1 to 260 characters containing none of the framework's invalid file-name
        /// characters and no backslash. So a bare name can pass, but anything with a directory part
        /// fails.
        /// </summary>
        public static bool IsValidFileSpec(string input)
        {
            if (input.Length < 1 || input.Length > MAX_PATH) return false;
            var invalidChars = Path.GetInvalidFileNameChars().ToList();
            invalidChars.Add('\\');
            foreach (var c in input)
            {
                if (invalidChars.Contains(c)) return false; 
            }
            return true;
        }

        /// <summary>
        /// Reads the target of a .url shortcut, an INI-format file, from the URL key of its
        /// InternetShortcut section. Returns "" when the file is absent or unreadable, when the
        /// extension is not url in any letter case, or when the key is missing. A URL longer than
        /// the 2048-character buffer comes back cut to fit.
        /// </summary>
        public static string ResolveUrlShortcut(string path)
        {
            if (!FileExists(path)              ) return "";
            if (GetFilenameExtension(path).ToLower() != "url") return "";


            var sb = new System.Text.StringBuilder(1024 * 2); // buffer for the URL entry of the ini file
            WinApi.GetPrivateProfileString("InternetShortcut", "URL", "", sb, (uint)sb.Capacity, path);
            return sb.ToString();
        }

        /// <param name="path">Path may be well formed or not. If not well formed returns false.</param>
        /// <param name="timeoutMs">If not specified, a thread will not be used and if the path is network and not reachable, there could be a significant delay.</param>
        /// <returns></returns>
        public static bool DirectoryExists(string path, int timeoutMs = -1)
        {
            bool  directoryExists = false;
            Action existsAbs      = () =>
                                    {
                                        if (IsWellFormedAbsPathOrUnc(path))
                                        {
                                            directoryExists = Directory.Exists(path);
                                        } } ;
            
            if (timeoutMs == -1)
            {
                existsAbs();
            }
            else
            {
                var thread = new Thread((data) =>
                {
                    existsAbs();
                });
                thread.Start();
                if (timeoutMs == -1) thread.Join();
                else thread.Join(timeoutMs);
            }
            return directoryExists;
        }

        /// <returns> Returns false if access is disallowed.</returns>
        public static bool FileExists(string path, int timeoutMs = -1)
        {
            bool fileExists = false;
            Action exists = () =>
                            {
                                try
                                {
                                    fileExists = File.Exists(path);
                                }
                                catch { }
                            };

            if (timeoutMs == -1)
            {
                exists();
            }
            else
            {
                var thread = new Thread((data) =>
                {
                    exists();
                });
                thread.Start();
                if (timeoutMs == -1) thread.Join();
                else thread.Join(timeoutMs);
            }
            return fileExists;
        }

        /// <summary>
        /// Carries the path into the worker thread and the FileInfo back out, so the caller can
        /// read the result after the join.
        /// </summary>
        private class FileInfoInfo
        {
            public string Path;
            public FileInfo FileInfo;
        }

        /// <summary>
        /// Always builds the FileInfo on a separate thread, then waits: without limit for -1, or up
        /// to timeoutMs otherwise. Returns null when construction throws, for example on an empty
        /// path, or when the wait ends before the thread has finished.
        /// </summary>
        public static FileInfo GetFileInfo(string fullPath, int timeoutMs = -1)
        {
            var input = new FileInfoInfo { Path = fullPath };

            var thread = new Thread((data) =>
            {
                var info = data as FileInfoInfo;
                Debug.Assert(info != null);
                try
                {
                    info.FileInfo = new FileInfo(fullPath);
                }
                catch { }
            });
            thread.Start(input);
            if (timeoutMs == -1) thread.Join();
            else thread.Join(timeoutMs);
            return input.FileInfo;
        }

        public static bool DriveExists(char driveLetter, bool refresh = false)
        {
            return DriveVolumeValidator.Instance.Exists(driveLetter, refresh);
        }

        /// <summary>
        /// Only the first character is looked up as a drive. Any string of two or more characters
        /// whose first character names an existing drive passes, whether or not a colon follows.
        /// </summary>
        public static bool ContainsExistentDriveVolume(string fullPath)
        {
            return fullPath.Length > 1 && 
                   DriveExists(fullPath[0]);
        }

        /// <summary>
        /// Accepts only input of two or three characters, such as "C:" or "C:\", and then checks
        /// the letter. Longer paths return false whatever their drive.
        /// </summary>
        public static bool DriveExists(string path, int timeout = -1)
        {
            return (path.Length == 2 || path.Length == 3) && DriveExists(path[0]);
        }

        /// <summary>
        /// Splits at the last backslash after removing one pair of enclosing quotes.
        /// "C:\dir\file.txt" gives basePath "C:\dir\" with the backslash kept, filespec "file.txt"
        /// and index 6, counted in the unquoted path. With no backslash, or only a trailing one,
        /// the whole path is canonicalized into basePath and filespec is empty: "C:" becomes "C:\",
        /// and "C:\dir\" becomes "C:\dir". Ill-formed input returns false with empty outputs.
        /// </summary>
        public static bool GetBasePathAndFilespec(string path, out string basePath, out string filespec, out int indexOfLastBackslash)
        {
            bool success = false;
            indexOfLastBackslash = -1;
            path = StringUtils.RemoveEnclosingDoubleQuotes(path);

            if (!IsWellFormedAbsPathOrUnc(path))
            {
                basePath = filespec = "";
            }
            else
            {
                success = true;
                if ((indexOfLastBackslash = path.LastIndexOf('\\')) == -1 || indexOfLastBackslash == path.Length - 1)
                {
                    basePath = PathUtils.Canonicalize(path);
                    filespec = "";
                }
                else
                {
                    basePath = path.Substring(0, indexOfLastBackslash + 1);
                    filespec = path.Substring(indexOfLastBackslash + 1).Trim();
                }
            }
            return success;
        }

        /// <summary>
        /// Same split, with the backslash index discarded.
        /// </summary>
        public static bool GetBasePathAndFilespec(string path, out string basePath, out string filespec)
        {
            int dummy;
            return GetBasePathAndFilespec(path, out basePath, out filespec, out dummy);
        }

        public static bool IsWellFormedAbsPathOrUnc(string path)
        {
            return IsWellFormedAbsolutePath(path) || IsWellFormedUnc(path);
        }

        /// <summary>
        /// Accepts the drive-letter form only. One leading and one trailing double quote are
        /// stripped before checking. Two characters such as "C:" are enough. Longer input needs a
        /// backslash third and, from the fourth character on, no colon and none of the framework's
        /// invalid path characters. So "C:dir" and "C:\a:b" both fail.
        /// </summary>
        public static bool IsWellFormedAbsolutePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return false;
            bool isWellFormedAbsolutePath;
            var p = path.Length > 1 &&
                              path[0] == '"' ? path.Substring(1) : path;
            if (p.Length > 0 && p.Last() == '"') p = p.Substring(0, p.Length - 1);
            if (p.Length > 1) // Not sure if 2 or 3 or X is minimum length for a "proper fully qualified path".
            {
                var postQuoteOffset   = p[0] == '"' ? 1 : 0;
                isWellFormedAbsolutePath = IsValidDriveLetter(p[postQuoteOffset]) &&
                                           p[postQuoteOffset + 1]    == ':';
                if (isWellFormedAbsolutePath && p.Length > 2)
                {
                    isWellFormedAbsolutePath = p[postQuoteOffset + 2] == '\\' &&
                                               !p.Substring(3).Contains(':')  &&
                                               p.Substring(3).IndexOfAny(Path.GetInvalidPathChars()) == -1;
                }
            }
            else
            {
                isWellFormedAbsolutePath = false;
            }
            return isWellFormedAbsolutePath;
        }

        /// <summary>
        /// Only the opening two backslashes are checked, optionally after one double quote. Nothing
        /// after that prefix is examined.
        /// </summary>
        public static bool IsWellFormedUnc(string unc)
        {
            return !String.IsNullOrWhiteSpace(unc) && unc.Length > 2 &&
                   (unc[0] == '\\' && unc[1] == '\\' ||
                    unc[0] == '"' && unc[1] == '\\' && unc[2] == '\\');
        }

        /// <summary>
        /// Any Unicode letter passes, not only A to Z.
        /// </summary>
        public static bool IsValidDriveLetter(char ch)
        {
            return char.IsLetter(ch);
        }

        /// <param name="userInputFilespec">Filespec as typed by the user.</param>
        /// <param name="matchType">How the resulting filespec is meant to match.</param>
        /// <returns></returns>
        public static string CreateFilespecFromUserInputFilespec(string userInputFilespec, out StringMatchTypes matchType)
        {
            // Allow for input to use * ? as is, else
            // convert input to something like *input*
            string searchFilespec;
            // Worked cases: "" gives "*.*" with NA, "." gives ".*" with StartsWith, and "abc"
            // gives "*abc*" with Contains. Input that already has a wildcard, such as "a*c", is
            // kept as typed and also marked Contains.
            if (userInputFilespec == "")
            {
                searchFilespec = "*.*";
                matchType      = StringMatchTypes.NA;
            }
            else if (userInputFilespec == ".")
            {
                searchFilespec = ".*";
                matchType      = StringMatchTypes.StartsWith;
            }
            else if (userInputFilespec.IndexOfAny(new[] { '*', '?' }) == -1)
            {
                searchFilespec = "*" + userInputFilespec + "*";
                matchType      = StringMatchTypes.Contains;
            }
            else
            {
                searchFilespec = userInputFilespec;
                matchType      = StringMatchTypes.Contains;
            }

            return searchFilespec;
        }

        /// <summary>
        /// The pattern from RegexUtils is empty when the filespec holds one of invalidChars or a
        /// doubled asterisk. An empty pattern compiles to a regex that matches every string, so a
        /// rejection cannot be seen from the returned Regex.
        /// </summary>
        public static System.Text.RegularExpressions.Regex CreateFilespecRegex(string filespec, string validCharsRegexPattern,
                                                                               string invalidChars = "")
        {
            return new System.Text.RegularExpressions.Regex(RegexUtils.CreateFilespecPattern(filespec, validCharsRegexPattern, invalidChars),
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// If item 1 in this path is a section delimiter (invalid OS path), that section delimiter is not removed since it cannot be
        /// (as the OS will choke).  Furthermore the index is also not updated (following the word back spaced).  
        /// </summary>
        public static string RemovePathItem(string path, ref int index, string sectionDelimiters = "")
        {
            // The delimiter in this function refers to a section delimiter vs.
            // an OS path delimiter (backslash).
            string path2 = path;
            // An index of -1 stands for the end of the path. With a backslash as the only word
            // delimiter, "C:\a\bc" at -1 becomes "C:\a\" with index 5. A second call then skips
            // the trailing backslash and removes "a", giving "C:\" with index 3.
            var    index2    = index == -1 ? path.Length : index;

            if (index2 <= 0) return path2; // -1 means full length; at the front there's nothing to delete.

            StringUtils.BackSpaceOverWord(ref path2, ref index2, true, @"\", sectionDelimiters, false);
            index = index2;

            return path2;
        }

        public static string Canonicalize(string path)
        {
            // The drive test runs first, so "C:" becomes "C:\" and "C:\" keeps its backslash.
            // Another well-formed path loses one trailing backslash, and relative or ill-formed
            // text is returned unchanged.
            if (IsWellFormedDrive(path)) return StringUtils.EnsureTrailingBackslash(path);
                return IsWellFormedAbsPathOrUnc(path) ? 
                       StringUtils.RemoveTrailingBackSlash(path, false) : 
                       path;
        }

        public static bool IsWellFormedDrive(string path)
        {
            // Matches a single letter, a colon and at most one backslash, with nothing after them.
            // So "C:" and "c:\" pass, but "C:\x" does not.
            return new Regex(@"^[a-z|A-Z]:\\?$", RegexOptions.Singleline).IsMatch(path);
        }

        /// <summary>
        /// Call Directory.Info.FileExists first to avoid this function.
        /// </summary>
        public static bool ContainsDirectory(string path, string directory, bool ignoreCase = true)
        {
            List<string> tokens;
            // Empty segments are dropped and each segment is compared whole, so the drive ("C:")
            // and a final file name also count as segments.
            StringUtils.Tokenize(path, out tokens, @"\", true);

            foreach (var token in tokens) if (String.Compare(token, directory, ignoreCase) == 0) return true;
            return false;
        }

        public static bool IsEquivalent(string path1, string path2)
        {
            try
            {
                // DirectoryInfo resolves relative paths against the current directory and
                // normalizes the text. So "C:\a\" and "c:\A" compare equal once trailing
                // backslashes are trimmed and case is ignored. Any exception, such as one for a
                // null or malformed path, yields false.
                var di1 = new DirectoryInfo(path1);
                var di2 = new DirectoryInfo(path2);
                return String.Compare(di1.FullName.TrimEnd('\\'), di2.FullName.TrimEnd('\\'), StringComparison.InvariantCultureIgnoreCase) == 0;
            }
            catch (Exception)
            {
                return false;  
            }
        }

        public static string GetFilenameExtension(string input, bool includeDot = false)
        {
            string ext = "";
            if (input.Length > 0)
            {
                // Uses the last dot anywhere in the input. So "x.tar.gz" gives "gz", or ".gz" with
                // includeDot. No dot gives "", or a lone "." with includeDot.
                var last = input.LastIndexOf('.');
                if (last != -1) 
                    ext = includeDot ? input.Substring(last) : input.Substring(last + 1);
                else if (includeDot) 
                    ext = ".";
            }
            return ext;
        }

        /// <summary> strip the last extension, if any.  "e.g., abc.dev => abc</summary>
        /// <param name="path"></param>
        /// <param name="isJustFileName">true if a filename path, not filespec</param>
        /// <returns></returns>
        public static string GetFilenameSansExtension(string path, bool isJustFileName, bool isFolder)
        {
            string filename;
            int    i;

            // A full path is first reduced to its filespec, which is empty for an ill-formed path
            // or one ending in a backslash. Folders keep all their dots. Otherwise only the last
            // extension goes, so "archive.tar.gz" gives "archive.tar".
            if (!isJustFileName)
            {
                string basePath, filespec;
                PathUtils.GetBasePathAndFilespec(path, out basePath, out filespec);
                filename = filespec;
            }
            else filename = path;

            i = isFolder ? -1 : filename.LastIndexOf('.');

            return i != -1 ? filename.Substring(0, i) : filename;
        }

        /// <summary>
        /// Caller is expected to know they're both folders or both files.
        /// </summary>
        public static bool IsBasePath(string basePath, string targetPath)
        {
            // Plain case-insensitive prefix test on the text, with no check of segment boundaries.
            // So "C:\ab" counts as a base of "C:\abc" as well as of "C:\ab\x".
            return IsWellFormedAbsPathOrUnc(basePath)  &&
                   IsWellFormedAbsPathOrUnc(targetPath) &&
                   targetPath.Length >= basePath.Length &&
                   targetPath.ToLower().Substring(0, basePath.Length) == basePath.ToLower();
        }

        
        /// <summary>
        /// Similar to GetFilenameSansExtension, but in reverse. i.e., take "C:\a.dev\abc" and result in "C:\a.dev\abc.ext"
        /// </summary>
        /// <param name="path"></param>
        /// <param name="extension"></param>
        /// <param name="preserveTrailingBackslash"></param>
        /// <returns></returns>
        public static string AppendExtension(string path, string extension, bool preserveTrailingBackslash = true)
        {
            // A trailing backslash is set aside only when the path is longer than three
            // characters, so "C:\" with "ext" gives "C:\.ext". "C:\a\dir\" with "ext" gives
            // "C:\a\dir.ext\", or "C:\a\dir.ext" when preserveTrailingBackslash is false.
            var sb = new StringBuilder();
            var trailingBackSlash = path.Length > 3 && path.EndsWith(@"\");
            var c = trailingBackSlash ? path.Length - 1 : path.Length;
            if (c >= 1) sb.Append(path.Substring(0, c));
            if (extension.Length > 0) sb.Append('.').Append(extension);
            if (preserveTrailingBackslash && trailingBackSlash) sb.Append('\\');
            return sb.ToString();
        }

        /// <summary>
        /// Ref: https://docs.microsoft.com/en-us/windows/desktop/shell/copy-and-transfer#drag-and-drop-operations.
        /// Seems to not change actual behavior but still informs users of accurate behavior.
        /// </summary>
        public static DragDropEffects GetDropEffect(DragDropEffects dropActionFromKeys, DataObject dataObject, 
                                                    string dropTargetFullPath, bool isDropTargetFolder)
        {
            // Only folder targets can get an effect; any other target returns None. The file list
            // is scanned in order and stops at the first item that is the target itself, which
            // forces None whatever keys are held. It also stops at the first item on a different
            // drive, which makes Copy the default.
            var dropEffect = DragDropEffects.None;
            if (isDropTargetFolder)
            {
                if (dataObject.GetDataPresent(DataFormats.FileDrop))
                {
                    bool dropTargetIsPartOfDNDDataStructure = false;
                    bool isFileDrop = false;
                    var dataObjectFileDrop = dataObject.GetData("FileDrop") as ICollection<string>;
                    if (dataObjectFileDrop != null)
                    {
                        var targetDriveLetter = DriveUtils.LetterFromPath(dropTargetFullPath);
                        foreach (var item in dataObjectFileDrop)
                        {
                            if (IsEquivalent(item, dropTargetFullPath))
                            {
                                dropEffect = DragDropEffects.None;
                                dropTargetIsPartOfDNDDataStructure = true;
                                break;
                            }
                            if (DriveUtils.LetterFromPath(item) != targetDriveLetter)
                            {
                                isFileDrop = true;
                                dropEffect = DragDropEffects.Copy;
                                break;
                            }
                        }
                    }
                    if (!dropTargetIsPartOfDNDDataStructure)
                    {
                        // Ctrl+Shift is tested with HasFlag, so other modifiers may also be held.
                        // Ctrl alone and Shift alone must be the only modifiers. With no modifiers
                        // or any other mix, the default is Copy across drives and Move within one
                        // drive.
                        if (Control.ModifierKeys.HasFlag(Keys.Control) && Control.ModifierKeys.HasFlag(Keys.Shift))
                            dropEffect = DragDropEffects.Link;
                        else if (Control.ModifierKeys == (Keys.Control))
                            dropEffect = DragDropEffects.Copy;
                        else if (Control.ModifierKeys == (Keys.Shift))
                            dropEffect = DragDropEffects.Move;
                        else dropEffect = (isFileDrop ? DragDropEffects.Copy : DragDropEffects.Move);
                    }
                    // Drops within the same drive mean Move is default, Copy is ctrl key.
                    // Drops from another drive mean Copy is default, Move is shift key, Link is ctrl+shift.
                }
                else if (dataObject.GetDataPresent(DataFormats.UnicodeText))
                {
                    // Text is accepted only when UriUtils.IsWellFormed passes it with a required
                    // scheme, and then always as Copy, whatever the modifier keys.
                    var text = dataObject.GetData(DataFormats.UnicodeText).ToString();
                    if (UriUtils.IsWellFormed(text, UriFormatFlags.SchemeRequired))
                    {
                        dropEffect = DragDropEffects.Copy;
                    }
                }
            }
            else
            {
                var dataObjectFileDrop = dataObject.GetData("FileDrop") as ICollection<string>;
            }
            return dropEffect;
        }

        /// <param name="replacementChar">If not supplied, chars are removed.</param>
        public static string ReplaceInvalidChars(string path, char? replacementChar = null)
        {
            // Uses the framework's invalid file-name list rather than InvalidFileNameChars. So
            // backslashes and slashes are replaced too, and a full path loses its separators. With
            // a null replacement, each such character is dropped.
            var sb = new StringBuilder(path.Length);

            foreach (var ch in path)
            {
                if (Path.GetInvalidFileNameChars().Contains(ch))
                {
                    if (replacementChar != null) sb.Append(replacementChar);
                }
                else sb.Append(ch);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Assumes normalizedFullPath == null || normalizedFullPath=="" || normalizedFullPath[0] != '"'
        /// i.e., not enclosed with quotes.
        /// </summary>
        public static string SimpleFullPathFromNormalizedFullPath(string normalizedFullPath)
        {
            // Strips the "\\?\" long-path prefix, so "\\?\C:\x" becomes "C:\x". Null gives "", and
            // other text is returned as is.
            if (normalizedFullPath == null)                     return "";
            return normalizedFullPath != null && 
                   normalizedFullPath.StartsWith(@"\\?\")
                   ? normalizedFullPath.Substring(@"\\?\".Length)
                   : normalizedFullPath;
        }

        public static string ToStringWithNever(this DateTime value)
        {
            // DateTime.MinValue prints as "never"; any other value uses the current culture's
            // default format.
            if (value == DateTime.MinValue)
                return "never";
            return value.ToString();
        }

        /// <summary>
        /// Kind of move/copy criteria test
        /// </summary>
        public static DragDropEffects GetDragEffectFor(IDataObject data, string targetFullPath)
        {
            var result = DragDropEffects.None;

            // Keys are read through WPF's Keyboard class and take precedence over the file list:
            // Ctrl+Shift gives Link, Ctrl gives Copy, Shift gives Move. Without them, several
            // files default to Copy, and a single file gives Move on the target's drive and Copy
            // elsewhere. A missing or empty file list gives None.
            bool ctrl  = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            bool shift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            if (ctrl && shift)
            {
                result =  DragDropEffects.Link;
            }
            else if (ctrl)
            {
                result = DragDropEffects.Copy;
            }
            else if (shift)
            {
                result = DragDropEffects.Move;
            }
            else
            {
                var fileDrop = data.GetData("FileDrop") as ICollection<string>;
                if (fileDrop != null)
                {
                    if (fileDrop.Count > 1)
                    {
                        result = DragDropEffects.Copy;
                    }
                    else if (fileDrop.Count == 1)
                    {
                        if (DriveUtils.LetterFromPath(fileDrop.First()) == DriveUtils.LetterFromPath(targetFullPath))
                        {
                            result = DragDropEffects.Move;
                        }
                        else
                        {
                            result = DragDropEffects.Copy;
                        }
                    }
                }
            }
            return result;
        }

        public static string CreateUniqueFileName(string containingFolderFullPath, string fileName)
        {
            // Returns only the name, not a full path. Candidates are tried as "report.txt",
            // "report (1).txt", "report (2).txt" and so on until none exists in the folder. Each
            // suffix is built from the original name, so suffixes never stack. A blank folder or
            // name gives "".
            if (string.IsNullOrWhiteSpace(containingFolderFullPath) ||  string.IsNullOrWhiteSpace(fileName)) return "";

            string unique   = fileName;
            int    increment = 0;
            while (File.Exists(Path.Combine(containingFolderFullPath, unique)))
            {
                var sansExt = PathUtils.GetFilenameSansExtension(fileName, true, false);
                var ext     = PathUtils.GetFilenameExtension(fileName, true);
                unique      = sansExt + " (" + (++increment) + ")" + ext;
            }

            return unique;
        }

        /// <summary>
        /// If the input is empty, empty string is returned.
        /// </summary>
        public static string MakeSafeFileNameFrom(string str, bool replaceSpace = false)
        {
            if (string.IsNullOrWhiteSpace(str)) return "";

            // Each character from InvalidFileNameChars, and each space when replaceSpace is set,
            // becomes one underscore, so the length is kept. For example, "a:b c" gives "a_b c",
            // or "a_b_c" with replaceSpace.
            var sb = new StringBuilder();
            foreach (var ch in str)
            {
                if (InvalidFileNameChars.Contains(ch) || (replaceSpace && ch == ' '))
                    sb.Append("_");
                else
                    sb.Append(ch);
            }
            return sb.ToString();
        }

        public static bool IsInSameFolder(string path1, string path2)
        {
            // Compares parent directories with IsEquivalent, so case and trailing backslashes are
            // ignored. A root such as "C:\" has no parent, so GetDirectoryName returns null and
            // the result is false.
            return IsEquivalent(Path.GetDirectoryName(path1), Path.GetDirectoryName(path2));
        }
        
        public static bool ContainsInvalidPathChars(string s)
        {
            // A colon passes this check; the post-drive variant rejects one.
            return s.ContainsAny(InvalidPathChars);
        }
        public static bool ContainsInvalidPathCharsPostDrive(string s)
        {
            return s.ContainsAny(InvalidPathCharsPostDrive);
        }
        public static bool ContainsInvalidFileNameChars(string s)
        {
            return s.ContainsAny(InvalidFileNameChars);
        }

        public static void EnsureDirectoryExists(string pathToDirectory)
        {
            // CreateDirectory creates every missing parent and does nothing when the directory
            // already exists.
            Directory.CreateDirectory(pathToDirectory);
        }
    }
}
