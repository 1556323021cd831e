namespace branelor {
	using System;
	using System.IO;

	/// <summary>
	/// Static class with assorted utilities related to working with files.
	/// </summary>
	public static class FileUtils {
		/// <summary>
		/// Returns true when the file at the given path has the same size and binary content
		/// as an in-memory representation of some file passed to this function in a byte[].
		/// </summary>
		public static bool CompareBinary(byte[] inMemoryFile, string fullPath) {
			//Found at: http://stackoverflow.com/a/5819471.
			if (string.IsNullOrEmpty(fullPath) || false == File.Exists(fullPath)) {
				return false;
			}
			FileInfo fi = new FileInfo(fullPath);
			using (FileStream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read)) {
				// A stream length that differs from the FileInfo length means the file changed
				// after it was opened.
				if (stream.Length != fi.Length) {
					return false;
				}
				using (var reader = new BinaryReader(stream)) {
					// ReadBytes takes an int, so lengths past 2,147,483,647 bytes cannot be read
					// in one call.
					if (fi.Length > Int32.MaxValue) { //2,147,483,647
						throw new NotSupportedException("branelor.FileUtils method doesn't support large files.");
					}
					byte[] fileBinaryData = reader.ReadBytes((int)fi.Length);
					// SequenceEqual also returns false when the lengths differ, so an in-memory
					// buffer of a different size never matches.
					if (false == System.Linq.Enumerable.SequenceEqual(fileBinaryData, inMemoryFile)) {
						return false;
					}
				}
			}
			return true;
		} //end 'CompareBinary' method.

		/// <summary>
		/// Throws System.IO.FileNotFoundException when either file doesn't exist.
		/// </summary>
		public static bool IsNewerThan(string file1, string file2) {
			if (false == System.IO.File.Exists(file1)) throw new System.IO.FileNotFoundException(file1);
			if (false == System.IO.File.Exists(file2)) throw new System.IO.FileNotFoundException(file2);
			var f1 = new System.IO.FileInfo(file1);
			var f2 = new System.IO.FileInfo(file2);
			// LastWriteTime is local time; equal timestamps return false.
			return f1.LastWriteTime > f2.LastWriteTime;
		} //end 'IsNewerThan' method.

		/// <summary>
		/// If oldFileName exists and newFileName already exists on the disk, the existing file at newFileName is sent
		/// to the recycling bin instead of being permanently deleted, then the file at the old file name path is moved
		/// to the new file name path.
		/// </summary>
		/// <param name="oldFileName"></param>
		/// <param name="newFileName"></param>
		public static void RenameIfExistsAndRecycleExisting(string oldFileName, string newFileName) {
			// Does nothing when the old file is missing. Errors are logged and asserted instead of
			// rethrown, so the caller cannot tell a failed rename from a successful one.
			try {
				if (System.IO.File.Exists(oldFileName)) {
					if (System.IO.File.Exists(newFileName)) {
						// The existing target is moved to the recycle bin first, because File.Move
						// throws if the destination already exists.
						Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(newFileName, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
					}
					System.IO.File.Move(oldFileName, newFileName);
				}
			} catch (System.Threading.ThreadAbortException) {
			} catch (Exception exc) {
				// A ThreadAbortException is caught by the earlier handler so that it never reaches
				// this log.
				ralvidor.Log.Error(exc, null, true, true, false, true);
				System.Diagnostics.Debug.Assert(false, exc.ToString());
			}
		} //end 'RenameIfExistsAndRecycleExisting' method.

		/// <summary>
		/// Found at: http://msdn.microsoft.com/en-us/library/bb762914.aspx.
		/// </summary>
		/// <param name="sourceDirName"></param>
		/// <param name="destDirName"></param>
		/// <param name="copySubDirs"></param>
		/// <param name="overwrite"></param>
		/// <param name="excludeExtensions">If &lt;em&gt;null&lt;/em&gt;, all files are copied, else files in the source directory
		/// whose extension (including the dot) is an exact, case-sensitive match for one of the given strings are skipped.</param>
		/// <exception cref="System.IO.DirectoryNotFoundException">Could not find source directory.</exception>
		private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs, bool overwrite, System.Collections.Generic.List<string> excludeExtensions = null) {
			var dir = new System.IO.DirectoryInfo(sourceDirName);

			if (!dir.Exists) {
				throw new System.IO.DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
			}

			// Get the subdirectories for the specified directory.
			var dirs = dir.GetDirectories();
			// If the destination directory doesn't exist, create it. 
			if (!System.IO.Directory.Exists(destDirName)) {
				System.IO.Directory.CreateDirectory(destDirName);
			}

			// Get the files in the directory and copy them to the new location.
			var files = dir.GetFiles();
			foreach (var file in files) {
				// The match is exact and case-sensitive against FileInfo.Extension, e.g. ".TMP" is
				// not excluded by ".tmp".
				if (null == excludeExtensions || false == excludeExtensions.Contains(file.Extension)) { //if the `excludeExtensions` collection is null, then we don't care about the extension and we proceed to copy any file we come across, else we have to make sure the file extension is not excluded before copying it.
					// When overwrite is false, an existing destination file makes CopyTo throw,
					// which aborts the whole copy partway through.
					file.CopyTo(System.IO.Path.Combine(destDirName, file.Name), overwrite);
				}
			}

			// If copying subdirectories, copy them and their contents to new location. 
			if (copySubDirs) {
				foreach (var subdir in dirs) {
					var temppath = System.IO.Path.Combine(destDirName, subdir.Name);
					// Exclusions apply only at the top level: subdirectories are copied with null,
					// so every file in them is copied.
					DirectoryCopy(subdir.FullName, temppath, copySubDirs, overwrite, null);
				}
			}
		} //end 'DirectoryCopy' method.
	} //end 'FileUtils' class.

} //end 'branelor' namespace.
