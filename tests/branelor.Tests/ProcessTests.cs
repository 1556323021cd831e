/*
 * Checks the process helpers against real programs (echo, pwd, mono running the example,
 * PowerShell and 7za), plus the audio device list. Command lines are tested two ways: splitting an
 * executable line into command and arguments, and a small ProgramArgsBase subclass that shows the
 * call order a parser must keep. The audio and 7-Zip tests change shared state, the default device
 * and the 7za.exe file, and restore it in finally blocks so a failed assertion does not leave it
 * changed.
 */
using System;
using System.IO;
using System.Linq;
using branelor.Compression;
using Xunit;

namespace branelor.Tests
{
    public class ProcessTests
    {
        [Fact]
        public void ExecuteCmdAndRedirectToStringReturnsTheOutput()
        {
            // The trailing newline is the one echo prints; the redirected output comes back
            // without it being trimmed.
            Assert.Equal("hello there\n", ProcessUtils.ExecuteCmdAndRedirectToString("/bin/echo", "hello there"));
            // The third argument is the working directory, which pwd reports back.
            Assert.Equal("/tmp\n", ProcessUtils.ExecuteCmdAndRedirectToString("/bin/pwd", "", "/tmp"));
        }

        [Fact]
        public void ParseExeCommandLineSplitsAQuotedCommand()
        {
            string command, args;
            // A quoted path may hold spaces; the quotes stay on the command, and the whitespace
            // around the line and before the arguments is dropped.
            ProcessUtils.ParseExeCommandLine(" \"C:\\Program Files\\x.exe\"  -a b ", out command, out args);
            Assert.Equal("\"C:\\Program Files\\x.exe\"", command);
            Assert.Equal("-a b", args);
            // Without quotes nothing is split off: the whole line is the command and the arguments
            // are empty.
            ProcessUtils.ParseExeCommandLine("C:\\x.exe -a", out command, out args);
            Assert.Equal("C:\\x.exe -a", command);
            Assert.Equal("", args);
            // An unclosed quote throws FormatException, while a blank line throws
            // ApplicationException.
            Assert.Throws<FormatException>(() => ProcessUtils.ParseExeCommandLine("\"C:\\x.exe -a", out command, out args));
            Assert.Throws<ApplicationException>(() => ProcessUtils.ParseExeCommandLine("  ", out command, out args));
        }

        [Fact]
        public void CurrentProcessFileNameIsTheRunningProgram()
        {
            Assert.Equal(Path.GetFileName(Environment.GetCommandLineArgs()[0]), ProcessUtils.CurrentProcessFileName);
        }

        [Fact]
        public void TheExampleProgramHoldsTheSingleInstanceMutex()
        {
            // The mutex is named after the entry assembly, which the test host lacks: the README's example is the program.
            var example = Path.Combine(AssemblyUtils.ExecutingAssemblyDirectory, "../../../../../example/bin/Debug/net48/example.exe");
            Assert.StartsWith("Single instance: True", ProcessUtils.ExecuteCmdAndRedirectToString("mono", "\"" + example + "\" x"));
        }

        /// <summary>
        /// Shows the order a subclass keeps: preParseCommon before any getArgValue or hasArg,
        /// postParseCommon after, then return this so the caller can cast it.
        /// </summary>
        class ToolArgs : ProgramArgsBase
        {
            public string Mode;
            public bool Verbose;
            public override object Parse(string[] args)
            {
                preParseCommon(args);
                Mode = getArgValue("mode");
                Verbose = hasArg("verbose");
                postParseCommon();
                return this;
            }
        }

        [Fact]
        public void ProgramArgsTakeBothSwitchPrefixes()
        {
            // Slash and dash prefixes both work, names match regardless of case, and values come
            // back lowercased, so Fast reads as fast.
            var args = (ToolArgs)new ToolArgs().Parse(new[] { "/Mode:Fast", "-VERBOSE" });
            Assert.True(args.IsParsed);
            Assert.Equal("fast", args.Mode);
            Assert.True(args.Verbose);

            args = (ToolArgs)new ToolArgs().Parse(new[] { "-mode:slow" });
            Assert.Equal("slow", args.Mode);
            // Lowercasing applies to paths too, and the colon inside the value does not cut it
            // short.
            Assert.Equal(@"c:\a.txt", ((ToolArgs)new ToolArgs().Parse(new[] { @"/mode:C:\a.txt" })).Mode);
            // Checks the -mode:slow parse from above, where no verbose switch was given.
            Assert.False(args.Verbose);
            // Without a slash or dash prefix the argument is not taken as a switch, so Mode stays
            // empty.
            Assert.Equal("", ((ToolArgs)new ToolArgs().Parse(new[] { "mode:x" })).Mode);
        }

