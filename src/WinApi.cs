/*
 * Declares P/Invoke signatures for high-resolution timing, thread affinity, INI profile reads and
 * writes, path compaction, top-level window enumeration and MIME sniffing. Each member is a bare
 * extern, so callers own buffer sizing, handle lifetime and error checking.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace branelor
{
	/// <summary>
	/// The Windows API functions that the library calls. Under Mono, branelor.dll.config maps
	/// kernel32.dll, shlwapi.dll and urlmon.dll to the stand-in library built from stubs/.
	/// </summary>
	public static class WinApi
	{
		/// <summary>
		/// Returns a tick count; divide the difference of two readings by the
		/// QueryPerformanceFrequency result to get seconds.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

		[DllImport("kernel32.dll")]
		public static extern bool QueryPerformanceFrequency(out long lpFrequency);

		[DllImport("kernel32.dll")]
		public static extern IntPtr GetCurrentThread();

		[DllImport("kernel32.dll")]
		public static extern UIntPtr SetThreadAffinityMask(IntPtr hThread, UIntPtr dwThreadAffinityMask);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault,
			StringBuilder lpReturnedString, uint nSize, string lpFileName);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

		/// <summary>
		/// The section is written into caller-allocated unmanaged memory as NUL-separated key=value
		/// strings, so the caller must allocate and free the IntPtr buffer and give its size in
		/// characters.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern uint GetPrivateProfileSection(string lpAppName, IntPtr lpReturnedString, uint nSize, string lpFileName);

		/// <summary>
		/// Declared Ansi, so the names arrive as single-byte strings and must be read back with an
		/// ANSI conversion.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
		public static extern uint GetPrivateProfileSectionNames(IntPtr lpszReturnBuffer, uint nSize, string lpFileName);

		[DllImport("shlwapi.dll", CharSet = CharSet.Auto)]
		public static extern bool PathCompactPathEx(StringBuilder pszOut, string pszSrc, int cchMax, int dwFlags);

		/// <summary>
		/// Return true to keep enumerating; the delegate must stay referenced until EnumWindows
		/// returns.
		/// </summary>
		public delegate bool EnumWindowsProc(IntPtr hWnd, int lParam);

		[DllImport("user32.dll")]
		public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

		[DllImport("user32.dll")]
		public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

		public const int SW_SHOW = 5;

		[DllImport("user32.dll")]
		public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		/// <summary>
		/// On a zero return, ppwzMimeOut points to an unmanaged wide string that the caller reads
		/// with Marshal.PtrToStringUni.
		/// </summary>
		[DllImport("urlmon.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
		public static extern uint FindMimeFromData(uint pBC, [MarshalAs(UnmanagedType.LPWStr)] string pwzUrl,
			[MarshalAs(UnmanagedType.LPArray)] byte[] pBuffer, uint cbSize, [MarshalAs(UnmanagedType.LPWStr)] string pwzMimeProposed,
			uint dwMimeFlags, out IntPtr ppwzMimeOut, uint dwReserved);
	}
}
