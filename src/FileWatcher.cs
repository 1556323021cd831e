using System;
using System.Linq;
using System.IO;
using System.Threading;

namespace branelor
{
    public class RebootRequiredException : ApplicationException
    {
        public RebootRequiredException(string msg = "")
            : base(msg)
        {
        }
    }

    /// <summary>
    /// Watches a single file and raises Changed at most once per 500 ms, asynchronously.
    /// </summary>
    public sealed class FileWatcher : IDisposable
    {
        private ReaderWriterLockSlim rwLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        private FileSystemWatcher fsw;
        private string fullPathOfFile;
        private string containerFolder;
        private string fileName;
        DateTime lastChangeResponse = DateTime.MinValue;
        const int lastChangeReponseMinTimeMs = 500;

        public event EventHandler Changed;

        public FileWatcher(string fullPath)
        {
            fullPathOfFile = fullPath;
            this.initialize();
        }

        private void initialize()
        {
            rwLock.EnterWriteLock();
            try
            {
                //If previous watcher is still hanging around, dispose of it first
                if (this.fsw != null)
                {
                    fsw.Dispose();
                }

                // The path must split into folder and file name; otherwise the exception thrown
                // here is caught below and only logged, leaving no watcher.
                if (!PathUtils.GetBasePathAndFilespec(this.fullPathOfFile, out this.containerFolder, out this.fileName))
                {
                    throw new ApplicationException("Invalid path given to FileWatcher: " + this.fullPathOfFile);
                }

                try
                {
                    this.fsw = new FileSystemWatcher(this.containerFolder, this.fileName);
                    this.fsw.Changed += new FileSystemEventHandler(fsw_Changed);
                }
                catch (ThreadAbortException) { }
                catch (Exception ex)
                {
                    ralvidor.Log.Error(ex);
                    System.Diagnostics.Debug.Assert(false, ex.ToString());
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                ralvidor.Log.Error(ex);
                System.Diagnostics.Debug.Assert(false, ex.ToString());
            }
            finally
            {
                rwLock.ExitWriteLock();
            }
        }

        private void fsw_Changed(object sender, FileSystemEventArgs e)
        {
            // Bursts of several notifications for one change are collapsed by ignoring any that
            // arrive within 500 ms of the last one answered.
            if ((DateTime.Now.Subtract(this.lastChangeResponse)).TotalMilliseconds > lastChangeReponseMinTimeMs)
            {
                this.lastChangeResponse = DateTime.Now;
                /*
                 * Note that FileSystemWatcher fires multiple change notifications for each change made.  Also note that these
                 * change notifications appear on a different thread that the fsw.
                 *
                 * For performance reasons, it is important that we not inundate our callbacks with multiple notifications.
                 * So, we'll enforce that it take a certain amount of time between the last change notification before
                 * we fire this callback.  This will be done via this.lastChangeResponse.
                 *
                 * From this thread (AppSettings.cs)...
                 * http://social.msdn.microsoft.com/Forums/en-US/fxbcl/thread/12f68ccc-79b1-4aa4-8b4b-df5aa26ab6b1
                 *
                 * "Some applications, such as incremental backup programs, must reset file status flags indicating
                 * file changes. In these cases, a process can record file events such as renaming, resizing,
                 * changing attributes, updating, or creating time stamps. FileSystemWatcher has a built-in inactive
                 * period to conserve system resources. During the inactive period, duplicate events from functions
                 * such as CreateFile will be discarded. Only one event will occur. You must call CreateFile, fire
                 * the event handler, and call CreateFile again to get a second event."
                 */
                var changed = this.Changed;
                if (changed != null)
                {
                    // The handlers run on a thread-pool thread so this callback returns at once.
                    ThreadPool.QueueUserWorkItem(state => changed(this, new EventArgs()));
                }
            }
        }

        public bool Enabled
        {
            get
            {
                bool enabled = false;
                rwLock.EnterReadLock();
                try
                {
                    // Reading Enabled when no watcher was created throws here and returns false
                    // after logging.
                    enabled = this.fsw.EnableRaisingEvents;
                }
                catch (ThreadAbortException) { }
                catch (Exception ex)
                {
                    ralvidor.Log.Error(ex);
                    System.Diagnostics.Debug.Assert(false, ex.Message);
                }
                finally
                {
                    rwLock.ExitReadLock();
                }
                return enabled;
            }
            set
            {
                rwLock.EnterWriteLock();
                try
                {
                    // The watcher starts disabled, so callers must set Enabled to true to get
                    // notifications.
                    if (this.fsw != null)
                        this.fsw.EnableRaisingEvents = value;
                }
                catch (ThreadAbortException) { }
                catch (Exception ex)
                {
                    ralvidor.Log.Error(ex);
                    System.Diagnostics.Debug.Assert(false, ex.Message);
                }
                finally
                {
                    rwLock.ExitWriteLock();
                }
            }
        }

        public void Dispose()
        {
            if (this.fsw != null)
                this.fsw.Dispose();
        }
    }  // end class FileWatcher
}  // end namespace branelor
