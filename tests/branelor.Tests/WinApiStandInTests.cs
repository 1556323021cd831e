/*
 * Covers the INI options class, a high-resolution timer, URL shortcut reading and path shortening,
 * keeping files in a TempFolder that each test disposes. SettingsIni points IniFileBase at
 * settings.ini inside that folder and makes its lower-level helpers callable. Values are written
 * with SaveOption into the section named by SectionName and read back through typed overloads. The
 * INI checks cover round trips of each value type, keys and section names matched regardless of
 * case, renaming and deleting options, commented example entries, and semicolon-separated token
 * lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace branelor.Tests
{
    /// <summary>The jobs that run through the Windows API stand-in (stubs/winapi.c).</summary>
    public class WinApiStandInTests
    {
        /// <summary>
        /// Read through loadOptionEnum, where the stored text "dark" maps to Dark.
        /// </summary>
        enum Shade { Light, Dark }

        /// <summary>
        /// Wraps the base class helpers in public methods the tests can call; the two required
        /// overrides do nothing because the tests never use them.
        /// </summary>
        class SettingsIni : IniFileBase
        {
            /// <summary>
            /// The base receives only the file name; ContainingFolder then puts that file in the
            /// test's own folder.
            /// </summary>
            public SettingsIni(string folder) : base("settings.ini") { ContainingFolder = folder; }
            public override void LoadOptions(out bool restartRequired) { restartRequired = false; }
            public override void SaveOptions() { }
            public bool Load(string key, out bool value) => loadOption(key, out value);
            public bool Load(string key, out int value) => loadOption(key, out value);
            public bool Load(string key, out double value) => loadOption(key, out value);
            public bool Load(string key, out string value) => loadOption(key, out value);
            public StringSetCI LoadTokens(string key, string defaultValue) => loadMultitokenString(key, defaultValue);
            public void SaveTokens(string key, Set<string> tokens) => saveMultitokenString(key, tokens);
            /// <summary>
            /// Hands over the current section names so the base can tell whether the section
            /// already exists.
            /// </summary>
            public void EnsureExample(string section, string key, string sample) =>
                ensureExampleEntryExists(section, key, sample, GetAllSectionNames());
        }

        [Fact]
        public void IniOptionsOfEachTypeSaveAndLoad()
        {
            using (var folder = new TempFolder())
            {
                var ini = new SettingsIni(folder.Path);
                // SaveOption reports success as a bool.
                Assert.True(ini.SaveOption("Enabled", true));
                ini.SaveOption("Count", -42);
                ini.SaveOption("Ratio", 2.5);
                // A value with spaces and an equals sign must come back whole.
                ini.SaveOption("Name", "a value = with equals");
                ini.SaveOption("Shade", "dark");

                bool enabled; int count; double ratio; string name; Shade shade;
                // The key is read in a different case from the one it was saved under.
                Assert.True(ini.Load("enabled", out enabled) && enabled);
                Assert.True(ini.Load("Count", out count));
                Assert.Equal(-42, count);
                Assert.True(ini.Load("Ratio", out ratio));
                Assert.Equal(2.5, ratio);
                Assert.True(ini.Load("Name", out name));
                Assert.Equal("a value = with equals", name);
                Assert.True(ini.loadOptionEnum("Shade", out shade));
                Assert.Equal(Shade.Dark, shade);
                // LoadDirect returns the raw stored text.
                Assert.Equal("-42", ini.LoadDirect("Count"));

                // A missing key makes Load return false, while LoadDirect gives an empty string.
                Assert.False(ini.Load("Missing", out name));
                Assert.Equal("", ini.LoadDirect("Missing"));
                // Text that does not parse as an int makes the int overload return false.
                Assert.False(ini.Load("Name", out count));

                ini.SaveOption("Count", int.MinValue);
                Assert.True(ini.Load("Count", out count));
                Assert.Equal(int.MinValue, count);
                // One third is compared through ToString, so the stored text must keep enough
                // digits to print the same as the original.
                ini.SaveOption("Ratio", 1.0 / 3);
                Assert.True(ini.Load("Ratio", out ratio));
                Assert.Equal((1.0 / 3).ToString(), ratio.ToString());
            }
        }

        [Fact]
        public void IniSectionsRenameAndDelete()
        {
            using (var folder = new TempFolder())
            {
                var ini = new SettingsIni(folder.Path);
                // Saves land in the Options section until SectionName changes; it is set back so
                // later calls use Options again.
                ini.SaveOption("First", "one");
                ini.SaveOption("Second", "two");
                ini.SectionName = "Other";
                ini.SaveOption("Third", "three");
                ini.SectionName = "Options";

                // Values come back in file order, with the section name matched regardless of
                // case.
                Assert.Equal(new[] { "one", "two" }, ini.LoadSection("options"));
                Assert.Equal(new[] { "Options", "Other" }, ini.GetAllSectionNames());

                // The existing value moves to the new key and the old key is removed; the default
                // is not used.
                ini.RenameOption("First", "Renamed", "unused");
                Assert.Equal("one", ini.LoadDirect("Renamed"));
                Assert.Equal("", ini.LoadDirect("First"));
                // When the old key is absent, the new key receives the given default.
                ini.RenameOption("Absent", "FromDefault", "fallback");
                Assert.Equal("fallback", ini.LoadDirect("FromDefault"));

                ini.DeleteOption("Second");
                Assert.Equal(new[] { "one", "fallback" }, ini.LoadSection("Options"));
                // The folder does not exist, so there is no file, and GetAllSectionNames gives
                // null rather than an empty array.
                Assert.Null(new SettingsIni(folder.File("nowhere")).GetAllSectionNames());
            }
        }

        [Fact]
        public void IniExampleEntriesOnlyForMissingSections()
        {
            using (var folder = new TempFolder())
            {
                var ini = new SettingsIni(folder.Path);
                ini.SaveOption("Kept", "yes");
                // Options already exists, so no example is written there; Extras is new and gets a
                // header with the entry commented out by a semicolon.
                ini.EnsureExample("Options", "Sample", "1");
                ini.EnsureExample("Extras", "Sample", "1");

                var text = File.ReadAllText(ini.IniFilePathAndFilename);
                Assert.Contains("[Extras]", text);
                Assert.Contains(";Sample=1", text);
                // Only the text before the Extras header is searched, showing Options was left
                // alone.
                Assert.DoesNotContain(";Sample", text.Substring(0, text.IndexOf("[Extras]")));
                Assert.True(ini.SectionExists("EXTRAS", ini.GetAllSectionNames()));
                // The example is a comment, not a value.
                ini.SectionName = "Extras";
                Assert.Empty(ini.LoadSection("Extras"));
            }
        }

        [Fact]
        public void IniMultiTokenStrings()
        {
            using (var folder = new TempFolder())
            {
                var ini = new SettingsIni(folder.Path);
                // Nothing is saved under Types yet, so the default string is split on semicolons
                // into a set that matches ".bak" against ".BAK".
                Assert.True(ini.LoadTokens("Types", ".tmp;;.BAK").Contains(".bak"));

                var types = new StringSetCI();
                types.Add(".log");
                types.Add(".old");
                ini.SaveTokens("Types", types);
                // Tokens are saved joined by semicolons.
                Assert.Equal(".log;.old", ini.LoadDirect("Types"));
                var loaded = ini.LoadTokens("Types", "");
                Assert.Equal(2, loaded.Count);
                Assert.True(loaded.Contains(".OLD"));
            }
        }

        [Fact]
        public void HiPerfCounterTimesASleep()
        {
            // Timing starts when the counter is built; GetMs returns elapsed milliseconds as a
            // decimal.
            var counter = new HiPerfCounter();
            Thread.Sleep(100);
            var ms = counter.GetMs();
            // The wide upper bound allows for slow machines.
            Assert.InRange(ms, 90m, 5000m);
            Assert.EndsWith(" ms", counter.GetFormattedTime());
            counter.Restart();
            // Restart moves the starting point, so the next reading is smaller than the one taken
            // after the sleep.
            Assert.True(counter.GetMs() < ms);
        }

        [Fact]
        public void ResolveUrlShortcutReadsTheUrlEntry()
        {
            using (var folder = new TempFolder())
            {
                File.WriteAllText(folder.File("site.url"), "[InternetShortcut]\r\nURL=http://example.com/page?q=1\r\n");
                File.WriteAllText(folder.File("site.txt"), "[InternetShortcut]\r\nURL=http://example.com/\r\n");
                // The whole URL entry comes back, query included.
                Assert.Equal("http://example.com/page?q=1", PathUtils.ResolveUrlShortcut(folder.File("site.url")));
                // The same content in a file without the .url extension, and a missing file, both
                // give an empty string.
                Assert.Equal("", PathUtils.ResolveUrlShortcut(folder.File("site.txt")));
                Assert.Equal("", PathUtils.ResolveUrlShortcut(folder.File("missing.url")));
            }
        }

        [Fact]
        public void PathShortenerKeepsTheFileName()
        {
            var path = @"C:\Program Files\Some Vendor\Some Product\Version 12\bin\program.exe";
            var shortened = PathUtils.PathShortener(path, 32);
            // With a limit of 32, the result is expected to stay at 31 characters or fewer.
            Assert.True(shortened.Length <= 31, shortened);
            // Middle folders give way to "..." while the start of the path and the file name are
            // kept.
            Assert.EndsWith(@"...\program.exe", shortened);
            Assert.StartsWith(@"C:\Program", shortened);
            // A path already short enough is returned unchanged.
            Assert.Equal(@"C:\short.txt", PathUtils.PathShortener(@"C:\short.txt", 32));
        }
    }
}
