/*
 * Produces a hexadecimal key from a seed by running the key-generation executable named in the
 * tester settings and parsing its standard output. Both entry points pass a fixed level to
 * CreateKey. CreateKey checks that the file exists and ends in .exe, then starts it without a
 * window, passing --level and --seed arguments. It reads all output before waiting for exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using IDEA.Settings.Manager;

namespace iDEA.TestExecutive.Example.Tests
{
    internal static class DiagnosticSecurity
    {
        internal static string CreateProgrammingKey(string seed)
        {
            return CreateKey(1, seed);
        }

        internal static string CreateExtendedKey(string seed)
        {
            return CreateKey(5, seed);
        }

        private static string CreateKey(int level, string seed)
        {
            // Settings are read on every call, so a changed executable path takes effect on the
            // next key.
            var testerSettings = SettingsManager.Instance.GetNode<CustomTesterSettings>(CustomTesterSettings.Node);

            if (!File.Exists(testerSettings.SecurityKeyGenFile))
            {
                throw new FileNotFoundException($"File '{testerSettings.SecurityKeyGenFile}' does not exists");
            }

            // The comparison is case-sensitive, so a path ending in .EXE is rejected.
            if (!Path.GetExtension(testerSettings.SecurityKeyGenFile).Equals(".exe"))
            {
                throw new ArgumentException($"Extension of the given file '{testerSettings.SecurityKeyGenFile}' is not valid");
            }

            using Process process = new()
            {
                StartInfo =
                {
                    FileName = testerSettings.SecurityKeyGenFile,
                    ArgumentList = { $"--level={level}", $"--seed={seed}" },
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    WindowStyle = ProcessWindowStyle.Minimized,
                    CreateNoWindow = true
                }
            };

            process.Start();
            // Reading to the end before WaitForExit keeps the child from blocking on a full output
            // pipe while this call waits for it.
            var processOutput = process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            if (string.IsNullOrEmpty(processOutput))
            {
                throw new InvalidOperationException("Could not retrieve data from Seed-Key process.");
            }

            // The match is the first run of hex digits anywhere in the output, so any earlier
            // letter A to F wins. For example, output "OUT 3fa9" yields "3fa9", which is returned
            // as "3FA9".
            var key = Regex.Match(processOutput, @"([A-F0-9]+)", RegexOptions.IgnoreCase).Value;

            if (string.IsNullOrEmpty(key))
            {
                throw new InvalidOperationException($"Could not process data from Seed-Key process. Output: {processOutput}");
            }

            return key.ToUpper();
        }
    }
}
