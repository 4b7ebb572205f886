using System.IO;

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
}
