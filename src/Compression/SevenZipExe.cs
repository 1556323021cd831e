using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace branelor.Compression
{
	public class SevenZipExe
	{
		public const string CmdLineFileName = "7za.exe";

		// Typical commands include:
		//		a		Add						x e:\backups\pyramid-photos-fr.7z D:\pyramid-photos-fr -r
		//		l		List contents of archive, e.g. "x" follower by "7z l backups\pyramid-photos-fr.7z"
		//		x		Extract					x D:\backups\pyramid-photos-fr.7z F:\PhotoStuff\Pyramid -mmt -aoa
		//		-aoa			Overwrite All
		//		-mr5 / --mx5	Compression ratio
		//		-mmt[N]			Number of cores to use
		public static readonly string CmdLineExeFullPath = System.IO.Path.Combine(
			AssemblyUtils.ExecutingAssemblyDirectory, CmdLineFileName);

		public static void Run7za(string args, bool wait)
		{
			try
			{
				using (Process proc = new Process())
				{
					proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;			// Yes! Of course! Need to know for robocopy too!
					proc.StartInfo.FileName = CmdLineExeFullPath;
					proc.StartInfo.Arguments = args;
					proc.Start();

					if (wait)
						proc.WaitForExit();
				}
			}
			catch (Exception x)
			{
				ralvidor.Log.Error(x);
				throw;
			}
		}

		/// <summary>
		/// Returns DateTime.MinValue when the archive, the header row or the item is not found, or
		/// the date does not parse.
		/// </summary>
		public static DateTime GetDateOfArchivedItem(string sevenZipFile, string item)
		{
			DateTime ret = DateTime.MinValue;

			try
			{
				string listing = ProcessUtils.ExecuteCmdAndRedirectToString(SevenZipExe.CmdLineExeFullPath, "l \"" + sevenZipFile + "\"", "");

				string[] lines = listing.Replace("\r\n", "\n").Split('\n');
				int iLine = 0;

				// Header row with spaces removed; the listing rows start two lines below it, past
				// the dashed separator.
				while (iLine < lines.Length && StringUtils.RemoveChar(lines[iLine], ' ') != "DateTimeAttrSizeCompressedName")
					iLine++;

				iLine += 2;

				// Matches on the name suffix, so an item whose name ends with another item's name
				// can match first.
				while (iLine < lines.Length && !lines[iLine].EndsWith(item, StringComparison.InvariantCultureIgnoreCase))
					iLine++;


				// The last line is excluded, so an item found on the final line gives no date.
				if (iLine < lines.Length - 1)
				{
					// Keeps the first two space-separated fields, the date and the time, e.g.
					// "2020-01-02 10:11:12 ....A" gives "2020-01-02 10:11:12".
					string dateString = Regex.Replace(lines[iLine], "^([^ ]+ [^ ]+).+", "$1");
					DateTime.TryParse(dateString, out ret);
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
			}
			catch (Exception x)
			{
				ralvidor.Log.Error(x);
				System.Diagnostics.Debug.Assert(false, x.ToString());
			}

			return ret;
		}
	}
}
