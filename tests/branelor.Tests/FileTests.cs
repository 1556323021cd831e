/*
 * Drives the file-system helpers against real files in a TempFolder. It covers FileWatcher and
 * CreateWatch notifications, TempCopyOfFile copies, XmlOptionsFile saving, loading and reload on
 * change, binary compare and date checks, the recycling rename, SHA-1 hashing, resource
 * extraction, depth-limited enumeration and the event-argument wrappers. Watchers and options are
 * given UncFile paths while the test writes through File paths. Asynchronous events are awaited by
 * polling with Wait.Until, and fixed sleeps let bursts settle before counts are checked.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace branelor.Tests
{
    public class FileTests
    {
        [Fact]
        public void FileWatcherRaisesOneChangedForABurstOnlyWhenEnabled()
        {
            using (var folder = new TempFolder())
            {
                File.WriteAllText(folder.File("watched.txt"), "0");
                // A new FileWatcher starts disabled, so the write below must raise nothing.
                var watcher = new FileWatcher(folder.UncFile("watched.txt"));
                var changes = 0;
                watcher.Changed += (s, e) => Interlocked.Increment(ref changes);
                var second = 0;
                watcher.Changed += (s, e) => Interlocked.Increment(ref second);

                File.WriteAllText(folder.File("watched.txt"), "disabled");
                // The sleep gives a disabled watcher time to misfire before the count is checked.
                Thread.Sleep(1500);
                Assert.Equal(0, changes);

                watcher.Enabled = true;
                Assert.True(watcher.Enabled);
                // Five quick appends form one burst, which is expected to arrive as a single
                // Changed.
                for (var i = 0; i < 5; i++) File.AppendAllText(folder.File("watched.txt"), i.ToString());
                Assert.True(Wait.Until(() => changes > 0));
                // The extra second after the first event catches any late events from the same
                // burst.
                Thread.Sleep(1000);
                Assert.Equal(1, changes);
                // Each subscriber is called once per burst, not only the first handler.
                Assert.Equal(1, second);
            }
        }

        [Fact]
        public void CreateWatchCallsTheHandlerWhenTheFileChanges()
        {
            using (var folder = new TempFolder())
            {
                File.WriteAllText(folder.File("config.txt"), "0");
                var changed = 0;
                // The returned object is IDisposable and is disposed when the using block ends.
                using (FileSystemWatcherUtils.CreateWatch(folder.UncFile("config.txt"), (s, e) => Interlocked.Increment(ref changed)))
                {
                    File.WriteAllText(folder.File("config.txt"), "1");
                    Assert.True(Wait.Until(() => changed > 0));
                }
            }
        }

        [Fact]
        public void TempCopyOfFileKeepsACopyBesideTheAssembly()
        {
            using (var folder = new TempFolder())
            {
                File.WriteAllText(folder.File("locked.db"), "first");
                var raised = 0;
                string firstCopy;
                // The copy is expected beside the executing assembly and named from the
                // description with unsafe characters turned to underscores, so "My data: v1" gives
                // the prefix My_data__v1_ followed by a suffix.
                using (var copy = new TempCopyOfFile(folder.UncFile("locked.db"), true, "My data: v1"))
                {
                    copy.LockedFileChanged += (s, e) => Interlocked.Increment(ref raised);
                    firstCopy = copy.TempCopyFullPath;
                    Assert.Equal(AssemblyUtils.ExecutingAssemblyDirectory, Path.GetDirectoryName(firstCopy));
                    Assert.StartsWith("My_data__v1_", Path.GetFileName(firstCopy));
                    Assert.Equal("first", File.ReadAllText(firstCopy));

                    // After the original changes and LockedFileChanged fires, RecreateTempCopy
                    // deletes the old copy and writes a new one, at a new path, holding second.
                    File.WriteAllText(folder.File("locked.db"), "second");
                    Assert.True(Wait.Until(() => raised > 0));
                    copy.RecreateTempCopy();
                    Assert.False(File.Exists(firstCopy));
                    Assert.Equal("second", File.ReadAllText(copy.TempCopyFullPath));
                    firstCopy = copy.TempCopyFullPath;
                }
                // Disposing removes the latest copy as well.
                Assert.False(File.Exists(firstCopy));
            }
        }

        /// <summary>
        /// AppOptions counts LoadAllOptions calls so reloads can be observed, and its
        /// SaveAllOptions does nothing.
        /// </summary>
        class AppOptions : XmlOptionsFile
        {
            public int Loads;
            public AppOptions(string path) : base(path) { }
            public override void SaveAllOptions() { }
            public override void LoadAllOptions() { Interlocked.Increment(ref Loads); }
        }

        [Fact]
        public void XmlOptionsFileSavesAndLoadsOptions()
        {
            using (var folder = new TempFolder())
            {
                // XmlDocument reads a Windows-form path as a URI under Mono, so this one is the folder's own.
                var options = new AppOptions(folder.File("app.xml"));
                // Constructing the options object creates the file with an options root when it is
                // missing.
                Assert.Contains("<options>", File.ReadAllText(folder.File("app.xml")));

                options.SaveOption("Name", "alpha");
                options.SaveOption("Count", 12, "how many");
                options.SaveOption("Enabled", true);
                // Re-saving Name updates its value, but the comment is only written when an option
                // is first added, so "ignored" never reaches the file.
                options.SaveOption("Name", "beta", "ignored for an existing option");
                // Twelve as text cannot parse as an int, which makes the typed load below fail.
                options.SaveOption("Broken", "twelve");

                string name; int count; bool enabled;
                Assert.True(options.LoadOption("Name", out name));
                Assert.Equal("beta", name);
                Assert.True(options.LoadOption("Count", out count));
                Assert.Equal(12, count);
                Assert.True(options.LoadOption("Enabled", out enabled) && enabled);
                Assert.False(options.LoadOption("Missing", out name));
                // A missing option returns false and sets a string out value to empty.
                Assert.Equal("", name);
                Assert.False(options.LoadOption("Broken", out count));
                // Typed loads return false when the stored text does not parse, for int and bool
                // alike.
                Assert.False(options.LoadOption("Name", out enabled));

                var text = File.ReadAllText(folder.File("app.xml"));
                // The comment is stored as an XML comment just before its element.
                Assert.Matches(@"<!--how many-->\s*<Count>12</Count>", text);
                Assert.DoesNotContain("ignored", text);
            }
        }

        [Fact]
        public void OptionsFileReloadsWhenTheFileChanges()
        {
            using (var folder = new TempFolder())
            {
                var options = new AppOptions(folder.UncFile("watched.xml"));
                // Watching is on for this instance, so a later write should lead to
                // LoadAllOptions.
                Assert.True(options.FileWatcherEnabled);
                // The pause separates the write below from the file's creation in the constructor.
                Thread.Sleep(1000);
                File.WriteAllText(folder.File("watched.xml"), "<options><Name>changed</Name></options>");
                Assert.True(Wait.Until(() => options.Loads > 0));
            }
        }

        [Fact]
        public void FileUtilsCompareAndDates()
        {
            using (var folder = new TempFolder())
            {
                var bytes = Encoding.ASCII.GetBytes("content");
                File.WriteAllBytes(folder.File("a.bin"), bytes);
                File.WriteAllText(folder.File("b.bin"), "other");
                // CompareBinary checks in-memory bytes against a file, and a missing file counts
                // as different rather than throwing.
                Assert.True(FileUtils.CompareBinary(bytes, folder.File("a.bin")));
                Assert.False(FileUtils.CompareBinary(bytes, folder.File("b.bin")));
                Assert.False(FileUtils.CompareBinary(bytes, folder.File("none.bin")));

                // Backdating a.bin makes b.bin strictly newer no matter how quickly the two files
                // were written.
                File.SetLastWriteTime(folder.File("a.bin"), new DateTime(2020, 1, 1));
                Assert.True(FileUtils.IsNewerThan(folder.File("b.bin"), folder.File("a.bin")));
                Assert.False(FileUtils.IsNewerThan(folder.File("a.bin"), folder.File("b.bin")));
                // Unlike CompareBinary, a missing second file throws FileNotFoundException.
                Assert.Throws<FileNotFoundException>(() => FileUtils.IsNewerThan(folder.File("a.bin"), folder.File("none.bin")));
            }
        }

        [Fact]
        public void RenameRecyclesAnExistingTarget()
        {
            using (var folder = new TempFolder())
            {
                File.WriteAllText(folder.File("new.txt"), "new");
                File.WriteAllText(folder.File("current.txt"), "current");
                // The source takes the target's name and is gone from its old name, and the
                // target's previous content is replaced.
                FileUtils.RenameIfExistsAndRecycleExisting(folder.File("new.txt"), folder.File("current.txt"));
                Assert.False(File.Exists(folder.File("new.txt")));
                Assert.Equal("new", File.ReadAllText(folder.File("current.txt")));
            }
        }

        [Fact]
        public void Sha1OfAFile()
        {
            using (var folder = new TempFolder())
            {
                File.WriteAllText(folder.File("abc.txt"), "abc");
                // Expected uppercase hex SHA-1 digest of the three bytes written; a missing file
                // gives an empty string instead of an exception.
                Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", HashingUtils.GetSHA1HashForFile(folder.File("abc.txt")));
                Assert.Equal("", HashingUtils.GetSHA1HashForFile(folder.File("none.txt")));
            }
        }

        [Fact]
        public void ResourcesAreSavedOnlyWhenDifferent()
        {
            using (var folder = new TempFolder())
            {
                // Returns the full path of the file saved inside the given folder.
                var path = ResourceUtils.EnsureFileSavedFromResource(new byte[] { 1, 2, 3 }, "res.bin", folder.Path);
                Assert.Equal(folder.File("res.bin"), path);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(path));

                var old = new DateTime(2020, 1, 1);
                // Backdating makes a rewrite visible: equal bytes leave the timestamp untouched,
                // while different bytes replace the content.
                File.SetLastWriteTime(path, old);
                ResourceUtils.EnsureFileSavedFromResource(new byte[] { 1, 2, 3 }, "res.bin", folder.Path);
                Assert.Equal(old, File.GetLastWriteTime(path));
                ResourceUtils.EnsureFileSavedFromResource(new byte[] { 4 }, "res.bin", folder.Path);
                Assert.Equal(new byte[] { 4 }, File.ReadAllBytes(path));
            }
        }

        [Fact]
        public void SafeFileEnumeratorHonoursDepthAndPattern()
        {
            using (var folder = new TempFolder())
            {
                Directory.CreateDirectory(folder.File("sub/deeper"));
                foreach (var name in new[] { "a.txt", "sub/b.txt", "sub/d.log", "sub/deeper/c.txt" })
                    File.WriteAllText(folder.File(name), "");
                // Sorted bare names keep the checks independent of enumeration order and of the
                // absolute folder path.
                Func<System.Collections.Generic.IEnumerable<string>, string[]> names = paths => paths.Select(Path.GetFileName).OrderBy(n => n).ToArray();

                Assert.Equal(new[] { "a.txt", "b.txt", "c.txt" }, names(SafeFileEnumerator.EnumerateFiles(folder.Path, "*.txt", SearchOption.AllDirectories)));
                // The depth argument counts levels below the root, so 1 lets b.txt in sub through
                // but not c.txt in sub/deeper.
                Assert.Equal(new[] { "a.txt", "b.txt" }, names(SafeFileEnumerator.EnumerateFiles(folder.Path, "*.txt", SearchOption.AllDirectories, 1)));
                Assert.Equal(new[] { "a.txt" }, names(SafeFileEnumerator.EnumerateFiles(folder.Path, "*", SearchOption.TopDirectoryOnly)));
                Assert.Equal(new[] { "deeper", "sub" }, names(SafeFileEnumerator.EnumerateDirectories(folder.Path, "*", SearchOption.AllDirectories)));
                // Depth 0 keeps only the directories directly under the root.
                Assert.Equal(new[] { "sub" }, names(SafeFileEnumerator.EnumerateDirectories(folder.Path, "*", SearchOption.AllDirectories, 0)));
                // The 1025-character root throws from the call itself, before anything is
                // enumerated.
                Assert.Throws<PathTooLongException>(() => SafeFileEnumerator.EnumerateFiles(new string('a', 1025), "*", SearchOption.AllDirectories));
            }
        }

        [Fact]
        public void EventArgsKeepOnlyTheFileNames()
        {
            // Only the part after the last backslash is kept as Name, so sub\name.txt becomes
            // name.txt.
            var args = new FileSystemEventArgsBRANELOR(new FileSystemEventArgs(WatcherChangeTypes.Changed, "/dir", @"sub\name.txt"));
            Assert.Equal("name.txt", args.Name);
            // A null source gives empty strings rather than throwing.
            Assert.Equal("", new FileSystemEventArgsBRANELOR(null).FullPath);

            var renamed = new RenamedEventArgsBRANELOR(new RenamedEventArgs(WatcherChangeTypes.Renamed, "/dir", @"a\new.txt", @"a\old.txt"));
            Assert.Equal("new.txt", renamed.Name);
            Assert.Equal("old.txt", renamed.OldName);
        }

        [Fact]
        public void ExecutingAssemblyDirectoryIsBranelorsFolder()
        {
            // ExecutingAssemblyDirectory is expected to be the folder of the assembly holding
            // PathUtils.
            Assert.Equal(Path.GetDirectoryName(typeof(PathUtils).Assembly.Location), AssemblyUtils.ExecutingAssemblyDirectory);
        }
    }
}
