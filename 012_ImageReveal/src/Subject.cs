/*
 * Holds a subject entry: id, name, a count kept as text, and an active flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;


namespace ImageReveal
{
    public class Subject
    {
       public int ID { get; set; }
       public string Name { get; set; }
       public string Count { get; set; }
       public bool Active { get; set; }


    }
}
