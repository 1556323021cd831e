/*
 * Lets only one copy of an executable run at a time and brings the earlier copy's window into
 * view. AcquireSingleInstanceMutex asks to own a named mutex derived from the executable's path:
 * the first process gets true, and later ones get false without ownership.
 * ReleaseSingleInstanceMutex releases it and clears the field. To find the earlier window,
 * EnumWindows first gathers each top-level window whose caption matches case-insensitively into a
 * static map keyed by process id. Then processes with the same name are checked for a module
 * loaded from this exact path. The map and caption fields are reset at the start of each search.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Reflection;

namespace branelor
{
	public class SingleInstanceApp
	{
		static Mutex singleInstanceMutex;
		static string singleInstanceMutexName;

		public static bool AcquireSingleInstanceMutex()
		{
			// A mutex name uses backslash for its namespace prefix, so C:\App\a.exe becomes
			// c:~app~a.exe.
			singleInstanceMutexName = ExecutableFullPath.Replace('\\', '~').ToLower();
			singleInstanceMutex = new Mutex(true, singleInstanceMutexName, out var createdNew);
			return createdNew;
		}

		public static void ReleaseSingleInstanceMutex()
		{
			if (singleInstanceMutex != null) {
				singleInstanceMutex.ReleaseMutex();
				singleInstanceMutex.Dispose();
				singleInstanceMutex = null;
			}
		}

		public static string ExecutableFullPath => Assembly.GetEntryAssembly().Location;

		public static bool TryShowPreviousInstance(string topLevelWindowCaption)
		{
			var prevInstHwnd = GetPreviousInstanceTopLevelWindow(topLevelWindowCaption);
			if (prevInstHwnd != IntPtr.Zero) {
				// ShowWindow returns whether the window was visible before, not whether it is shown.
				WinApi.ShowWindow(prevInstHwnd, WinApi.SW_SHOW);
				return true;
			}
			return false;
		}

		public static IntPtr GetPreviousInstanceTopLevelWindow(string topLevelWindowCaption)
		{
			var foundWindowHwnd = IntPtr.Zero;

			// find all windows with specified window caption
			topLevelWindowCaptionLower = topLevelWindowCaption.ToLower();
			pidsToWindowHandles.Clear();
			WinApi.EnumWindows(enumWindowsToFindPrevInstanceCallback, IntPtr.Zero);

			// find a matching window owned by a process running this executable
			foreach (var p in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(ExecutableFullPath))) {
				try {
					string execFullPathLower = ExecutableFullPath.ToLower();
					// Reading another process's modules can throw, and the empty catch then skips
					// that process.
					foreach (ProcessModule m in p.Modules) {
						if (m.FileName.ToLower() == execFullPathLower)
							if (pidsToWindowHandles.TryGetValue((uint)p.Id, out foundWindowHwnd))
								break;
					}
					if (foundWindowHwnd != IntPtr.Zero)
						break; // found it!
				} catch { }
			}
			return foundWindowHwnd;
		}

		//====================================================================================================================

		private static bool enumWindowsToFindPrevInstanceCallback(IntPtr hwnd, int lParam)
		{
			var stringBufferSize = 200;
			var caption = new StringBuilder(stringBufferSize);
			// A count of 199 copies at most 198 characters plus the terminator, so longer captions
			// are cut off and cannot match.
			WinApi.GetWindowText(hwnd, caption, stringBufferSize - 1);
			if (caption.ToString().ToLower() == topLevelWindowCaptionLower) {
				uint pid;
				WinApi.GetWindowThreadProcessId(hwnd, out pid);
				// A process with two windows carrying the same caption keeps the first one found.
				if (!pidsToWindowHandles.ContainsKey(pid))
					pidsToWindowHandles.Add(pid, hwnd);
			}
			// Returning true keeps EnumWindows going through every top-level window.
			return true;
		}

		//--------------------------------------------------------------------------------------------------

		static Dictionary<uint, IntPtr> pidsToWindowHandles = new Dictionary<uint, IntPtr>();
		static string topLevelWindowCaptionLower;
	}
}
