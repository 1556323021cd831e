/*
 * Holds the single-instance mutex while printing, for each command-line argument, its canonical
 * URL, a safe file name with spaces replaced, and the next casing from StringCapper.
 */
using System;
using branelor;

namespace branelor.Example
{
    /// <summary>
    /// Runs a few of branelor's jobs on each argument, holding the single-instance mutex meanwhile.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("Single instance: " + SingleInstanceApp.AcquireSingleInstanceMutex());
            try
            {
                foreach (var arg in args)
                {
                    Console.WriteLine(arg);
                    Console.WriteLine("  canonical URL:  " + UriScheme.Canonicalize(arg));
                    Console.WriteLine("  safe file name: " + PathUtils.MakeSafeFileNameFrom(arg, true));
                    Console.WriteLine("  next casing:    " + new StringCapper(arg).GoNext());
                }
            }
            finally
            {
                // The mutex is released even when a helper throws partway through the arguments.
                SingleInstanceApp.ReleaseSingleInstanceMutex();
            }
        }
    }
}
