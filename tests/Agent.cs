/*
 * Runs the built program in a child process against a fresh PATROL_HOME folder, writing all of
 * standard input first and returning the exit code with the full standard output.
 */
namespace cmdlet.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// Starts the built program as the monitoring agent does: a process with arguments, standard
    /// input and PATROL_HOME, whose standard output is read.
    /// </summary>
    static class Agent
    {
        public static string NewHome(bool withAgent)
        {
            // A random folder keeps each test's home and trace file apart from other tests; the
            // trailing slash lets callers append file names directly.
            string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
            Directory.CreateDirectory(home);
            if (withAgent)
            {
                // Only the file's existence matters: StartTests shows that without it the program
                // prints nothing.
                File.WriteAllText(home + "bin\\PatrolAgent.exe", "");
            }
            return home;
        }

        public static (int ExitCode, string Output) Run(string home, string input, params string[] args)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "cmdlet.dll"));
            foreach (string arg in args)
            {
                start.ArgumentList.Add(arg);
            }
            start.Environment["PATROL_HOME"] = home;
            using Process process = Process.Start(start);
            process.StandardInput.Write(input);
            process.StandardInput.Close();
            // Standard error is drained in the background so that a child filling that pipe cannot
            // block while standard output is being read.
            var error = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            error.Wait();
            return (process.ExitCode, output);
        }
    }
}
