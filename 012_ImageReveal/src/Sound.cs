/*
 * Holds a sound entry: a numeric id, a display name and the sound's file.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;


namespace ImageReveal
{
    public class Sound
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string SoundFile { get; set; }
    }
}
