using System;
using System.Windows;
using System.Diagnostics.CodeAnalysis;

namespace mivaVel.Input
{
   /// <summary>
   /// A singleton class used to calculate elapsed time in a SL3 environment.
   /// </summary>
   public sealed class ContactTimeController
   {
      #region Private Static Variables
      private static volatile ContactTimeController m_Instance;
      private static object m_SyncRoot = new Object();
      #endregion

      #region Private Instance Variables
      private int m_startTime;
      #endregion

      /// <summary>
      /// Initializes a new instance of the <see cref="ContactTimeController"/> class.
      /// </summary>
      private ContactTimeController()
      {
         m_startTime = 0;
      }

      /// <summary>
      /// Gets a reference to the ContactTimeController instance.
      /// </summary>
      /// <value>The ContactTimeController instance.</value>
      public static ContactTimeController Instance
      {
         get
         {
            // This uses double-checked locking. The outer test avoids taking the lock on every
            // access, and the inner test stops two threads that both saw null from each creating
            // an instance. m_Instance is volatile so that a thread reading it outside the lock
            // sees the fully constructed object.
            if (null == m_Instance)
            {
               lock (m_SyncRoot)
               {
                  if (null == m_Instance)
                     m_Instance = new ContactTimeController();
               }
            }
            return m_Instance;
         }
      }

      /// <summary>
      /// Start the ContactTimeController timer.
      /// </summary>
      public void StartTimer()
      {
         // Until StartTimer is called, m_startTime is 0, so GetCurrentTime returns the raw
         // Environment.TickCount value.
         m_startTime = Environment.TickCount;
      }

      /// <summary>
      /// Returns the time elapsed in milliseconds since StartTimer() was called.
      /// </summary>
      /// <returns>The time elapsed in milliseconds since StartTimer() was called.</returns>
      public int GetCurrentTime()
      {
         // The int subtraction runs unchecked by default, so it stays right across the TickCount
         // wrap. For example, with a start of int.MaxValue - 10 and a current value of
         // int.MinValue + 9, the result is 20 ms. Elapsed times longer than int.MaxValue ms, about
         // 24.9 days, wrap and come out wrong.
         return (Environment.TickCount - m_startTime);
      }
   }
}
