// Stand-in helper of the AVPro plugins: starts Debian's ffmpeg tools, which do their decoding and encoding.
using System.Diagnostics;

namespace RenderHeads.Media
{
    internal static class Ffmpeg
    {
        public static Process Start(string tool, bool input, bool output, params string[] args)
        {
            var info = new ProcessStartInfo("/usr/bin/" + tool) { UseShellExecute = false, RedirectStandardInput = input, RedirectStandardOutput = output };
            foreach (string arg in args)
                info.ArgumentList.Add(arg);
            return Process.Start(info);
        }
    }
}
