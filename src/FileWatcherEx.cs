/*
 * Event-argument classes that copy a file system event's paths while reducing names to their last
 * path segment. A null source gives empty Name and FullPath.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace branelor
{
    public class FileSystemEventArgsBRANELOR
    {
        public string Name { get; protected set; }
        public string FullPath { get; protected set; }

        public FileSystemEventArgsBRANELOR(FileSystemEventArgs args)
        {
            if (args != null)
            {
                this.Name = Regex.Replace(args.Name, @"^.+\\", @"");
                this.FullPath = args.FullPath;
            }
            else
            {
                this.Name = this.FullPath = "";
            }
        }
    }

    public class RenamedEventArgsBRANELOR : FileSystemEventArgsBRANELOR
    {
        public string OldName { get; private set; }
        public string OldFullPath { get; private set; }

        public RenamedEventArgsBRANELOR(RenamedEventArgs args)
            : base(args)
        {
            if (args != null)
            {
                this.OldName = Regex.Replace(args.OldName, @"^.+\\", @"");
                this.OldFullPath = args.OldFullPath;
            }
        }
    }
}
