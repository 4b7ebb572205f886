/*
 * Lets a preview control report whether it can move to the next or previous question, and perform
 * that move.
 */
using System;

namespace mivaVel.Preview
{
    public interface INavigable
    {
        Boolean IsNextQuestionSupported { get; } 
        Boolean IsPrevQuestionSupported  { get; } 

        void NextQuestion();
        void PrevQuestion();
    }
}
