using System;
using System.Collections.Generic;
using System.IO;

namespace branelor
{
    /// <summary>
    /// Validates if any volume letter physically exists as a drive on the machine, by checking the system's
    /// drive volume list (from the operating system) against the one in this class, and returning the result.
    /// </summary>
    /// <remarks>
    /// Convenience class (wrapper), because extracting the drive volume list from the operating is slow and requires a
    /// disk read. so we store the list after extracting it once in this instance.
    /// </remarks>
    public class DriveVolumeValidator
    {
        #region Private Fields

        /// <summary>
        /// One lock is shared by every member and every caller. C# locks are re-entrant, so Exists
        /// can call Refresh while already holding it.
        /// </summary>
        protected static object syncRoot = new Object();

        private static volatile DriveVolumeValidator instance;

        private Dictionary<char, DriveInfo> driveInfoCache = new Dictionary<char, DriveInfo>();
        #endregion

        #region Properties

        /// <summary>
        /// The instance is created inside the lock on first access, so only one is ever built. Its
        /// cache starts empty, and until Refresh runs, Exists returns false for every letter.
        /// </summary>
        public static DriveVolumeValidator Instance
        {
            get
            {
                lock (syncRoot)
                {
                    if (instance == null)
                        instance = new DriveVolumeValidator();

                    return instance;
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Determines if <paramref name="driveLetter"/> is the drive letter of a valid drive.
        /// </summary>
        /// <param name="driveLetter"></param>
        /// <param name="refresh">If <paramref name="refresh"/> is <c>true</c>, then rebuld our internal list of DriveInfo objects;
        /// otherwise use our current copy of the list.</param>
        /// <returns><c>true</c> if <paramref name="driveLetter"/> exists in a local drive's volume list.</returns>
        public bool Exists(char driveLetter, bool refresh = false)
        {
            lock (syncRoot)
            {
                if (refresh)
                    Refresh();

                // Keys are stored lower-case, so the lookup ignores the case of driveLetter.
                return driveInfoCache.ContainsKey(char.ToLower(driveLetter));
            }
        }

        /// <summary>
        /// Re-build the internal Array of DriveInfo elements.
        /// </summary>
        public void Refresh()
        {
            lock (syncRoot)
            {
                DriveInfo[] di = DriveInfo.GetDrives();
                // The cache is emptied before the new list is filled. If an Add below throws, the
                // cache is left holding only the drives added so far.
                this.driveInfoCache.Clear();
                foreach (DriveInfo diEle in di)
                    driveInfoCache.Add(Char.ToLower(DriveUtils.LetterFromPath(diEle.Name)), diEle);
            }
        }

        /// <summary>
        /// Returns our current copy of our list of DriveInfos, built using the result of <see cref="DriveInfo.GetDrives()"/>.
        /// </summary>
        /// <remarks>The list is only rebuilt by <see cref="Refresh()"/>.</remarks>
        /// <returns>A copy of the cached <see cref="Dictionary{TKey, TValue}"/></returns>
        public Dictionary<char, DriveInfo> DriveInfoCache
        {
            get 
            {
                lock (syncRoot)
                {
                    // Callers receive a copy taken under the lock, so a later Refresh does not
                    // change the dictionary they hold.
                    return new Dictionary<char, DriveInfo>(driveInfoCache);
                }
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Ensure that DLL consumers do not create instances.
        /// </summary>
        private DriveVolumeValidator()
        { }
        #endregion
    }
}
