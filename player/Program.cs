// The start: a console player that does the engine player's part for the game's scripts. It builds
// the scene, runs the frame loop, takes typed commands from standard input and prints the screen
// as text in place of the renderer.
using System;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Options options;
            try { options = Options.Parse(args); }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: Player [--scene N] [--data DIR] [--screen WxH] [--ads-url URL] [--ads-image-url URL] [--no-ads] [--developer-mode] [--clear-start]");
                return 2;
            }
            var session = new Session(options, Console.Out);
            session.Start();
            string line;
            while (!session.Quitted && (line = Console.ReadLine()) != null) session.Execute(line);
            if (!session.Quitted) session.Execute("quit");
            return 0;
        }
    }

    public class Options
    {
        public int Scene;
        public string Data;
        public int Width = 1080, Height = 1920;
        public string AdsUrl = "", AdsImageUrl = "";
        /// <summary>PlayerData's inspector settings IsNoAds, IsDeveloperMode and isClearStart.</summary>
        public bool NoAds, DeveloperMode, ClearStart;

        public static Options Parse(string[] args)
        {
            var o = new Options();
            for (int i = 0; i < args.Length; i++)
            {
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException("missing value for " + args[i]);
                switch (args[i])
                {
                    case "--scene": o.Scene = int.Parse(Next()); break;
                    case "--data": o.Data = Next(); break;
                    case "--screen":
                        var wh = Next().ToLowerInvariant().Split('x');
                        if (wh.Length != 2) throw new ArgumentException("--screen takes WxH");
                        o.Width = int.Parse(wh[0]); o.Height = int.Parse(wh[1]);
                        break;
                    case "--ads-url": o.AdsUrl = Next(); break;
                    case "--ads-image-url": o.AdsImageUrl = Next(); break;
                    case "--no-ads": o.NoAds = true; break;
                    case "--developer-mode": o.DeveloperMode = true; break;
                    case "--clear-start": o.ClearStart = true; break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            return o;
        }
    }
}
