/*
 * Runs a PowerShell script in a new process and returns its standard output. The script is passed
 * as Base64 of its UTF-16LE bytes, which is the form -EncodedCommand expects, so quotes and
 * newlines in the script need no escaping.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.ServiceModel;
using System.Windows.Forms;

namespace branelor
{
    public class PowerShellExecutor
    {
        public static string Execute(string powerShellCommands, string workingDir = "", bool debugMode = false)
        {
            // Debug mode shows a window and pauses at the end instead of capturing output.
            if (debugMode)
                powerShellCommands += "; pause;";

            var plainTextBytes = Encoding.Unicode.GetBytes(powerShellCommands);
            string script = Convert.ToBase64String(plainTextBytes);

            var startInfo = new ProcessStartInfo
            {
                FileName = "powershell.exe",
                Arguments = "-NoProfile -ExecutionPolicy unrestricted -EncodedCommand " + script,
                WorkingDirectory = workingDir,

                CreateNoWindow = !debugMode,
                UseShellExecute = debugMode,
                RedirectStandardOutput = !debugMode
            };

            using (var p = Process.Start(startInfo))
            {
                // Shell execution cannot redirect output, so debug mode returns "" at once without
                // waiting for the script.
                if (!startInfo.RedirectStandardOutput)
                    return "";

                // Reads until the process closes its standard output.
                return p.StandardOutput.ReadToEnd();
            }
        }
    }
}
