/*
 * Declares a public class with no members, state or behavior.
 */
using mivaVel.Table;
using mivaVel.Table.Utilities;

namespace mivaVel.TextToSpeech
{
    public class TextToSpeechHandler 
    {
    }
}
