// The local ads server (stubs/AdsServer through python3's http.server) on 127.0.0.1 and a free port,
// for the tests that download ad settings and promo images; stopped on dispose.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace Tests
{
    public sealed class AdsServerFixture : IDisposable
    {
        readonly Process server;
        public readonly string Dir;
        public readonly int Port = FreePort();

        public AdsServerFixture()
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Game.sln"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            Dir = Path.Combine(root, "stubs", "AdsServer");
            var psi = new ProcessStartInfo("python3") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var a in new[] { "-m", "http.server", Port.ToString(), "--bind", "127.0.0.1", "--directory", Dir }) psi.ArgumentList.Add(a);
            server = Process.Start(psi);
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };
            for (var until = DateTime.Now.AddSeconds(15); ; Thread.Sleep(100))
            {
                try { if (http.GetAsync(Url("AdsSettings.xml")).Result.IsSuccessStatusCode) break; }
                catch (AggregateException) { }
                if (DateTime.Now > until || server.HasExited) { Dispose(); throw new InvalidOperationException("ads server did not start on port " + Port); }
            }
        }

        /// <summary>A port nobody listens on (as a stopped server or a wrong port).</summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public string Url(string file, int port = 0) => $"http://127.0.0.1:{(port == 0 ? Port : port)}/{file}";

        /// <summary>Runs the player on a scene with the ads URLs of this server (or of another port).</summary>
        public string Run(string data, int scene, string commands, int port = 0, string screen = "1080x1920", string image = "verticalImage.png", string settings = "AdsSettings.xml")
            => PlayerRun.Run(data, commands, "--scene", scene.ToString(), "--screen", screen,
                "--ads-url", Url(settings + "?app=", port), "--ads-image-url", Url(image + "?app=", port));

        public void Dispose()
        {
            try { server.Kill(true); server.WaitForExit(5000); } catch (InvalidOperationException) { }
            server.Dispose();
        }
    }
}