        [Fact]
        public void PowerShellExecuteReturnsTheOutputInTheWorkingDirectory()
        {
            var output = PowerShellExecutor.Execute("Write-Output \"sum=$(1+2)\"; Write-Output \"dir=$((Get-Location).Path)\"", "/tmp");
            Assert.Contains("sum=3", output);
            Assert.Contains("dir=/tmp", output);
        }

        [Fact]
        public void AudioDevicesComeFromTheModule()
        {
            // All is refilled only by RefreshAllFromSystem, so the test refreshes again after
            // Select before reading the new default.
            WindowsAudioDevice.RefreshAllFromSystem();
            var all = WindowsAudioDevice.All;
            Assert.Equal(3, all.Count);
            // The type is matched regardless of case; an unknown type throws ApplicationException.
            var playback = all.GetDefaultForType("playback");
            Assert.Equal("Playback", playback.TypeName);
            Assert.Throws<ApplicationException>(() => all.GetDefaultForType("Midi"));

            var other = all.Values.First(d => d.TypeName == "Playback" && !d.IsDefault);
            other.Select();
            try
            {
                WindowsAudioDevice.RefreshAllFromSystem();
                all = WindowsAudioDevice.All;
                Assert.Equal(other.ID, all.GetDefaultForType("Playback").ID);
                // Changing the playback default leaves the recording default in place.
                Assert.True(all.GetDefaultForType("Recording").IsDefault);
            }
            finally
            {
                playback.Select();
            }
        }

        [Fact]
        public void AudioDeviceNamesAndPlaceHolders()
        {
            // A device made from saved info has Index -1, and its short name drops the
            // parenthesised part.
            var device = WindowsAudioDevice.CreateMissingDeviceFromSavedInfo("{id}", "Speakers (High Definition Audio Device)", "Playback");
            Assert.Equal(-1, device.Index);
            Assert.Equal("Speakers", device.ShortName);
            Assert.Equal("Speakers", device.ToString());
            // Clone returns a separate object: marking the copy default changes only the copy's
            // ToString, and the ID is carried over.
            var copy = device.Clone();
            copy.IsDefault = true;
            Assert.Equal("Speakers (default)", copy.ToString());
            Assert.False(device.IsDefault);
            Assert.Equal("{id}", copy.ID);
        }

        [Fact]
        public void SevenZipArchivesAndDatesItems()
        {
            using (var folder = new TempFolder())
            {
                Directory.CreateDirectory(folder.File("data"));
                var file = folder.File("data/notes.txt");
                File.WriteAllText(file, "some notes");
                var stamp = new DateTime(2021, 3, 4, 5, 6, 7);
                // A fixed last-write time lets the date read back from the archive be compared
                // exactly.
                File.SetLastWriteTime(file, stamp);
                var archive = folder.File("data.7z");

                SevenZipExe.Run7za("a \"" + archive + "\" \"" + folder.File("data") + "\"", true);
                Assert.True(File.Exists(archive));
                // The item is found by its bare file name even though it is stored under the data
                // folder.
                Assert.Equal(stamp, SevenZipExe.GetDateOfArchivedItem(archive, "notes.txt"));
                // A missing item and a missing archive both give DateTime.MinValue instead of
                // throwing.
                Assert.Equal(DateTime.MinValue, SevenZipExe.GetDateOfArchivedItem(archive, "other.txt"));
                Assert.Equal(DateTime.MinValue, SevenZipExe.GetDateOfArchivedItem(folder.File("none.7z"), "notes.txt"));

                // A missing 7za.exe reaches the caller.
                File.Move(SevenZipExe.CmdLineExeFullPath, folder.File("7za.exe"));
                try { Assert.ThrowsAny<Exception>(() => SevenZipExe.Run7za("l \"" + archive + "\"", true)); }
                finally { File.Move(folder.File("7za.exe"), SevenZipExe.CmdLineExeFullPath); }
            }
        }
    }
}
