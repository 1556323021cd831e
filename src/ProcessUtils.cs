/*
 * Runs external programs and reads process file locations. One method runs a command with standard
 * output redirected and returns all of it after exit. Another splits a command line into a
 * possibly quoted executable and its arguments. GetMainModuleDirectory returns the directory from
 * PathUtils.GetBasePathAndFilespec, trailing backslash included.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace branelor
{
public class ProcessUtils
{
    #region ExecuteCmdAndRedirectToString

    public static string ExecuteCmdAndRedirectToString(string cmd, string args = "", string workingDir = "")
    {
        string stdout = "";
        Process process = new Process();
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.CreateNoWindow = true;
        process.StartInfo.FileName = cmd;
        process.StartInfo.Arguments = args;
        process.StartInfo.WorkingDirectory = workingDir;
        process.Start();
        // Output is read to the end before WaitForExit, so a child that fills the pipe is not left
        // waiting for a reader. An empty workingDir keeps the current directory.
        stdout = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        process.Dispose();
        return stdout;
    }
    #endregion //ExecuteCmdAndRedirectToString

    /// <summary>
    /// Throws exception on FormatError
    /// </summary>
    public static void ParseExeCommandLine(string commandAndOptionalArgs, out string command, out string args)
    {
        command = args = "";
        var input = commandAndOptionalArgs.Trim();

        if (!String.IsNullOrWhiteSpace(input))
        {
            var leadingDoubleQuote = input[0] == '\"';
            // A leading quote selects the quoted pattern: "C:\p q\a.exe" -x gives the command with
            // its quotes kept and args "-x". Unquoted input is taken whole as the command, with
            // empty args. An opening quote with no closing quote throws FormatException.
            var pattern = leadingDoubleQuote ? @"^(""\s*[^""]*\s*"")(\s+(.*))?$" : "^(.*)$";
            var regex   = new Regex(pattern);
            var match   = regex.Match(input);

            if (match.Success)
            {
                command = match.Groups[1].ToString();

                if (leadingDoubleQuote)
                    args = match.Groups[3].ToString();
            }
            else
            {
                throw new FormatException("Unexpected command line format: " + commandAndOptionalArgs);
            }
        }
        else throw new ApplicationException("Input not provided to branelor.ProcessUtils.ParseExeCommandLine method.");
    }

    public static string GetMainModuleDirectory(Process p)
    {
        if (p != null)
        {
            var path = p.MainModule.FileName;
            string refBasePath;
            string refFilespec;
            PathUtils.GetBasePathAndFilespec(path, out refBasePath, out refFilespec);
            return refBasePath;
        }
        return "";
    }

    /// <summary>
    /// ex. FileZilla.exe
    /// </summary>
    public static string CurrentProcessFileName
    {
        get
        {
            return Process.GetCurrentProcess().MainModule.ModuleName;
        }
    }
}
}
