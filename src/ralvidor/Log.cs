/*
 * Formats error and debug entries and sends each one to a log file, debug output, e-mail and the
 * Windows event log, as the caller's flags and the current LogOptions allow. Error and Debug both
 * funnel into write, which on its first call puts the LogDefaults values into LogOptions and then
 * lets LogOptionsFile overwrite them from LogOptions.xml. LogOptionsFile fills in and saves any
 * option the file lacks. Each level maps to a fixed LogEventType whose Name labels the entry.
 */
using Microsoft.VisualBasic.Logging;
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;

namespace ralvidor {
    #region Description
    /**********************************************************************

    LogEventType class:

    LogEventType is the class that contains all possible event
    types and helps to ensure that no invalid or misspelled event
    types are allowed.

    To add events it is simply a matter of providing LogEventType with
    a new static LogEventType property. See LogEventType class for details.

    LogOptionsFile class:

    This defines how LogOptions varibles are loaded and saved.

    ***********************************************************************************/
    #endregion
    /// <summary>
    /// Writes error and debug entries to ralvidor.log in the current directory, to the debug output,
    /// by e-mail and to the event log. It never throws into its caller, and a call made while the
    /// same thread is already logging (such as LogOptionsFile's watcher failing while Log starts)
    /// is dropped.
    /// </summary>
    public static class Log {
        /// <summary>
        /// Serialises option loading and all output, so entries from different threads are never
        /// interleaved.
        /// </summary>
        static readonly object syncRoot = new object();
        /// <summary>
        /// Stays null until the first write finishes creating it; if creating or loading it throws,
        /// the next call tries again.
        /// </summary>
        static LogOptionsFile optionsFile;
        /// <summary>
        /// Per thread, so the reentry guard in write blocks only nested calls on the same thread
        /// and never another thread's entry.
        /// </summary>
        [ThreadStatic] static bool isLogging;

        public static void Error(Exception ex, branelor.StringKeyValueList data = null, bool writeToFile = true, bool writeToDebugOutput = true,
                                 bool sendEmail = false, bool postEvent = true) {
            // The lambda reads OutputFullStackTraceOnError only when write calls it, which is
            // after the options file is loaded, so the very first error already honours the file's
            // setting.
            write(LogLevels.Error, () => LogOptions.OutputFullStackTraceOnError ? ex.ToString() : ex.Message, data, false,
                  writeToFile, writeToDebugOutput, sendEmail, postEvent, false);
        }

        /// <summary>
        /// With onlyAtDebugLevel true, the message is dropped unless LogOptions.LogLevel is Debug;
        /// pass false to log it at any level.
        /// </summary>
        public static void Debug(string message, branelor.StringKeyValueList data = null, bool includeStackTrace = false, bool writeToFile = true,
                                 bool writeToDebugOutput = true, bool sendEmail = false, bool postEvent = false, bool onlyAtDebugLevel = true) {
            write(LogLevels.Debug, () => message, data, includeStackTrace, writeToFile, writeToDebugOutput, sendEmail, postEvent, onlyAtDebugLevel);
        }

        /// <summary>
        /// Every exception thrown here is swallowed. The message is a delegate so it is evaluated
        /// only after the level check and inside the lock.
        /// </summary>
        static void write(LogLevels level, Func<string> message, branelor.StringKeyValueList data, bool includeStackTrace, bool writeToFile,
                          bool writeToDebugOutput, bool sendEmail, bool postEvent, bool onlyAtDebugLevel) {
            // Set before anything that could log, and cleared in finally, so a nested call returns
            // at once instead of recursing or deadlocking.
            if (isLogging) return;
            isLogging = true;
            try {
                lock (syncRoot) {
                    // Defaults go in first, so LogOptions holds usable values even if constructing
                    // or loading the options file throws.
                    if (optionsFile == null) {
                        LogOptions.LogLevel = LogDefaults.LogLevel;
                        LogOptions.OutputFullStackTraceOnError = LogDefaults.OutputFullStackTraceOnError;
                        LogOptions.DefeatEventPosting = LogDefaults.DefeatEventPosting;
                        LogOptions.EmailOnError = LogDefaults.EmailOnError;
                        optionsFile = new LogOptionsFile();
                        optionsFile.LoadAllOptions();
                    }
                    // Returning here still runs finally, so isLogging is reset.
                    if (onlyAtDebugLevel && LogOptions.LogLevel != LogLevels.Debug) return;

                    var eventType = level.ToLogEventType();
                    // Yields a tab-separated line such as "…\tError\tdisk full" for an exception
                    // whose message is "disk full", followed by any data pairs.
                    var entry = new StringBuilder($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}\t{eventType.Name}\t{message()}");
                    if (data != null) {
                        // Each pair adds "\tkey=value"; a pair ("file", "a.txt") appends
                        // "\tfile=a.txt".
                        foreach (var pair in data)
                            entry.Append($"\t{pair.Key}={pair.Value}");
                    }
                    // The trace is taken here, so it includes this method's own frames above the
                    // caller's, with file and line details where available.
                    if (includeStackTrace)
                        entry.AppendLine().Append(new StackTrace(true));
                    var text = entry.ToString();

                    // A fresh listener is opened and disposed for each entry, so the file is not
                    // held open between calls.
                    if (writeToFile) {
                        using (var listener = new FileLogTraceListener() {
                            Location = LogFileLocation.Custom, CustomLocation = Environment.CurrentDirectory, BaseFileName = "ralvidor",
                            Append = true, AutoFlush = true }) {
                            listener.WriteLine(text);
                        }
                    }
                    if (writeToDebugOutput)
                        System.Diagnostics.Debug.WriteLine(text);
                    // Needs both the caller's flag and the EmailOnError option. Sending runs on
                    // the thread pool, so the caller does not wait for it.
                    if (sendEmail && LogOptions.EmailOnError)
                        Task.Run(() => branelor.EmailUtils.SendMail("ralvidor " + eventType.Name, text, false, false));
                    // Last, so that a failure to post the event, caught below, skips nothing else.
                    if (postEvent && !LogOptions.DefeatEventPosting)
                        EventLog.WriteEntry("ralvidor", text, level == LogLevels.Error ? EventLogEntryType.Error : EventLogEntryType.Information);
                }
            } catch {
            } finally {
                // Runs on every exit path, including the early return and a swallowed exception.
                isLogging = false;
            }
        }
    }

