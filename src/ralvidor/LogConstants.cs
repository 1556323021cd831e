using System.Diagnostics;

namespace ralvidor
{
	/// <summary>Contains log low level constants, once specific to native LogBase and now common to LogBase and LogClient
	/// </summary>
	public static class LogDefaults
	{
		/// <summary>Sets the level of verbosity of a log, expressed as string in the log configuration file
		/// 'Error', 'Info', or 'Debug'
		/// </summary>
		public const LogLevels LogLevel = LogLevels.Info;				// SEE BELOW

		/// <summary>
		/// If true, whenever an error is logged, it will be accompanied by a full stack trace if available
		/// NOTE! This substantially slows down the logging.  Put it in your log file only when absolutely necessary.
		/// </summary>
		public const bool OutputFullStackTraceOnError = true;

		/// <summary>If set to true, this prohibits the posting of error events to the Windows Logs.  Intended for use
		/// in the unit test of things that end up calling this low level DLL.
		/// </summary>
		public const bool DefeatEventPosting = false;

		/// <summary>
		/// If set to true, the mechinism to send mail, configured to record error emails to a text file in
		/// the output directory in a unit test environment <see cref="ralvidor.ErrorNotificationEmail.SendMail"/>
		/// will send email when errors occur
		/// </summary>
		public const bool EmailOnError = true;
	}

	/// <summary>Signifying log verbosity</summary>
	public enum LogLevels
	{
		/// <summary>Flag to log an error event</summary>
		Error,

		/// <summary>Flag to log an informational event</summary>
		Info,

		/// <summary>Flag to log a debugging event</summary>
		Debug
	};

	/// <summary>
	/// While we'd prefer to use log levels defined in configuration files, it is only pragmatic sometimes to 
	/// code them here.  That is what this static class is for.  The values, unless changed in code, will 
	/// represent the built-in (core/common) behaviors of the log classes.
	/// </summary> 
	public static class LogOptions
	{
		/// <summary>Sets the level of verbosity of the log.
		/// </summary>
		public static LogLevels LogLevel;

		/// <summary>
		/// If true, whenever an error is logged, it will be accompanied by a full stack trace if available
		/// NOTE! This substantially slows down the logging.  Put it in your log file only when absolutely necessary.
		/// </summary>
		public static bool OutputFullStackTraceOnError;

		/// <summary>If set to true, this prohibits the posting of error events to the Windows Logs.  Intended for use
		/// in the unit test of things that end up calling this low level DLL.
		/// </summary>
		public static bool DefeatEventPosting;

		/// <summary>
		/// If set to true, the mechinism which sends error notifications email (ostensibly sent to tech support)
		/// is suppressed.
		/// </summary>
		public static bool EmailOnError;
	}
}
