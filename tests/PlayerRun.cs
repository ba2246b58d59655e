// Runs the console player as the program itself starts: a separate process with typed commands
// on standard input and the printed screen read back from standard output.
using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    public static class PlayerRun
    {
        /// <summary>A fresh data folder (the engine's persistentDataPath) for one test.</summary>
        public static string NewData()
        {
            var dir = Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Run(string data, string commands, params string[] args)
        {
            var psi = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            psi.ArgumentList.Add(typeof(Player.Program).Assembly.Location);
            psi.ArgumentList.Add("--data");
            psi.ArgumentList.Add(data);
            foreach (var a in args) psi.ArgumentList.Add(a);
            using var p = Process.Start(psi);
            var stderr = p.StandardError.ReadToEndAsync();
            var stdout = p.StandardOutput.ReadToEndAsync();
            p.StandardInput.Write(commands.Replace("; ", "\n").Replace(";", "\n") + "\n");
            p.StandardInput.Close();
            if (!p.WaitForExit(120000)) { p.Kill(true); throw new TimeoutException("player did not finish"); }
            return stdout.Result + stderr.Result;
        }
    }
}