    public static class LogLevelsExtensionMethods {
        /// <summary>
        /// Maps each of the three levels to the event type of the same name.
        /// </summary>
        public static LogEventType ToLogEventType(this LogLevels logLevel) {
            switch (logLevel) {
                case LogLevels.Error:
                    return LogEventType.Error;
                case LogLevels.Debug:
                    return LogEventType.Debug;
                case LogLevels.Info:
                    return LogEventType.Info;
                default:
                    // Inside Log.write this exception is caught and the entry is dropped; for
                    // example, (LogLevels)7 lands here.
                    throw new ApplicationException($"Unexpected LogLevels value converting to a LogEventType, in Log class: {logLevel.ToString()}");
            }
        }
    }
    /// <summary>
    /// The private constructor means the static properties below are the only instances, so event
    /// types can be compared by reference.
    /// </summary>
    public class LogEventType {

        public string Name { get; private set; } = null;
        public string Abbreviation { get; private set; } = null;

        private LogEventType() { }

        public static LogEventType AppStart { get; private set; } = new LogEventType() { Name = "App Start", Abbreviation = "as" };
        public static LogEventType AppEnd { get; private set; } = new LogEventType() { Name = "App End", Abbreviation = "ae" };
        public static LogEventType Error { get; private set; } = new LogEventType() { Name = "Error", Abbreviation = "er" };
        public static LogEventType UpdateStart { get; private set; } = new LogEventType() { Name = "Update Start", Abbreviation = "us" };
        public static LogEventType UpdateEnd { get; private set; } = new LogEventType() { Name = "Update End", Abbreviation = "ue" };
        public static LogEventType Info { get; private set; } = new LogEventType() { Name = "Info", Abbreviation = "in" };
        public static LogEventType Debug { get; private set; } = new LogEventType() { Name = "Debug", Abbreviation = "dg" };
    }
    public class LogOptionsFile : branelor.XmlOptionsFile {
        /// <summary>
        /// Saved next to LogLevel because the file stores the level as a bare integer.
        /// </summary>
        const string LogLevelCommentForXmlOptionsFile = "0 = Only errors; 1 = Errors and Info; 2 = Errors, Info and Debug";

        public LogOptionsFile()
            : base("LogOptions.xml") {
        }
        /// <summary>
        /// Writes all four options to the file, with the level stored as its integer value.
        /// </summary>
        public override void SaveAllOptions() {
            SaveOption("LogLevel", (int)LogOptions.LogLevel, LogLevelCommentForXmlOptionsFile);
            SaveOption("OutputFullStackTraceOnError", LogOptions.OutputFullStackTraceOnError, "");
            SaveOption("DefeatEventPosting", LogOptions.DefeatEventPosting, "");
            SaveOption("EmailOnError", LogOptions.EmailOnError, "");
        }
        /// <summary>
        /// Each option that is missing from the file gets a default and is written back, so after
        /// one load the file holds all four options.
        /// </summary>
        public override void LoadAllOptions() {
            int logLevel;
            // A missing level defaults to Info, so Debug calls that pass onlyAtDebugLevel stay
            // silent until the file is set to 2.
            if (!LoadOption("LogLevel", out logLevel)) {
                LogOptions.LogLevel = LogLevels.Info;
                SaveOption("LogLevel", (int)LogOptions.LogLevel, LogLevelCommentForXmlOptionsFile);
            } else {
                LogOptions.LogLevel = (LogLevels)logLevel;
            }

            // LoadOption writes straight into the LogOptions field; when it reports failure, the
            // next line replaces that value with the default.
            if (!LoadOption("OutputFullStackTraceOnError", out LogOptions.OutputFullStackTraceOnError)) {
                LogOptions.OutputFullStackTraceOnError = true;
                SaveOption("OutputFullStackTraceOnError", LogOptions.OutputFullStackTraceOnError, "");
            }

            if (!LoadOption("DefeatEventPosting", out LogOptions.DefeatEventPosting)) {
                LogOptions.DefeatEventPosting = false;
                SaveOption("DefeatEventPosting", LogOptions.DefeatEventPosting, "");
            }

            // E-mail is still sent only for calls that pass sendEmail as true.
            if (!LoadOption("EmailOnError", out LogOptions.EmailOnError)) {
                LogOptions.EmailOnError = true;
                SaveOption("EmailOnError", LogOptions.EmailOnError, "");
            }
        }
    }

}
