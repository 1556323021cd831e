using System;

namespace branelor
{
    /// <summary>
    /// Provides drive-related methods
    /// </summary>
    public static class DriveUtils
    {
        /// <summary>
        /// If <paramref name="letter"/> is the volume name of a drive, return the drive's path
        /// </summary>
        /// <param name="letter"></param>
        /// <returns>The drive's path</returns>
        public static string PathFromLetter(char letter)
        {
            // Any Unicode letter passes, not only A–Z, and case is kept, so 'c' → "c:\". A
            // non-letter returns the bracketed marker string instead of throwing.
            return char.IsLetter(letter) ? letter + ":\\" : "[INVALID DRIVE LETTER]";
        }

        /// <summary>
        /// Retrieve only the drive volume name of a given path
        /// </summary>
        /// <param name="path"></param>
        /// <returns>The lower-case drive letter that is part of the <paramref name="path"/> argument. '\0' is 
        /// returned if <paramref name="path"/> is empty or does not start with a letter.</returns>
        public static char LetterFromPath(string path)
        {
            // Only the first character is examined, so "cat" gives 'c' without checking for a
            // colon. A null path throws NullReferenceException.
            return path.Length > 0 && CanBeDriveVolume(path[0]) ? Char.ToLower(path[0]) : '\0';
        }

        /// <summary>
        /// Determine if <paramref name="driveLetter"/> is a valid windows drive letter
        /// </summary>
        /// <param name="driveLetter"></param>
        /// <returns><c>true</c> if <paramref name="driveLetter"/> is a valid drive name; otherwise, <c>false</c></returns>
        public static bool CanBeDriveVolume(char driveLetter)
        {
            return char.IsLetter(driveLetter);
        }
    }
}
