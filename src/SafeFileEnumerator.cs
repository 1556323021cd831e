/*
 * Lists directories or files that match a pattern, optionally recursing to a set depth. A folder
 * whose listing setup throws UnauthorizedAccessException contributes an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace branelor
{
    public static class SafeFileEnumerator
    {
        public static IEnumerable<string> EnumerateDirectories(
            string path, string searchPattern, SearchOption searchOpt, int depth = -1)
        {
            if (path.Length > 1024)
                throw new PathTooLongException();
            try
            {
                var directories = Enumerable.Empty<string>();
                // depth counts the levels left to descend: 0 lists only this folder, 1 adds its
                // direct subfolders, and -1 moves away from zero with each step, so it never
                // stops. Subfolder results come before this folder's own matches.
                if (searchOpt == SearchOption.AllDirectories && depth != 0)
                {
                    directories = Directory.EnumerateDirectories(path, "*", SearchOption.TopDirectoryOnly)
                                           .SelectMany(x => EnumerateDirectories(x, searchPattern, searchOpt, depth - 1));
                }
                return directories.Concat(Directory.EnumerateDirectories(path, searchPattern));
            }
            catch (UnauthorizedAccessException)
            {
                return Enumerable.Empty<string>();
            }
        }

        public static IEnumerable<string> EnumerateFiles(
            string path, string searchPattern, SearchOption searchOpt, int depth = -1)
        {
            if (path.Length > 1024)
                throw new PathTooLongException();
            try
            {
                var directories = Enumerable.Empty<string>();
                if (searchOpt == SearchOption.AllDirectories && depth != 0)
                {
                    // Subfolders are walked with *, so the pattern filters only what is returned,
                    // not which folders are searched.
                    directories = Directory.EnumerateDirectories(path, "*", SearchOption.TopDirectoryOnly)
                                           .SelectMany(x => EnumerateFiles(x, searchPattern, searchOpt, depth - 1));
                }
                return directories.Concat(Directory.EnumerateFiles(path, searchPattern));
            }
            catch (UnauthorizedAccessException)
            {
                return Enumerable.Empty<string>();
            }
        }
    }
}
