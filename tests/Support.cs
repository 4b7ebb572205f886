using System;
using System.IO;
using System.Text;

namespace ImageReveal
{
    // ContentManager names its folder on the server after the app's namespace.
    class App : System.Windows.Application { }
}

namespace Tests
{
    static class Png
    {
        /// <summary>A PNG header that gives the size (signature and IHDR), then filler bytes.</summary>
        public static byte[] Bytes(int width, int height, int filler = 0)
        {
            var b = new byte[24 + filler];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(b, 0);
            for (int i = 0; i < 4; i++)
            {
                b[16 + i] = (byte)(width >> (24 - 8 * i));
                b[20 + i] = (byte)(height >> (24 - 8 * i));
            }
            return b;
        }

        public static MemoryStream Stream(int width, int height) { return new MemoryStream(Bytes(width, height)); }
    }

    static class Files
    {
        public static byte[] Text(string s) { return Encoding.UTF8.GetBytes(s); }

        /// <summary>A silent 8 kHz 8-bit mono WAV of the given length.</summary>
        public static byte[] Wav(int milliseconds)
        {
            int data = 8 * milliseconds;
            var s = new MemoryStream();
            var w = new BinaryWriter(s);
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + data); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(data); w.Write(new byte[data]);
            return s.ToArray();
        }

        /// <summary>A new content folder holding the files (paths under it).</summary>
        public static string Folder(params (string Path, byte[] Bytes)[] files)
        {
            string dir = Path.Combine(Path.GetTempPath(), "content-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (var f in files)
            {
                string path = Path.Combine(dir, f.Path);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, f.Bytes);
            }
            return dir;
        }
    }
}
