/*
 * Builds a FileSystemWatcher for a path, split into directory and filter, that passes Changed
 * events to the caller's handler.
 */
namespace branelor {
	public static class FileSystemWatcherUtils {
		public static System.IO.FileSystemWatcher CreateWatch(string path, System.IO.FileSystemEventHandler changedHandler, bool enableNow = true) {
			System.IO.FileSystemWatcher watcher = new System.IO.FileSystemWatcher();
			string basePath, filespec;
			PathUtils.GetBasePathAndFilespec(path, out basePath, out filespec);
			// With no directory part, the executing assembly's folder is watched; with no file
			// part, the whole path becomes the filter.
			if (string.IsNullOrWhiteSpace(basePath)) basePath = branelor.AssemblyUtils.ExecutingAssemblyDirectory;
			if (string.IsNullOrWhiteSpace(filespec)) filespec = path;
			watcher.Path = basePath;
			watcher.Filter = filespec;
			watcher.Changed += new System.IO.FileSystemEventHandler(changedHandler.Invoke);
			watcher.EnableRaisingEvents = enableNow;
			return watcher;
		} //end 'CreateWatch' method.
	} //end 'FileSystemWatcherUtils' class.
} //end 'branelor' namespace.
