/*
 * Keeps a private copy of the file at LockedFileFullPath in the executing assembly's folder and
 * can report changes to that file. The copy is made in the constructor, remade on demand under a
 * new name, and deleted on Dispose. Change notification is optional and set at construction.
 */
using System;
using System.IO;

namespace branelor
{
    public class TempCopyOfFile : IDisposable
    {
        public string LockedFileFullPath { get; private set; }
        private string tempCopyFullPath;
        public string LockedFileBasePath { get; private set; }  // container folder for the locked file
        public string LockedFileFileSpec { get; private set; }  // filename for the locked file
        public string LockedFileDescription { get; private set; }  // used to give the tempcopy a fingerprint of its contents
        private string lockedFileDescriptionPathSafe;
        public string LockedFileDescriptionPathSafe { get { return this.lockedFileDescriptionPathSafe; } }

        public event EventHandler<EventArgs> LockedFileChanged;
        public string TempCopyFullPath { get { return this.tempCopyFullPath; } }
        private FileSystemWatcher fswLockedFile;

        #region IDisposable Support
        private bool disposedValue = false;

        public TempCopyOfFile(string filePath, bool notifyOfChangesToLockedFile, string description)
        {
            this.LockedFileFullPath = filePath;
            string baseFolder, baseFilename;
            PathUtils.GetBasePathAndFilespec(this.LockedFileFullPath, out baseFolder, out baseFilename);
            this.LockedFileBasePath = baseFolder;
            this.LockedFileFileSpec = baseFilename;
            this.LockedFileDescription = description;
            // The path-safe description becomes the start of the copy's name, so the copy shows
            // what it holds.
            this.lockedFileDescriptionPathSafe = PathUtils.MakeSafeFileNameFrom(this.LockedFileDescription, true);
            // Copied before the watcher starts, so a failed copy leaves no watcher behind.
            this.RecreateTempCopy();

            if (notifyOfChangesToLockedFile)
            {
                this.fswLockedFile = new FileSystemWatcher(baseFolder, baseFilename);
                fswLockedFile.Changed += new FileSystemEventHandler(FswLockedFile_Changed);
                fswLockedFile.EnableRaisingEvents = true;
            }
        }

        /// <summary>
        /// Deletes any previous copy first, then copies under a fresh description_GUID name, so
        /// TempCopyFullPath changes on every call and callers must read it again. If File.Copy
        /// throws, the previous copy has already been deleted.
        /// </summary>
        public void RecreateTempCopy()
        {
            if (this.TempCopyFullPath != null)
            {
                File.Delete(this.TempCopyFullPath);
            }
            this.tempCopyFullPath = Path.Combine(AssemblyUtils.ExecutingAssemblyDirectory,
                this.LockedFileDescriptionPathSafe + "_" + Guid.NewGuid().ToString());
            File.Copy(this.LockedFileFullPath, this.TempCopyFullPath);
        }

        /// <summary>
        /// Runs on the watcher's thread, so LockedFileChanged handlers run there too.
        /// </summary>
        private void FswLockedFile_Changed(object sender, FileSystemEventArgs e)
        {
            this.OnLockedFileChanged(new EventArgs());
        }

        protected virtual void OnLockedFileChanged(EventArgs e)
        {
            if (this.LockedFileChanged != null)
                this.LockedFileChanged(this, e);
        }

        /// <summary>
        /// disposedValue makes a second Dispose do nothing, and the watcher is disposed before the
        /// temp copy is deleted.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Code to dispose the managed state (managed objects).
                    if (this.fswLockedFile != null)
                    {
                        this.fswLockedFile.Dispose();
                    }

                    File.Delete(this.TempCopyFullPath);
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
            this.Dispose(true);
        }
        #endregion
    }
}
