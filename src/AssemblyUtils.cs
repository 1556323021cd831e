/*
 * Finds the folder holding the running assembly by turning its code-base URI into an unescaped
 * local path.
 */
using System;
using System.IO;
using System.Reflection;

namespace branelor
{
	public static class AssemblyUtils
	{
		public static string ExecutingAssemblyDirectory
		{
			get {
				var codeBase = Assembly.GetExecutingAssembly().CodeBase;
				var uri = new UriBuilder(codeBase);
				var path = Uri.UnescapeDataString(uri.Path);
				return Path.GetDirectoryName(path);
			}
		}
	}
}
