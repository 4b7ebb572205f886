// Plain stand-in for the Silverlight runtime: reads a Windows Media (ASF) file's header objects for
// the media's length (File Properties) and the video's size (a video Stream Properties object).
using System.IO;

namespace System.Windows.Controls
{
    static class AsfHeader
    {
        static readonly Guid Header = new Guid("75B22630-668E-11CF-A6D9-00AA0062CE6C");
        static readonly Guid FileProperties = new Guid("8CABDCA1-A947-11CF-8EE4-00C00C205365");
        static readonly Guid StreamProperties = new Guid("B7DC0791-A9B7-11CF-8EE6-00C00C205365");
        static readonly Guid VideoMedia = new Guid("BC19EFC0-5B4D-11CF-A8FD-00805F5C442B");

        /// <summary>False when the stream is not ASF; the length is the play duration less the preroll.</summary>
        internal static bool Read(Stream s, out TimeSpan? length, out int width, out int height)
        {
            length = null;
            width = height = 0;
            try
            {
                var r = new BinaryReader(s);
                s.Position = 0;
                if (new Guid(r.ReadBytes(16)) != Header) return false;
                r.ReadInt64();
                int count = r.ReadInt32();
                r.ReadInt16();
                for (int i = 0; i < count; i++)
                {
                    long start = s.Position;
                    Guid id = new Guid(r.ReadBytes(16));
                    long size = r.ReadInt64();
                    if (id == FileProperties)
                    {
                        s.Position = start + 64;
                        long play = r.ReadInt64();
                        r.ReadInt64();
                        length = TimeSpan.FromTicks(play) - TimeSpan.FromMilliseconds(r.ReadInt64());
                    }
                    else if (id == StreamProperties && new Guid(r.ReadBytes(16)) == VideoMedia)
                    {
                        s.Position = start + 78;
                        width = r.ReadInt32();
                        height = r.ReadInt32();
                    }
                    s.Position = start + size;
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is ArgumentException || e is NotSupportedException) { return false; }
            finally { if (s.CanSeek) s.Position = 0; }
        }
    }
}
