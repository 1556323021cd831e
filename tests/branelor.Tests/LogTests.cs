/*
 * Checks the ralvidor logging against ralvidor.log in the current directory by recording the
 * file's length before a call and returning only the text appended. The constructor writes a first
 * debug entry, saves the log level, and turns off event posting and e-mail on error. Dispose
 * restores the level. Also covers logging null input without throwing, and LogOptionsFile writing
 * defaults to LogOptions.xml and round-tripping changed settings.
 */
using System;
using System.IO;
using System.Xml;
using ralvidor;
using Xunit;

namespace branelor.Tests
{
    public class LogTests : IDisposable
    {
        readonly string logFile = Path.Combine(Environment.CurrentDirectory, "ralvidor.log");
        readonly LogLevels savedLevel;

        public LogTests()
        {
            Log.Debug("starting the log", null, false, false, false, false, false, false);
            savedLevel = LogOptions.LogLevel;
            // These are static settings shared by every test, so turning them off here keeps error
            // tests from posting events or sending mail.
            LogOptions.DefeatEventPosting = true;
            LogOptions.EmailOnError = false;
        }

        public void Dispose()
        {
            // Only the level is restored; the other options set in the constructor keep their test
            // values.
            LogOptions.LogLevel = savedLevel;
        }

        string newLogText(Action log)
        {
            // Text is taken by length, so this relies on the call only appending to the log, never
            // truncating it.
            var before = File.Exists(logFile) ? File.ReadAllText(logFile).Length : 0;
            log();
            return File.Exists(logFile) ? File.ReadAllText(logFile).Substring(before) : "";
        }

        [Fact]
        public void ErrorWritesTheMessageAndDataToRalvidorLog()
        {
            LogOptions.OutputFullStackTraceOnError = false;
            var data = new StringKeyValueList() { new StringKeyValuePair("url", "http://x.example/") };
            var text = newLogText(() => Log.Error(new InvalidOperationException("disk on fire"), data));
            Assert.Contains("Error", text);
            Assert.Contains("disk on fire", text);
            Assert.Contains("url=http://x.example/", text);
            // With full stack traces off, only the message is written, not the exception type.
            Assert.DoesNotContain("InvalidOperationException", text);

            LogOptions.OutputFullStackTraceOnError = true;
            text = newLogText(() => Log.Error(new InvalidOperationException("again")));
            // With them on, the exception's ToString form appears.
            Assert.Contains("System.InvalidOperationException: again", text);
        }

        [Fact]
        public void DebugIsWrittenOnlyAtTheDebugLevel()
        {
            LogOptions.LogLevel = LogLevels.Info;
            // At Info level Debug writes nothing, so the appended text is empty.
            Assert.Equal("", newLogText(() => Log.Debug("quiet message")));

            LogOptions.LogLevel = LogLevels.Debug;
            // With the third argument true, the line is expected to include the calling method's
            // name.
            var text = newLogText(() => Log.Debug("loud message", null, true));
            Assert.Contains("Debug\tloud message", text);
            Assert.Contains(nameof(DebugIsWrittenOnlyAtTheDebugLevel), text);
        }

        [Fact]
        public void LoggingNeverThrows()
        {
            // Passes as long as neither call throws on null input.
            Log.Error(null);
            Log.Debug(null, null, false, true, true, false, true, false);
        }

        [Fact]
        public void LogOptionsFileIsCreatedWithDefaultsThenRoundTrips()
        {
            var saved = Environment.CurrentDirectory;
            using (var folder = new TempFolder())
            {
                // LogOptions.xml is read from the current directory, so the test points it at the
                // temp folder and restores it in finally.
                Environment.CurrentDirectory = folder.Path;
                try
                {
                    var options = new LogOptionsFile();
                    options.LoadAllOptions();
                    var xml = new XmlDocument();
                    xml.Load(folder.File("LogOptions.xml"));
                    // Defaults written on first load: level 1, full stack traces on, event posting
                    // off, e-mail on error on.
                    Assert.Equal("1", xml.SelectSingleNode("options/LogLevel").InnerText);
                    Assert.Equal("True", xml.SelectSingleNode("options/OutputFullStackTraceOnError").InnerText);
                    Assert.Equal("False", xml.SelectSingleNode("options/DefeatEventPosting").InnerText);
                    Assert.Equal("True", xml.SelectSingleNode("options/EmailOnError").InnerText);

                    LogOptions.LogLevel = LogLevels.Debug;
                    LogOptions.EmailOnError = false;
                    options.SaveAllOptions();
                    // Changing the statics after saving shows that LoadAllOptions puts the saved
                    // values back.
                    LogOptions.LogLevel = LogLevels.Error;
                    LogOptions.EmailOnError = true;
                    options.LoadAllOptions();
                    Assert.Equal(LogLevels.Debug, LogOptions.LogLevel);
                    Assert.False(LogOptions.EmailOnError);
                }
                finally
                {
                    Environment.CurrentDirectory = saved;
                    // Resetting EmailOnError keeps the reloaded setting from leaking into later
                    // tests.
                    LogOptions.EmailOnError = false;
                }
            }
        }
    }
}
